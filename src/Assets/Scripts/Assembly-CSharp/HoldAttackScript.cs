/*
 * Turns a press-and-hold input into shots from a list of attacks, using a clip of ammo that is
 * refilled through the player. Callers call Hold on every frame the input is down and Release when
 * it ends. Hold updates the flags and timestamps, raises OnFirstHold or OnHold, then calls
 * HoldHandle, which subclasses override to decide what to fire. Rounds are spent through
 * TakeAmmoReload, which falls back to Reload and so to Player.Instance.TryReload. Cooldown
 * progress is measured from the first attack's lastShoot.
 */
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// Hold event and repeated attack on the hold event from a list of attacks
/// </summary>
public class HoldAttackScript : MonoBehaviour
{
    public AttackScript[] Attacks;
    [FormerlySerializedAs("cooldown")]
    public float fireRate;
    /// <summary>
    /// Seconds after the first attack's last shot before CanShoot returns true, read through
    /// Cooldown and CooldownPrecent.
    /// </summary>
    public float attackCooldown;

    /// <summary>
    /// Index of the attack picked on the previous timed HoldHandle call; subclasses also use it as
    /// a round-robin cursor into Attacks.
    /// </summary>
    protected int lastIndex = 0;

    protected bool hold;


    /// <summary>
    /// True only for the Hold call that starts a hold.
    /// </summary>
    protected bool firstHold;
    protected float startHold, endHold;

    public System.Action OnHold = () => { };
    public System.Action OnFirstHold = () => { };
    public System.Action OnRelease = () => { };
    public System.Action OnShot = () => { };

    /// <summary>
    /// Seconds from the start of the current hold to its latest Hold call. The setter moves
    /// startHold so the difference equals the value given.
    /// </summary>
    public virtual float HoldTime
    {
        get { return endHold - startHold; }
        set { startHold = endHold - value; }
    }

    public bool IsHolding
    {
        get
        {
            return hold;
        }
    }

    public virtual bool IsShooting()
    {
        return hold;
    }

    public virtual float Cooldown()
    {
        return attackCooldown;
    }


    public virtual bool CanShoot()
    {
        return (CooldownPrecent() >= 1f);
    }

    public virtual float CooldownPrecent()
    {
        // Example: with a 2-second cooldown and a last shot 0.5 seconds ago this gives 0.25;
        // anything 2 or more seconds old clamps to 1.
        return Mathf.Clamp((Time.time - Attacks[0].lastShoot) / Cooldown(), 0f, 1f);
    }

    public int Ammo;
    public int ClipSize;

    protected FireScreenEffect screenEffect;

    public virtual void Awake()
    {
        screenEffect = GetComponent<FireScreenEffect>();

        Ammo = 0;
    }

    /// <summary>
    /// While GameManager.Tracked() is false, pushes the first attack's lastShoot forward by the
    /// frame time, so the cooldown makes no progress during those frames.
    /// </summary>
    public void Update()
    {
        bool tracked = GameManager.Tracked();

        if (!tracked && CooldownPrecent() < 1 && Attacks.Length > 0)
        {
            Attacks[0].lastShoot += Time.deltaTime;
        }
    }

    public virtual bool FirstHold()
    {
        return firstHold;
    }

    // When holding, this method is called
    public virtual void Hold()
    {
        Hold(null, transform.forward * 70000);
    }
    public virtual void Hold(Transform target)
    {
        Hold(target, target.position);
    }

    public virtual void Hold(Transform target, Vector3 point)
    {

        // firstHold is worked out before hold is set, so it is true only when the previous call,
        // or a Reset, left hold false.
        firstHold = !hold;
        hold = true;
        // endHold advances on every call but startHold only on the first, so HoldTime grows over
        // the course of the hold.
        endHold = Time.time;


        if (firstHold)
        {
            startHold = Time.time;
            OnFirstHold();
        } else
            OnHold();

        HoldHandle(target, point);
    }

    public virtual bool TakeAmmo()
    {
        if (Ammo > 0)
        {
            Ammo--;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Takes one round. On an empty clip it tries a single Reload and takes from the refilled clip,
    /// and it returns false if the player cannot reload.
    /// </summary>
    public virtual bool TakeAmmoReload()
    {
        if (!TakeAmmo())
        {
            if (Reload ())
                return TakeAmmo();

            return false;
        }
        else
            return true;
    }

    /// <summary>
    /// Refills the clip to ClipSize only when Player.Instance.TryReload succeeds; subclasses wrap
    /// this method to add a reload delay.
    /// </summary>
    public virtual bool Reload()
    {
        if (Player.Instance.TryReload())
        {
            RefillAmmo();
            return true;
        }
        else
            return false;
    }

    public virtual void RefillAmmo ()
    {
        Ammo = ClipSize;
    }


    // When holding, this method is called
    public virtual void HoldHandle(Transform target, Vector3 point)
    {
        bool firstDo = false;

        // With fireRate at zero, every ready attack fires in the same call and each takes one
        // round. Crosshair OnFire runs only before the first shot, so all attacks share the target
        // and point it may adjust by ref.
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

                    OnShot();

                    atk.Do(target, point);
                    }
                    
            }
        }
        else
        {
            // Picks the attack from how many fireRate intervals the hold has lasted. Example:
            // fireRate 0.1, HoldTime 0.35 and three attacks give 3 % 3 = 0. It fires only when
            // this index differs from the last one seen, which allows at most one shot per
            // interval.
            int currentIndex = (int)(HoldTime / fireRate) % Attacks.Length;
            if (Attacks.Length == 1)
                currentIndex = 0;

            // A single attack always has index 0, so the change test is bypassed and it fires on
            // every call that its canShoot and the ammo allow.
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

                    OnShot();

                    atk.Do(target, point);
                }
            }

            lastIndex = currentIndex;
        }

    }

    /// <summary>
    /// Clearing hold makes the next Hold call count as a first hold again.
    /// </summary>
    public virtual void Reset()
    {
        hold = false;
        firstHold = false;
    }

    /// <summary>
    /// Reset runs before OnRelease and ReleaseHandle, so both already see hold as false.
    /// </summary>
    public virtual void Release()
    {
        Reset();

        OnRelease();
        ReleaseHandle();
    }

    // Release was called, use Do
    public virtual void Release(Transform target)
    {
        Reset();

        OnRelease();

        ReleaseHandle(target);
    }

    public virtual void Release(Vector3 target)
    {
        Reset();

        OnRelease();
        ReleaseHandle(target);
    }

    /// <summary>
    /// Release was called, use Do
    /// </summary>
    public virtual void ReleaseHandle() // base relese
    {
        Reset();
    }
    public virtual void ReleaseHandle(Transform target)
    {
        Reset();
    }

    public virtual void ReleaseHandle(Vector3 target)
    {
        Reset();
    }

}
