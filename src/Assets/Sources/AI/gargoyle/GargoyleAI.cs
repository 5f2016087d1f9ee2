/*
 * Keeps a creature behind a shared rock and attacks the player from cover. GetUp rides the
 * PitStone down and back up with the creature on board, then makes the stone the origin of the
 * creature's first attack. After that, Update acts whenever no command is queued. If the creature
 * has drifted more than coverAngle off the player-to-rock line, it moves to the rock's far side
 * from the player; otherwise the stone glows and the creature attacks.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Gargoyle AI. Now a statemachine.
/// </summary>
public class GargoyleAI : AI
{
    /// <summary>
    /// Distance from the rock's centre at which cover points are placed.
    /// </summary>
    public float rockRadius;
    /// <summary>
    /// Degrees the player-to-creature direction may differ from player-to-rock before the creature
    /// moves.
    /// </summary>
    public float coverAngle = 2;
    
	public void Start () {
        ClearAndStop();
        base.Awake();
        rock = PitStone.instance.gameObject;
        Add(GetUp());
    }
    
    /// <summary>
    /// Order matters: the creature boards only after WaitForDown, and the attack origin is set only
    /// once the stone is back up.
    /// </summary>
    public IEnumerator GetUp() {
        var v = PitStone.instance;
        yield return v.GoDown();
        yield return v.WaitForDown();
        v.GetOnBoard(creature);
        yield return Wait(1);
        yield return v.GoUp();
        yield return v.WaitForUp();

        var newPosition = findNewPosition();
        yield return Wait(.2f);
        creature.attack[0].origin = v.Stone;
    }

    /// <summary>
    /// Returns a point on the ground-level circle around the rock, on the side away from the
    /// player. Example: rock at the origin, player at (0,0,-10) and rockRadius 2 give (0,0,2).
    /// </summary>
    public Vector3 findNewPosition() {
        Vector3 playerPosition = Player.Instance.transform.position;
        Vector3 rockPosition = rock.transform.position;
        rockPosition.y = 0;
        Vector3 playerToRockNormal = rockPosition - playerPosition;
        playerToRockNormal.y = 0;
        playerToRockNormal.Normalize();
        Vector3 newPosition = rockPosition + playerToRockNormal * rockRadius;
        return newPosition;
    }

    public void findCurvedPosition(out Vector3 first, out Vector3 second, out Vector3 third) {
        Vector3 playerPosition = Player.Instance.transform.position;
        Vector3 rockPosition = rock.transform.position;
        rockPosition.y = 0;
        Vector3 selfPosition = transform.position;
        Vector3 playerToRockNormal = rockPosition - playerPosition;
        playerToRockNormal.y = 0;
        playerToRockNormal.Normalize();
        Vector3 selfToRockNormal = selfPosition - rockPosition;
        selfToRockNormal.y = 0;
        selfToRockNormal.Normalize();
        third = rockPosition + playerToRockNormal * rockRadius;
        first = rockPosition + selfToRockNormal * rockRadius;
        // second is the midpoint of first and third pushed back onto the circle; if the two are
        // opposite, the midpoint is the centre, normalized gives zero, and second equals
        // rockPosition.
        second = rockPosition + ((third + first) / 2 - rockPosition).normalized * rockRadius;
    }

    public void findCurvedPosition(Vector3 oldRock, out Vector3 first, out Vector3 second, out Vector3 third) {
        findCurvedPosition(out first, out second, out third);
        Vector3 selfPosition = transform.position;
        Vector3 newRock = second - selfPosition;
        newRock.y = 0;
        newRock.Normalize();
        // first is replaced by a point on the circle around oldRock, toward the midpoint of the
        // creature and a point rockRadius along its heading to second.
        first = oldRock + ((oldRock + newRock * rockRadius + selfPosition) / 2 - oldRock).normalized * rockRadius;
    }

    public override void Update() {
        Vector3 playerPosition = Player.Instance.transform.position;
        Vector3 rockPosition = rock.transform.position;
        rockPosition.y = 0;
        // The vectors are normalized before y is zeroed, so they may be shorter than one;
        // Vector3.Angle ignores length.
        Vector3 playerToRockNormal = (rockPosition - playerPosition).normalized;
        Vector3 playerToSelfNormal = (transform.position - playerPosition).normalized;
        playerToRockNormal.y = 0;
        playerToSelfNormal.y = 0;
        // A decision is made only when the command queue is empty, so each move or attack finishes
        // before the next choice.
        if (CommandsCount() == 0) {
            if (Vector3.Angle(playerToSelfNormal, playerToRockNormal) > coverAngle) {
                var newPosition = findNewPosition();
                Add(While(creature.Move(newPosition, false, true), creature.LookAt(newPosition)));
            } else {
                PitStone.instance.Glow();
                Add(While(creature.Attack(Player.Instance.transform, 1), creature.LookAt(Player.Instance.transform)));
            }
        }

        Tick();
    }
}
