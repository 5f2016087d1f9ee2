/*
 * Awake reports the shot to Grader and hooks the weapon's hit handler, and OnDestroy reports a
 * miss unless an Enemy was hit.
 */
using UnityEngine;

public class ReportShoot : MonoBehaviour
{
	public Grader.Action Type;

	private bool hitted = false;
    private Weapon weapon;


    private void Awake()
    {
		Grader.ReportPlayerAction(this, Type);

        weapon = GetComponent<Weapon>();

		hitted = false;

        if (weapon)
        {
            weapon.hitHandler.AddHandle(OnHit);
        }
    }

    public bool OnHit(Destroyable dest, Collision c)
    {
        if (hitted)
            return false;
        // Non-enemy hits don't set the flag, so they still end as a miss.
        if (dest is Enemy)
        {
            hitted = true;
        }
        return false;
    }

	public void OnDestroy()
	{
        if (!hitted && weapon != null)
            Grader.ReportPlayerMiss(this, weapon,Type);
	}
}
