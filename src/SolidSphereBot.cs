/*
 * Switches a creature between a physics-driven ball state and an AI-driven bot state. Hits, throws
 * and collisions with anything off the Ground layer call TurnToBall. Update calls TurnToBot once
 * the ball is nearly still, not flagged as thrown, within 5 degrees of its start rotation and
 * between heights 0 and 1. isThrown is set by hits and throws and cleared only by touching Ground,
 * so a ball in flight cannot wake. Each hit sets the rigidbody drag from DragPerHits in order.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

public class SolidSphereBot : Creature, IThrowable
{
    /// <summary>
    /// Captured in Start; Update eases the ball back toward it and uses it as the upright test for
    /// waking.
    /// </summary>
    Quaternion originalRotation;
    /// <summary>
    /// Indexed by hit count: the first hit uses element 0, the second element 1. Once hits exceed
    /// the length, the drag keeps its last value. Being picked up uses the last element.
    /// </summary>
    public float[] DragPerHits;
    public float         AwakeAnimationTime = 2;

    /// <summary>
    /// Set by Hit and GotThrown and cleared by a Ground collision; while set, Update will not turn
    /// the ball back into a bot.
    /// </summary>
    private bool       isThrown;
    /// <summary>
    /// Starts true, so the creature begins as a ball.
    /// </summary>
    public bool        isBallState = true;
    private float      Rotate;
    private Rigidbody  rigidy;
    /// <summary>
    /// Hits taken so far; used as the DragPerHits index.
    /// </summary>
    private int		   hitCounter;

    // Use this for initialization
    public override void Start()
    {
        base.Start();
        rigidy = GetComponent<Rigidbody>();
        originalRotation = transform.localRotation;
        // Physics must be live so hits and throws can move the ball.
        rigidy.isKinematic = false;
    }

    public override IEnumerator LookAt(Transform target)
    {
        while (target != null)
        {
            var pos = transform.position;
            var dPos = target.position;
            // Flattening the target height keeps the turn to yaw only, so the body does not tilt.
            dPos.y = pos.y;
            var rot = Quaternion.LookRotation(dPos - pos);
            transform.rotation = Quaternion.Slerp(transform.rotation, rot, Time.deltaTime * RotateSpeed);
            yield return 0;
        }
    }

    public override IEnumerator Attack(Transform target, int type = 1)
    {
        // Marks a BilliardEnemy dest as Opened before the base attack; for any other dest type the
        // cast gives null and only the base attack runs.
        var enemy = dest as BilliardEnemy;
        if (enemy) enemy.Opened = true;
        return base.Attack(target, type);
    }

    public override IEnumerator Move(Vector3 target, bool local = false, bool stop = true)
    {
        var time = move.MoveTime(target, local);
        iTween.MoveTo(gameObject, iTween.Hash(
                            "islocal", local,
                            "time", time,
                            "position", target,
                            "easetype", iTween.EaseType.easeInOutQuad));
        // Shares the position tween's time and easing, so Rotate sweeps exactly 0 to 360 degrees
        // as the move ends.
        iTween.ValueTo(
            gameObject,
            iTween.Hash("time", time, "easetype", iTween.EaseType.easeInOutQuad, "from", 0f, "to", 360f, "onupdate", "onRotate"));
        yield return ai.Wait(time);
    }

    void onRotate(float rot)
    {
        Rotate = rot;
    }

    public void TurnToBall()
    {
        if (!isBallState)
        {
            // Clears leftover motion before physics takes over. The state guard makes repeated
            // calls while already a ball do nothing.
            rigidy.velocity = Vector3.zero;
            ai.enabled = false;
            isBallState = true;
            animator.SetInteger("Wake", 0);
            animator.SetInteger("Sleep", 1);
            // With root motion off, the rigidbody moves the object rather than the animation.
            animator.applyRootMotion = false;
        }
    }

    public void TurnToBot()
    {
        if (isBallState)
        {
            // Turns the AI back on and hands movement to root motion; does nothing if already a
            // bot.
            isBallState = false;
            ai.enabled = true;
            animator.SetInteger("Wake", 1);
            animator.SetInteger("Sleep", 0);
            animator.applyRootMotion = true;
        }
    }

    public IEnumerator Roll(Vector3 target, bool local = false)
    {
        var time = move.MoveTime(target, local);
        // Runs until the object is gone or the ball state ends, adding 360/time degrees per
        // second; with a move time of 2 s, Rotate grows 180 degrees each second.
        while (gameObject)
        {
            if (!isBallState)
                break;
            Rotate += Time.deltaTime * 360 / time;
            yield return 0;
        }
    }

    public void Update()
    {
        // Falling below y = -10 kills the creature through dest.
        if (transform.position.y < -10)
        {
            dest.Kill();
        }
        if (isBallState)
        {
            // Once it is slow and not thrown, it either wakes if upright and at rest height, or is
            // eased upright each frame until the angle test passes.
            if (rigidy.velocity.magnitude < 0.1f && !isThrown)
                if (Quaternion.Angle(transform.localRotation, originalRotation) < 5f
                    && transform.position.y > 0 && transform.position.y < 1)
                {
                    TurnToBot();
                }
                else
                    transform.rotation = Quaternion.Slerp(transform.rotation, originalRotation, Time.deltaTime * 5f);
        }
    }

    
    public override IEnumerator Hit(Vector3 position, float damage)
    {        
        DebugEx.Log(this, "Got HIt");
        TurnToBall();
        // The counter keeps rising past the array end, so later hits leave the last drag in place.
        if (hitCounter < DragPerHits.Length)
            rigidy.drag = DragPerHits[hitCounter];
        hitCounter++;
    
        // Blocks waking until the ball lands on Ground.
        isThrown = true;
        return HitTrigger(position, damage, 5);
    }
    
    public override IEnumerator WakeUp(float time, float colliderTime = 0)
    {
        foreach (var r in renderers)
        {
            r.enabled = true;
        }
        if (OnWakeUp != null)
        {
            // Reset so handlers start from zero; they may raise it through ref, and the coroutine
            // waits that long before waking.
            colliderTime = 0;
            OnWakeUp(ref colliderTime);
            yield return ai.Wait(colliderTime);
            colliderTime = 0;
        }
        TurnToBot();
        
    
            
        WokeUp     = true;
        dest.enabled = true;
    }

    public virtual void OnCollisionEnter(Collision collision)
    {
        // A Ground hit only clears isThrown; any other collision knocks a bot into ball state.
        bool ground = collision.gameObject.layer == LayerMask.NameToLayer("Ground");
        if (ground)
        {
            isThrown = false;
        }
        else
        {
            TurnToBall();
        }
    }

    public void GotPickedUp()
    {
        animator.SetBool("Gravity", true);
        ai.enabled = false;
        // A held ball takes the last drag value; the length check avoids indexing an empty array.
        if (DragPerHits.Length > 0)
            rigidy.drag = DragPerHits[DragPerHits.Length - 1];

        // Adds a zero-damage Weapon on the Good side that is not destroyed on hit; an existing
        // Weapon is left as it is.
        var weapon = GetComponent<Weapon>();
        if (weapon == null)
        {
            weapon             = gameObject.AddComponent<Weapon>();
            weapon.Damage      = 0;
            weapon.Side        = Side.Good;
            weapon.DestroyOnHit = false;
        }
    }

    public void GotThrown()
    {
        animator.SetBool("Gravity", false);
        isThrown = true;
        // Thrown flag is set first so Update cannot wake the bot before it lands.
        TurnToBall();
    }

    public float GetForceForThrow()
    {
        // Fixed throw force handed to the IThrowable caller.
        return 10000f;
    }

    private void UNetVersion()
    {
    }

    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        var result = false;
        // Returns base.OnSerialize's result; this class writes no state of its own.
        result |= result || base.OnSerialize(writer, forceAll);
        return result;
    }

    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
        base.OnDeserialize(reader, initialState);
    }
}
