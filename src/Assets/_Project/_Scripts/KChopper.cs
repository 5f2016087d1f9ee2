using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Implements chopper custom creature's controller.
/// </summary>
public class KChopper : Creature
{
    /// <summary>
    /// Looking effect, look towards target and keep trying to rich the target.
    /// </summary>
    /// <param name="target"> target </param>
    /// <returns> an Iterator </returns>
    public override IEnumerator LookAt(Vector3 target)
    {
        // Never exits on its own; whoever starts this coroutine must stop it, e.g. when the target
        // changes.
        while (true)
        {
            Vector3 currentPos = transform.position;
            Quaternion targetRotation = Quaternion.LookRotation(target - currentPos);
            // Easing scales with frame time: at 60 fps and RotateSpeed 6, each frame closes about
            // 10% of the remaining angle.
            transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, Time.deltaTime * RotateSpeed);
            yield return 0;
        }
    }

    /// <summary>
    /// Looking effect, look towards target and keep trying to rich the target.
    /// </summary>
    /// <param name="target"> target </param>
    /// <returns> an Iterator </returns>
    public override IEnumerator LookAt(Transform target)
    {
        // Unity's bool test on Transform ends the loop once the target is destroyed or null.
        while (target)
        {
            Vector3 currentPos = transform.position;
            Quaternion targetRotation = Quaternion.LookRotation((target.position) - currentPos);
            transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, Time.deltaTime * RotateSpeed);
            yield return 0;
        }
    }

    /// <summary>
    /// Initialization function for this creature.
    /// </summary>
    public void Ready()
    {
        // Nothing to do here.
    }

    /// <summary>
    /// Do an attack towards a target with a specific attack type (typically lasors, bullet, bombs, ...).
    /// </summary>
    /// <param name="target"> target </param>
    /// <param name="type"> type of attack </param>
    public override IEnumerator Attack(Transform target, int type = 1)
    {
        // A null target ends the attack without using any weapon.
        if (target == null)
        {
            yield break;
        }

        // Type is 1-based, so type 1 uses attack[0]; waits until that attack finishes.
        yield return attack[type - 1].Attack(target);
    }

    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        bool dirty = false;
        dirty |= base.OnSerialize(writer, forceAll);

        return dirty;
    }

    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
        base.OnDeserialize(reader, initialState);
    }
}
