/*
 * Keeps the bullet only on the server: client copies destroy themselves in Start, and the
 * serialize overrides send and read no state.
 */
using UnityEngine;
using UnityEngine.Networking;

public class NetworkBullet : NetworkBehaviour
{
	void Start () {
        if (!isServer)
        {
            Debug.Log("Running on the server");
            Destroy(gameObject);
        }
	}

    private void UNetVersion()
    {
    }
    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        bool syncVarDirty = false;
        return syncVarDirty;
    }
    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
    }
}
