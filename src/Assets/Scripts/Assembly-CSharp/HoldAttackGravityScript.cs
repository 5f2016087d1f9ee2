/*
 * Turns on the gravity effect of a WeaponGravity on the same object while the input is held. Every
 * Hold overload routes to the parameterless Hold, which only sets isGravityOn. So the inherited
 * hold bookkeeping, the hold events and HoldHandle are not reached through these calls. Release()
 * only clears isGravityOn. The Release overloads that take a target reset the hold flags and fire
 * OnRelease but leave gravity as it is.
 */
using UnityEngine;

public class HoldAttackGravityScript : HoldAttackScript
{

    WeaponGravity pickupGun;


    /// <summary>
    /// Only looks up the WeaponGravity. The base Awake is not called, so screenEffect is not
    /// fetched and Ammo is not set here.
    /// </summary>
    public override void Awake()
    {
        pickupGun = GetComponent<WeaponGravity>(); ;
    }

    public override void Hold()
    {
        pickupGun.isGravityOn = true;
    }

    public override float Cooldown()
    {
        return 0;
    }

    // Called only on release
    public override void Release()
    {
        pickupGun.isGravityOn = false;
    }

    public override float HoldTime { get { return endHold - startHold; } set { startHold = endHold - value; } }

    /// <summary>
    /// CooldownPrecent is fixed at 0 in this class, so CanShoot always returns false.
    /// </summary>
    public override bool CanShoot()
    {
        return (CooldownPrecent() >= 1f);
    }

    public override float CooldownPrecent()
    {
        return 0;
    }

    public override bool FirstHold()
    {
        return firstHold;
    }

    // When holding, this method is called
    public override void Hold(Transform target)
    {
        Hold();
    }

    public override void Hold(Transform target, Vector3 point)
    {
        Hold();
    }

    /// <summary>
    /// Uses the same attack selection as the base HoldAttackScript.HoldHandle but without OnShot.
    /// It runs only when called directly, since the Hold overloads here do not reach it.
    /// </summary>
    public override void HoldHandle(Transform target, Vector3 point)
    {
        bool firstDo = false;

        if (fireRate == 0)
        {
            for (int i = 0; i < Attacks.Length; i++)
            {
                AttackScript atk = Attacks[i];
                if (atk.canShoot && TakeAmmoReload())
                {
                    if (!firstDo)
                    {
                        Player.Instance.crosshair.OnFire(ref target, ref point);
                        firstDo = true;
                    }
                    if (screenEffect)
                        screenEffect.OnFire();

                    atk.Do(target, point);
                }
            }
        }
        else
        {
            int currentIndex = (int)(HoldTime / fireRate) % Attacks.Length;
            if (Attacks.Length == 1)
                currentIndex = 0;

            if (currentIndex != lastIndex || Attacks.Length == 1)
            {
                int index = currentIndex;


                AttackScript atk = Attacks[index];
                if (atk.canShoot && TakeAmmoReload())
                {
                    if (!firstDo)
                    {
                        Player.Instance.crosshair.OnFire(ref target, ref point);
                        firstDo = true;
                    }
                    if (screenEffect)
                        screenEffect.OnFire();

                    atk.Do(target, point);
                }
            }

            lastIndex = currentIndex;
        }

    }

    public override void Reset()
    {
        hold = false;
        firstHold = false;
    }



    // Release was called, use Do
    public override void Release(Transform target)
    {
        // Reset runs first so OnRelease already sees hold as false; ReleaseHandle then resets the
        // flags again.
        Reset();

        OnRelease();

        ReleaseHandle(target);
    }

    public override void Release(Vector3 target)
    {
        Reset();

        OnRelease();
        ReleaseHandle(target);
    }

    /// <summary>
    /// Release was called, use Do
    /// </summary>
    public override void ReleaseHandle() // base relese
    {
        Reset();
    }
    public override void ReleaseHandle(Transform target)
    {
        Reset();
    }

    public override void ReleaseHandle(Vector3 target)
    {
        Reset();
    }

}
