using UnityEngine;

/// <summary>
/// Run wraper script in on hold
/// </summary>
public class HoldAttackWrapper : HoldAttackScript
{
    public PaidActionScript Wrapper;

    /// <summary>
    /// Runs Wrapper.Do once per hold, on its first frame, without taking ammo.
    /// </summary>
    public override void HoldHandle(Transform target, Vector3 point)
    {
        if (FirstHold())
        {
            Wrapper.Do();
        }
    }
}
