/*
 * Gives an object a slow-motion entrance. Start waits SlowMotionDelay and then calls
 * SlowWakeUpHandle. That sets timeScale to SlowMotion, and after SlowMotionTime unscaled seconds
 * hands recovery to LerpTimeScale on GameManager. LerpTimeScale restores timeScale at one unit per
 * real second, skipping paused frames.
 */
using System.Collections;
using UnityEngine;


public class SlowMotionEntrance : MonoBehaviour
{
    public float SlowMotion = 0.25f;
    public float SlowMotionTime = 2f;
    public float SlowMotionDelay = 2f;

    public IEnumerator Start()
    {
        // This wait uses scaled time, so an already altered timeScale stretches or shortens the
        // delay.
        yield return new WaitForSeconds(SlowMotionDelay);
        SlowWakeUpHandle();
    }


    public void SlowWakeUpHandle()
    {
        Time.timeScale = SlowMotion;
        Extender.GlobalDelayActionUnscaled(this, SlowMotionTime, () =>
        {
            GameManager.Instance.StartCoroutine(LerpTimeScale());
        });


        var rigids = gameObject.GetComponentsInChildren<Rigidbody>();
        foreach (var rigidbody in rigids)
        {
            // Interpolation is switched on only when the slowdown begins.
            rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
        }
    }

    public static IEnumerator LerpTimeScale()
    {

        while (Time.timeScale < 1)
        {
            while (GameManager.Instance.IsPaused()) { yield return 0; }
            Time.timeScale += Time.unscaledDeltaTime;
            yield return 0;
        }
        Time.timeScale = 1;
    }
}
