/*
 * Sweeps the object about Y by `to` degrees over `time` seconds, then nudges it by fixFlipAngle,
 * reverses direction and mirrors the X scale to sweep back.
 */
using UnityEngine;

public class ScanLine : MonoBehaviour
{
    public float time = 0f;
    public float from = 0f;
    public float to = 85f;
    public float fixFlipAngle = 5f;
    public int dir = 1;

    private float t;

    void Update()
    {
        // With time 0 this branch never runs, so the object flips every frame.
        if (t < time)
        {
            transform.Rotate(0f, Time.deltaTime * dir * (to / time), 0f);
            t += Time.deltaTime;
        }
        else
        {
            t = 0f;
            transform.Rotate(0f, dir * fixFlipAngle, 0f);
            dir = -dir;
            Vector3 s = transform.localScale;
            s.x = -s.x;
            transform.localScale = s;
        }
    }

}
