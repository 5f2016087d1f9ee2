/*
 * Moves a rigidbody jeep from point to point around the world origin at distance `radius`, and
 * fires at the nearest ground enemies. Each time `AILoop` finds the jeep within 1 unit of
 * `targetPoint`, it rotates the point 40–60 degrees around the Y axis. It stops doing this after
 * 10 seconds. `LateUpdate` applies steering force, forward thrust and yaw torque toward
 * `targetPoint` every frame. `Comeback` watches the same point and, on arrival, runs the exit: it
 * sends the jeep to a new point, boosts its forces, grids it out and destroys it.
 */
using UnityEngine;
using System.Collections;

public class JeepAI : AI
{
    public float radius = 1;

    Rigidbody _rigidbody;
    public float FowardForce;
    public float TorqueForce;
    public float SteeringForce;
    public float MaxVelocity;
    public override void Awake()
    {
        // Caches the rigidbody before `Start`, which uses it.
        base.Awake();
        _rigidbody = GetComponent<Rigidbody>();
        
    }

    public void Start()
    {
        // Physics must be non-kinematic, or the forces applied in `LateUpdate` would have no
        // effect.
        _rigidbody.isKinematic = false;
        Add(While(AILoop(), KillAll()));
        Add(Comeback());
    }

    public IEnumerator Comeback()
    {
        while (this)
        {
            // Fires the first time it sees the jeep within 1 unit of `targetPoint`, at which point
            // the exit starts.
            if ((targetPoint - transform.position).sqrMagnitude <= 1f)
            {
                // The new point lies 3 units from the world origin, along the direction from the
                // jeep to the point it just reached.
                targetPoint = (targetPoint - transform.position).normalized * 3;
                // Forward and turning forces are multiplied for the exit run. This happens once,
                // because the coroutine ends afterwards.
                FowardForce *= 3;
                TorqueForce *= 2;
                while ((targetPoint - transform.position).sqrMagnitude > 1f)
                {
                    yield return 0;
                }

                yield return creature.StartCoroutine(creature.GridOut(1, true));
                Destroy(gameObject);
                yield break;
            }
            yield return 0;
        }
    }

    public IEnumerator AILoop()
    {
        // The first point is the jeep's direction from the board center, rotated 40 degrees and
        // scaled to `radius`.
        targetPoint = Quaternion.Euler(0, 40, 0) * (transform.position - Board.Current.transform.position).normalized * radius;
        float startTime = Time.time;
        while (gameObject)
        {
            if ((targetPoint - transform.position).sqrMagnitude < 1)
                FindNewPoint();
            if (Time.time - startTime > 10)
            {
                break;
            }
            yield return 0;
        }
    }

    public Enemy GetEnemy()
    {
        var dist = Mathf.Infinity;
        Enemy te = null;
        if (Chapter.Current != null)
            foreach (var enemy in Chapter.Current.Enemies)
            {
                if (enemy && enemy.enabled && !enemy.dead)
                {
                    // Skips enemies below y -0.2 and any enemy that carries a `Weapon` component.
                    if (enemy.transform.position.y > -0.2f)
                        if (!enemy.GetComponent<Weapon>())
                        {
                            var d = (transform.position - enemy.transform.position).sqrMagnitude;
                            if (d < dist)
                            {
                                dist = d;
                                te = enemy;
                            }
                        }
                }
            }
        return te;
    }

    public IEnumerator KillAll()
    {
        // Holds fire for the first 3 seconds.
        yield return Wait(3);
        while (gameObject)
        {
            var enemy = GetEnemy();
            if (enemy != null)
                yield return While(LookAtAttack(enemy), creature.LookAt(enemy.transform));
            yield return Wait(0.1f);
        }
    }

    public IEnumerator LookAtAttack(Enemy target)
    {
        var centr = target.creature.center;
        // At most three passes per target. A pass fires only when the first attack origin's
        // forward, with `ZeroY` applied, is within 20 degrees of the target.
        for (int i = 0; target && target.HP > 0 && i < 3; i++)
        {
            var vector = target.transform.position - creature.attack[0].origin.position;
            var angle = Vector3.Angle(creature.attack[0].origin.forward.ZeroY(), vector.ZeroY());
            if (angle < 20)
            {
                yield return creature.AttackRandom(centr);
            }
            else
                yield return 0;
        }
    }

    void FindNewPoint()
    {
        targetPoint = (Quaternion.Euler(0, Random.Range(40, 60), 0) * targetPoint).normalized * radius;
    }

    public void LateUpdate()
    {
        var direction = (targetPoint - transform.position).normalized;
        // Steering is the gap between the desired velocity, full speed toward the target, and the
        // current velocity. It is flattened and capped at `SteeringForce`.
        var velocityCorrect = direction * MaxVelocity;
        var steering = (velocityCorrect - _rigidbody.velocity);
        steering.y = 0;

        steering = Vector3.ClampMagnitude(steering, SteeringForce);

        _rigidbody.AddForce(steering);

        // Thrust scales with heading: moving straight at the target gives 1.3, clamped to 1;
        // moving sideways gives 0.3, raised to 0.5; moving away also gives 0.5.
        var speed = Mathf.Clamp(Vector3.Dot(_rigidbody.velocity.normalized, direction) + 0.3f, 0.5f, 1);
        _rigidbody.AddRelativeForce(0, 0, FowardForce * speed);

        _rigidbody.velocity = Vector3.ClampMagnitude(_rigidbody.velocity, MaxVelocity);

        // The y part of the cross product gives the turn side, e.g. forward (0,0,1) and direction
        // (1,0,0) give (0,1,0), a positive yaw toward the target.
        var rotation = transform.InverseTransformVector(Vector3.Cross(transform.forward, direction.normalized));

        _rigidbody.AddRelativeTorque(0, rotation.y * TorqueForce, 0);

        Debug.DrawLine(transform.position, targetPoint);
    }
}
