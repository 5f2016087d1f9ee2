/*
 * Fires in bursts of BrustSize shots, cycling through the attacks at fireRate, and slowly recovers
 * ammo while not shooting. Update drives everything. It counts down the reload delay, turns
 * recovered fractions into whole rounds, and fires every elapsed interval while the button is held
 * or a burst is unfinished. An empty clip calls Reload, which starts a Cooldown delay unless the
 * reload is marked first. HoldHandle only records the target.
 */
using UnityEngine;

public class BrustCooldownAttackScript : HoldAttackScript
{
    private float delay;
    /// <summary>
    /// Holds fractional rounds gained while idle; only whole units are moved into Ammo, and the
    /// remainder is kept.
    /// </summary>
    float recoverAmmo;
    /// <summary>
    /// Position within the current burst, wrapping to 0 after BrustSize shots. Any value from 1 to
    /// BrustSize-1 keeps Update firing without hold.
    /// </summary>
    int brustIndex;
    Transform lastTarget;
    private bool first = true;
    private bool shooting;
    private float lastAttack = -10000;

    public bool forwardAiming;
    public float AmmoRecoverPerSecond = 2;
    public int BrustSize = 8;

    public void Awake()
    {
        base.Awake();
        GameManager.OnStageStart += () =>
        {
            brustIndex = 0;

            if (Ammo == 0)
                first = true;
        };
    }

    public bool IsReloading
    {
        get
        {
            return delay > 0;
        }
    }

    public override bool IsShooting ()
    {
        return shooting;
    }

    public override void HoldHandle(Transform target, Vector3 point)
    {
        lastTarget = target;
    }

    public override float CooldownPrecent()
    {
        return 1 - Mathf.Clamp(delay / Cooldown(), 0f, 1f);
    }

    public override bool Reload()
    {
        if (!first)
            delay = Cooldown();

        first = false;
        brustIndex = 0;

        return base.Reload();
    }

    // Update is called once per frame
    public void Update()
    {
        shooting = false;
        if (delay > 0)
        {
            delay -= Time.deltaTime;
            // If the delay ends while the button is still held, the next shot is treated as a
            // first hold so it fires at once. Every other frame during the delay, and the frame
            // where it ends without hold, does nothing more.
            if (delay <= 0 && hold)
                firstHold = true;
            else
                return;
        }

        if (recoverAmmo >= 1f)
        {
            // Example: recoverAmmo of 2.7 adds 2 rounds, capped at ClipSize, and leaves 0.7 for
            // later.
            int ammo = (int)recoverAmmo;
            Ammo = Mathf.Min(ClipSize, Ammo + ammo);
            recoverAmmo -= ammo;
        }

        if (GameManager.State != GameState.Battle)
        {
            hold = false;
            return;
        }


        if (firstHold) lastAttack = Time.time - fireRate - 0.001f;

        if (hold || (brustIndex > 0 && brustIndex < BrustSize))
        {
            endHold = Time.time;

            shooting = true;

            bool firstDo = false;

            Vector3 target = Crosshair.DefaultPoint;

            // Fires once for each elapsed interval, so a long frame can fire several shots.
            // lastAttack moves in fixed steps so that this count stays exact.
            while (Time.time - lastAttack >= fireRate)
            {
                lastAttack += fireRate;
                AttackScript atk = Attacks[lastIndex];
                if (atk.canShoot && TakeAmmoReload())
                {
                    if (!firstDo && lastIndex % 2 == 0)
                    {
                        Player.Instance.crosshair.OnFire(ref lastTarget, ref target);
                        firstDo = true;
                    }
                    if (screenEffect)
                        screenEffect.OnFire();

                    OnShot();

                    // forwardAiming keeps each barrel's shot parallel. The aim point is shifted by
                    // this barrel's offset from the average origin of all attacks, instead of
                    // every barrel converging on one point. Example: origins at x -1 and +1
                    // average to 0, so the left barrel aims 1 unit left of target.
                    if (forwardAiming)
                    {
                        int count = 0;
                        Vector3 pos = Vector3.zero;
                        foreach (AttackScript attack in Attacks)
                        {
                            if (attack && attack.origin)
                            {
                                pos += attack.origin.position;
                                count++;
                            }
                        }

                        pos /= count;

                        atk.Do(null, atk.origin.position + (target - pos));
                    } else
                        atk.Do(null, target);
                }


                // Both counters advance whether or not the attack fired.
                lastIndex = (lastIndex + 1) % Attacks.Length;
                brustIndex = (brustIndex + 1) % BrustSize;
                
                if (Ammo == 0)
                {
                    Reload();
                    break;
                }

                // With fireRate at zero or below, the loop condition would never become false, so
                // this break limits it to one shot per frame.
                if (fireRate <= 0)
                    break;
            }

            if (Ammo == 0)
                Reload();
        }
        else
        {
            // Ammo recovers only in battle frames with no hold and no unfinished burst.
            recoverAmmo += Time.deltaTime * AmmoRecoverPerSecond;
        }
    }
}
