/*
 * Builds an arc of body segments around the parent's origin plus an optional target, then runs
 * heads along the arc to show the player where to walk. Start lays out the segments and launches
 * two coroutines. Animate plays one intro sweep, then loops the heads unless Once is set.
 * PlayerUpdater turns the player's angular progress into startingStep, which hides the heads and
 * trail behind the player. Getting within 20 degrees of the arc's end calls Finished, which fades
 * out and destroys the arrow.
 */
using UnityEngine;
using System.Collections;

public partial class SmartArrow : MonoBehaviour {

    public int Count;
    public float Angle;
    public float TargetAngle = 30;
    /// <summary>
    /// Per-head index along the arc, rebuilt in Start; a negative value keeps that head hidden
    /// until it counts up to zero.
    /// </summary>
    public int[] Step;
    public float AnimateSpeed = 0.5f;
    public int Trail = 4;
    public int Pause = 5;
    public int Spacing = 5;
    public int HeadsTotal = 1;

    public bool Once;
    /// <summary>
    /// Arc index the player has already passed; heads and trail bodies show only at indices above
    /// it.
    /// </summary>
    int startingStep;

    public AudioClip Tata;

    public void Start ()
    {
        // Angle between neighbouring bodies: Angle 90 with Count 5 gives 22.5, so bodies sit at 0,
        // -22.5 ... -90 degrees; a negative Angle reverses the sweep.
        var anglePart = Angle / (Count - 1);
        Bodies = new GameObject[Count];
        center = transform.parent.TransformPoint(Vector3.zero);

        forward = Quaternion.Euler(0, 90, 0) * (center - transform.position).normalized;
        forward.y = 0;
        forward.Normalize();

        int sign = 1;
        if (anglePart < 0)
        {
            sign = -1;
        }
        var bodyLocalPos = transform.localPosition;
        for(int i = 0; i < Count; ++i)
        {
            var body = BodyPrefab;
            if (i > 0)
                bodyLocalPos = Quaternion.Euler(0, -anglePart, 0) * bodyLocalPos;
            var bodyInstance = Extender.InstantiateChild(this, body, transform);
            bodyInstance.transform.position = transform.parent.TransformPoint(bodyLocalPos);
            bodyInstance.transform.LookAt(center);
            if (anglePart < 0)
            {
                bodyInstance.transform.Rotate(0, 180, 0);
            }
            Bodies[i] = bodyInstance;
            bodyInstance.AddComponent<ARVisible>();
        }
        if (TargetPrefab)
        { 
            bodyLocalPos = Quaternion.Euler(0, -TargetAngle * sign, 0) * bodyLocalPos;
            target = Extender.InstantiateChild(this, TargetPrefab, transform);
            target.transform.position = transform.parent.TransformPoint(bodyLocalPos);
        }
        Heads = new GameObject[HeadsTotal];
        Step = new int[Heads.Length];
        for (int i = 0; i < Heads.Length; ++i)
        {
            Heads[i] = Extender.InstantiateChild(this, HeadPrefab, transform);
            Heads[i].SetActive(false);
            Heads[i].AddComponent<ARVisible>();
            // Staggers the heads: with Spacing 5 the second head starts at -5 and enters five
            // ticks after the first.
            Step[i] = i * -Spacing;
        }
        StartCoroutine(Animate());
        StartCoroutine(PlayerUpdater());
        GetComponent<ARVisible>().check();
	}

    public float PlayerAngle()
    {
        var p = Player.Instance.transform.position;
        p.y = 0;
        var pos = transform.position;
        pos.y = 0;

        // Unsigned angle around center between the player and this object, from 0 to 180; when the
        // player is behind along the tangent it becomes 360 minus that, so 30 degrees behind reads
        // as 330.
        var angle = Vector3.Angle(p - center, pos - center);
        var dot = 0f;
        if (Angle < 0)
            dot = Vector3.Dot(-forward, p - pos);
        else
            dot = Vector3.Dot(forward, p - pos);
        if (dot < 0)
        {
            angle = 360 - angle;
        }
        return angle;
    }

    public IEnumerator PlayerUpdater()
    {
        while (gameObject)
        {
            var absAngle = Mathf.Abs(Angle);
            var angle = PlayerAngle();
            // Any reading within 20 degrees of the arc's full angle counts as arrival; with Angle
            // 90 that is anything between 70 and 110.
            if (angle > absAngle - 20 && angle < absAngle + 20)
            {
                Finished();
                break;
            }
            if (angle < absAngle)
            {
                // Maps progress to a body index: Angle 90, Count 10 and a player at 45 degrees
                // give startingStep 5.
                startingStep = (int)((angle / absAngle) * Count);
            }

            yield return 0;
        }
    }

    public void Finished()
    {
        // Pushes startingStep past every body index, so the loop lights no trail bodies while the
        // fade runs.
        startingStep = Count + 1;
        if (FinishParticle)
        { 
            Extender.Play(Tata);
        }
        StartCoroutine(Extender.Fade(gameObject, 0.5f, 1, 0, true, true, () =>
            {
                Destroy(gameObject);
                if (FinishParticle)
                { 
                    Extender.GlobalDelayAction(this, 0.5f, () =>
                        {
                            Instantiate(FinishParticle, Board.Current.transform.position + Vector3.up * 412f / 256f, Quaternion.identity);
                        });
                    Extender.GlobalDelayAction(this, 0.75f, () =>
                        {
                            var sp = Instantiate(FinishParticle, Board.Current.transform.position + Vector3.up * 512f / 256f + Vector3.left * 100f / 256f, Quaternion.identity);
                            sp.GetComponent<AwakeSound>().enabled = false;
                        });
                }
            }));
    }

    public IEnumerator Animate()
    {
        foreach(var body in Bodies)
            body.SetActive(false);
        // Intro sweep: head 0 walks from the first body to the last, lighting the bodies behind
        // it; the last body is never lit because j stays below Count - 1.
        for (int i = 0; i < Count; ++i)
        {
            for (int j = 0; j < i && j < Count - 1; ++j)
            {
                Bodies[j].SetActive(true);
            }

            Heads[0].SetActive(true);
            Heads[0].transform.localPosition = Bodies[i].transform.localPosition;
            Heads[0].transform.localRotation = Bodies[i].transform.localRotation;
            yield return new WaitForSeconds(AnimateSpeed);
        }
        yield return new WaitForSeconds(AnimateSpeed);
        for (int i = 0; i < Count; ++i)
        {
            for (int j = 0; j < i && j < Count - 1; ++j)
            {
                Bodies[j].SetActive(false);
            }
            if(i == Count - 1)
                Heads[0].SetActive(false);
            yield return new WaitForSeconds(AnimateSpeed);
        }

        while (!Once)
        {
            foreach (var body in Bodies)
                body.SetActive(false);
            foreach (var head in Heads)
                head.SetActive(false);
            for (int i = 0; i < Heads.Length; ++i)
            {
                var s = Step[i];
                if (s >= 0)
                {
                    // A head shows at body s, clamped to the last body, while s stays under Count
                    // + Trail, so it waits there while its trail drains.
                    if (s > startingStep)
                    {
                        int v = s;
                        if (v < Count + Trail)
                        {
                            v = Mathf.Clamp(v, 0, Count - 1);
                            Heads[i].SetActive(true);
                            Heads[i].transform.localPosition = Bodies[v].transform.localPosition;
                            Heads[i].transform.localRotation = Bodies[v].transform.localRotation;
                        } 
                        else
                        {
                            Heads[i].SetActive(false);
                        }
                    }
                    else
                    {
                        Heads[i].SetActive(false);
                    }
                    for (int j = 0; j < Trail; ++j)
                    {
                        var bodyIndex = s - j - 1;
                        if (bodyIndex > startingStep && bodyIndex < Count - 1)
                        { 
                            Bodies[bodyIndex].SetActive(true);
                        }
                    }
                }
            }
            // Steps wrap once they pass Count plus the larger of Pause and Trail: with Count 10,
            // Trail 4, Pause 5 and startingStep 0, a head shows on ticks 1 to 13, hides on 14 and
            // 15, then restarts at 0.
            int pause = Pause > Trail ? Pause : Trail;
            for (int i = 0; i < Heads.Length; ++i)
            {
                Step[i]++;
                if(Step[i] > Count + pause)
                {
                    Step[i] = startingStep;
                }
            }
            yield return new WaitForSeconds(AnimateSpeed);
        }
        StartCoroutine(Extender.Fade(gameObject, 0.5f, 1, 0, true, true, () => { Destroy(gameObject); }));
    }
}
