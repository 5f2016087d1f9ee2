// Stand-in for UNET's NetworkServer: listens in-process, spawns objects on every ready client, routes commands and SyncVars.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Networking
{
	public static class NetworkServer
	{
		internal static readonly Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate>();
		internal static readonly Dictionary<uint, NetworkIdentity> objects = new Dictionary<uint, NetworkIdentity>();
		internal static readonly List<NetworkConnection> connections = new List<NetworkConnection>();
		static int listenPort = -1;
		static uint nextNetId = 1;
		static int nextConnectionId = 1;
		static readonly Func<Action<byte[]>, Action<byte[]>> acceptRemote = AcceptRemote;

		public static bool active { get; private set; }

		public static bool localClientActive { get; private set; }

		public static bool Listen(int serverPort)
		{
			Unlisten();
			active = true;
			listenPort = serverPort;
			NetworkLoopback.servers[serverPort] = acceptRemote;
			return true;
		}

		static void Unlisten()
		{
			Func<Action<byte[]>, Action<byte[]>> listening;
			if (NetworkLoopback.servers.TryGetValue(listenPort, out listening) && listening == acceptRemote)
			{
				NetworkLoopback.servers.Remove(listenPort);
			}
			listenPort = -1;
		}

		public static void Shutdown()
		{
			DisconnectAll();
			objects.Clear();
			active = false;
			Unlisten();
		}

		public static void Reset()
		{
			connections.ForEach(c => c.open = false);
			connections.Clear();
			active = localClientActive = false;
			Unlisten();
		}

		internal static void ResetState()
		{
			Reset();
			handlers.Clear();
			objects.Clear();
			nextNetId = 1;
			nextConnectionId = 1;
		}

		public static void RegisterHandler(short msgType, NetworkMessageDelegate handler)
		{
			handlers[msgType] = handler;
		}

		public static void ClearHandlers()
		{
			handlers.Clear();
		}

		public static void ClearLocalObjects()
		{
			objects.Clear();
		}

		public static void ClearSpawners()
		{
			ClientScene.prefabs.Clear();
		}

		public static void ResetConnectionStats()
		{
			// The loopback keeps no traffic statistics.
		}

		public static void DisconnectAll()
		{
			foreach (NetworkConnection conn in connections)
			{
				conn.SendBytes(NetworkLoopback.StartMessage(MsgType.Disconnect).ToArray());
				conn.open = false;
			}
			connections.Clear();
			localClientActive = false;
		}

		// A client's connect attempt reaches the listening server (this engine's, else another one's in the process): both
		// ends get a Connect message.
		internal static bool Accept(NetworkConnection clientEnd, string address, int port)
		{
			bool local = clientEnd.client.isLocal;
			Func<Action<byte[]>, Action<byte[]>> other;
			if (!local && !NetworkLoopback.IsLocalAddress(address))
			{
				return false;
			}
			if (!active || port != listenPort && !local)
			{
				if (local || !NetworkLoopback.servers.TryGetValue(port, out other) || other == acceptRemote)
				{
					return false;
				}
				clientEnd.remote = other(data => NetworkLoopback.Post(clientEnd, data));
				return clientEnd.remote != null;
			}
			NetworkConnection serverEnd = new NetworkConnection(null, local ? 0 : nextConnectionId++, local ? -1 : 0);
			clientEnd.connectionId = serverEnd.connectionId;
			clientEnd.hostId = serverEnd.hostId;
			serverEnd.peer = clientEnd;
			clientEnd.peer = serverEnd;
			connections.Add(serverEnd);
			localClientActive |= local;
			byte[] connect = NetworkLoopback.StartMessage(MsgType.Connect).ToArray();
			clientEnd.SendBytes(connect);
			serverEnd.SendBytes(connect);
			return true;
		}

		// A client of another engine in the process connects: what it sends arrives through the returned delegate.
		static Action<byte[]> AcceptRemote(Action<byte[]> toClient)
		{
			if (!active)
			{
				return null;
			}
			NetworkConnection serverEnd = new NetworkConnection(null, nextConnectionId++, 0) { remote = toClient };
			connections.Add(serverEnd);
			byte[] connect = NetworkLoopback.StartMessage(MsgType.Connect).ToArray();
			serverEnd.SendBytes(connect);
			NetworkLoopback.Post(serverEnd, connect);
			return data => NetworkLoopback.Post(serverEnd, data);
		}

		internal static bool HandleInternal(NetworkConnection conn, short msgType, NetworkReader reader)
		{
			switch (msgType)
			{
				case MsgType.Command:
					NetworkBehaviour.Invoke(msgType, reader);
					return true;
				case MsgType.Ready:
					SetClientReady(conn);
					return true;
				case MsgType.Disconnect:
					connections.Remove(conn);
					return true;
				case MsgType.Connect:
					return true;
			}
			return false;
		}

		internal static void SetClientReady(NetworkConnection conn)
		{
			if (conn.isReady)
			{
				return;
			}
			conn.isReady = true;
			foreach (NetworkIdentity id in objects.Values.ToArray())
			{
				SendSpawn(conn, id);
			}
		}

		public static void Spawn(GameObject obj)
		{
			NetworkIdentity id = obj ? obj.GetComponent<NetworkIdentity>() : null;
			if (!active || !id)
			{
				Debug.LogError("Spawn of " + obj + " needs an active server and a NetworkIdentity.");
				return;
			}
			NetworkIdentity known;
			if (objects.TryGetValue(id.netId.Value, out known) && ReferenceEquals(known, id))
			{
				return;
			}
			id.ClearNetState();
			id.id = new NetworkInstanceId(nextNetId++);
			id.serverCopy = id.authority = true;
			if (string.IsNullOrEmpty(id.assetId))
			{
				id.assetId = ClientScene.FindAssetId(obj);
			}
			objects[id.netId.Value] = id;
			foreach (NetworkBehaviour b in id.behaviours)
			{
				b.OnStartServer();
			}
			foreach (NetworkConnection conn in connections.ToArray())
			{
				if (conn.isReady)
				{
					SendSpawn(conn, id);
				}
			}
		}

		// The host's own client shares the server's objects; a remote client gets a spawn message with the initial state.
		static void SendSpawn(NetworkConnection conn, NetworkIdentity id)
		{
			if (conn.isLocal)
			{
				conn.peer.client.objects[id.netId.Value] = id;
				id.StartClient(conn.peer.client);
				return;
			}
			NetworkWriter writer = NetworkLoopback.StartMessage(MsgType.ObjectSpawn);
			writer.WritePackedUInt32(id.netId.Value);
			writer.Write(id.assetId ?? "");
			writer.Write(id.transform.position);
			writer.Write(id.transform.rotation);
			id.WriteState(writer, true);
			conn.SendBytes(writer.ToArray());
		}

		public static bool AddPlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId)
		{
			NetworkIdentity id = player ? player.GetComponent<NetworkIdentity>() : null;
			if (!id)
			{
				Debug.LogError("AddPlayer: playerGameObject has no NetworkIdentity.");
				return false;
			}
			conn.playerControllers.RemoveAll(p => p.playerControllerId == playerControllerId);
			conn.playerControllers.Add(new PlayerController(player, playerControllerId));
			SetClientReady(conn);
			Spawn(player);
			id.toClient = conn;
			id.controllerId = playerControllerId;
			id.authority = conn.isLocal;
			if (conn.isLocal)
			{
				id.StartLocalPlayer(playerControllerId);
			}
			else
			{
				NetworkWriter writer = NetworkLoopback.StartMessage(MsgType.Owner);
				writer.WritePackedUInt32(id.netId.Value);
				writer.Write(playerControllerId);
				conn.SendBytes(writer.ToArray());
			}
			return true;
		}

		internal static void DestroyPlayersForConnection(NetworkConnection conn)
		{
			foreach (PlayerController player in conn.playerControllers)
			{
				if (player.gameObject)
				{
					Destroy(player.gameObject);
				}
			}
			conn.playerControllers.Clear();
		}

		public static void Destroy(GameObject obj)
		{
			NetworkIdentity id = obj ? obj.GetComponent<NetworkIdentity>() : null;
			if (id)
			{
				Unspawn(id);
			}
			Object.Destroy(obj);
		}

		internal static void Unspawn(NetworkIdentity id)
		{
			NetworkIdentity known;
			if (!objects.TryGetValue(id.netId.Value, out known) || !ReferenceEquals(known, id))
			{
				return;
			}
			objects.Remove(id.netId.Value);
			NetworkWriter writer = NetworkLoopback.StartMessage(MsgType.ObjectDestroy);
			writer.WritePackedUInt32(id.netId.Value);
			SendToReady(writer.ToArray(), false);
		}

		internal static void SendToReady(byte[] data, bool includeLocal = true)
		{
			foreach (NetworkConnection conn in connections)
			{
				if (conn.isReady && (includeLocal || !conn.isLocal))
				{
					conn.SendBytes(data);
				}
			}
		}

		// Each frame: every spawned object with dirty SyncVars (and its send interval elapsed) goes to the remote clients.
		internal static void SendDirtyVars()
		{
			foreach (NetworkIdentity id in objects.Values.ToArray())
			{
				if (!id)
				{
					continue;
				}
				NetworkBehaviour[] all = id.behaviours;
				if (!all.Any(b => b.syncVarDirtyBits != 0 && Time.time - b.lastSendTime >= b.GetNetworkSendInterval()))
				{
					continue;
				}
				NetworkWriter writer = NetworkLoopback.StartMessage(MsgType.UpdateVars);
				writer.WritePackedUInt32(id.netId.Value);
				id.WriteState(writer, false);
				foreach (NetworkBehaviour b in all)
				{
					b.ClearAllDirtyBits();
					b.lastSendTime = Time.time;
				}
				SendToReady(writer.ToArray(), false);
			}
		}
	}
}
