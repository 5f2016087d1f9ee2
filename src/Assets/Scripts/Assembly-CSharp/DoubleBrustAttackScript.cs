/*
 * Fires projectiles in pairs. Each interval, the attack at lastIndex in Attacks and the attack at
 * the same index in Attacks2 both shoot, each taking a round, at a point 7000 units straight ahead
 * of the player. Update keeps firing while the button is held or the clip is partly used, and
 * reloads after a ReloadTime delay. HoldHandle is empty, so the incoming target is ignored and the
 * aim is always forward.
 */
using UnityEngine;

/// <summary>
/// Create two projectiles
/// </summary>
public class DoubleBrustAttackScript : HoldAttackScript
{
    private float delay;
    private bool first = true;
    private float lastAttack = -10000;

    public float ReloadTime = .5f;
    /// <summary>
    /// Read with lastIndex, which wraps by Attacks.Length, so this array needs at least as many
    /// entries as Attacks.
    /// </summary>
    public AttackScript[] Attacks2;



    public void Awake()
    {
        base.Awake();

        GameManager.OnStageStart += () =>
        {
            // A partly used clip is emptied at stage start so the burst does not carry over. An
            // empty clip lets the next Reload skip its delay.
            if (Ammo > 0 && Ammo < ClipSize)
                Ammo = 0;

            if (Ammo == 0)
                first = true;
        };
    }

    public override void HoldHandle(Transform target, Vector3 point)
    {
        
    }

    /// <summary>
    /// Because this returns ReloadTime instead of attackCooldown, CooldownPrecent here measures
    /// progress through the reload delay.
    /// </summary>
    public override float Cooldown()
    {
        return ReloadTime;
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

        // Moving lastAttack back lets the first shot of a hold fire in the same frame.
        if (firstHold) lastAttack = Time.time - fireRate - 0.001f;

        if (hold || (Ammo > 0 && Ammo < ClipSize))
        {
            if (delay > 0)
                return;

            endHold = Time.time;

            Vector3 point = Player.Instance.transform.position + Player.Instance.transform.forward * 7000;

            // With fireRate at zero, every attack in Attacks fires at once; Attacks2 is not used
            // in this branch.
            if (fireRate == 0)
            {
                for (int i = 0; i < Attacks.Length; i++)
                {
                    AttackScript atk = Attacks[i];
                    if (atk.canShoot && TakeAmmoReload())
                    {
                        if (screenEffect)
                            screenEffect.OnFire();

                        atk.Do(null, point);
                    }
                }
            }
            else if (Time.time - lastAttack >= fireRate)
            {
                lastAttack += fireRate;
                AttackScript atk = Attacks[lastIndex];
                if (atk.canShoot && TakeAmmoReload())
                {
                    if (screenEffect)
                        screenEffect.OnFire();

                    atk.Do(null, point);
                }

                // The second shot is tried even if the first did not fire, and each one takes its
                // own round.
                atk = Attacks2[lastIndex];
                if (atk.canShoot && TakeAmmoReload())
                {
                    if (screenEffect)
                        screenEffect.OnFire();

                    atk.Do(null, point);
                }

                // lastIndex advances whether or not either shot fired.
                lastIndex = (lastIndex + 1) % Attacks.Length;
            }

            if (Ammo == 0)
                Reload();
        }
    }
}
