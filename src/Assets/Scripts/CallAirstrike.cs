/*
 * Runs a paid airstrike as a coroutine. After the call sound finishes, it builds an empty
 * Airstrike object at the board's origin, turned to cross the line from the player to the board.
 * It then brings in two plane prefabs under it, 0.8 s apart, and each fires weapon toward the
 * board centre 0.4 s after it appears.
 */
using System.Collections;
using UnityEngine;

public class CallAirstrike : PaidActionScript
{
    public Weapon weapon;
    public AudioClip callSound;

    public override void Action(Transform transform)
    {
        StartCoroutine(call());
    }


    IEnumerator call()
    {
        Extender.Play(callSound, 1, 0, 1);

        yield return new WaitForSeconds(callSound.length);

        GameObject plane = new GameObject("Airstrike");
        plane.transform.parent = Board.Current.transform;
        plane.transform.localPosition = Vector3.zero;
        plane.transform.localScale = Vector3.one;

        Vector3 direction = plane.transform.position - GameManager.Instance.Player.transform.position;
        // Flattened so the rig stays level whatever the player's height.
        direction.y = 0;
        direction.Normalize();

        plane.transform.rotation = Quaternion.LookRotation(direction);
        plane.transform.Rotate(0, 90, 0);

        GameObject pl = Instantiate(planePrefab);
        pl.transform.parent = plane.transform;
        pl.transform.localScale = planePrefab.transform.localScale;

        yield return new WaitForSeconds(0.4f);

        weapon.Create(pl.transform.position, (Board.Current.transform.position - pl.transform.position).normalized);


        yield return new WaitForSeconds(0.4f);

        GameObject pl2 = Instantiate(plane2Prefab);
        pl2.transform.parent = plane.transform;
        pl2.transform.localScale = plane2Prefab.transform.localScale;

        yield return new WaitForSeconds(0.4f);

        weapon.Create(pl2.transform.position, (Board.Current.transform.position - pl2.transform.position).normalized);

    }

    /// <summary>
    /// Only runs the strike when CanDo allows it.
    /// </summary>
    private void AirStrike()
    {
        if (CanDo())
        {
            Action(transform);
        }
    }
}
