using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

public class KGargoyle : Creature
{
    public AudioClip LaserSound;
    private float originalSpeed;

    public override void Awake()
    {
        base.Awake();
        originalSpeed = move.speed;
    }

    /// <summary>
    /// things to do when the creature dies.
    /// </summary>
    /// <param name="time"> wait time between each death</param>
    /// <returns> an Iterator</returns>
    public override IEnumerator Dead(float time)
    {
        // Unlike KDragon, there is no damage check; the gargoyle always sinks.
        dest.DieParticle = null;
        yield return 0;
        if (deadAnimations > 0)
        {
            // Picks 1 to deadAnimations inclusive; zero animations skips the Dead parameter.
            animator.SetInteger("Dead", Random.Range(1, deadAnimations + 1));
        }
        Vector3 Dest = transform.localPosition;
        Dest.y = -10;
        // Sinks 10% faster than the speed captured in Awake, not the current one.
        move.speed = originalSpeed * 1.1f;
        yield return new WaitForSeconds(.5f);
        StartCoroutine(move.MovementTo(Dest, true));
        // Destroyed 2 s after the sink starts, about 2.5 s after Dead began.
        Destroy(this.gameObject, 2F);
    }

    /// <summary>
    /// things to do when the creature dies. use it for laser to make a special burning effect and make the death more exciting
    /// </summary>
    /// <returns> an Iterator</returns>
    public IEnumerator DeadLaser()
    {
        AudioClip deadsound = null;
        if (dest.DieSound != null && dest.DieSound.Length > 0)
        {
            deadsound = dest.DieSound[Random.Range(0, dest.DieSound.Length)];
        }
        // Copied, then cleared on dest, so anything reading dest after this point finds no sound
        // or particle.
        dest.DieSound = null;
        GameObject DeadParticle = dest.DieParticle;
        dest.DieParticle = null;


        // Timeline from the call: tint, scale and shake at 0.1 s, laser sound at 0.3 s, death
        // sound and particle at 0.7 s.
        yield return new WaitForSeconds(0.1f);
        animator.SetInteger("Walk", 0);
        animator.SetInteger("Hit", 4);
        iTween.ColorTo(gameObject, Color.red, 0.5f);
        iTween.ScaleTo(gameObject, transform.localScale * 1.3f, 0.5f);

        iTween.ShakePosition(gameObject, Vector3.up * 40, 0.4f);
        yield return new WaitForSeconds(.2f);
        Extender.Play(LaserSound, 0.8f, 0, 1F);
        yield return new WaitForSeconds(.4f);
        Extender.Play(deadsound, 0.8f, 0, 1F);
        // AI off before the particle spawns and the object is destroyed.
        ai.enabled = false;

        Instantiate(DeadParticle, center.position, Quaternion.LookRotation(transform.up));
        dest.dead = true;

        ai.state = EntityState.Dead;
        Destroy(this.gameObject);
    }

    /// <summary>
    /// things to do when the creature dies. use it for sniper to make a special headshot effect and make the death more exciting
    /// </summary>
    /// <returns> an Iterator </returns>
    public IEnumerator DeadSniper()
    {
        AudioClip deadsound = null;
        if (dest.DieSound != null && dest.DieSound.Length > 0)
        {
            deadsound = dest.DieSound[UnityEngine.Random.Range(0, dest.DieSound.Length)];
        }

        dest.DieSound = null;
        GameObject DeadParticle = dest.DieParticle;
        dest.DieParticle = null;

        // A short 0.2 s pause before the single death sound and particle.
        yield return new WaitForSeconds(0.2f);
        Extender.Play(deadsound, 0.8f, 0, 1F);
        Instantiate(DeadParticle, center.position, Quaternion.LookRotation(transform.up));
        dest.dead = true;

        ai.state = EntityState.Dead;
        Destroy(this.gameObject);
    }

    /// <summary>
    /// things to do when the creature dies.
    /// </summary>
    /// <returns> an Iterator</returns>
    public IEnumerator DeadExplosive()
    {
        // Removes the creature at once, with no sound or particle.
        dest.dead = true;


        ai.state = EntityState.Dead;
        Destroy(this.gameObject);
        yield break;
    }

    /// <summary>
    /// things to do when the creature sits on the floor.
    /// </summary>
    /// <returns> an Iterator </returns>
    public override IEnumerator Sit()
    {
        return base.Sit();
    }

    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        bool dirty = false;
        dirty |= base.OnSerialize(writer, forceAll);

        return dirty;
    }

    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
        base.OnDeserialize(reader, initialState);
    }
}
