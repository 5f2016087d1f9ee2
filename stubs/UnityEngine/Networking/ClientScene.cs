// Stand-in for UNET's ClientScene: registered prefabs, readiness and player requests of the clients in this process.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Networking
{
	public static class ClientScene
	{
		internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

		public static void RegisterPrefab(GameObject prefab)
		{
			NetworkIdentity id = prefab ? prefab.GetComponent<NetworkIdentity>() : null;
			if (!id)
			{
				Debug.LogError("Could not register '" + prefab + "' since it contains no NetworkIdentity component");
				return;
			}
			if (string.IsNullOrEmpty(id.assetId))
			{
				// A prefab's asset id is the same in every build of the game: here, its name.
				id.assetId = prefab.name;
			}
			prefabs[id.assetId] = prefab;
		}

		internal static GameObject FindPrefab(string assetId)
		{
			GameObject prefab;
			prefabs.TryGetValue(assetId, out prefab);
			return prefab;
		}

		// Objects instantiated before their prefab was registered are matched by the clone's name.
		internal static string FindAssetId(GameObject obj)
		{
			string name = obj.name.Replace("(Clone)", "").Trim();
			return prefabs.FirstOrDefault(p => p.Value && p.Value.name == name).Key ?? "";
		}

		public static bool Ready(NetworkConnection conn)
		{
			if (conn.isReady)
			{
				return false;
			}
			conn.isReady = true;
			return conn.SendBytes(NetworkLoopback.StartMessage(MsgType.Ready).ToArray());
		}

		public static bool AddPlayer(NetworkConnection readyConn, short playerControllerId, MessageBase extraMessage)
		{
			Ready(readyConn);
			NetworkWriter writer = NetworkLoopback.StartMessage(MsgType.AddPlayer);
			writer.Write(playerControllerId);
			writer.Write(extraMessage != null);
			if (extraMessage != null)
			{
				NetworkWriter extra = new NetworkWriter();
				extraMessage.Serialize(extra);
				writer.WriteChunk(extra.ToArray());
			}
			return readyConn.SendBytes(writer.ToArray());
		}

		public static void DestroyAllClientObjects()
		{
			foreach (NetworkClient client in NetworkClient.allClients)
			{
				client.DestroyObjects();
			}
		}
	}
}
