/*
 * Drives a boss creature that teleports when hit, drops from above when it wakes, and tilts its
 * head and hands toward the player's height. Hit sometimes runs Disappear and then Appear, and it
 * uses _canHit with the AI's canAttack flag to lock out overlapping hits and attacks until the
 * boss is back. _originalScale, cached in Awake, is the size that Disappear shrinks from and
 * Appear grows back to. Networking defers entirely to the Creature base.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

public class GladiatorBoss : Creature
{
    [SerializeField] GameObject _teleportOutEffect;
    [SerializeField] GameObject _teleportInEffect;
    Vector3 _originalScale;
    public Transform Head;
    public Transform LHand;
    public Transform RHand;
    public bool RotateUp;

    private Renderer _renderer;
    private PShadow _shadow;
    private bool _canHit = true;

    public override void Awake()
    {
        // The handler is registered before base.Awake runs, and it freezes the body's physics on
        // death.
        dest.DeathEvent += (w, c) =>
        {
            GetComponent<Rigidbody>().isKinematic = true;
        };
        base.Awake();
        _originalScale = transform.localScale;
        _shadow = GetComponentInChildren<PShadow>();
    }

    public void LateUpdate()
    {
        if (!RotateUp)
            return;
        Vector3 player = Player.Instance.transform.position;
        player.y = transform.position.y;
        // Gets the horizontal distance to the player and builds a point that distance straight
        // ahead of center, raised to the player's height. The angle between forward and that point
        // is the pitch. For example, if the player is 4 ahead and 4 above center, the angle is 45,
        // so the head turns 22.5 and each hand turns 45.
        float distance = Vector3.Distance(player, center.position);
        player = center.position + transform.forward * distance;
        player.y = Player.Instance.transform.position.y;
        // Vector3.Angle is unsigned (0 to 180), so the tilt goes the same way whether the player
        // is above or below.
        float delta = Vector3.Angle(transform.forward, player - center.position);
        Head.Rotate(0, 0, delta / 2);
        LHand.RotateAround(LHand.position, -transform.right, delta);
        RHand.RotateAround(RHand.position, -transform.right, delta);
    }

    public override IEnumerator Hit(Vector3 position, float damage, int type)
    {
        // Hits under 0.1 damage, and any hit while a teleport is in progress, are ignored.
        if (damage < 0.1f || !_canHit)
            yield break;
        GladiatorBossAI gladAI = (GladiatorBossAI) ai;
        gladAI.rigid.AddForce(transform.forward.ZeroY().normalized * 200);
        animator.SetTrigger("Hit");
        // There is a 20% chance of a teleport, and only when the AI allows movement. This branch
        // shows the hit points itself and does not call base.Hit.
        if (Randomer.Chance(20) && gladAI._shouldMove)
        {
            yield return 0;
            dest.ShowHitPoints(damage, position);
            if (!dest.dead)
            {
                StartCoroutine(FlashHit(.1f, 0, .2f));
                yield return new WaitForSeconds(.5f);
                // Re-checked after the wait because another Hit coroutine may have started a
                // teleport during the half second.
                if (!_canHit)
                    yield break;
                _canHit = false;
                gladAI.canAttack = false;
                dest.enabled = false;
                yield return new WaitForSeconds(.2f);
                yield return StartCoroutine(Disappear());
                yield return new WaitForSeconds(1.4f);
                yield return StartCoroutine(Appear());
                dest.enabled = true;
                gladAI.canAttack = true;
            }
            _canHit = true;
        }
        else
            yield return base.Hit(position, damage, type);
    }

    public IEnumerator Disappear()
    {
        Vector3 targetScale = new Vector3(0, 0, 0);
        float percent = 0f;
        GameObject effect = Instantiate(_teleportOutEffect, transform.position, Quaternion.identity);
        effect.transform.parent = transform;
        while (percent < 0.25f)
        {
            // percent*4 maps 0 to 0.25 seconds onto 0 to 1, so the shrink takes a quarter second.
            transform.localScale = Vector3.Lerp(_originalScale, targetScale, percent * 4);
            percent += Time.deltaTime;
            yield return 0;
        }
        // Iterates over a copy of the renderer array.
        Renderer[] renderers = (Renderer[]) this.renderers.Clone();
        foreach (Renderer renderer in renderers)
            renderer.enabled = false;
        _shadow.gameObject.SetActive(false);
    }

    public IEnumerator Appear()
    {
        // Renderers come back on while the scale is still zero from Disappear, and the boss then
        // grows after the effect's 0.35 s lead-in.
        Renderer[] renderers = (Renderer[]) this.renderers.Clone();
        foreach (Renderer renderer in renderers)
            renderer.enabled = true;
        Vector3 startScale = new Vector3(0, 0, 0);
        float percent = 0f;
        GameObject effect = Instantiate(_teleportInEffect, transform.position, Quaternion.identity);
        effect.transform.parent = transform;
        yield return new WaitForSeconds(.35f);
        while (percent < 0.25f)
        {
            transform.localScale = Vector3.Lerp(startScale, _originalScale, percent * 4);
            percent += Time.deltaTime;
            yield return 0;
        }
        _shadow.gameObject.SetActive(true);
    }

    public override IEnumerator WakeUp(float time, float colliderTime = 0f)
    {
        dest.enabled = false;
        Renderer[] renderers = (Renderer[]) this.renderers.Clone();
        foreach (Renderer renderer in renderers)
            renderer.enabled = true;

        // If a handler exists, the passed-in colliderTime is discarded; the handler sets it
        // through ref, starting from 0.
        if (OnWakeUp != null)
        {
            colliderTime = 0;
            OnWakeUp.Invoke(ref colliderTime);
        }
        // The boss starts 2.5 above its spot and lands 0.9 above it.
        Vector3 targetPosition = transform.localPosition + new Vector3(0, 0.9f, 0);
        Vector3 fallPosition = transform.localPosition + new Vector3(0, 2.5f, 0);
        transform.localPosition = fallPosition;
        if (wakeAnimations > 0)
        {
            // Range's upper bound is exclusive, so this picks 1..wakeAnimations. The value is
            // reset to 0 on the next frame so it acts like a trigger.
            animator.SetInteger("Wake", UnityEngine.Random.Range(1, wakeAnimations + 1));
            yield return 0;
            animator.SetInteger("Wake", 0);
        }
        // Damage stays off for 2 seconds beyond the handler's time, for example 3 s if the handler
        // sets 1.
        colliderTime += 2f;
        Extender.DelayAction(this, colliderTime, () =>
        {
            dest.enabled = true;
            WokeUp = true;
        });
        yield return ai.While(ai.Wait(1) ,FallDown(fallPosition, targetPosition));
    }

    public IEnumerator FallDown(Vector3 frm, Vector3 target)
    {
        float percent = 0f;
        while (percent < 1)
        {
            // Linear over one second; it snaps to target because the last frame's percent stays
            // below 1.
            transform.localPosition = frm * (1-percent) + target * percent;
            percent += Time.deltaTime;
            yield return 0;
        }
        transform.localPosition = target;
    }

    #region Unet

    private void UNetVersion()
    {
    }

    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        bool wrote = false;
        // Returns whatever the base reports, since wrote starts false.
        wrote = wrote || base.OnSerialize(writer, forceAll);

        return wrote;
    }

    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
        base.OnDeserialize(reader, initialState);
    }

    #endregion
}
