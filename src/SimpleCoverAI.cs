/*
 * Makes a creature hide behind a cover from the player and shoot from it. Update claims a free
 * cover when it has none, runs around it along three points on a circle of rockRadius, then
 * compares the player-to-self and player-to-rock directions to run back, edge into place or
 * attack. Covers are claimed with Take and released with Leave on switching, death or destruction.
 */
using System.Collections.Generic;
using UnityEngine;

public class SimpleCoverAI : AI
{
	/// <summary>
	/// Angle in degrees between player-to-self and player-to-rock below which the creature counts
	/// as hidden.
	/// </summary>
	public float coverAngle = 2;
	public CollisionPredictor predictor;

	public float rockRadius;

	public float rotateDelay = 0;
	public float hideDelay = 0;

	public AudioClip RunAwaySound;

	private int runAwayCounter;

	List<Cover> covers;
	Cover currentCover;

	public void Start()
	{
		ClearAndStop();
		Awake();
		creature.dest.DeathEvent += (w, c) => {
			if (currentCover != null) {
				currentCover.Leave();
				currentCover = null;
			}
		};
	}

	public void OnDestroy()
	{
		if (currentCover != null) {
			Debug.LogError("Should not happen");
			currentCover.Leave();
			currentCover = null;
		}
	}

	public bool findNewRock()
	{
		// Shuffles the cover list, then claims the first free cover other than the current one;
		// returns false, keeping the old cover, when none is free.
		covers = Cover.Covers;
		if (covers.Count > 0) {

				for (var i = 0; i < covers.Count; i++) {
					var temp = covers[i];
					var c = Random.Range(0, covers.Count);
					covers[i] = covers[c];
					covers[c] = temp;
				}
			foreach(var cover in covers) {
				if (cover == currentCover)
					continue;
				if (!cover.Taken) {
					if (currentCover != null)
						currentCover.Leave();
					currentCover = cover;
					currentCover.Take();
					rock = cover.gameObject;
					return true;
				}
			}
		}
		return false;
	}

	public Vector3 findNewPosition()
	{
		var playerPosition = Player.Instance.transform.position;
		var rockPosition = rock.transform.position;
		rockPosition.y = 0;
		var diff = rockPosition - playerPosition;
		diff.y = 0;
		diff.Normalize();
		// Point on the rock's far side from the player: rock at the origin, player at (-5,0,0) and
		// radius 2 give (2,0,0).
		var resultingPosition = rockPosition + diff * rockRadius;
		return resultingPosition;
	}

	public void findCurvedPosition(out Vector3 first, out Vector3 second, out Vector3 third)
	{
		var playerPosition = Player.Instance.transform.position;
		var rockPosition = rock.transform.position;
		rockPosition.y = 0;
		var selfPos = transform.position;
		var diff = rockPosition - playerPosition;
		diff.y = 0;
		diff.Normalize();
		var diffSelf = selfPos - rockPosition;
		diffSelf.y = 0;
		diffSelf.Normalize();
		third = rockPosition + diff * rockRadius;
		first = rockPosition + diffSelf * rockRadius;
		// second lies on the circle between first (facing self) and third (hidden side), bending
		// the path around the rock: first (0,0,2) and third (2,0,0) give (1.41,0,1.41).
		second = rockPosition + ((third + first)/2 - rockPosition).normalized * rockRadius;
	}

	public void findCurvedPosition(Vector3 oldRock, out Vector3 first, out Vector3 second, out Vector3 third)
	{
		findCurvedPosition(out first, out second, out third);

		var selfPos = transform.position;
		var diffPlayer = (second - selfPos);
		diffPlayer.y = 0;
		diffPlayer.Normalize();
		first = oldRock + ((oldRock + diffPlayer * rockRadius + selfPos)/2 - oldRock).normalized * rockRadius;
	}

	public override void Update()
	{
		if (rock == null) {
			if (!findNewRock()) {
				Tick();
				return;
			}
			Vector3 first, second, third;
			findCurvedPosition(out first, out second, out third);
			Add(While(Sequence(creature.Stand(), creature.Run(second, false, true)), creature.LookAt(second)), false);
			Add(While(creature.Move(third, false, true), creature.LookAt(Player.Instance.transform)), false);
		}
		var playerPosition = Player.Instance.transform.position;
		var rockPosition = rock.transform.position;
		rockPosition.y = 0;
		var rockDiff = (rockPosition - playerPosition).normalized;
		var playerDiff = (transform.position - playerPosition).normalized;
		rockDiff.y = 0;
		playerDiff.y = 0;
		if (CommandsCount() == 0) {
			var vector = transform.position - playerPosition;
			// Beyond 10 degrees the creature is outside the rock's shadow and runs to the hidden
			// point; between coverAngle and 10 it walks there and sits; otherwise it attacks
			// unless the predictor's last collision was within 0.25 seconds.
			if (Vector3.Angle(playerDiff, rockDiff) > 10) {
				// The run-away sound plays on retreats 0, 3, 6 and so on.
				if(runAwayCounter % 3 == 0) {
					Extender.Play(RunAwaySound, 1f, 0f, 1f);
				}
				runAwayCounter++;
				Vector3 first, second, third;
				findCurvedPosition(out first, out second, out third);
				Add(While(creature.Run(third, false, true), creature.LookAt(Player.Instance.transform)), false);
			} else if (Vector3.Angle(playerDiff, rockDiff) > coverAngle) {
				var newPosition = findNewPosition();
				Add(While(Sequence(creature.Move(findNewPosition(), false, true), creature.Sit()), creature.LookAt(Player.Instance.transform)), false);
			} else if (predictor == null || predictor.timeSinceLastCollision > 0.25f) {
				Add(While(Sequence(creature.Stand(), creature.Attack(Player.Instance.transform, 1), creature.Sit()), creature.LookAt(Player.Instance.transform)), false);
			}
		}
		Tick();
	}
}
