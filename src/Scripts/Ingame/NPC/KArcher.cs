/*
 * Drives a Creature that shoots three-arrow volleys or does a charged sword strike, and aims its
 * hands at the target. Both attacks poll animator floats such as "Ready" and "ArrowReady", and
 * wait until the clips raise them past 0.05 before acting. Attack stores Target, and LateUpdate
 * then turns BowHand and ArrowHand toward it, weighted by the "Aiming" float. Slide restarts a
 * glitch particle on the archer for each move, and afterwards leaves it in the current chapter's
 * space.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;

public class KArcher : Creature
{
    public GameObject Arrow;
    public GameObject Sword;
    public GameObject GlitchParticle;
    public Transform Target, BowHand, ArrowHand;

    public AudioClip SlideSound, JumpSound, PowerSound;

    bool attacking = false;

    Transform glitchParent;

    public KArcher()
    {

    }

    public override void Start()
    {
        base.Start();
        Arrow.SetActive(false);
        animator.SetBool("Bow", false);
    }

    public override IEnumerator Dead(float time)
    {
        // Random.Range with int arguments excludes its upper bound, so this picks a death clip
        // from 1 to deadAnimations.
        if (deadAnimations > 0)
            animator.SetInteger("Dead", Random.Range(1, deadAnimations + 1));
        yield return new WaitForSeconds(time);
        yield return StartCoroutine(GridOut(1.0f));
        Destroy(gameObject);
    }

    public override IEnumerator Slide(Vector3 target, bool local = false)
    {
        // The first call records the particle's home parent; each later call moves it back there,
        // because the end of every slide reparents it to the chapter.
        if (glitchParent == null)
        {
            glitchParent = GlitchParticle.transform.parent;
        }
        else
        {
            var trail = GlitchParticle.GetComponent<TrailRenderer>();
            float originalTime = trail.time;
            GlitchParticle.transform.parent = glitchParent;
            GlitchParticle.transform.localPosition = Vector3.zero;
            // The trail is turned off for one frame while the particle jumps home, then its saved
            // time is restored.
            GlitchParticle.GetComponent<TrailRenderer>().time = -1;
            yield return 0;
            trail.time = originalTime;
        }

        GlitchParticle.SetActive(true);
        GlitchParticle.GetComponent<ParticleSystem>().Clear(true);
        GlitchParticle.GetComponent<ParticleSystem>().Stop();
        GlitchParticle.GetComponent<ParticleSystem>().Play();
        
        SlideSound.Play();
        yield return base.Slide(target, local);
        GlitchParticle.GetComponent<ParticleSystem>().Stop();
        // Reparenting to the chapter leaves what was emitted at the slide's path instead of moving
        // with the archer.
        GlitchParticle.transform.parent = Chapter.Current.transform;
    }

    public override IEnumerator WakeUp(float time, float colliderTime = 0)
    {
        // The colliderTime argument is ignored, and 1.0 second is always passed to the base.
        return base.WakeUp(time + 1.0f, 1.0f);
    }

    public IEnumerator PowerAttack(Transform target)
    {
        animator.SetInteger("Walk", 2);
        animator.SetInteger("Attack", 2);

        Color originalColor = Sword.GetComponent<Renderer>().material.color;
        // The sword tints toward red over 1 second as a warning, and the strike holds until the
        // animator's "Ready" float rises.
        iTween.ColorTo(Sword, new Color(1.0f, 0.28627452f, 0.28627452f, 1.0f), 1.0f);
        JumpSound.Play();

        while (animator.GetFloat("Ready") < 0.05f)
            yield return null;
        PowerSound.Play();
        animator.SetInteger("Attack", 0);
        iTween.Stop(Sword);
        iTween.ColorTo(Sword, originalColor, 0.5f);
        // The strike weapon is spawned at ground height, under attack[1]'s origin, and turned to
        // face the target by yaw alone.
        Vector3 weaponPosition = attack[1].origin.position;
        weaponPosition.y = 0;
        var weapon = Instantiate(attack[1].weapon, weaponPosition, Quaternion.identity);
        weapon.transform.LookAt(target);
        var euler = weapon.transform.localRotation.eulerAngles;
        euler.x = 0;
        euler.z = 0;
        weapon.transform.localRotation = Quaternion.Euler(euler);
        // Flat direction to the target at the moment of release; the hit test compares it with a
        // later direction.
        var dir = target.position - transform.position;
        dir.y = 0;
        dir.Normalize();

        yield return new WaitForSeconds(0.3f);

        // After 0.3 plus 0.2 seconds the player is hit only if the target's flat bearing has
        // turned less than 17.5 degrees around the archer. A target that stands still gives 0
        // degrees and is hit; one that circles 20 degrees away is missed.
        this.DelayAction(0.2f, delegate ()
        {
            var dir2 = target.position - transform.position;
            dir2.y = 0;
            dir2.Normalize();
            if (Vector3.Angle(dir, dir2) < 17.5f)
            {
                Player.Instance.OnHit(weapon, null);
            }
        });
    }

    public override IEnumerator Attack(Transform target, int type = 1)
    {
        if (type == 2)
        {
            yield return PowerAttack(target);
            yield break;
        }
        Target = target;
        attacking = true;
        Arrow.SetActive(false);
        animator.SetBool("Bow", true);
        animator.SetInteger("Attack", 1);

        // The arrow model appears when "ArrowReady" rises, and the volley is released when "Ready"
        // rises.
        while (animator.GetFloat("ArrowReady") < 0.05f)
            yield return null;
        Arrow.SetActive(true);

        while (animator.GetFloat("Ready") < 0.05f)
            yield return null;
        animator.SetBool("Bow", false);
        animator.SetInteger("Attack", 0);

        // Type 1 uses attack[0].
        AttackScript attackScript = attack[type - 1];

        Vector3 dir = target.position - attackScript.origin.position;
        dir.Normalize();
        // Cross(dir, up) is a flat vector at a right angle to the aim, so the side shots sit about
        // 5.7 degrees (atan 0.1) either side of it, with their height taken from the centre shot.
        // For dir (0,0,1) the offsets are (±0.1,0,1) before normalising.
        Vector3 left = (dir - Vector3.Cross(dir, Vector3.up) * 0.1f).normalized;
        left.y = dir.y;
        Vector3 right = (dir + Vector3.Cross(dir, Vector3.up) * 0.1f).normalized;
        right.y = dir.y;

        attackScript.Do(attackScript.origin.position + dir);
        // canShoot is set true before the second and third Do calls, so all three shots leave in
        // the same frame.
        attackScript.canShoot = true;
        attackScript.Do(attackScript.origin.position + left);
        attackScript.canShoot = true;
        attackScript.Do(attackScript.origin.position + right);

        Arrow.SetActive(false);

        // Attacking stays true until "Ready" falls back below 0.05, and then 0.5 seconds of
        // recovery follow.
        while (animator.GetFloat("Ready") >= 0.05f)
            yield return null;
        attacking = false;
        yield return new WaitForSeconds(0.5f);
    }

    public override IEnumerator Stand()
    {
        // "Sit" is 0 when standing and 1 when sitting; a call for the current pose returns at once
        // with no wait.
        if (animator.GetInteger("Sit") == 0)
            yield break;
        animator.SetInteger("Sit", 0);
        yield return new WaitForSeconds(0.1f);
    }

    public override IEnumerator Sit()
    {
        if (animator.GetInteger("Sit") == 1)
            yield break;
        animator.SetInteger("Sit", 1);
        yield return new WaitForSeconds(0.1f);
    }

    public void LateUpdate()
    {
        if (Freeze.On)
            return;
        if (!Target || dest.dead)
            return;
        float w = animator.GetFloat("Aiming");

        // "Aiming" scales the correction, so at w 0.5 the bow hand turns half of the measured
        // angle.
        if (w > 0)
        {
            Vector3 tDir = Target.position - BowHand.transform.position;
            var dir = BowHand.transform.forward;
            float angle = Vector3.Angle(tDir, dir);

            // Vector3.Angle has no sign, so the sign comes from comparing the heights of the
            // vector to the target and of the hand's forward.
            if (tDir.y < dir.y)
                angle = -angle;

            BowHand.transform.Rotate(0, -angle * w, 0, Space.Self);

            tDir = Target.position - ArrowHand.transform.position;
            dir = -ArrowHand.transform.right;
            angle = Vector3.Angle(tDir, -ArrowHand.transform.right);

            if (tDir.y < dir.y)
                angle = -angle;
            var originalRot = ArrowHand.localRotation;
            // The arrow hand faces the target, turned 90 degrees on y, then blended from its
            // animated rotation by w.
            ArrowHand.transform.LookAt(Target, -ArrowHand.transform.up);
            ArrowHand.transform.Rotate(0, 90, 0);
            ArrowHand.localRotation = Quaternion.Lerp(originalRot, ArrowHand.localRotation, w);           
        }
    }

    void UNetVersion()
    { }

    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        bool dirty = base.OnSerialize(writer, forceAll);
        return dirty;
    }

    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
        base.OnDeserialize(reader, initialState);
    }
}
