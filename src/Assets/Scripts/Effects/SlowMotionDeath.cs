/*
 * Slows time when the creature dies, then eases it back. DeathHandle sets timeScale to SlowMotion.
 * Two unscaled seconds later, LerpTimeScale runs on GameManager and raises timeScale by each
 * unscaled frame time, skipping paused frames, until it reaches 1. From 0.25 this takes about 0.75
 * real seconds.
 */
using System.Collections;
using UnityEngine;


public class SlowMotionDeath : MonoBehaviour
{
    public float SlowMotion = 0.25f;
    public void Start()
    {
        Creature creature = gameObject.GetComponent<Creature>();
        if (creature != null)
        {
            creature.AddDeathHandle(DeathHandle, -1);
        }


        var rigids = gameObject.GetComponentsInChildren<Rigidbody>();
        foreach (var rigidbody in rigids)
        {
            // Interpolation smooths the rigidbodies' rendered motion while physics steps run
            // slowed.
            rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
        }
    }


    public bool DeathHandle(Weapon w, Collision c)
    {
        Time.timeScale = SlowMotion;
        Extender.GlobalDelayActionUnscaled(this, 2f, () =>
        {
            // Hosting the coroutine on GameManager keeps it running after this object is
            // deactivated or destroyed, as RagdollEffect does to dying creatures.
            GameManager.Instance.StartCoroutine(LerpTimeScale());
        });
        return false;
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
