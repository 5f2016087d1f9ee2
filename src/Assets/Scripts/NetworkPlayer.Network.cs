using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.Networking;

// The network code that Unity's weaver generates for NetworkPlayer's [Command], [ClientRpc] and [SyncVar] members, in the form
// its siblings (NetworkEnemy, SmallMech, NetworkInterpolatedTransform) carry: senders, receivers, SyncVar properties, serialisation.
public partial class NetworkPlayer
{
    private static int kCmdCmdRequestEffect;
    private static int kCmdCmdPing;
    private static int kCmdCmdRevived;
    private static int kCmdCmdPickMagicBox;
    private static int kCmdCmdMagicEffect;
    private static int kCmdCmdMatchEnded;
    private static int kCmdCmdOnDeath;
    private static int kCmdCmdSetStatus;
    private static int kCmdCmdSetName;
    private static int kCmdCmdReadyLobby;
    private static int kCmdCmdSyncState;
    private static int kRpcRpcUseEffect;
    private static int kRpcRpcKilled;
    private static int kRpcRpcPing;
    private static int kRpcRpcPickMagicBox;
    private static int kRpcRpcMagicEffect;
    private static int kRpcRpcMatchEnded;
    private static int kRpcRpcSetPlayersCount;
    private static int kRpcRpcStartMultiplayer;
    private static int kRpcRpcStartMultiplayerCoop;

    static NetworkPlayer()
    {
        kCmdCmdRequestEffect = 682898545;
        NetworkBehaviour.RegisterCommandDelegate(typeof(NetworkPlayer), kCmdCmdRequestEffect, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdRequestEffect));
        kCmdCmdPing = -357651743;
        NetworkBehaviour.RegisterCommandDelegate(typeof(NetworkPlayer), kCmdCmdPing, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdPing));
        kCmdCmdRevived = -1616126496;
        NetworkBehaviour.RegisterCommandDelegate(typeof(NetworkPlayer), kCmdCmdRevived, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdRevived));
        kCmdCmdPickMagicBox = -266084722;
        NetworkBehaviour.RegisterCommandDelegate(typeof(NetworkPlayer), kCmdCmdPickMagicBox, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdPickMagicBox));
        kCmdCmdMagicEffect = 2076493135;
        NetworkBehaviour.RegisterCommandDelegate(typeof(NetworkPlayer), kCmdCmdMagicEffect, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdMagicEffect));
        kCmdCmdMatchEnded = -469275100;
        NetworkBehaviour.RegisterCommandDelegate(typeof(NetworkPlayer), kCmdCmdMatchEnded, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdMatchEnded));
        kCmdCmdOnDeath = 227677190;
        NetworkBehaviour.RegisterCommandDelegate(typeof(NetworkPlayer), kCmdCmdOnDeath, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdOnDeath));
        kCmdCmdSetStatus = 1761315557;
        NetworkBehaviour.RegisterCommandDelegate(typeof(NetworkPlayer), kCmdCmdSetStatus, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdSetStatus));
        kCmdCmdSetName = -731294146;
        NetworkBehaviour.RegisterCommandDelegate(typeof(NetworkPlayer), kCmdCmdSetName, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdSetName));
        kCmdCmdReadyLobby = -1759659486;
        NetworkBehaviour.RegisterCommandDelegate(typeof(NetworkPlayer), kCmdCmdReadyLobby, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdReadyLobby));
        kCmdCmdSyncState = 1655867047;
        NetworkBehaviour.RegisterCommandDelegate(typeof(NetworkPlayer), kCmdCmdSyncState, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdSyncState));
        kRpcRpcUseEffect = -1363273005;
        NetworkBehaviour.RegisterRpcDelegate(typeof(NetworkPlayer), kRpcRpcUseEffect, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcUseEffect));
        kRpcRpcKilled = 532929922;
        NetworkBehaviour.RegisterRpcDelegate(typeof(NetworkPlayer), kRpcRpcKilled, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcKilled));
        kRpcRpcPing = 188412855;
        NetworkBehaviour.RegisterRpcDelegate(typeof(NetworkPlayer), kRpcRpcPing, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcPing));
        kRpcRpcPickMagicBox = -182652572;
        NetworkBehaviour.RegisterRpcDelegate(typeof(NetworkPlayer), kRpcRpcPickMagicBox, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcPickMagicBox));
        kRpcRpcMagicEffect = 278069177;
        NetworkBehaviour.RegisterRpcDelegate(typeof(NetworkPlayer), kRpcRpcMagicEffect, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcMagicEffect));
        kRpcRpcMatchEnded = 1689468538;
        NetworkBehaviour.RegisterRpcDelegate(typeof(NetworkPlayer), kRpcRpcMatchEnded, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcMatchEnded));
        kRpcRpcSetPlayersCount = -539341670;
        NetworkBehaviour.RegisterRpcDelegate(typeof(NetworkPlayer), kRpcRpcSetPlayersCount, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcSetPlayersCount));
        kRpcRpcStartMultiplayer = 754894429;
        NetworkBehaviour.RegisterRpcDelegate(typeof(NetworkPlayer), kRpcRpcStartMultiplayer, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcStartMultiplayer));
        kRpcRpcStartMultiplayerCoop = 1768584010;
        NetworkBehaviour.RegisterRpcDelegate(typeof(NetworkPlayer), kRpcRpcStartMultiplayerCoop, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcStartMultiplayerCoop));
        NetworkCRC.RegisterBehaviour("NetworkPlayer", 0);
    }

    public int Networkkills
    {
        get
        {
            return kills;
        }
        [param: In]
        set
        {
            if (NetworkServer.localClientActive && !syncVarHookGuard)
            {
                syncVarHookGuard = true;
                UpdateKills(value);
                syncVarHookGuard = false;
            }
            SetSyncVar<int>(value, ref kills, 1U);
        }
    }

    public float NetworkmagicFiller
    {
        get
        {
            return magicFiller;
        }
        [param: In]
        set
        {
            SetSyncVar<float>(value, ref magicFiller, 2U);
        }
    }

    public string NetworkplayerName
    {
        get
        {
            return playerName;
        }
        [param: In]
        set
        {
            SetSyncVar<string>(value, ref playerName, 4U);
        }
    }

    public bool NetworkplayerReady
    {
        get
        {
            return playerReady;
        }
        [param: In]
        set
        {
            SetSyncVar<bool>(value, ref playerReady, 8U);
        }
    }

    public int Networkdeaths
    {
        get
        {
            return deaths;
        }
        [param: In]
        set
        {
            SetSyncVar<int>(value, ref deaths, 16U);
        }
    }

    public int Networkscore
    {
        get
        {
            return score;
        }
        [param: In]
        set
        {
            SetSyncVar<int>(value, ref score, 32U);
        }
    }

    public bool NetworkfullVersion
    {
        get
        {
            return fullVersion;
        }
        [param: In]
        set
        {
            SetSyncVar<bool>(value, ref fullVersion, 64U);
        }
    }

    public SyncState NetworkcurrState
    {
        get
        {
            return currState;
        }
        [param: In]
        set
        {
            SetSyncVar<SyncState>(value, ref currState, 128U);
        }
    }

    protected static void InvokeCmdCmdRequestEffect(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdRequestEffect called on client.");
            return;
        }
        (obj as NetworkPlayer).CmdRequestEffect();
    }

    public void CallCmdRequestEffect()
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdRequestEffect called on server.");
            return;
        }
        if (isServer)
        {
            CmdRequestEffect();
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdRequestEffect);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        SendCommandInternal(writer, 0, "CmdRequestEffect");
    }

    protected static void InvokeCmdCmdPing(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdPing called on client.");
            return;
        }
        (obj as NetworkPlayer).CmdPing((long)reader.ReadPackedUInt64(), (int)reader.ReadPackedUInt32());
    }

    public void CallCmdPing(long clientTime, int networkTimestamp)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdPing called on server.");
            return;
        }
        if (isServer)
        {
            CmdPing(clientTime, networkTimestamp);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdPing);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.WritePackedUInt64((ulong)clientTime);
        writer.WritePackedUInt32((uint)networkTimestamp);
        SendCommandInternal(writer, 0, "CmdPing");
    }

    protected static void InvokeCmdCmdRevived(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdRevived called on client.");
            return;
        }
        (obj as NetworkPlayer).CmdRevived();
    }

    public void CallCmdRevived()
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdRevived called on server.");
            return;
        }
        if (isServer)
        {
            CmdRevived();
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdRevived);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        SendCommandInternal(writer, 0, "CmdRevived");
    }

    protected static void InvokeCmdCmdPickMagicBox(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdPickMagicBox called on client.");
            return;
        }
        (obj as NetworkPlayer).CmdPickMagicBox(reader.ReadGameObject(), reader.ReadGameObject());
    }

    public void CallCmdPickMagicBox(GameObject magicBox, GameObject player)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdPickMagicBox called on server.");
            return;
        }
        if (isServer)
        {
            CmdPickMagicBox(magicBox, player);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdPickMagicBox);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(magicBox);
        writer.Write(player);
        SendCommandInternal(writer, 0, "CmdPickMagicBox");
    }

    protected static void InvokeCmdCmdMagicEffect(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdMagicEffect called on client.");
            return;
        }
        (obj as NetworkPlayer).CmdMagicEffect((int)reader.ReadPackedUInt32(), reader.ReadGameObject(), reader.ReadVector3(), reader.ReadVector3(), reader.ReadGameObject());
    }

    public void CallCmdMagicEffect(int magicEffectIndex, GameObject user, Vector3 position, Vector3 direction, GameObject target)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdMagicEffect called on server.");
            return;
        }
        if (isServer)
        {
            CmdMagicEffect(magicEffectIndex, user, position, direction, target);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdMagicEffect);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.WritePackedUInt32((uint)magicEffectIndex);
        writer.Write(user);
        writer.Write(position);
        writer.Write(direction);
        writer.Write(target);
        SendCommandInternal(writer, 0, "CmdMagicEffect");
    }

    protected static void InvokeCmdCmdMatchEnded(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdMatchEnded called on client.");
            return;
        }
        (obj as NetworkPlayer).CmdMatchEnded(reader.ReadGameObject());
    }

    public void CallCmdMatchEnded(GameObject winner)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdMatchEnded called on server.");
            return;
        }
        if (isServer)
        {
            CmdMatchEnded(winner);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdMatchEnded);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(winner);
        SendCommandInternal(writer, 0, "CmdMatchEnded");
    }

    protected static void InvokeCmdCmdOnDeath(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdOnDeath called on client.");
            return;
        }
        (obj as NetworkPlayer).CmdOnDeath();
    }

    public void CallCmdOnDeath()
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdOnDeath called on server.");
            return;
        }
        if (isServer)
        {
            CmdOnDeath();
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdOnDeath);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        SendCommandInternal(writer, 0, "CmdOnDeath");
    }

    protected static void InvokeCmdCmdSetStatus(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdSetStatus called on client.");
            return;
        }
        (obj as NetworkPlayer).CmdSetStatus(reader.ReadBoolean());
    }

    public void CallCmdSetStatus(bool full)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdSetStatus called on server.");
            return;
        }
        if (isServer)
        {
            CmdSetStatus(full);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdSetStatus);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(full);
        SendCommandInternal(writer, 0, "CmdSetStatus");
    }

    protected static void InvokeCmdCmdSetName(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdSetName called on client.");
            return;
        }
        (obj as NetworkPlayer).CmdSetName(reader.ReadString());
    }

    public void CallCmdSetName(string name)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdSetName called on server.");
            return;
        }
        if (isServer)
        {
            CmdSetName(name);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdSetName);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(name);
        SendCommandInternal(writer, 0, "CmdSetName");
    }

    protected static void InvokeCmdCmdReadyLobby(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdReadyLobby called on client.");
            return;
        }
        (obj as NetworkPlayer).CmdReadyLobby();
    }

    public void CallCmdReadyLobby()
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdReadyLobby called on server.");
            return;
        }
        if (isServer)
        {
            CmdReadyLobby();
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdReadyLobby);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        SendCommandInternal(writer, 0, "CmdReadyLobby");
    }

    protected static void InvokeCmdCmdSyncState(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdSyncState called on client.");
            return;
        }
        (obj as NetworkPlayer).CmdSyncState((SyncState)reader.ReadPackedUInt32(), (SyncState)reader.ReadPackedUInt32());
    }

    public void CallCmdSyncState(SyncState state, SyncState excpectedState)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdSyncState called on server.");
            return;
        }
        if (isServer)
        {
            CmdSyncState(state, excpectedState);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdSyncState);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.WritePackedUInt32((uint)state);
        writer.WritePackedUInt32((uint)excpectedState);
        SendCommandInternal(writer, 0, "CmdSyncState");
    }

    protected static void InvokeRpcRpcUseEffect(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcUseEffect called on server.");
            return;
        }
        (obj as NetworkPlayer).RpcUseEffect();
    }

    public void CallRpcUseEffect()
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcUseEffect called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcUseEffect);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        SendRPCInternal(writer, 0, "RpcUseEffect");
    }

    protected static void InvokeRpcRpcKilled(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcKilled called on server.");
            return;
        }
        (obj as NetworkPlayer).RpcKilled(reader.ReadVector3(), (int)reader.ReadPackedUInt32());
    }

    public void CallRpcKilled(Vector3 position, int score)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcKilled called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcKilled);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(position);
        writer.WritePackedUInt32((uint)score);
        SendRPCInternal(writer, 0, "RpcKilled");
    }

    protected static void InvokeRpcRpcPing(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcPing called on server.");
            return;
        }
        (obj as NetworkPlayer).RpcPing((long)reader.ReadPackedUInt64(), (int)reader.ReadPackedUInt32());
    }

    public void CallRpcPing(long serverTime, int networkTimestamp)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcPing called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcPing);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.WritePackedUInt64((ulong)serverTime);
        writer.WritePackedUInt32((uint)networkTimestamp);
        SendRPCInternal(writer, 0, "RpcPing");
    }

    protected static void InvokeRpcRpcPickMagicBox(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcPickMagicBox called on server.");
            return;
        }
        (obj as NetworkPlayer).RpcPickMagicBox(reader.ReadGameObject(), reader.ReadGameObject());
    }

    public void CallRpcPickMagicBox(GameObject magicBox, GameObject player)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcPickMagicBox called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcPickMagicBox);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(magicBox);
        writer.Write(player);
        SendRPCInternal(writer, 0, "RpcPickMagicBox");
    }

    protected static void InvokeRpcRpcMagicEffect(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcMagicEffect called on server.");
            return;
        }
        (obj as NetworkPlayer).RpcMagicEffect((int)reader.ReadPackedUInt32(), reader.ReadGameObject(), reader.ReadVector3(), reader.ReadVector3(), reader.ReadGameObject());
    }

    public void CallRpcMagicEffect(int magicEffectIndex, GameObject user, Vector3 position, Vector3 direction, GameObject target)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcMagicEffect called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcMagicEffect);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.WritePackedUInt32((uint)magicEffectIndex);
        writer.Write(user);
        writer.Write(position);
        writer.Write(direction);
        writer.Write(target);
        SendRPCInternal(writer, 0, "RpcMagicEffect");
    }

    protected static void InvokeRpcRpcMatchEnded(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcMatchEnded called on server.");
            return;
        }
        (obj as NetworkPlayer).RpcMatchEnded(reader.ReadGameObject());
    }

    public void CallRpcMatchEnded(GameObject winner)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcMatchEnded called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcMatchEnded);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(winner);
        SendRPCInternal(writer, 0, "RpcMatchEnded");
    }

    protected static void InvokeRpcRpcSetPlayersCount(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcSetPlayersCount called on server.");
            return;
        }
        (obj as NetworkPlayer).RpcSetPlayersCount((int)reader.ReadPackedUInt32());
    }

    public void CallRpcSetPlayersCount(int players)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSetPlayersCount called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcSetPlayersCount);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.WritePackedUInt32((uint)players);
        SendRPCInternal(writer, 0, "RpcSetPlayersCount");
    }

    protected static void InvokeRpcRpcStartMultiplayer(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcStartMultiplayer called on server.");
            return;
        }
        (obj as NetworkPlayer).RpcStartMultiplayer((int)reader.ReadPackedUInt32());
    }

    public void CallRpcStartMultiplayer(int kills)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcStartMultiplayer called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcStartMultiplayer);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.WritePackedUInt32((uint)kills);
        SendRPCInternal(writer, 0, "RpcStartMultiplayer");
    }

    protected static void InvokeRpcRpcStartMultiplayerCoop(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcStartMultiplayerCoop called on server.");
            return;
        }
        (obj as NetworkPlayer).RpcStartMultiplayerCoop((GameManager.Difficulty)reader.ReadPackedUInt32());
    }

    public void CallRpcStartMultiplayerCoop(GameManager.Difficulty difficulty)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcStartMultiplayerCoop called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcStartMultiplayerCoop);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.WritePackedUInt32((uint)difficulty);
        SendRPCInternal(writer, 0, "RpcStartMultiplayerCoop");
    }

    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        if (forceAll)
        {
            writer.WritePackedUInt32((uint)kills);
            writer.Write(magicFiller);
            writer.Write(playerName);
            writer.Write(playerReady);
            writer.WritePackedUInt32((uint)deaths);
            writer.WritePackedUInt32((uint)score);
            writer.Write(fullVersion);
            writer.WritePackedUInt32((uint)currState);
            return true;
        }
        bool flag = false;
        if ((syncVarDirtyBits & 1U) != 0U)
        {
            if (!flag)
            {
                writer.WritePackedUInt32(syncVarDirtyBits);
                flag = true;
            }
            writer.WritePackedUInt32((uint)kills);
        }
        if ((syncVarDirtyBits & 2U) != 0U)
        {
            if (!flag)
            {
                writer.WritePackedUInt32(syncVarDirtyBits);
                flag = true;
            }
            writer.Write(magicFiller);
        }
        if ((syncVarDirtyBits & 4U) != 0U)
        {
            if (!flag)
            {
                writer.WritePackedUInt32(syncVarDirtyBits);
                flag = true;
            }
            writer.Write(playerName);
        }
        if ((syncVarDirtyBits & 8U) != 0U)
        {
            if (!flag)
            {
                writer.WritePackedUInt32(syncVarDirtyBits);
                flag = true;
            }
            writer.Write(playerReady);
        }
        if ((syncVarDirtyBits & 16U) != 0U)
        {
            if (!flag)
            {
                writer.WritePackedUInt32(syncVarDirtyBits);
                flag = true;
            }
            writer.WritePackedUInt32((uint)deaths);
        }
        if ((syncVarDirtyBits & 32U) != 0U)
        {
            if (!flag)
            {
                writer.WritePackedUInt32(syncVarDirtyBits);
                flag = true;
            }
            writer.WritePackedUInt32((uint)score);
        }
        if ((syncVarDirtyBits & 64U) != 0U)
        {
            if (!flag)
            {
                writer.WritePackedUInt32(syncVarDirtyBits);
                flag = true;
            }
            writer.Write(fullVersion);
        }
        if ((syncVarDirtyBits & 128U) != 0U)
        {
            if (!flag)
            {
                writer.WritePackedUInt32(syncVarDirtyBits);
                flag = true;
            }
            writer.WritePackedUInt32((uint)currState);
        }
        if (!flag)
        {
            writer.WritePackedUInt32(syncVarDirtyBits);
        }
        return flag;
    }

    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
        if (initialState)
        {
            kills = (int)reader.ReadPackedUInt32();
            magicFiller = reader.ReadSingle();
            playerName = reader.ReadString();
            playerReady = reader.ReadBoolean();
            deaths = (int)reader.ReadPackedUInt32();
            score = (int)reader.ReadPackedUInt32();
            fullVersion = reader.ReadBoolean();
            currState = (SyncState)reader.ReadPackedUInt32();
            return;
        }
        int num = (int)reader.ReadPackedUInt32();
        if ((num & 1) != 0)
        {
            UpdateKills((int)reader.ReadPackedUInt32());
        }
        if ((num & 2) != 0)
        {
            magicFiller = reader.ReadSingle();
        }
        if ((num & 4) != 0)
        {
            playerName = reader.ReadString();
        }
        if ((num & 8) != 0)
        {
            playerReady = reader.ReadBoolean();
        }
        if ((num & 16) != 0)
        {
            deaths = (int)reader.ReadPackedUInt32();
        }
        if ((num & 32) != 0)
        {
            score = (int)reader.ReadPackedUInt32();
        }
        if ((num & 64) != 0)
        {
            fullVersion = reader.ReadBoolean();
        }
        if ((num & 128) != 0)
        {
            currState = (SyncState)reader.ReadPackedUInt32();
        }
    }
}
