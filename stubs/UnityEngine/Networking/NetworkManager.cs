// Stand-in for UNET's NetworkManager and NetworkManagerHUD: starts/stops host, server and client and calls the game's overrides.
using System.Collections.Generic;

namespace UnityEngine.Networking
{
	public class NetworkManager : MonoBehaviour
	{
		public static NetworkManager singleton;
		public string networkAddress = "localhost";
		public int networkPort = 7777;
		public GameObject playerPrefab;
		public List<GameObject> spawnPrefabs = new List<GameObject>();
		public NetworkClient client;
		public bool isNetworkActive;

		void Awake()
		{
			singleton = this;
		}

		public NetworkClient StartHost()
		{
			if (!StartServer())
			{
				return null;
			}
			client = NetworkClient.ConnectLocal();
			RegisterClientMessages(client);
			return client;
		}

		public bool StartServer()
		{
			if (!NetworkServer.Listen(networkPort))
			{
				return false;
			}
			NetworkServer.RegisterHandler(MsgType.Disconnect, m => OnServerDisconnect(m.conn));
			NetworkServer.RegisterHandler(MsgType.AddPlayer, OnServerAddPlayerMessage);
			isNetworkActive = true;
			return true;
		}

		public NetworkClient StartClient()
		{
			client = new NetworkClient();
			RegisterClientMessages(client);
			client.Connect(networkAddress, networkPort);
			isNetworkActive = true;
			return client;
		}

		void RegisterClientMessages(NetworkClient c)
		{
			c.RegisterHandler(MsgType.Connect, m => OnClientConnect(m.conn));
			c.RegisterHandler(MsgType.Disconnect, m => OnClientDisconnect(m.conn));
			if (playerPrefab)
			{
				ClientScene.RegisterPrefab(playerPrefab);
			}
			foreach (GameObject prefab in spawnPrefabs)
			{
				ClientScene.RegisterPrefab(prefab);
			}
		}

		public void StopHost()
		{
			StopServer();
			StopClient();
		}

		public void StopServer()
		{
			if (!NetworkServer.active)
			{
				return;
			}
			NetworkServer.Shutdown();
			isNetworkActive = false;
		}

		public void StopClient()
		{
			if (client != null)
			{
				client.Shutdown();
				client.DestroyObjects();
				client = null;
			}
			isNetworkActive = false;
		}

		void OnServerAddPlayerMessage(NetworkMessage msg)
		{
			short playerControllerId = msg.reader.ReadInt16();
			if (msg.reader.ReadBoolean())
			{
				OnServerAddPlayer(msg.conn, playerControllerId, msg.reader.ReadChunk());
			}
			else
			{
				OnServerAddPlayer(msg.conn, playerControllerId);
			}
		}

		public virtual void OnServerAddPlayer(NetworkConnection conn, short playerControllerId, NetworkReader extraMessageReader)
		{
			AddPlayerFromPrefab(conn, playerControllerId);
		}

		public virtual void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
		{
			AddPlayerFromPrefab(conn, playerControllerId);
		}

		void AddPlayerFromPrefab(NetworkConnection conn, short playerControllerId)
		{
			if (!playerPrefab || !playerPrefab.GetComponent<NetworkIdentity>())
			{
				Debug.LogError("The PlayerPrefab is empty or has no NetworkIdentity on the NetworkManager.");
				return;
			}
			GameObject player = Object.Instantiate(playerPrefab, Vector3.zero, Quaternion.identity);
			NetworkServer.AddPlayerForConnection(conn, player, playerControllerId);
		}

		public virtual void OnServerRemovePlayer(NetworkConnection conn, PlayerController player)
		{
			if (player.gameObject)
			{
				NetworkServer.Destroy(player.gameObject);
			}
		}

		public virtual void OnServerDisconnect(NetworkConnection conn)
		{
			NetworkServer.DestroyPlayersForConnection(conn);
		}

		public virtual void OnClientConnect(NetworkConnection conn)
		{
			ClientScene.Ready(conn);
			ClientScene.AddPlayer(conn, 0, null);
		}

		public virtual void OnClientDisconnect(NetworkConnection conn)
		{
			StopClient();
		}

		public virtual void OnClientSceneChanged(NetworkConnection conn)
		{
			ClientScene.Ready(conn);
		}
	}

	public class NetworkManagerHUD : MonoBehaviour
	{
		public bool showGUI = true;

		void OnGUI()
		{
			NetworkManager manager = GetComponent<NetworkManager>();
			if (!showGUI || !manager)
			{
				return;
			}
			string state = !manager.isNetworkActive ? "LAN Host / LAN Client / LAN Server Only"
				: NetworkServer.active ? (manager.client != null ? "Host" : "Server") + ": port=" + manager.networkPort
				: (manager.client != null && manager.client.isConnected ? "Client: " : "Connecting to ") + manager.networkAddress + ":" + manager.networkPort;
			GUI.Label(new Rect(10, 40, 300, 20), state);
		}
	}
}
