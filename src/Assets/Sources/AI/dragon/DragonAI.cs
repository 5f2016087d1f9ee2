/*
 * Drives a flying enemy along a looping path built around its parent's origin. Start picks one of
 * two routines. FlyUp climbs while attacking the player, then circles once. FlyRoutine spirals up
 * through HeightPointsUp and down through HeightPointsDown, while IsLookOnPlayer attacks whenever
 * the dragon faces the player. Both routines fill Points in parent-local space, build the shared
 * bezier enumerator from it, walk it with a five-sample look-ahead queue and then destroy the
 * object. ReturnHome resumes that same enumerator after AttackZ.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DragonAI : AI
{
    /// <summary>
    /// Chooses the routine in Start: true runs the spiral of FlyRoutine, false runs FlyUp.
    /// </summary>
    public bool zAttacker;

    /// <summary>
    /// Heights in parent-local units for the climb; each consecutive pair gets one full turn of
    /// eight points. FlyRoutine inserts the current height at the front, so the list grows by one
    /// on each run.
    /// </summary>
    public List<float> HeightPointsUp;
    /// <summary>
    /// Heights for the descent; FlyRoutine appends the current height, so the path ends back at its
    /// starting level.
    /// </summary>
    public List<float> HeightPointsDown;

    private const float ROBOT_FANATASY_CONVERSTATION_RATIO = 256f;

    /// <summary>
    /// Turn radii: the ascent uses them in order and the descent in reverse, so there must be at
    /// least as many entries as turns in either direction.
    /// </summary>
    public float[] radiuses;

    public Interpolate.EaseType easeType;

    /// <summary>
    /// Counts the curve steps taken by flyingBezier and ReturnHome.
    /// </summary>
    public int index;


    public AudioClip AttackZSound;

    public void Start()
    {
        // Resets the base AI before queuing one flight routine.
        ClearAndStop();
        base.Awake();
        AdjustHeighPoints();
        if (zAttacker)
            Add(FlyRoutine());
        else
            Add(FlyUp());
    }

    public override void Update()
    {
        base.Update();

        if (Application.isEditor)
        {
            // DrawPoints are already world positions and are drawn white; Points are parent-local
            // and are converted before being drawn red, which needs a parent.
            for (int i = 1; i < DrawPoints.Count; i++)
                Debug.DrawLine(DrawPoints[i - 1], DrawPoints[i]);

            for (int i = 1; i < Points.Count; i++)
            {
                Debug.DrawLine(transform.parent.TransformPoint(Points[i - 1]), transform.parent.TransformPoint(Points[i]), Color.red);
            }
        }
    }

    /// <summary>
    /// Adds the point power times; a power of zero or less adds nothing.
    /// </summary>
    public void AddPoint(Vector3 pt, int power = 1)
    {
        for (int i = 0; i < power; i++)
        {
            Points.Add(pt);
        }
    }


    public void AdjustHeighPoints()
    {
        for (int i = 0; i < HeightPointsUp.Count; i++)
        {
            HeightPointsUp[i] = HeightPointsUp[i];
        }
        for (int i = 0; i < HeightPointsDown.Count; i++)
        {
            HeightPointsDown[i] = HeightPointsDown[i];
        }

        for (int i = 0; i < radiuses.Length; i++)
        {
            radiuses[i] = radiuses[i];
        }
    }

    public IEnumerator FlyUp()
    {
        // start and target keep the current horizontal position and change only the height: first
        // drop to 0.7, then rise to 1 while attacking.
        Vector3 start = transform.localPosition;
        Vector3 target = start;
        // Copied before target.y is changed, so this keeps the spawn height, not 1.
        Vector3 localScaleTarget = target;
        target.y = 1;
        start.y = 0.7f;
        
        yield return While(creature.Move(start), creature.LookAt(Player.Instance.transform));

        yield return While(Parallel(creature.Attack(Player.Instance.transform, 1), creature.Move(target, true, true)), creature.LookAt(Player.Instance.transform));


        yield return While(creature.Attack(Player.Instance.transform, 1), creature.LookAt( Player.Instance.transform));
       

        // Control points begin at the position reached after the climb.
        AddPoint(transform.localPosition);

        Vector3 l = transform.localPosition;
        l.Normalize();
       // One random sign picks the circling direction for the whole lap.
       Quaternion rotation = Quaternion.Euler(0, 45 * Extender.RandomSign(), 0);
        
        float HeightAheadOfTime = transform.localPosition.y;
        // Eight 45-degree steps make one full turn, and the heights move (j+1)/9 of the way from
        // the post-climb height back toward the spawn height. For example, going from 1 toward 0.5
        // gives 0.944, 0.889 … 0.556, so the last point stays short of the spawn height.
        for (int j = 0; j < 8; j++)
        {
            l = rotation * l;
            AddPoint(l * radiuses[0] + Vector3.up * Mathf.Lerp(HeightAheadOfTime, localScaleTarget.y, (j + 1) / 9f));
        }


        // Two enumerators are made over the same points: bezier drives movement, and the second is
        // used up only to fill DrawPoints.
        bezier = Interpolate.NewCatmullRom(Points.ToArray(), 4, false).GetEnumerator();
        var index1 = Interpolate.NewCatmullRom(Points.ToArray(), 4, false).GetEnumerator();
        while (index1.MoveNext())
        {
            DrawPoints.Add(transform.parent.TransformPoint(index1.Current));

        }
        Queue<Vector3> points = new Queue<Vector3>();
        Vector3 lookPoint = Vector3.zero;
        // Primes a five-sample window; the creature then moves to the oldest sample while facing
        // the newest, so its gaze leads its path by five samples.
        for (int i = 0; i < 5; i++)
        {
            bezier.MoveNext();
            points.Enqueue(bezier.Current);
            lookPoint = bezier.Current;
        }
        // Turns toward the far end of the window for a quarter second before moving.
        yield return While(Wait(.25f), creature.LookAt(lookPoint));
        while (bezier.MoveNext())
        {
            Vector3 from = points.Dequeue();
            lookPoint = bezier.Current;
            points.Enqueue(bezier.Current);
            Vector3 lookPos = transform.parent.TransformPoint(lookPoint);
            yield return While(creature.Move(from), creature.LookAt(lookPos));
        }

        // Runs once the curve is exhausted; the last five samples are looked at but never moved
        // to.
        Destroy(gameObject);
    }

    public IEnumerator FlyRoutine()
    {

        // Yields one frame, so the position read below is the one after that frame.
        yield return 0;
        var start = new Vector3(0, transform.localPosition.y, 0);

        // The path starts here and, further down, ends at this same spawn position.
        AddPoint(transform.localPosition);

        // Horizontal unit direction from the parent origin to the dragon; each point rotates it a
        // further 45 degrees around the vertical axis.
        var currentPosition = transform.localPosition.normalized;
        currentPosition.y = 0;
        currentPosition.Normalize();
        var rotation = Quaternion.Euler(0,45,0);

        // Example: HeightPointsUp [2,3] at height 1 becomes [1,2,3], giving two turns, 1→2 at
        // radiuses[0] and 2→3 at radiuses[1], for 16 points.
        HeightPointsUp.Insert(0, transform.localPosition.y);
        HeightPointsDown.Add(transform.localPosition.y);
        for (int i = 1; i < HeightPointsUp.Count; i++)
        {
            for (int j = 0; j < 8; j++)
            {
                currentPosition = rotation * currentPosition;
                AddPoint(currentPosition * radiuses[i-1] + Vector3.up * Mathf.Lerp(HeightPointsUp[i-1], HeightPointsUp[i], (j + 1) / 9f));
            }
        }


        // The descent walks the radii from the last entry backward, one per consecutive pair in
        // HeightPointsDown.
        for (int i = 0; i < HeightPointsDown.Count - 1; i++)
        {
            for (int j = 0; j < 8; j++)
            {
                currentPosition = rotation * currentPosition;
                AddPoint(currentPosition * radiuses[radiuses.Length - i - 1] + Vector3.up * Mathf.Lerp(HeightPointsDown[i], HeightPointsDown[i + 1], (j + 1) / 9f));
            }
        }

        AddPoint(transform.localPosition);



       bezier = Interpolate.NewCatmullRom(Points.ToArray(), 5, false).GetEnumerator();
        var index = Interpolate.NewCatmullRom(Points.ToArray(), 5, false).GetEnumerator();
        while (index.MoveNext())
        {
            DrawPoints.Add(transform.parent.TransformPoint(index.Current));
    
        }
       
        // Follows the spiral while IsLookOnPlayer attacks each time the dragon faces the player.
        yield return While(flyingBezier(), IsLookOnPlayer());
        Destroy(gameObject);
    }


    public IEnumerator flyingBezier()
    {
        Queue<Vector3> points = new Queue<Vector3>();
        Vector3 pos = Vector3.zero;
        for (int i = 0; i < 5; i++)
        {
            bezier.MoveNext();
            points.Enqueue(bezier.Current);
            pos = bezier.Current;
        }


        while (bezier.MoveNext())
        {
            Vector3 from = points.Dequeue();
            pos = bezier.Current;
            index++;
            points.Enqueue(bezier.Current);
            Vector3 lookPos = transform.parent.TransformPoint(pos);
            yield return While(creature.Move(from), creature.LookAt(lookPos));
        }
    }


    public IEnumerator AttackZ()
    {
        // Aims 0.5859375 below the player's position and overshoots it by 1.171875 along the
        // dragon's approach, so the run carries past the player.
        Vector3 target = Player.Instance.transform.position;
        target.y -= 0.5859375f;
        Vector3 moveTarget = target + (target - transform.position).normalized * 1.171875f;
        // The Attack parameter is set to 2 for the run and reset to 0 afterwards.
        creature.animator.SetInteger("Attack", 2);
        Extender.Play(AttackZSound);
        yield return While(creature.Run(moveTarget, false, true), Parallel(HitIfClose(), creature.LookAt(moveTarget)));
        creature.animator.SetInteger("Attack", 0);
        yield return ReturnHome();
    }

    public IEnumerator HitIfClose()
    {
        while (true)
        {
            // Deals 30 damage once, when within 1.171875 world units, and then stops checking.
            if(Vector3.Distance(transform.position, Player.Instance.transform.position) < 1.171875f)
            {
                Player.Instance.TakeDamage(null, 30, null);
                yield break;
                
            }
            yield return 0;
        }
    }

    public IEnumerator ReturnHome()
    {

        // Skips eight samples of the shared curve, going on from wherever the last walk left it,
        // then follows the rest with the same five-sample window.
        for (int i = 0; i < 8; i++)
            bezier.MoveNext();
        Queue<Vector3> points = new Queue<Vector3>();
        Vector3 pos = Vector3.zero;
        for (int i = 0; i < 5; i++)
        {
            bezier.MoveNext();
            points.Enqueue(bezier.Current);
            pos = bezier.Current;
        }


        while (bezier.MoveNext())
        {
            Vector3 from = points.Dequeue();
            pos = bezier.Current;
            index++;
            points.Enqueue(bezier.Current);
            Vector3 lookPos = transform.parent.TransformPoint(pos);
            yield return While(creature.Move(from), creature.LookAt(lookPos));
        }
        Destroy(gameObject);
    }

    public IEnumerator IsLookOnPlayer()
    {
        while (true)
        {

            if (creature.IsLookingAt(Player.Instance.transform))
            {
                // Random.value lies in [0,1], so this branch runs unless it returns exactly 0; it
                // pairs the attack with a half-second look at the player.
                if(UnityEngine.Random.value > 0)
                    yield return While(creature.Attack(Player.Instance.transform, 1), While(Wait(.5f) , creature.LookAt(Player.Instance.transform)));
                else
                    yield return creature.Attack(Player.Instance.transform, 1);
            }
            // Yields each frame, so the check repeats without blocking.
            yield return 0;
        }
    }
}
