/*
 * Drives a hovering enemy that steers with physics forces to one of four slots beside the chapter
 * origin, shoots at its target and regroups with the other hovering enemies. Awake picks a free
 * slot. Start puts AILoop and PlayerFire into a separate tree, on the host only, and FixedUpdate
 * ticks that tree. Movement coroutines set targetPoint and push the body toward it, while
 * FixedUpdate adds the vertical and turning forces. The static syncing flag is shared by every
 * instance, so one instance starting a sync pulls all of them into Sync, which waits until each
 * has arrived before reshuffling slots.
 */
using System.Collections;
using UnityEngine;

public class HoverAI : AI
{
    public float MaxVelocity;
    public float MaxForce;

    public float baseHeight;
    public float angle;
    /// <summary>
    /// AILoop overwrites this from the chapter's scale, so 1 holds only until then.
    /// </summary>
    public float radius = 1f;

    new Rigidbody rigidbody;
    BehaviourTree fixedAI;

    float defaultMaxVelocity;
    float defaultMaxForce;


    /// <summary>
    /// Static, so it is shared by every HoverAI: NeedToSync ends each instance's attack and every
    /// AILoop enters Sync once any one sets it.
    /// </summary>
    static bool syncing = false;

    public override void Awake()
    {
        base.Awake();
        fixedAI = new BehaviourTree(this);
        rigidbody = GetComponent<Rigidbody>();
        // Captured before AILoop or Boost scale them, so Default can restore the values set on the
        // component.
        defaultMaxVelocity = MaxVelocity;
        defaultMaxForce = MaxForce;
        // Slot choice reads the positions of the other living HoverAIs that exist at this point.
        FindInitialPosition();
    }

    public void Start()
    {
        Add(NetworkSync(), false);
        if (NetworkPlayer.IsHost)
        {
            fixedAI.Add(Parallel(AILoop(), PlayerFire()));
        }
    }

    /// <summary>
    /// Sets multiple when the wave spawns two or more HoverAI prefabs, which lets AILoop skip the
    /// slow, precise approach used for a lone hoverer.
    /// </summary>
    public void WaveOwner(Wave wave)
    {
        var enemys = 0;
        for (int i = 0; i < wave.Spawns.Count; i++)
        {
            if (wave.Spawns[i].Prefab.GetComponent<HoverAI>())
                enemys++;
        }

        multiple = enemys >= 2;
    }

    public IEnumerator AILoop()
    {
        rigidbody.isKinematic = false;
        rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
        center = Chapter.Current.transform.TransformPoint(Vector3.zero);
        // Converts 0.6 chapter-local units along x to a world length, so a chapter scaled by 2
        // gives a radius of 1.2.
        radius = Chapter.Current.transform.TransformVector(new Vector3(0.06f * 10, 0,0)).magnitude;

        var circle = (Random.insideUnitCircle * radius);
        targetPoint = center + new Vector3(circle.x, 1, circle.y);

        var point = targetPoint;
        var target = GetTarget();

        Vector3 shootPoint = transform.position;
        var boardY = Board.Current.transform.position.y;
        // Keeps the current x and z and sets the height to 1.2 above the board plus baseHeight.
        shootPoint.y =  1.2f + baseHeight + boardY;
        var notAttack = true;



        // A lone hoverer approaches at half speed with 1.5 times the force to within 0.2, then
        // attacks for up to a second. In a group, getting within 1 unit is enough.
        if (!multiple)
        {
            MaxVelocity /= 2;
            MaxForce *= 1.5f;

            yield return this.While(Nearby(shootPoint, 0.2f), Parallel(Seek(shootPoint), creature.LookAt(target)));

            // The inverse factors undo the temporary change exactly, even if Boost scaled both
            // values in between, because the factors multiply together.
            MaxVelocity *= 2;
            MaxForce /= 1.5f;

            notAttack = false;
            yield return Wait(0.2f);

            yield return this.While(FirstEnded(Wait(1), Attack(target, 1)), creature.LookAt(target));
        }
        else
        {
            yield return this.While(Nearby(shootPoint, 1), Parallel(Seek(shootPoint), creature.LookAt(target)));
        }

        var attackCounter = 0;

        while (gameObject)
        {
            //choose point
            point = Chapter.Current.transform.TransformPoint(Vector3.zero);
            // Horizontal unit direction from the target to the board. Rotating it by 90 + angle
            // degrees about Y gives the sideways axis that the slots sit along.
            var perpendicular = Extender.ZeroY(Board.Current.transform.position - target.position).normalized;
            var hoverVector = Quaternion.Euler(0, 90 + angle, 0) * perpendicular;
            
            // Slots 0 and 1 sit 0.6 above the board on opposite sides, and slots 2 and 3 sit 1.4
            // above it. Slot 2 is on slot 1's side and slot 3 on slot 0's side.
            switch (position)
            {
                case 0:
                    point -= hoverVector * radius;
                    point.y = 0.6f + boardY;
                    break;
                case 1:
                    point += hoverVector * radius;
                    point.y = 0.6f + boardY;
                    break;
                case 2:
                    point += hoverVector * radius;
                    point.y = 1.4f + boardY;
                    break;
                case 3:
                    point -= hoverVector * radius;
                    point.y = 1.4f + boardY;
                    break;
            }

            point.y += baseHeight;
            // A random offset of up to 0.3 toward or away from the target keeps repeated trips
            // from landing on the same point.
            point = point + perpendicular * Random.Range(-0.3f,0.3f);

            // The arrival distance is 0.06 * 10 / 2 = 0.3.
            yield return this.While(Nearby(point, 0.06f * 10 / 2), Seek(point));

            if (notAttack)
            {
                notAttack = false;
                yield return Wait(0.5f);
            }
            // Each attack round lasts at most a second and ends early once NeedToSync sees a
            // player shot or a sync started by any instance.
            yield return this.While(FirstEnded(Wait(1), Attack(target, 1), NeedToSync()), creature.LookAt(target));

            attackCounter++;

            // A sync starts after a player shot or after four attack rounds. After a shot, half
            // the time the hoverer pauses for 0.3 to 1 second instead, leaving playerFired set for
            // the next check.
            if (playerFired || attackCounter >= 4)
            {
                //sync
                if(playerFired && Randomer.Chance(50))
                {
                    yield return this.While(Wait(Random.Range(0.3f,1)), creature.LookAt(target));
                    continue;
                }

                syncing = true;
            }

            // Also entered when another instance set the static flag.
            if (syncing)
            {
                attackCounter = 0;
                yield return this.While(Sync(), Parallel(Sequence(Wait(0.5f), Attack(target, 1)), creature.LookAt(target)));
                // Cleared only after the sync, so shots recorded during it are dropped.
                playerFired = false;
                continue;
            }
        }
    }

    /// <summary>
    /// Ends as soon as a player shot has been recorded or any instance has started a sync.
    /// </summary>
    public IEnumerator NeedToSync()
    {
        while (gameObject)
        {
            if (playerFired || syncing) break;
            yield return 0;
        }
    }

    /// <summary>
    /// Latches the player's firing state into playerFired every tick. While a sync runs and for one
    /// second after it, firing is not sampled.
    /// </summary>
    public IEnumerator PlayerFire()
    {
        var player = Player.Instance;

        while (gameObject)
        {
            playerFired |= player.isFiring;

            if (syncing)
            {
                while (syncing && gameObject) yield return 0;
                
                yield return Wait(1f);
            }

            yield return 0;
        }
    }

    /// <summary>
    /// idle marks the slots taken by other living HoverAIs. When only one row has takers, the slot
    /// diagonally opposite one of them is chosen: slot 2 taken gives 0, slot 0 taken gives 2.
    /// Otherwise the search starts at a random slot and takes the first free one. If all four are
    /// taken, position is left as it was.
    /// </summary>
    public void FindInitialPosition()
    {
        var idle = new bool[] { false, false, false, false };
        foreach (var enemy in Chapter.Current.Enemies)
        {
            if (enemy && !enemy.dead)
            {
                var hoveAI = enemy.GetComponent<HoverAI>();
                if (hoveAI && hoveAI != this)
                {
                    idle[hoveAI.position] = true;
                }
            }
        }

        var bottonNotAvailable = !(idle[2] || idle[3]);
        var topNotAvailable = !(idle[0] || idle[1]);
        if (topNotAvailable && !bottonNotAvailable)
        {
            if (idle[2])
            {
                position = 0;
            }
            else
            {
                position = 1;
            }
        }
        else if (bottonNotAvailable && !topNotAvailable)
        {
            if (idle[0])
            {
                position = 2;
            }
            else
            {
                position = 3;
            }
        }
        else
        {
            // With rand = 2 and slot 2 taken, the search order is 2, 3, 0, 1, so slot 3 is chosen.
            var rand = Random.Range(0, idle.Length);
            for (int i = 0; i < idle.Length; i++)
            {
                int index = (i + rand) % idle.Length;

                if (!idle[index])
                {
                    position = index;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Reshuffles the slots of all enabled, living HoverAIs by how many there are: rotate all four,
    /// move into the gap in a row, swap within rows, or step a single one to a neighbouring slot.
    /// </summary>
    public void ChangePoses()
    {
        var enemys = new HoverAI[4];
        int count = 0;
        foreach (var enemy in Chapter.Current.Enemies)
        {
            if (enemy && !enemy.dead)
            {
                var hoveAI = enemy.GetComponent<HoverAI>();
                if (hoveAI && hoveAI.enabled)
                {
                    enemys[hoveAI.position] = hoveAI;
                    count++;
                }
            }
        }

        switch (count)
        {
            case 4:
                //roll
                var side = 1;
                if (Randomer.Chance(50))
                    side = -1;


                foreach (var enemy in enemys)
                {
                    if (enemy)
                    {
                        enemy.position += side;
                        // C# % keeps the sign, so slot 0 rolled by -1 gives -1, which is then
                        // mapped to 3.
                        enemy.position %= enemys.Length;
                        if (enemy.position == -1)
                        {
                            enemy.position = 3;
                        }
                    }
                }
                break;
            case 3:
                //mirrow
                //random
                if (Randomer.Chance(50))
                    goto case 4;
                // Finds the empty slot, and the hoverer in the same row moves into it. With slot 1
                // empty, the one in slot 0 moves to 1.
                var correct = -1;
                for (int i = 0; i < enemys.Length; i++)
                {
                    if (!enemys[i])
                    {
                        correct = i;
                    }
                }

                if (correct <= 1)
                {
                    if (correct == 1)
                    {
                        enemys[0].position = 1;
                    }
                    else
                    {
                        enemys[1].position = 0;
                    }
                }
                else
                {
                    if (correct == 2)
                    {
                        enemys[3].position = 2;
                    }
                    else
                    {
                        enemys[2].position = 3;
                    }
                }
                break;
            case 2:
                //rotate
                //mirrow 
                var wave2 = !(enemys[2] || enemys[3]);
                var wave0 = !(enemys[0] || enemys[1]);

                // Both in the low row moves slot 0 up to 3. Both in the high row moves slot 3 down
                // to 0.
                if(wave2 || wave0)
                {

                    if (wave2)
                    {
                        enemys[0].position = 3;
                    }
                    else
                    {
                        enemys[3].position = 0;
                    }

                    break;
                }
                
                if (enemys[0] && enemys[3])
                {
                    enemys[3].position = 2;
                    break;
                }

                if (enemys[1] && enemys[2])
                {
                    enemys[1].position = 0;
                    break;
                }

                //random
                if (Randomer.Chance(50))
                    goto case 4;

                // Remaining pairs are 0 with 2 or 1 with 3. Each hoverer swaps sides within its
                // row, 0 with 1 and 2 with 3.
                foreach (var enemy in enemys)
                {
                    if (enemy)
                    {
                        switch (enemy.position)
                        {
                            case 0: enemy.position = 1;break;
                            case 1: enemy.position = 0; break;
                            case 2: enemy.position = 3; break;
                            case 3: enemy.position = 2; break;
                        }
                    }
                }
                break;
            case 1:
                if (Randomer.Chance(50))
                {
                    // Steps this instance's own slot, wrapping -1 to 3 and 4 to 0.
                    position = (position - 1) % enemys.Length;
                    if (position == -1)
                    {
                        position = 3;
                    }
                }
                else
                {
                    position = (position + 1) % enemys.Length;
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Works as a barrier: flags this instance as arrived, then polls each frame until every
    /// living, enabled HoverAI has _sync set.
    /// </summary>
    public IEnumerator Sync()
    {
        _sync = true;
        var loop = true;
        while (gameObject && loop)
        {
            loop = false;
            foreach (var enemy in Chapter.Current.Enemies)
            {
                if (enemy && !enemy.dead)
                {
                    var hoveAI = enemy.GetComponent<HoverAI>();
                    if (hoveAI && hoveAI._sync == false && hoveAI.enabled)
                    {
                        loop = true;
                        break;
                    }
                }
            }

            yield return 0;
        }

        _sync = false;
        syncing = false;
        // Only the first enabled HoverAI in the enemy list is checked. The instance whose
        // creature.dest is that enemy reshuffles the slots and skips the random 0.3 to 0.9 second
        // wait that the others take.
        foreach (var enemy in Chapter.Current.Enemies)
        {
            if (enemy && enemy.GetComponent<HoverAI>() && enemy.GetComponent<HoverAI>().enabled)
            {
                if (enemy == creature.dest)
                {
                    ChangePoses();
                    yield break;
                }
                break;
            }
        }
        yield return Wait(Random.Range(0.3f,0.9f));
    }

    /// <summary>
    /// Scales both limits together; Default undoes any number of boosts.
    /// </summary>
    public void Boost(float amount)
    {
        MaxVelocity *= amount;
        MaxForce *= amount;
    }

    public void Default()
    {
        MaxVelocity = defaultMaxVelocity;
        MaxForce = defaultMaxForce;
    }

    /// <summary>
    /// Fires only when the horizontal angle to the target is under 15 degrees, checking for up to
    /// maxTime seconds.
    /// </summary>
    IEnumerator Attack(Transform target, float maxTime)
    {
        var time = Time.time + maxTime;
        while (gameObject && Time.time < time)
        {
            var angle = Vector3.Angle(Extender.ZeroY(target.position - transform.position), Extender.ZeroY(transform.forward));
            if (angle < 15 && creature.attack[0].CanShoot())
            {

                // Uses the second attack 30% of the time, or whenever the first attack has no
                // origin, but only if a second attack exists.
                if (creature.attack.Count > 1 && (Randomer.Chance(random,30) || !creature.attack[0].origin))
                {
                    yield return creature.Attack(target, 2);
                    continue;
                }

                //laser
                yield return creature.Attack(target, 1);

                continue;
            }

            yield return 0;
        }
    }

    /// <summary>
    /// The midpoint is recomputed every tick, so the hoverer keeps closing half of the remaining
    /// gap.
    /// </summary>
    public IEnumerator HalfWaySeek(Transform target)
    {
        while (gameObject)
        {
            seek((transform.position + target.position) / 2);
            yield return 0;
        }
    }

    /// <summary>
    /// Compares squared distances to avoid a square root. This version also ends if the target is
    /// destroyed, while the point version waits until it is reached.
    /// </summary>
    public IEnumerator Nearby(Transform target, float distance = 0.5f)
    {
        var dSqr = distance * distance;
        while (target && !nearby(target.position, dSqr))
            yield return 0;
    }

    public IEnumerator Nearby(Vector3 target, float distance = 0.5f)
    {
        var dSqr = distance * distance;
        while (!nearby(target, dSqr))
            yield return 0;
    }

    public bool nearby(Vector3 point, float distanceSqr)
    {
        return (transform.position - point).sqrMagnitude < distanceSqr;
    }

    public IEnumerator Seek(Transform target)
    {
        while (gameObject)
        {
            seek(target.position);
            yield return 0;
        }
    }

    public IEnumerator Seek(Vector3 point)
    {
        while (gameObject)
        {
            seek(point);
            yield return 0;
        }
    }

    /// <summary>
    /// Standard steering: the desired velocity is MaxVelocity toward the point, and the force
    /// applied is the difference from the current velocity, clamped to MaxForce. With MaxVelocity
    /// 2, MaxForce 1 and a body at rest, the desired velocity (2,0,0) gives a steering force of
    /// (1,0,0).
    /// </summary>
    void seek(Vector3 point)
    {
        // Stored so that FixedUpdate holds this height and turns toward this point.
        targetPoint = point;
        Vector3 desiredV = (point - transform.position).normalized;
        Vector3 desiredVelocity = desiredV * MaxVelocity;
        Vector3 steering = desiredVelocity - rigidbody.velocity;
        steering = Vector3.ClampMagnitude(steering, MaxForce);
        rigidbody.AddForce(steering);
        rigidbody.velocity = Vector3.ClampMagnitude(rigidbody.velocity, MaxVelocity);
    }
    /// <summary>
    /// Hysteresis state: lift stays on until the hoverer is 0.1 above targetPoint and off until it
    /// is 0.1 below, so it bobs inside that band.
    /// </summary>
    bool _goup;
    /// <summary>
    /// Slot index 0 to 3, read by AILoop and rewritten by FindInitialPosition and ChangePoses.
    /// </summary>
    int position;
    bool _sync;
    bool multiple;
    bool playerFired;
    public void FixedUpdate()
    {
        if (transform.position.y < targetPoint.y - 0.1f)
        {
            _goup = true;
        }

        if (transform.position.y > targetPoint.y + 0.1f)
        {
            _goup = false;
        }

        if (_goup)
        {
            rigidbody.AddForce(0, 1, 0);
        }
        else
        {
            rigidbody.AddForce(0, -1, 0);
        }
        var target = Vector3.ClampMagnitude(targetPoint - transform.position, 3);
        var pointer = (targetPoint - transform.position).normalized;
        // Torque about the cross of up with the average of world up and the direction to
        // targetPoint tilts the body toward where it is moving.
        var offset = Vector3.Cross(transform.up, (Vector3.up + pointer) / 2);
        // Turns the forward axis toward the direction from targetPoint to the current target.
        var head = Vector3.Cross(transform.forward, ((GetTarget().position - targetPoint)).normalized);
        
        rigidbody.AddTorque(offset * 6);

        rigidbody.AddTorque(head * 4);

        if (CanTick())
        {
            fixedAI.Tick();
        }
    }

    /// <summary>
    /// Ticks the base behaviour tree each frame; the host's combat tree is ticked in FixedUpdate
    /// instead.
    /// </summary>
    public override void Update()
    {
        Tick();
        Debug.DrawLine(transform.position, targetPoint);
    }
}
