using UnityEngine;
using UnityEngine.Networking;

// The sender of RpcSetTarget in the generated form of its siblings (CallRpcSetTarget), whose receiving side (InvokeRpcRpcSetTarget, kRpcRpcSetTarget) SmallMech.cs already registers.
public partial class SmallMech
{
    public void CallRpcSetTarget(GameObject target)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSetTarget called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)SmallMech.kRpcRpcSetTarget);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(target);
        this.SendRPCInternal(writer, 0, "RpcSetTarget");
    }
}
