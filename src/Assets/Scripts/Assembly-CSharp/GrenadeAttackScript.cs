/*
 * At the start of a hold, throws one grenade for each attack that can shoot. Each grenade is a
 * physics body pushed forward and slightly upward with a spin, and its fire sound is played. Later
 * Hold calls during the same hold do nothing, and release is ignored.
 */
using UnityEngine;

/// <summary>
/// A grenade is thrown on the first hold
/// </summary>
public class GrenadeAttackScript : HoldAttackScript
{
    public float force = 10;

    public override void HoldHandle(Transform target, Vector3 point)
    {
        if (FirstHold())
        {
            for (int i = 0; i < Attacks.Length; i++)
            {
                if (!Attacks[i].canShoot)
                    continue;

                // If no round is left and no reload is possible, the remaining attacks stop too;
                // an attack that cannot shoot is only skipped.
                if (!TakeAmmoReload())
                    return;

                GAW.NewEventArea("Event:Grenade");

                AttackScript atk = Attacks[i];

                // Aims along this object's forward direction plus a small upward tilt, not at the
                // target or point passed in.
                Vector3 targetPosition = transform.TransformDirection(Vector3.forward) + Vector3.up * 0.08f;
                Granade proj = Instantiate(atk.weapon) as Granade;
                proj.transform.position = atk.origin.position;
                proj.transform.localScale = atk.weapon.transform.lossyScale;
                proj.transform.rotation = Quaternion.LookRotation(targetPosition - Vector3.up * .2f);
                proj.GetComponent<Rigidbody>().AddRelativeTorque(0, 0, -78, ForceMode.VelocityChange);
                // holdTime is set to 2, so the push is the forward direction times 78 × 2 × force,
                // plus 23.5 upward, and only force changes its strength.
                float holdTime = HoldTime;
                holdTime = 2;
                proj.GetComponent<Rigidbody>().AddForce((targetPosition) * 78 * holdTime * force + Vector3.up * 23.5f);


                if (proj.GetComponent<AudioSource>())
                {
                    proj.GetComponent<AudioSource>().volume = proj.FireVolume;
                    proj.GetComponent<AudioSource>().Play(proj.AudioFire, 0);
                }


                // Do is never called here, so lastShoot is set directly; cooldown checks that read
                // it still see the throw.
                atk.lastShoot = Time.time;
            }
        }
    }

    public override void ReleaseHandle()
    {
    }
}
