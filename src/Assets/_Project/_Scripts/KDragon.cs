/*
 * Dragon creature controller that adds a spin attack, yaw-only facing, several timed death
 * sequences and a sinking death on top of the shared Creature behaviour. Awake caches the base
 * movement speed, which Dead later scales for the sink. The attack and death coroutines share
 * state through dest (dead flag, die sounds and particle) and ai.state, so each death path sets
 * dest.dead and EntityState.Dead before destroying the object.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

public class KDragon : Creature
{
    /// <summary>
    /// Base move.speed captured in Awake, so Dead scales from the original value rather than from
    /// an already changed speed.
    /// </summary>
    private float originalSpeed;
    
    public AudioClip LaserSound;
    public bool isVortex;
    
    public override void Awake()
    {

        base.Awake();
        originalSpeed = move.speed;
        
    }
    
    public override IEnumerator Attack(Transform target, int type = 1)
    {
       // Type 2 hands the dash and FullRotate together to ai.While; every other type runs the dash
       // alone.
       if (type == 2)
        {
            yield return ai.While(DASHAttack(target, type), FullRotate());
        }
        else
        {
            yield return DASHAttack(target, type);
        }  
     }

    public IEnumerator FullRotate()
    {
        // Faces the player first, then starts a short pitch-down in parallel while this loop spins
        // 180 degrees per second about world up; the loop ends only once dest.dead is set.
        transform.LookAt(Player.Instance.transform);
        StartCoroutine(Rotate());
        while (!dest.dead)
        {
            transform.Rotate(0, Time.deltaTime * 180, 0, Space.World);
            yield return 0;
        }
    }

    public IEnumerator Rotate()
    {
        // Pitches at -60 degrees per second for 0.5 seconds, so about -30 degrees in total, and
        // stops early on death.
        float t = 0;
        while (!dest.dead && t < 0.5f)
        {
            transform.Rotate(-60 * Time.deltaTime, 0, 0, Space.Self);
            t += Time.deltaTime;
            yield return 0;
        }
    }

    public IEnumerator DeadSniper()
    {
        // Local copies of the sound and particle are taken before the fields on dest are cleared,
        // so anything reading dest afterward finds none.
        AudioClip deadsound = null;
        if (dest.DieSound != null && dest.DieSound.Length > 0)
        {
            // Random.Range with ints excludes the upper bound, so the index is always within
            // DieSound.
            deadsound = dest.DieSound[Random.Range(0, dest.DieSound.Length)];
        }

        dest.DieSound = null;
        GameObject DeadParticle = dest.DieParticle;
        dest.DieParticle = null;

        yield return new WaitForSeconds(0.2f);
        Extender.Play(deadsound, 0.8f, 0, 1F);
        Instantiate(DeadParticle, center.position, Quaternion.LookRotation(transform.up));
        dest.dead = true;

        ai.state = EntityState.Dead;
        Destroy(this.gameObject);
    }

    public IEnumerator DeadLaser()
    {
        AudioClip deadsound = null;
        if (dest.DieSound != null && dest.DieSound.Length > 0)
        {
            deadsound = dest.DieSound[UnityEngine.Random.Range(0, dest.DieSound.Length)];
        }
        dest.DieSound = null;
        GameObject DeadParticle = dest.DieParticle;
        dest.DieParticle = null;


        // Timeline: 0.1 s wait, red tint, 1.3x scale and shake, laser sound at 0.3 s, death sound
        // at 0.7 s, then particle and destroy.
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
        ai.enabled = false;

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
        // Marks the creature dead and destroys it at once, with no sound, particle or delay.
        dest.dead = true;


        ai.state = EntityState.Dead;
        Destroy(this.gameObject);
        yield break;
    }

    /// <summary>
    /// things to do when the creature dies.
    /// </summary>
    /// <param name="time"> wait time between each death</param>
    /// <returns> an Iterator</returns>
    public override IEnumerator Dead(float time)
    {
        // A creature not yet dead is sent through dest.TakeDamage with its full HP instead of
        // running the sink below.
        if (!dest.dead)
        {
            dest.TakeDamage(null, dest.FullHP, null, true);
        }
        else
        {
            dest.DieParticle = null;
            yield return 0;
            if (deadAnimations > 0)
            {
                // Picks a death animation from 1 to deadAnimations inclusive; zero animations
                // leaves the animator untouched.
                animator.SetInteger("Dead", Random.Range(1, deadAnimations + 1));
            }
            Vector3 Dest = transform.localPosition;
            // The sink target keeps the local x and z and drops y to -10.
            Dest.y = -10;
            if (isVortex)
            {
                // Vortex deaths run at half animation and move speed and start GridOut after 1.8
                // s; other deaths sink at 1.1x the original speed.
                animator.speed = 0.5f;
                move.speed = originalSpeed * 0.5f;
                Extender.DelayAction(this, 1.8f, () => StartCoroutine(GridOut(1f, true)));
            }
            else
            {
                move.speed = originalSpeed * 1.1f;
            }
            yield return new WaitForSeconds(.5f);
            StartCoroutine(move.MovementTo(Dest, true));
            // The object is destroyed 2 s after the sink starts, whether or not it reached y =
            // -10.
            Destroy(this.gameObject, 2F);
        }
    }

    /// <summary>
    /// Abstract (in this class) method for creatures to check if they are looking at a target.
    /// </summary>
    /// <param name="target"> target </param>
    /// <param name="angle">  angle </param>
    public override bool IsLookingAt(Transform target, float angle = 4)
    {
        // A creature below local y 0 is never reported as facing its target.
        if (transform.localPosition.y < 0)
        {
            return false;
        }

        Vector3 toTarget = (target.position - transform.position).normalized;
        // Both vectors are flattened to the horizontal plane, so only yaw counts; a target 45
        // degrees to the side fails the default 4 degree test.
        toTarget.y = 0;
        Vector3 forward = transform.forward;
        forward.y = 0;
        return Vector3.Angle(toTarget, forward) < angle;
    }

    /// <summary>
    /// Abstract (in this class) method for creatures to check if they are looking at a target.
    /// </summary>
    /// <param name="target"> target </param>
    /// <param name="angle">  angle </param>
    public bool IsLookingAtOLD(Transform target, float angle = 4)
    {
        if (transform.localPosition.y < 0)
        {
            return false;
        }

        Vector3 toTarget = (target.position - transform.position).normalized;
        toTarget.y = 0;
        Vector3 forward = transform.forward;
        forward.y = 0;
        // Builds a rotation from forward minus the target direction and compares it with the
        // current rotation against the angle threshold.
        Quaternion rotation = Quaternion.LookRotation(forward - toTarget);

        return Quaternion.Angle(rotation, transform.rotation) < angle;
    }

    /// <summary>
    /// Looking effect, look towards target and keep trying to rich the target.
    /// </summary>
    /// <param name="target"> target </param>
    /// <returns> an Iterator </returns>
    public override IEnumerator LookAt(Transform target)
    {
        while (target)
        {
            Vector3 currentPos = transform.position;
            Vector3 targetPos = target.position;
            // The target is raised or lowered to this creature's height, so the rotation turns
            // only about the vertical axis; the loop ends when the target is destroyed.
            targetPos.y = currentPos.y;
            Quaternion targetRotation = Quaternion.LookRotation(targetPos - currentPos);
            transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, Time.deltaTime * RotateSpeed);
            yield return 0;
        }
    }

    /// <summary>
    /// Looking effect, look towards target and keep trying to rich the target.
    /// </summary>
    /// <param name="target"> target </param>
    /// <returns> an Iterator </returns>
    public override IEnumerator LookAt(Vector3 target)
    {
        // Unlike the Transform overload, this turns in full 3D and never ends by itself, so the
        // caller must stop it.
        while (true)
        {
            Vector3 currentPos = transform.position;
            Quaternion targetRotation = Quaternion.LookRotation(target - currentPos);
            transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, Time.deltaTime * RotateSpeed);
            yield return 0;
        }
    }

    private IEnumerator DASHAttack(Transform target, int type)
    {
        return base.Attack(target, type);
    }

    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        bool dirty = false;
        // Adds no fields of its own, so the dirty flag is exactly the base one.
        dirty |= base.OnSerialize(writer, forceAll);

        return dirty;
    }

    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
        base.OnDeserialize(reader, initialState);
    }
}
