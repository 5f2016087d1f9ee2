/*
 * Runs a tutorial chapter in three phases. First, arrows spawn one at a time while the player
 * dodges them. Next, creatures attack on their own and each attack sends a mini arrow. Last, the
 * creatures open and the fire controls appear. Progress is judged by drops in Player.Instance.HP
 * over timed windows, with hint windows opening and closing along the way. The ended and p2 flags
 * are shared by these coroutines and the attack handler.
 */
using System;
using System.Collections;
using UnityEngine;

public class Tutorial1 : Chapter
{
	public Enemy ArrowPrefab;
	public Enemy ArrowPrefabHalf;

	/// <summary>
	/// target holds the player's latest recorded position, and target2 holds the one before it.
	/// </summary>
	UnityEngine.Transform target;
	UnityEngine.Transform target2;
	public int Arrows;
	public float Radius;

	bool gotHit = false;
	public WindowGUI HintMoveAround;
	public WindowGUI YouGotHit;
	public WindowGUI KeepMoving;
	public WindowGUI GoodJob;
	public WindowGUI YouTry;
	public WindowGUI Fire;

	int miniDirection = 1;
	/// <summary>
	/// While true, each creature attack spawns a mini arrow, alternating sides.
	/// </summary>
	bool p2 = false;
	bool ended = false;
	public override IEnumerator Begin()
	{
		target = new GameObject ("Target").transform;
		target.parent = transform;
		target2 = new GameObject ("Target2").transform;
		target2.parent = transform;

		StartCoroutine (Tutorial());
		StartCoroutine (HPHint ());
		StartCoroutine (CreatureDelayLookAt ());
		return base.Begin();
	}

	public override GameObject InternalSpawn (Wave w, int entityIndex)
	{
		GameObject g = base.InternalSpawn (w, entityIndex);
		Enemy e = g.GetComponent<Enemy> ();
		if (e != null) {
			// Attached to each spawned enemy so that OnCreatureAttack sees every attack.
			e.creature.OnAttack += OnCreatureAttack;
		}
		return g;
	}

	public override void End (Stage.EndState state)
	{
		// Closing the hint windows and stopping all coroutines here ends the tutorial flow, even
		// in the middle of a phase.
		enabled = false;
		ended = true;
		base.End (state);
		GUIManager.Instance.CloseWindow (KeepMoving);
		GUIManager.Instance.CloseWindow (HintMoveAround);
		GUIManager.Instance.CloseWindow (YouGotHit);
		GUIManager.Instance.CloseWindow (GoodJob);
		StopAllCoroutines ();
	}

	public IEnumerator HPHint(){
		float hp = Player.Instance.HP;
		StartCoroutine (GODLIKE ());
		while (gameObject && !ended) {
			// Each HP drop shows the hit window for 2 seconds. Since hp is updated first, drops
			// during that window are caught on the next check.
			if(hp > Player.Instance.HP){
				hp = Player.Instance.HP;
				yield return new WaitForSeconds(0.5f);
				GUIManager.Instance.OpenWindow(YouGotHit);
				yield return new WaitForSeconds(2f);
				GUIManager.Instance.CloseWindow(YouGotHit);
			}
			yield return 0;
		}
	}

	public IEnumerator GODLIKE(){
		while (gameObject && !ended) {
			// Keeps HP from staying under 20 for more than a frame while the tutorial runs.
			if(Player.Instance.HP < 20f){
				Player.Instance.HP = 20f;
			}
			yield return 0;
		}
	}

	public IEnumerator CreatureDelayLookAt(){
		yield return new WaitForSeconds(3f);
		while (gameObject) {
			target.position = Player.Instance.transform.position;
			target2.position = Player.Instance.transform.position;
			yield return new WaitForSeconds(1f) ;
			while (gameObject) {
				// 40000 is a squared distance, so this fires when the player has moved more than
				// 200 units from the last recorded spot.
				if (Vector3.SqrMagnitude (target.position - Player.Instance.transform.position) > 40000) {
					target2.position = target.position;
					target.position = Player.Instance.transform.position;
					foreach (var e in Enemies) {
						// Orders go only to creatures that are alive, not auto-attacking and with
						// no queued AI commands, so commands don't pile up.
						if(e && !e.dead && !e.creature.ai.autoAttack && e.creature.ai.CommandsCount() == 0 && !ended){
							e.creature.ai.Add(attackIfFar(e));
							e.creature.ai.Add(e.creature.ai.While(e.creature.ai.Wait(1),e.creature.LookAt(target)));
						}
					}
				}
				yield return 0;
			}
			yield return 0;
		}
	}
	public IEnumerator attackIfFar(Enemy enemy){
		// Attacks the older spot only if the player is also more than 200 units from it, then
		// moves target2 up to target.
		if(Vector3.SqrMagnitude (target2.position - Player.Instance.transform.position) > 40000){
			yield return enemy.creature.ai.While(enemy.creature.AttackRandom(target2),enemy.creature.LookAt(target2));
			target2.position = target.position;
		}
	}

	/// <summary>
	/// Sets gotHit if HP drops within secs seconds, stopping early on the first drop. The four
	/// extra frame waits run either way.
	/// </summary>
	IEnumerator hitListener(float secs){
		float hp = Player.Instance.HP;
		gotHit = false;
		while (secs > 0) {
			secs-=Time.deltaTime;
			if(hp > Player.Instance.HP){
				gotHit = true;
				break;
			}
			yield return 0;
		}
		yield return 0;
		yield return 0;
		yield return 0;
		yield return 0;
	}

	void OnCreatureAttack(Weapon w, int type, UnityEngine.GameObject target){
		if (p2) {
			SpawnMiniArrow (miniDirection);
			miniDirection = -miniDirection;
		}
	}

	public IEnumerator Tutorial(){
		yield return new WaitForSeconds (1.5f);
		// On a small board the guided phases are skipped and only the final step runs.
		if (Board.Current.Small == false) {
			yield return StartCoroutine (SpawnArrows ());
			yield return new WaitForSeconds (1.5f);
			GUIManager.Instance.CloseWindow (KeepMoving);
			GUIManager.Instance.CloseWindow (HintMoveAround);
			GUIManager.Instance.CloseWindow (YouGotHit);
			yield return new WaitForSeconds (1.5f);
			GUIManager.Instance.OpenWindow (YouTry);
			yield return new WaitForSeconds (3f);
			GUIManager.Instance.CloseWindow (YouTry);

			p2 = true;
			foreach (var e in Enemies) {
				if (e && !e.dead) {
					e.creature.ai.ClearAndStop();
					e.creature.ai.autoAttack = true;
					// Turning on autoAttack with a cooldown of 3 hands attacks to the creatures
					// for the practice phase.
					e.creature.attack.ForEach(atk => atk.Cooldown = 3);
				}
			}
			//wait move
			while (!GameManager.Tracked()) {
					yield return 0;
			}
			//wait fire
			yield return StartCoroutine(hitListener(11));
			//wait move
			while (!GameManager.Tracked()) {
				// Losing tracking here counts as a hit, which forces another round.
				gotHit = true;
				yield return 0;
			}
			if (gotHit) {
				yield return StartCoroutine(hitListener(11));
			}
			//loop
			while (gotHit) {
				foreach (var e in Enemies) {
					if(e && !e.dead){
						e.creature.ai.autoAttack = false;
						e.creature.attack.ForEach(atk => atk.Cooldown = 3);
					}
				}
				p2 = false;
				yield return new WaitForSeconds (1.5f);
				GUIManager.Instance.CloseWindow (YouTry);
				yield return StartCoroutine (SpawnArrows(false));
				yield return new WaitForSeconds (1.5f);
				GUIManager.Instance.CloseWindow (KeepMoving);
				GUIManager.Instance.CloseWindow (HintMoveAround);
				GUIManager.Instance.CloseWindow (YouGotHit);
				yield return new WaitForSeconds (1.5f);
				GUIManager.Instance.OpenWindow (YouTry);
				yield return new WaitForSeconds (3f);
				GUIManager.Instance.CloseWindow (YouTry);
				p2 = true;;
				foreach (var e in Enemies) {
					if(e && !e.dead){
						e.creature.ai.ClearAndStop();
						e.creature.ai.autoAttack = true;
						e.creature.attack.ForEach(atk => atk.Cooldown = 3);
					}
				}
				//wait move
				for (int i = 0; i < 2; i++) {
					while (!GameManager.Tracked()) {
						yield return 0;
					}
					yield return StartCoroutine(hitListener(7));
					if(!GameManager.Tracked()){
						i = -1;
					}else if(!gotHit){
						break;
					}
				}
				if(!gotHit){
					break;
				}
			}
			ended = true;
			//stay put
			foreach (var e in Enemies) {
				if(e && !e.dead){
					e.creature.ai.autoAttack = false;
				}
			}
			//EndOfGUI
			GUIManager.Instance.CloseWindow (YouTry);
			GUIManager.Instance.OpenWindow (GoodJob);
			yield return new WaitForSeconds (2f);
		}
		ended = true;
		foreach (var e in Enemies) {
			if(e && !e.dead){
				((SphereBot)e.creature).Open();
				e.creature.ai.autoAttack = false;
			}
		}
		GameGUI.ShowFireButton = true;
		GameGUI.ShowCrosshair = true;
		Player.Instance.switchWeaponSound.Play();
		GameGUI.Instance.ApplyGameGUIChanges();
		yield return new WaitForSeconds(1.5f);
		GUIManager.Instance.CloseWindow (GoodJob);
		GUIManager.Instance.OpenWindow (Fire);
	}
	
	public Enemy SpawnArrow(int dirSign){
		Enemy prefab = ArrowPrefab;
		Enemy g = Instantiate (prefab) as Enemy;
		g.transform.parent = transform;
		g.transform.localScale = ArrowPrefab.transform.localScale;
		SmartArrow sa = g.GetComponent<SmartArrow> ();
		if (dirSign == -1) {
			// A sign of -1 mirrors the arrow's angle.
			sa.Angle = -sa.Angle;
		}
		Vector3 playerPlanePos = Player.Instance.transform.position;
		Vector3 r = playerPlanePos - transform.position;
		r.y = 0;
		r.Normalize ();
		Vector3 targetPos = Radius * r;
		
		// Places the arrow Radius away from the chapter's origin, toward the player in the
		// horizontal plane, and turns it to face the board's centre.
		g.transform.localPosition = Radius * r;
		Vector3 diff = Board.Current.transform.position - g.transform.position;
		diff.y = 0;
		diff.Normalize ();
		g.transform.rotation = Quaternion.LookRotation(diff);
		g.transform.localPosition = g.transform.localPosition + new Vector3 (0, 0.01f, 0);
		return g;
	}
	public Enemy SpawnMiniArrow(int dirSign){
		Enemy prefab = ArrowPrefabHalf;
		Enemy g = Instantiate (prefab) as Enemy;
		g.transform.parent = transform;
		// The scale comes from ArrowPrefab, not ArrowPrefabHalf.
		g.transform.localScale = ArrowPrefab.transform.localScale;
		SmartArrow sa = g.GetComponent<SmartArrow> ();
		if (dirSign == -1) {
			sa.Angle = -sa.Angle;
		}
		Vector3 playerPlanePos = Player.Instance.transform.position;
		Vector3 r = playerPlanePos - transform.position;
		r.y = 0;
		r.Normalize ();
		Vector3 targetPos = Radius * r;
		
		g.transform.localPosition = Radius * r;
		Vector3 diff = Board.Current.transform.position - g.transform.position;
		diff.y = 0;
		diff.Normalize ();
		g.transform.rotation = Quaternion.LookRotation(diff);
		return g;
	}
	public IEnumerator SpawnArrows(bool first = true)
	{
		int dirSign = 1;
		yield return new WaitForSeconds (1);
		for (int i = 0; i < Arrows; i++) {
			// Only the first arrow uses +1; from the second arrow on, the sign stays -1.
			if(i == 1){
				dirSign = -dirSign;
			}
			Enemy g = SpawnArrow(dirSign);
			if(i == 0){
				yield return new WaitForSeconds (1.5f);
				GUIManager.Instance.OpenWindow(HintMoveAround);
			}
			if(i == 1){
				yield return new WaitForSeconds (1.5f);
				GUIManager.Instance.OpenWindow(KeepMoving);
			}
			// Each arrow must be gone or dead before the next spawns, so the pacing follows the
			// player.
			while (g && !g.dead) {
				yield return 0;
			}
			if(i == 0){
				yield return new WaitForSeconds (1.5f);
				
				GUIManager.Instance.CloseWindow(HintMoveAround);
				yield return new WaitForSeconds (1.5f);
			}
		}
	}
}
