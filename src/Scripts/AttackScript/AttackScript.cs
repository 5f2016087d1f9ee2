using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

/// <summary>
/// Attack script. Used to create a new specific attached to and owned by the requesting object
/// to exist. This script should be present on all main weapons and abilities owned by objects
/// so they are able to be fired/triggered.
/// </summary>
public partial class AttackScript : MonoBehaviour
{
    /// <summary>
    /// The type of the attack. If Attack1 is requested,
    /// the code will only fire if Player.Attack1 is triggered.
    /// </summary>
    public AttackType type;
    /// <summary>
    /// this is the point in which bullets/projectiles will originate from when fired
    /// </summary>
    public Transform origin;
    /// <summary>
    /// reference to the desired bullet/projectile
    /// </summary>
    public Weapon weapon;
    /// <summary>
    /// true if the gun can fire again. not synchronized and calculated
    /// used to make indicator for players with low fire rates
    /// use Cooldown for synched float time based on random range between original cool down and max cool down.
    /// both values are used together to determine gun feel.
    /// </summary>
    [HideInInspector]
    public bool canShoot { get { return CanShoot(); } set { if (value) lastShoot = -(Cooldown+1); else lastShoot = Time.time; } }
    /// <summary>
    /// this is the time it takes before the gun can fire again after firing, may be altered by other code.
    /// </summary>
    public float Cooldown = 1f;
    /// <summary>
    /// Found in Awake and copied onto every created weapon. It stays null when no Owner is on this
    /// object or its parents.
    /// </summary>
    protected Owner owner;
    /// <summary>
    /// Keeps values saved under the name Cooldown loading into this field.
    /// </summary>
    [FormerlySerializedAs("Cooldown")]
    public float MaxCooldown = 1f;
    /// <summary>
    /// Lower bound of each random cooldown draw. MaxCooldown is the upper bound.
    /// </summary>
    float originalCooldown;
    /// <summary>
    /// The last fire time.
    /// </summary>
    public float lastShoot = -100;
    public void Awake()
    {
        // Falls back to this transform so bullets always have a spawn point.
        if (origin == null)
            origin = transform;
        // Must run before the first Do, which draws Cooldown between this and MaxCooldown.
        originalCooldown = Cooldown;
        owner = GetComponentInParent<Owner>();
    }

    /// <summary>
    /// attack/fire based on current known position.
    /// </summary>
    /// <returns>unknown</returns>
    public IEnumerator Attack()
    {
        // Aims at a point far along forward, so the shot direction stays close to forward wherever
        // the origin is. No target transform is passed.
        return Attack(transform.forward * 10000f);
    }

    /// <summary>
    /// attack/fire based on knowns target and position.
    /// </summary>
    /// <param name="target">target object, used for targeting in weapon/bullet</param>
    /// <returns>unknown</returns>
    public IEnumerator Attack(Transform target)
    {
        // target must not be null. Its position is read once here, so a shot delayed by the
        // cooldown goes to where the target was at call time.
        return Attack(target, target.position);
    }
    public void Press(Transform target, Vector3 point)
    {
    }
    /// <summary>
    /// multiplies the cool down times by the multiplier
    /// </summary>
    /// <param name="multiplier">number to multiply the cooldown by</param>
    public void MultiplyCooldown(float multiplier)
    {
        // Only the range is scaled, so the change shows from the next shot. For example, 0.5 to 1
        // with multiplier 2 gives the next draw between 1 and 2.
        MaxCooldown *= multiplier;
        originalCooldown *= multiplier;
    }
    /// <summary>
    /// determins if a new gun shot can be created, this may be overriden to affect other weapons.
    /// true if the time before this call occured is at least the cooldown time.
    /// cooldown time is from a random value selected from original and max.
    /// </summary>
    /// <returns>boolean of the test on if the gun shot can occur</returns>
    public bool CanShoot()
    {
        // Setting canShoot true puts lastShoot at -(Cooldown + 1), so lastShoot + Cooldown is -1
        // and this is true for any Time.time.
        return lastShoot + Cooldown <= Time.time;
    }

    /// <summary>
    /// overridable function to create the weapon and set it to fire
    /// </summary>
    /// <param name="transformTarget">transform attached to target</param>
    /// <param name="target">target location</param>
    public virtual void Do(Transform transformTarget, Vector3 target)
    {
        Do(transformTarget, target, target - origin.position);
    }

    /// <summary>
    /// overridable function to create the weapon and set it to fire
    /// </summary>
    /// <param name="transformTarget">transform attached to target</param>
    /// <param name="target">target location</param>
    /// <param name="direction">weapon orientation</param>
    /// <param name="origin">used to temporarily override the weapon starting location</param>
    public void Do(Transform transformTarget, Vector3 target, Vector3 direction, Vector3 origin)
    {
        // Moves the real origin transform for this one shot and puts it back afterwards. When
        // origin is this object's own transform, the whole object moves.
        var oldOrigin = this.origin.position;
        this.origin.position = origin;
        Do(transformTarget, target, direction);
        this.origin.position = oldOrigin;
    }

    /// <summary>
    /// overridable function to create the weapon and set it to fire
    /// </summary>
    /// <param name="transformTarget">transform attached to target</param>
    /// <param name="target">target location</param>
    /// <param name="direction">weapon orientation</param>
    public virtual void Do(Transform transformTarget, Vector3 target, Vector3 direction)
    {
        // Cooldown gate. Burst subclasses set canShoot true first so every shot in a volley
        // passes.
        if (!canShoot) return;
        lastShoot = Time.time;
        // Random.Range is inclusive for floats, so equal bounds give a fixed fire rate. The new
        // value sets the gap before the next shot.
        Cooldown = UnityEngine.Random.Range(originalCooldown, MaxCooldown);
        var weapon = CreateAndShotBullet(transformTarget, target, direction);
        // Listeners get the weapon only after it has already fired.
        if (shotEvent != null)
            shotEvent.Invoke(this, weapon, transformTarget, target, direction);
    }

    /// <summary>
    /// protected function that instantiates gun shot weapons.
    /// used by other functions to keep code clean and consistant.
    /// </summary>
    /// <param name="transformTarget">target transform to pass to bullet</param>
    /// <param name="target">target vector to pass to bullet</param>
    /// <param name="direction">orientation of weapon</param>
    /// <returns>new weapon</returns>
    protected Weapon CreateAndShotBullet(Transform transformTarget,Vector3 target, Vector3 direction)
    {
        // The spawn faces along direction. A zero direction gives the identity rotation.
        var newWeapon = PoolManager.Create(weapon, origin.position, Quaternion.LookRotation(direction)) as Weapon;
        newWeapon.gameObject.SetActive(true);
        newWeapon.Origin = origin;

        // Gives the projectile the shooter's velocity so it does not lag behind a moving shooter.
        var body = GetComponent<Rigidbody>();
        if (body)
        {

            var rigidBody = newWeapon.GetComponent<Rigidbody>();
            if (rigidBody)
            {
                rigidBody.velocity = body.velocity;
            }
        }
        // Owner may be null here when none was found in Awake.
        newWeapon.gameObject.AddComponent<Owner>().owner = owner;
        // Fired last so the weapon already has its position, velocity and owner.
        newWeapon.Fire(transformTarget, target);
        return newWeapon;
    }
    /// <summary>
    /// used to fire straight ahead after cooldown passes
    /// </summary>
    /// <returns>void</returns>
    public virtual void Do()
    {
        // Aims one unit ahead of this transform, not of origin.
        Do(null, this.transform.position + transform.forward);
    }
    /// <summary>
    /// used to fire in the direction of the target after cooldown passes
    /// </summary>
    /// <param name="target">vector target</param>
    /// <returns>void</returns>
    public virtual void Do(Vector3 target)
    {
        Do(null, target);
    }
    /// <summary>
    /// used to fire in the direction of the target after cooldown passes
    /// </summary>
    /// <param name="target">transform target</param>
    /// <returns>void</returns>
    public virtual void Do(Transform target)
    {
        // target must not be null.
        Do(target, target.position);
    }

    /// <summary>
    /// attack thread. designed to allow for control over when/how/if 
    /// the shot occurs and to what locations.
    /// override to check additional scenario's and determin if fire happens.
    /// </summary>
    /// <param name="target">target transform passed to bullet</param>
    /// <param name="targetPos">target vector passed to bullet</param>
    /// <returns>operation id</returns>
    public virtual IEnumerator Attack(Transform target, Vector3 targetPos)
    {
        // Checks once per frame until the cooldown has passed.
        while (!canShoot)
            yield return 0;

        Do(target, targetPos);
        // Waits the Cooldown that Do has just drawn.
        yield return new WaitForSeconds(Cooldown);
    }
    /// <summary>
    /// function called to control firing with fixed vector location/direction
    /// </summary>
    /// <param name="target">vector target location</param>
    /// <returns>operation id</returns>
    public IEnumerator Attack(Vector3 target)
    {
        return Attack(null, target);
    }

    /// <summary>
    /// Ends on its first step without doing anything.
    /// </summary>
    public IEnumerator DoNothing()
    {
        yield break;
    }

    /// <summary>
    /// enum containing all attack types that may be called to fire.
    /// the player must know the number being passed to attack though.
    /// </summary>
    public enum AttackType
    {
        /// <summary>
        /// Values are 0, 1 and 2 in this order. Reordering changes the number each attack is called
        /// by.
        /// </summary>
        Attack1, Attack2, Attack3
    }
}
