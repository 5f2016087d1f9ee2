/*
 * A Destroyable that weapons without IgnoreShield can collide with. It absorbs each hit by
 * stopping any area explosion, reporting the hit to Grader, keeping HP infinite around the base
 * handling and destroying the weapon. Update keeps a dynamic collider on its forward axis at the
 * player's distance. FadeOutDestroy plays a close sound, reverses the grid effect and removes the
 * given object after the tween or after one second.
 */
using UnityEngine;

public class Shield : Destroyable
{

    public Transform center;
    public MaterialTween tweener;
    public GridEffectNew gridOut;
    public bool useCenterForward;
    public AudioClip closeSound;

    public override bool IsCollideable(Weapon weapon)
    {
        if (weapon && weapon.GetComponent<IgnoreShield>())
        {
            return false;
        }
        return base.IsCollideable(weapon);
    }

    public override void OnHit(Weapon weapon, Collision collision, bool destroy = true)
    {
        AreaOfDamage damages = weapon.GetComponent<AreaOfDamage>();
        if (damages)
        {
            damages.shouldExplode = false;
        }

        if (weapon != null)
        {
            Grader.ReportHit(this, this, weapon);
        }

        // HP is set to infinity before and after the base handler, so the damage it applies cannot
        // bring the shield down.
        HP = Mathf.Infinity;

        base.OnHit(weapon, collision, destroy);

        HP = Mathf.Infinity;

        Destroy(weapon.gameObject);


    }

    public void Update()
    {
        if (dynamicCollider)
        {
            float distance = Player.Instance.transform.position.ZeroY().magnitude;
            // The collider is placed along its own forward direction from the world origin, at the
            // magnitude of the player's position after ZeroY.
            dynamicCollider.transform.position = dynamicCollider.transform.forward * distance;
        }
    }

    public void FadeOutDestroy(GameObject destroy)
    {
        if (closeSound)
        {
            Extender.Play(closeSound);
        }


        if (gridOut)
        {
            gridOut.Delay = 0.5f;
            gridOut.Reverse = true;
            gridOut.Reset();
            gridOut.Start();
        }
        if (tweener)
        {
            tweener.enabled = true;
            // The object is kept alive until the fade tween has finished, including its delay.
            Destroy(destroy, tweener.duration + tweener.delay);
        }
        else
        {
            Destroy(destroy, 1);
        }
    }
}
