/*
 * A SmallMech whose death always passes zero time to the base Dead, whatever time is given;
 * network serialization adds nothing and defers to the base class.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class MechTwin : SmallMech {

    public int partsNumber = 20;
    public float partsSpeedForce = 20;

    public override IEnumerator Dead(float time)
    {
        return base.Dead(0);
    }

    private void UNetVersion()
    {
    }

    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        bool dirty = false;
        dirty = base.OnSerialize(writer, forceAll) || dirty;
        return dirty;
    }

    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
        base.OnDeserialize(reader, initialState);
    }
}
