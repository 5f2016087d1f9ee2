/*
 * Keeps a transform in step over Unity's UNet networking. The instance with authority samples its
 * target at sendRate and sends position, scale and rotation stamped with server time. A client
 * holding authority sends through a Command, which the server applies and rebroadcasts; a server
 * holding authority sends straight through a ClientRpc. Receivers push each sample into a
 * newest-first buffer and, every frame, place the target 0.2 seconds behind server time,
 * interpolating between samples or extrapolating past the newest. Several of these components can
 * share one GameObject; a synced id, set by the server, routes each message to the matching
 * sibling.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.Networking;

public partial class NetworkInterpolatedTransform : NetworkBehaviour
{
    /// <summary>
    /// Bit flags choosing which received parts are applied to the target; All is Position |
    /// Rotation. Sending always carries both parts.
    /// </summary>
    [Flags]
    public enum SyncType
    {
        None = 0,
        Position = 1,
        Rotation = 2,
        All = 3,
    }

    /// <summary>
    /// Sends per second. A value of 0 makes 1.0f / sendRate infinite, so only forced sends go out.
    /// </summary>
    public int sendRate;
    /// <summary>
    /// Delay in seconds behind server time at which received samples are shown, so there is usually
    /// a newer sample to interpolate toward.
    /// </summary>
    public const double interpolationBackTime = 0.2;
    public Transform target;
    /// <summary>
    /// When true, receivers interpolate in LateUpdate instead of Update.
    /// </summary>
    public bool lateUpdate;
    /// <summary>
    /// Self syncs local position and rotation; any other value syncs world values.
    /// </summary>
    public Space space = Space.Self;
    public SyncType syncType = SyncType.All;
    /// <summary>
    /// Seconds of unscaled time since the last send, compared against 1 / sendRate.
    /// </summary>
    private double nextSendTimer;
    /// <summary>
    /// Distinguishes sibling components on one object; 0 marks one the server has not numbered.
    /// </summary>
    [SyncVar]
    private int id;
    /// <summary>
    /// Number of valid entries at the front of m_BufferedState, capped at the buffer length.
    /// </summary>
    private int m_TimestampCount;
    /// <summary>
    /// Every NetworkInterpolatedTransform on this GameObject, this one included, filled in Awake.
    /// </summary>
    private NetworkInterpolatedTransform[] nits;

    /// <summary>
    /// Per-second receive and send counts, zeroed each second in LateUpdate.
    /// </summary>
    private int recvCounter;
    private int sendCounter;
    private float counterTimer;
    /// <summary>
    /// After a change, set once the target has held still, so that IsChanged reports the stop
    /// exactly once.
    /// </summary>
    [NonSerialized]
    private bool stayFlag;

    public bool SendPosition
    {
        get
        {
            return (syncType & SyncType.Position) == SyncType.Position;
        }
    }
    public bool SendRotation
    {
        get
        {
            return (syncType & SyncType.Rotation) == SyncType.Rotation;
        }
    }

    /// <summary>
    /// Buffer of 30 samples; once full, each new sample pushes the oldest out.
    /// </summary>
    public NetworkInterpolatedTransform()
    {
        m_BufferedState = new State[30];
    }

    public override void OnStartClient()
    {
        base.OnStartClient();
    }

    /// <summary>
    /// If this component still has id 0, it keeps 0 and numbers its siblings from 1 upward in
    /// GetComponents order; for example, with three components the other two get 1 and 2. It goes
    /// through Networkid so the new ids are marked dirty and reach clients.
    /// </summary>
    public override void OnStartServer()
    {
        base.OnStartServer();
        if (id == 0)
        {
            int num = this.id + 1;
            foreach (NetworkInterpolatedTransform t in nits)
            {
                if (t != this)
                {
                    t.Networkid = num++;
                }
            }
        }
    }

    /// <summary>
    /// The owner sends its starting transform at once, without waiting for the send timer.
    /// </summary>
    public void Start()
    {
        if (hasAuthority)
        {
            SendTransform(true);
        }
    }



    /// <summary>
    /// nits is filled here, before OnStartServer and the RPC handlers read it.
    /// </summary>
    public void Awake()
    {
        if (!this.target)
        {
            this.target = transform;
        }
        // When NetworkGame.instance is null, the component disables itself, so Unity skips its
        // Update and LateUpdate.
        if (NetworkGame.instance == null)
        {
            enabled = false;
        }
        nits = GetComponents<NetworkInterpolatedTransform>();
    }
    internal void DisableAll()
    {
        foreach (NetworkInterpolatedTransform nit in this.nits)
        {
            // Unity's bool conversion skips components that have been destroyed.
            if (nit)
            {
                nit.enabled = false;
            }
        }
    }

    /// <summary>
    /// Owners skip their own broadcast because their transform is the source. The server skips it
    /// because it already stored the sample in CmdSendTransform, or is itself the sender.
    /// </summary>
    [ClientRpc(channel = 1)]
    public void RpcBroadcastTransform(Vector3 position, Vector3 scale, Quaternion rotation, long timestamp, int timestampNetwork, int nitID)
    {
        if (hasAuthority || isServer)
        {
            return;
        }
        // The message carries a component id, so the matching sibling stores the sample; ids no
        // sibling has are dropped.
        for (int i = 0; i < nits.Length; i++)
        {
            if (nits[i].id == nitID)
            {
                nits[i].PutState(position, scale, rotation, timestamp, timestampNetwork);
                break;
            }

        }
    }


    public override float GetNetworkSendInterval()
    {
        return 1.0f / (float)sendRate;
    }


    /// <summary>
    /// Runs on the server. It rebroadcasts first, so other clients get the sample, and then stores
    /// it in the server's own copy.
    /// </summary>
    [Command(channel = 1)]
    public void CmdSendTransform(Vector3 position, Vector3 scale, Quaternion rotation, long timestamp, int timestampNetwork, int nitID)
    {
        CallRpcBroadcastTransform(position, scale, rotation, timestamp, timestampNetwork, nitID);
        for (int i = 0; i < nits.Length; i++)
        {
            if (nits[i].id == nitID)
            {
                nits[i].PutState(position, scale, rotation, timestamp, timestampNetwork);
                break;
            }

        }
    }

    /// <summary>
    /// Shifts the buffer one slot toward the end, dropping the last entry, and writes the new
    /// sample at index 0. The millisecond timestamp becomes seconds; for example, 12500 becomes
    /// 12.5.
    /// </summary>
    public void PutState(Vector3 position, Vector3 scale, Quaternion rotation, long timestamp, int timestampNetwork)
    {
        for (int i = m_BufferedState.Length - 1; i >= 1; i--)
        {
            m_BufferedState[i] = m_BufferedState[i - 1];
        }

        State state;
        state.timestamp = timestamp / 1000d;
        state.pos = position;
        state.rot = rotation;
        m_BufferedState[0] = state;

        // The first sample ever received is applied directly, so the object does not start from
        // its spawn pose.
        if (m_TimestampCount == 0)
        {
            if (space == Space.Self)
            {
                if (SendPosition)
                {
                    target.localPosition = position;
                }
                if (SendRotation)
                {
                    target.localRotation = rotation;
                }
            }
            else
            {
                if (SendPosition)
                {
                    target.position = position;
                }
                if (SendRotation)
                {
                    target.rotation = rotation;
                }
            }

        }

        m_TimestampCount = Mathf.Min(m_TimestampCount + 1, m_BufferedState.Length);

        // Reorders the valid entries by State's own comparison. The check below expects newest
        // first and only logs entries out of that order.
        System.Array.Sort(m_BufferedState, 0, m_TimestampCount);

        for (int i = 0; i < m_TimestampCount - 1; i++)
        {
            if (m_BufferedState[i].timestamp < m_BufferedState[i + 1].timestamp)
            {
                Debug.Log("State inconsistent");
            }
        }
        UpdateTransform();
        recvCounter++;
    }

    void Update()
    {
        if (!lateUpdate && !hasAuthority)
        {
            UpdateTransform();
        }
    }


    /// <summary>
    /// Compares the target's world pose with the pose at the last send. It counts a move of more
    /// than 0.001 units (squared distance over 1e-6) or a turn over 0.1 degrees. Once motion stops,
    /// it returns true one more time so that a final resting pose is reported.
    /// </summary>
    public bool IsChanged()
    {
        // we need to check if the object has changed. If the position is different, rotation is different

        float posDiffSqr = (target.position - lastPosition).sqrMagnitude;

        if (posDiffSqr > 0.000001f)
        {
            stayFlag = false;
            return true;
        }

        float rotationDiffDegree = Quaternion.Angle(target.rotation, lastRotation);

        if (rotationDiffDegree > 0.1f)
        {
            stayFlag = false;
            return true;
        }

        if (!stayFlag)
        {
            stayFlag = true;
            return true;
        }


        return false;
    }

    /// <summary>
    /// Adds unscaled frame time until 1 / sendRate has passed, then sends and resets the timer;
    /// force skips the wait. With sendRate 10, a send goes out after 0.1 s have accumulated. The
    /// time of the frame that sends is not added.
    /// </summary>
    void SendTransform(bool force = false)
    {
        if (nextSendTimer >= 1.0f / sendRate || force)
        {
            sendCounter++;
            // Stored for IsChanged to compare against; these are always world values, whatever
            // space is.
            lastRotation = target.rotation;
            lastPosition = target.position;
            if (this.isServer)
            {
                if (space == Space.Self)
                {
                    CallRpcBroadcastTransform(target.localPosition, target.localScale, target.localRotation, NetworkPlayer.Instance.GetServerTimeMS(), NetworkTransport.GetNetworkTimestamp(), id);
                }
                else
                {
                    CallRpcBroadcastTransform(lastPosition, target.lossyScale, lastRotation, NetworkPlayer.Instance.GetServerTimeMS(), NetworkTransport.GetNetworkTimestamp(), id);
                }
            }
            else
            {
                if (space == Space.Self)
                {
                    CallCmdSendTransform(target.localPosition, target.localScale, target.localRotation, NetworkPlayer.Instance.GetServerTimeMS(), NetworkTransport.GetNetworkTimestamp(), id);
                }
                else
                {
                    CallCmdSendTransform(lastPosition, target.lossyScale, lastRotation, NetworkPlayer.Instance.GetServerTimeMS(), NetworkTransport.GetNetworkTimestamp(), id);
                }

            }


            nextSendTimer = 0.0f;
        }
        else
        {
            nextSendTimer += Time.unscaledDeltaTime;
        }
    }


    /// <summary>
    /// Sets interpolationTime to server time in seconds minus 0.2; for example, 10000 ms gives 9.8.
    /// With an empty buffer, no branch moves the target.
    /// </summary>
    void UpdateTransform()
    {
        double currentTime = (((double)((double)NetworkPlayer.Instance.GetServerTimeMS()) / 1000.0));
        double interpolationTime = currentTime - interpolationBackTime;

        // The newest sample is ahead of interpolationTime, so look for the first sample at or
        // before it, or else the oldest, and blend from it (ab) toward the next newer one (bb).
        if (m_BufferedState[0].timestamp > interpolationTime)
        {
            for (int i = 0; i < m_TimestampCount; i++)
            {
                if (m_BufferedState[i].timestamp <= interpolationTime || i == m_TimestampCount - 1)
                {
                    // With samples at 9.9 and 9.7 and interpolationTime 9.8, i = 1: bb = 9.9, ab =
                    // 9.7, t = 0.1 / 0.2 = 0.5. When i is 0, bb equals ab and t stays 0.
                    State bb = m_BufferedState[Mathf.Max(i - 1, 0)];
                    State ab = m_BufferedState[i];
                    double tDelta = bb.timestamp - ab.timestamp;

                    float t = 0.0F;
                    if (tDelta > 0.0001)
                    {
                        // If every sample is newer than interpolationTime, t is negative here.
                        // Vector3.Lerp and Quaternion.Slerp clamp t to 0, which holds the oldest
                        // sample.
                        t = (float)((interpolationTime - ab.timestamp) / tDelta);
                    }
                    //If moving to local position, convert it true localPosition
                    if (space == Space.Self)
                    {
                        if (SendPosition)
                        {
                            target.localPosition = Vector3.Lerp(ab.pos, bb.pos, t);
                        }
                        if (SendRotation)
                        {
                            target.localRotation = Quaternion.Slerp(ab.rot, bb.rot, t);
                        }
                    }
                    else
                    {
                        if (SendPosition)
                        {
                            target.position = Vector3.Lerp(ab.pos, bb.pos, t);
                        }
                        if (SendRotation)
                        {
                            target.rotation = Quaternion.Slerp(ab.rot, bb.rot, t);
                        }
                    }
                    break;
                }
            }
        }
        else if (m_TimestampCount > 1)
        {
            State latest = m_BufferedState[0];
            State previous = m_BufferedState[1];
            double tDelta = latest.timestamp - previous.timestamp;
            double stateDelta = interpolationTime - latest.timestamp;
            if (stateDelta > 1)
            {
                stateDelta = 1;
            }
            double t = stateDelta / tDelta;
            Vector3 posi = Vector3.LerpUnclamped(previous.pos, latest.pos, 1.0F + (float)t);
            Quaternion quati = Quaternion.SlerpUnclamped(previous.rot, latest.rot, 1.0F + (float)t);
            if (space == Space.Self)
            {
                if (SendPosition)
                {
                    target.localPosition = posi;
                }
                if (SendRotation)
                {
                    target.localRotation = quati;
                }
            }
            else
            {
                if (SendPosition)
                {
                    target.position = posi;
                }
                if (SendRotation)
                {
                    target.rotation = quati;
                }
            }
        }
        else if (m_TimestampCount == 1)
        {
            State latest = m_BufferedState[0];
            if (space == Space.Self)
            {
                if (SendPosition)
                {
                    target.localPosition = (target.localPosition + latest.pos) / 2.0F;
                }

                if (SendRotation)
                {
                    target.localRotation = Quaternion.Slerp(target.localRotation, latest.rot, 0.5F);
                }
            }
            else
            {
                if (SendPosition)
                {
                    target.position = (target.position + latest.pos) / 2.0F;
                }

                if (SendRotation)
                {
                    target.rotation = Quaternion.Slerp(target.rotation, latest.rot, 0.5F);
                }
            }
        }
    }

    /// <summary>
    /// Owners send from here, after the frame's movement has run; non-owners interpolate here if
    /// lateUpdate is set.
    /// </summary>
    public void LateUpdate()
    {
        if (this.hasAuthority)
        {
            SendTransform();
        }
        else if (lateUpdate)
        {
            UpdateTransform();
        }
        counterTimer += Time.unscaledDeltaTime;
        double currentTime = (((double)((double)NetworkPlayer.Instance.GetServerTimeMS()) / 1000.0));
        double interpolationTime = currentTime - interpolationBackTime;

        if (counterTimer > 1f)
        {
            counterTimer -= 1f;
            this.sendCounter = 0;
            this.recvCounter = 0;
        }
    }

    void UNetVersion()
    {
    }


    /// <summary>
    /// The setter marks dirty bit 1, so the next OnSerialize writes id.
    /// </summary>
    public int Networkid
    {
        get
        {
            return this.id;
        }
        [param: In]
        set
        {
            base.SetSyncVar<int>(value, ref this.id, 1u);
        }
    }

    /// <summary>
    /// Reads the arguments in the same order CallCmdSendTransform wrote them; the two must stay in
    /// step.
    /// </summary>
    protected static void InvokeCmdCmdSendTransform(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError((object)"Command CmdSendTransform called on client.");
        }
        else
        {
            ((NetworkInterpolatedTransform)obj).CmdSendTransform(reader.ReadVector3(), reader.ReadVector3(), reader.ReadQuaternion(), (long)reader.ReadPackedUInt64(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
        }
    }

    public void CallCmdSendTransform(Vector3 position, Vector3 scale, Quaternion rotation, long timestamp, int timestampNetwork, int nitID)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError((object)"Command function CmdSendTransform called on server.");
        }
        else if (base.isServer)
        {
            this.CmdSendTransform(position, scale, rotation, timestamp, timestampNetwork, nitID);
        }
        else
        {
            // Message layout is two shorts, the command hash, netId, then the arguments;
            // InvokeCmdCmdSendTransform reads the arguments in this order. It is sent on channel
            // 1.
            NetworkWriter writer = new NetworkWriter();
            writer.Write((short)0);
            writer.Write((short)5);
            writer.WritePackedUInt32((uint)NetworkInterpolatedTransform.kCmdCmdSendTransform);
            writer.Write(base.GetComponent<NetworkIdentity>().netId);
            writer.Write(position);
            writer.Write(scale);
            writer.Write(rotation);
            writer.WritePackedUInt64((ulong)timestamp);
            writer.WritePackedUInt32((uint)timestampNetwork);
            writer.WritePackedUInt32((uint)nitID);
            base.SendCommandInternal(writer, 1, "CmdSendTransform");
        }
    }

    protected static void InvokeRpcRpcBroadcastTransform(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError((object)"RPC RpcBroadcastTransform called on server.");
        }
        else
        {
            ((NetworkInterpolatedTransform)obj).RpcBroadcastTransform(reader.ReadVector3(), reader.ReadVector3(), reader.ReadQuaternion(), (long)reader.ReadPackedUInt64(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
        }
    }

    /// <summary>
    /// Builds the same layout as the command, with the RPC hash, for InvokeRpcRpcBroadcastTransform
    /// on each client.
    /// </summary>
    public void CallRpcBroadcastTransform(Vector3 position, Vector3 scale, Quaternion rotation, long timestamp, int timestampNetwork, int nitID)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError((object)"RPC Function RpcBroadcastTransform called on client.");
        }
        else
        {
            NetworkWriter writer = new NetworkWriter();
            writer.Write((short)0);
            writer.Write((short)2);
            writer.WritePackedUInt32((uint)NetworkInterpolatedTransform.kRpcRpcBroadcastTransform);
            writer.Write(base.GetComponent<NetworkIdentity>().netId);
            writer.Write(position);
            writer.Write(scale);
            writer.Write(rotation);
            writer.WritePackedUInt64((ulong)timestamp);
            writer.WritePackedUInt32((uint)timestampNetwork);
            writer.WritePackedUInt32((uint)nitID);
            base.SendRPCInternal(writer, 1, "RpcBroadcastTransform");
        }
    }

    private static int kRpcRpcBroadcastTransform = -792443556;
    private static int kCmdCmdSendTransform = -1788540791;

    /// <summary>
    /// Registers the handlers under the hash constants above, so incoming messages with those
    /// hashes reach the Invoke methods.
    /// </summary>
    static NetworkInterpolatedTransform()
    {
        NetworkBehaviour.RegisterCommandDelegate(typeof(NetworkInterpolatedTransform), NetworkInterpolatedTransform.kCmdCmdSendTransform, new NetworkBehaviour.CmdDelegate(NetworkInterpolatedTransform.InvokeCmdCmdSendTransform));
        NetworkBehaviour.RegisterRpcDelegate(typeof(NetworkInterpolatedTransform), NetworkInterpolatedTransform.kRpcRpcBroadcastTransform, new NetworkBehaviour.CmdDelegate(NetworkInterpolatedTransform.InvokeRpcRpcBroadcastTransform));
        NetworkCRC.RegisterBehaviour("NetworkInterpolatedTransform", 0);
    }

    /// <summary>
    /// The initial state writes only id. Updates write the dirty-bit mask, then id if bit 1 is set.
    /// It returns true only when id was written, although the mask is written either way.
    /// </summary>
    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        if (forceAll)
        {
            writer.WritePackedUInt32((uint)this.id);
            return true;
        }
        bool flag = false;
        if ((uint)(base.syncVarDirtyBits & 1u) != 0u)
        {
            if (!flag)
            {
                writer.WritePackedUInt32(base.syncVarDirtyBits);
                flag = true;
            }
            writer.WritePackedUInt32((uint)this.id);
        }
        if (!flag)
        {
            writer.WritePackedUInt32(base.syncVarDirtyBits);
        }
        return flag;
    }

    /// <summary>
    /// Mirrors OnSerialize: id alone for the initial state, otherwise the mask, then id only when
    /// bit 1 is set.
    /// </summary>
    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
        if (initialState)
        {
            this.id = (int)reader.ReadPackedUInt32();
            return;
        }
        int num = (int)reader.ReadPackedUInt32();
        if ((num & 1) != 0)
        {
            this.id = (int)reader.ReadPackedUInt32();
        }
    }
}
