// Stand-in for UNET's NetworkClient: one client in this process, with its own table of object copies.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Networking
{
	public class NetworkClient
	{
		internal static readonly List<NetworkClient> allClients = new List<NetworkClient>();
		internal readonly Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate>();
		internal readonly Dictionary<uint, NetworkIdentity> objects = new Dictionary<uint, NetworkIdentity>();
		internal bool isLocal;

		public NetworkClient()
		{
			allClients.Add(this);
		}

		public static bool active
		{
			get { return allClients.Count > 0; }
		}

		public NetworkConnection connection { get; private set; }

		public bool isConnected { get; private set; }

		public void Connect(string serverIp, int serverPort)
		{
			Disconnect();
			connection = new NetworkConnection(this, 0, 0);
			if (!NetworkServer.Accept(connection, serverIp, serverPort))
			{
				NetworkLoopback.Post(connection, NetworkLoopback.StartMessage(MsgType.Disconnect).ToArray());
			}
		}

		internal static NetworkClient ConnectLocal()
		{
			NetworkClient local = new NetworkClient { isLocal = true };
			local.Connect(null, 0);
			return local;
		}

		public void Disconnect()
		{
			if (connection != null && connection.open && isConnected)
			{
				connection.SendBytes(NetworkLoopback.StartMessage(MsgType.Disconnect).ToArray());
			}
			if (connection != null)
			{
				connection.open = false;
			}
			isConnected = false;
		}

		public void RegisterHandler(short msgType, NetworkMessageDelegate handler)
		{
			handlers[msgType] = handler;
		}

		internal void Shutdown()
		{
			Disconnect();
			allClients.Remove(this);
		}

		internal void DestroyObjects()
		{
			foreach (NetworkIdentity id in objects.Values.ToArray())
			{
				if (id)
				{
					Object.Destroy(id.gameObject);
				}
			}
			objects.Clear();
		}

		internal bool HandleInternal(short msgType, NetworkReader reader)
		{
			NetworkIdentity id;
			switch (msgType)
			{
				case MsgType.Connect:
					isConnected = true;
					return true;
				case MsgType.Disconnect:
					isConnected = false;
					return true;
				case MsgType.Rpc:
				case MsgType.SyncEvent:
					NetworkBehaviour.Invoke(msgType, reader);
					return true;
				case MsgType.ObjectSpawn:
					SpawnCopy(reader);
					return true;
				case MsgType.ObjectDestroy:
					if (objects.TryGetValue(reader.ReadPackedUInt32(), out id) && id)
					{
						objects.Remove(id.netId.Value);
						Object.Destroy(id.gameObject);
					}
					return true;
				case MsgType.Owner:
					if (objects.TryGetValue(reader.ReadPackedUInt32(), out id) && id)
					{
						id.StartLocalPlayer(reader.ReadInt16());
					}
					return true;
				case MsgType.UpdateVars:
					if (objects.TryGetValue(reader.ReadPackedUInt32(), out id) && id)
					{
						id.ReadState(reader, false);
					}
					return true;
			}
			return false;
		}

		// A remote client builds its own copy from the registered prefab (or, for unregistered objects, from the server's object).
		void SpawnCopy(NetworkReader reader)
		{
			uint netId = reader.ReadPackedUInt32();
			GameObject prefab = ClientScene.FindPrefab(reader.ReadString());
			Vector3 position = reader.ReadVector3();
			Quaternion rotation = reader.ReadQuaternion();
			NetworkIdentity original;
			if (!prefab && NetworkServer.objects.TryGetValue(netId, out original) && original)
			{
				prefab = original.gameObject;
			}
			if (!prefab || objects.ContainsKey(netId))
			{
				Debug.LogWarning("Failed to spawn server object netId " + netId + " on client " + connection.connectionId);
				return;
			}
			GameObject copy = Object.Instantiate(prefab, position, rotation);
			if (!copy.activeSelf)
			{
				copy.SetActive(true);
			}
			NetworkIdentity id = copy.GetComponent<NetworkIdentity>();
			id.ClearNetState();
			id.id = new NetworkInstanceId(netId);
			id.client = this;
			objects[netId] = id;
			id.ReadState(reader, true);
			id.StartClient(this);
		}
	}
}
