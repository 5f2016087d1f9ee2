// Stand-in for UNET's NetworkIdentity and NetworkInstanceId: which copy of a networked object this is and who owns it.
using System;

namespace UnityEngine.Networking
{
	[Serializable]
	public struct NetworkInstanceId : IEquatable<NetworkInstanceId>
	{
		readonly uint value;

		public NetworkInstanceId(uint value)
		{
			this.value = value;
		}

		public uint Value
		{
			get { return value; }
		}

		public bool Equals(NetworkInstanceId other)
		{
			return value == other.value;
		}

		public override bool Equals(object obj)
		{
			return obj is NetworkInstanceId && Equals((NetworkInstanceId)obj);
		}

		public override int GetHashCode()
		{
			return (int)value;
		}

		public static bool operator ==(NetworkInstanceId a, NetworkInstanceId b)
		{
			return a.value == b.value;
		}

		public static bool operator !=(NetworkInstanceId a, NetworkInstanceId b)
		{
			return a.value != b.value;
		}

		public override string ToString()
		{
			return value.ToString();
		}
	}

	public class NetworkIdentity : MonoBehaviour
	{
		internal string assetId;
		[NonSerialized] internal NetworkInstanceId id;
		[NonSerialized] internal bool serverCopy;
		[NonSerialized] internal NetworkClient client;
		[NonSerialized] internal bool localPlayer;
		[NonSerialized] internal bool authority;
		[NonSerialized] internal short controllerId = -1;
		[NonSerialized] internal NetworkConnection toClient;
		[NonSerialized] int liveId;

		// The engine's Instantiate copies every field of engine types; a clone only counts as networked once spawned itself.
		bool live
		{
			get { return liveId == GetInstanceID(); }
		}

		public NetworkInstanceId netId
		{
			get { return live ? id : default(NetworkInstanceId); }
		}

		public bool isServer
		{
			get { return live && serverCopy && NetworkServer.active; }
		}

		public bool isClient
		{
			get { return live && client != null; }
		}

		public bool isLocalPlayer
		{
			get { return live && localPlayer; }
		}

		public bool hasAuthority
		{
			get { return live && authority; }
		}

		public short playerControllerId
		{
			get { return live ? controllerId : (short)-1; }
		}

		public NetworkConnection connectionToClient
		{
			get { return live ? toClient : null; }
		}

		public NetworkConnection connectionToServer
		{
			get { return live ? client?.connection : null; }
		}

		internal NetworkBehaviour[] behaviours
		{
			get { return GetComponents<NetworkBehaviour>(); }
		}

		internal void ClearNetState()
		{
			liveId = GetInstanceID();
			id = default(NetworkInstanceId);
			serverCopy = localPlayer = authority = false;
			client = null;
			controllerId = -1;
			toClient = null;
		}

		internal void WriteState(NetworkWriter writer, bool initialState)
		{
			NetworkBehaviour[] all = behaviours;
			writer.WritePackedUInt32((uint)all.Length);
			foreach (NetworkBehaviour b in all)
			{
				NetworkWriter part = new NetworkWriter();
				b.OnSerialize(part, initialState);
				writer.WriteChunk(part.ToArray());
			}
		}

		internal void ReadState(NetworkReader reader, bool initialState)
		{
			NetworkBehaviour[] all = behaviours;
			int count = (int)reader.ReadPackedUInt32();
			for (int i = 0; i < count; i++)
			{
				NetworkReader part = reader.ReadChunk();
				if (i < all.Length)
				{
					all[i].OnDeserialize(part, initialState);
				}
			}
		}

		internal void StartClient(NetworkClient owner)
		{
			client = owner;
			foreach (NetworkBehaviour b in behaviours)
			{
				b.OnStartClient();
			}
		}

		internal void StartLocalPlayer(short playerControllerId)
		{
			localPlayer = authority = true;
			controllerId = playerControllerId;
			client.connection.playerControllers.RemoveAll(p => p.playerControllerId == playerControllerId);
			client.connection.playerControllers.Add(new PlayerController(gameObject, playerControllerId));
			foreach (NetworkBehaviour b in behaviours)
			{
				b.OnStartLocalPlayer();
			}
		}

		void OnDestroy()
		{
			if (!live)
			{
				return;
			}
			if (serverCopy)
			{
				NetworkServer.Unspawn(this);
			}
			NetworkIdentity known;
			if (client != null && client.objects.TryGetValue(id.Value, out known) && ReferenceEquals(known, this))
			{
				client.objects.Remove(id.Value);
			}
		}
	}
}
