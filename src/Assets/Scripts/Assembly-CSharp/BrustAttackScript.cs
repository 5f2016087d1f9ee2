/*
 * Fires a burst that keeps going until the clip is empty. It takes one attack per fireRate
 * interval, in round-robin order, and waits out a cooldown delay before each reload except the
 * first. HoldHandle only records the target; the shooting runs in Update, which keeps firing while
 * the button is held or while the clip is partly used. When the next attack in line is a
 * MissleAttackScript at index 0, it fires only if the crosshair points at an Enemy, and the later
 * attacks of that round reuse the same enemy.
 */
using UnityEngine;

public class BrustAttackScript : HoldAttackScript
{
    private float delay;
    private Destroyable firstEnemy;
    private Transform lastTarget;
    private bool first = true;
    private float lastAttack = -10000;


    public void Awake()
    {
        base.Awake();
        // At stage start a partly used clip is emptied, so a burst does not carry over into the
        // next stage. An empty clip also marks the next Reload as the first one, which skips the
        // delay.
        GameManager.OnStageStart += () =>
        {
            if (Ammo > 0 && Ammo < ClipSize)
                Ammo = 0;

            if (Ammo == 0)
                first = true;
        };

    }


    public override void HoldHandle(Transform target, Vector3 point)
    {
        lastTarget = target;
    }

    public override float CooldownPrecent()
    {
        return 1 - Mathf.Clamp(delay / Cooldown(), 0f, 1f);
    }

    /// <summary>
    /// Every reload except one marked first sets delay to the full Cooldown, and CooldownPrecent
    /// reports progress against that delay.
    /// </summary>
    public override bool Reload()
    {
        if (!first)
            delay = Cooldown();

        first = false;

        return base.Reload();
    }

    // Update is called once per frame
    public void Update()
    {

        if (delay > 0)
            delay -= Time.deltaTime;

        if (GameManager.State != GameState.Battle)
        {
            hold = false;
            return;
        }


        // Moving lastAttack back by just over one interval makes the first shot of a hold fire in
        // this same frame.
        if (firstHold) lastAttack = Time.time - fireRate - 0.001f;

        // A partly used clip keeps the burst firing even after the button is released.
        if (hold || (Ammo > 0 && Ammo < ClipSize))
        {
            if (delay > 0)
                return;

            endHold = Time.time;

            bool firstDo = false;

            Vector3 point = Crosshair.DefaultPoint;

            if (fireRate == 0)
            {
                for (int i = 0; i < Attacks.Length; i++)
                {
                    AttackScript atk = Attacks[i];
                    if (atk.canShoot && TakeAmmoReload())
                    {
                        // lastIndex is not changed in this loop, so OnFire runs at most once per
                        // frame, and only when lastIndex is even.
                        if (!firstDo && lastIndex % 2 == 0)
                        {
                            Player.Instance.crosshair.OnFire(ref lastTarget, ref point);
                            firstDo = true;
                        }
                        if (screenEffect)
                            screenEffect.OnFire();

                        OnShot();

                        atk.Do(null, point);
                    }
                }
            }
            else if (Time.time - lastAttack >= fireRate)
            {
                // lastAttack advances by a fixed step rather than jumping to the current time,
                // which keeps the spacing steady; this branch fires at most one shot per frame.
                lastAttack += fireRate;
                AttackScript atk = Attacks[lastIndex];
                if (atk is MissleAttackScript && lastIndex == 0) // only for missile
                {
                    //keep first enemy
                    firstEnemy = null;
                    // With no Enemy under the crosshair the missile round is skipped. An empty
                    // clip is reloaded before returning, because the reload at the end is not
                    // reached.
                    if (Crosshair.TargetEnemy == null || !(Crosshair.TargetEnemy is Enemy))
                    {
                        if (Ammo == 0)
                            Reload();

                        return;
                    }
                }

                // Attacks after the first reuse the enemy picked by the first and overwrite
                // whatever the crosshair chose.
                if (lastIndex > 0)
                    Crosshair.TargetEnemy = firstEnemy; // don't update the target

                if (atk.canShoot && TakeAmmoReload())
                {
                    if (!firstDo && lastIndex % 2 == 0)
                    {
                        Player.Instance.crosshair.OnFire(ref lastTarget, ref point);
                        firstDo = true;
                    }
                    if (screenEffect)
                        screenEffect.OnFire();

                    OnShot();

                    atk.Do(null, point);

                    if (Crosshair.TargetEnemy != null && lastIndex == 0) // only for missile
                        firstEnemy = Crosshair.TargetEnemy;

                    if (lastIndex == Attacks.Length - 1)
                        firstEnemy = null;

                    // lastIndex advances only after a successful shot, so a failed attack is
                    // retried at the next interval.
                    lastIndex = (lastIndex + 1) % Attacks.Length;
                }
            }

            if (Ammo == 0)
                Reload();
        }
    }
}
