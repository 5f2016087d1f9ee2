// Stand-in for UNET's NetworkBehaviour: the runtime side of the game's generated network code (commands, RPCs, events, SyncVars).
using System;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
	public class NetworkBehaviour : MonoBehaviour
	{
		public delegate void CmdDelegate(NetworkBehaviour obj, NetworkReader reader);

		static readonly Dictionary<(short, int), List<KeyValuePair<Type, CmdDelegate>>> invokers = new Dictionary<(short, int), List<KeyValuePair<Type, CmdDelegate>>>();
		[NonSerialized] internal float lastSendTime = float.MinValue;

		NetworkIdentity identity
		{
			get { return GetComponent<NetworkIdentity>(); }
		}

		public bool isServer
		{
			get { return identity && identity.isServer; }
		}

		public bool isClient
		{
			get { return identity && identity.isClient; }
		}

		public bool isLocalPlayer
		{
			get { return identity && identity.isLocalPlayer; }
		}

		public bool hasAuthority
		{
			get { return identity && identity.hasAuthority; }
		}

		public NetworkInstanceId netId
		{
			get { return identity ? identity.netId : default(NetworkInstanceId); }
		}

		public NetworkConnection connectionToClient
		{
			get { return identity ? identity.connectionToClient : null; }
		}

		public NetworkConnection connectionToServer
		{
			get { return identity ? identity.connectionToServer : null; }
		}

		protected internal uint syncVarDirtyBits { get; private set; }

		protected bool syncVarHookGuard { get; set; }

		public void SetDirtyBit(uint dirtyBit)
		{
			syncVarDirtyBits |= dirtyBit;
		}

		public void ClearAllDirtyBits()
		{
			syncVarDirtyBits = 0;
		}

		protected void SetSyncVar<T>(T value, ref T fieldValue, uint dirtyBit)
		{
			if (!EqualityComparer<T>.Default.Equals(value, fieldValue))
			{
				SetDirtyBit(dirtyBit);
				fieldValue = value;
			}
		}

		public virtual bool OnSerialize(NetworkWriter writer, bool initialState)
		{
			if (!initialState)
			{
				writer.WritePackedUInt32(0);
			}
			return false;
		}

		public virtual void OnDeserialize(NetworkReader reader, bool initialState)
		{
			if (!initialState)
			{
				reader.ReadPackedUInt32();
			}
		}

		public virtual void OnStartServer()
		{
		}

		public virtual void OnStartClient()
		{
		}

		public virtual void OnStartLocalPlayer()
		{
		}

		public virtual float GetNetworkSendInterval()
		{
			return 0.1f;
		}

		protected static void RegisterCommandDelegate(Type invokeClass, int cmdHash, CmdDelegate func)
		{
			Register(MsgType.Command, invokeClass, cmdHash, func);
		}

		protected static void RegisterRpcDelegate(Type invokeClass, int cmdHash, CmdDelegate func)
		{
			Register(MsgType.Rpc, invokeClass, cmdHash, func);
		}

		protected static void RegisterEventDelegate(Type invokeClass, int cmdHash, CmdDelegate func)
		{
			Register(MsgType.SyncEvent, invokeClass, cmdHash, func);
		}

		static void Register(short kind, Type invokeClass, int hash, CmdDelegate func)
		{
			List<KeyValuePair<Type, CmdDelegate>> list;
			if (!invokers.TryGetValue((kind, hash), out list))
			{
				invokers[(kind, hash)] = list = new List<KeyValuePair<Type, CmdDelegate>>();
			}
			list.RemoveAll(e => e.Key == invokeClass);
			list.Add(new KeyValuePair<Type, CmdDelegate>(invokeClass, func));
		}

		// Reads the call header the generated code wrote (hash, netId) and runs the registered delegate on this side's copy.
		internal static void Invoke(short kind, NetworkReader reader)
		{
			int hash = (int)reader.ReadPackedUInt32();
			uint target = reader.ReadPackedUInt32();
			NetworkIdentity found;
			List<KeyValuePair<Type, CmdDelegate>> list;
			if (!reader.objects.TryGetValue(target, out found) || !found)
			{
				Debug.LogWarning("Did not find target for message " + kind + " for netId " + target);
				return;
			}
			if (invokers.TryGetValue((kind, hash), out list))
			{
				foreach (NetworkBehaviour b in found.behaviours)
				{
					foreach (KeyValuePair<Type, CmdDelegate> entry in list)
					{
						if (entry.Key.IsInstanceOfType(b))
						{
							entry.Value(b, reader);
							return;
						}
					}
				}
			}
			Debug.LogWarning("Found no behaviour for message " + kind + " hash " + hash + " on " + found.name);
		}

		protected void SendCommandInternal(NetworkWriter writer, int channelId, string cmdName)
		{
			if (!isLocalPlayer && !hasAuthority)
			{
				Debug.LogWarning("Trying to send command " + cmdName + " for object without authority.");
				return;
			}
			if (connectionToServer == null || !connectionToServer.SendBytes(writer.ToArray()))
			{
				Debug.LogError("Send command " + cmdName + " attempted with no client running.");
			}
		}

		protected void SendRPCInternal(NetworkWriter writer, int channelId, string rpcName)
		{
			if (!isServer)
			{
				Debug.LogWarning("ClientRpc " + rpcName + " called on un-spawned object: " + name);
				return;
			}
			NetworkServer.SendToReady(writer.ToArray());
		}

		protected void SendEventInternal(NetworkWriter writer, int channelId, string eventName)
		{
			if (!isServer)
			{
				Debug.LogWarning("SendEvent " + eventName + " called on un-spawned object: " + name);
				return;
			}
			NetworkServer.SendToReady(writer.ToArray());
		}
	}
}
