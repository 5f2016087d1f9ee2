// Stand-in for UNET's transport: an in-memory queue of serialised messages, delivered once per frame. Another copy of
// this engine in the process (a second player's device, in an assembly load context of its own) reaches this one's
// servers and discovery broadcasts through process-wide tables of plain delegates, as a second phone on the LAN would.
using System;
using System.Collections.Generic;
using System.Net;
using System.Runtime.CompilerServices;

namespace UnityEngine.Networking
{
	internal static class NetworkLoopback
	{
		static readonly Queue<KeyValuePair<NetworkConnection, byte[]>> queue = new Queue<KeyValuePair<NetworkConnection, byte[]>>();

		internal static readonly Dictionary<int, Func<Action<byte[]>, Action<byte[]>>> servers = Shared<Dictionary<int, Func<Action<byte[]>, Action<byte[]>>>>("UnityEngine.Networking.servers");
		internal static readonly List<Action<int, string>> listeners = Shared<List<Action<int, string>>>("UnityEngine.Networking.listeners");

		[ModuleInitializer]
		internal static void Hook()
		{
			EngineHost.Frame += Pump;
			EngineHost.WorldReset += Reset;
			listeners.Add(NetworkDiscovery.Hear);
		}

		static T Shared<T>(string name) where T : class, new()
		{
			T table = AppDomain.CurrentDomain.GetData(name) as T;
			if (table == null)
			{
				AppDomain.CurrentDomain.SetData(name, table = new T());
			}
			return table;
		}

		internal static NetworkWriter StartMessage(short msgType)
		{
			NetworkWriter writer = new NetworkWriter();
			writer.Write((short)0);
			writer.Write(msgType);
			return writer;
		}

		internal static void Post(NetworkConnection to, byte[] data)
		{
			queue.Enqueue(new KeyValuePair<NetworkConnection, byte[]>(to, data));
		}

		internal static bool IsLocalAddress(string address)
		{
			IPAddress ip;
			if (address == "localhost")
			{
				return true;
			}
			if (!IPAddress.TryParse(address ?? "", out ip))
			{
				return false;
			}
			return IPAddress.IsLoopback(ip.IsIPv4MappedToIPv6 ? ip.MapToIPv4() : ip);
		}

		static void Pump()
		{
			NetworkServer.SendDirtyVars();
			// Only what was sent before this pump arrives now; replies go out with the next frame.
			for (int count = queue.Count; count > 0; count--)
			{
				KeyValuePair<NetworkConnection, byte[]> packet = queue.Dequeue();
				packet.Key.Receive(packet.Value);
			}
			NetworkDiscovery.Broadcast();
		}

		static void Reset()
		{
			queue.Clear();
			NetworkServer.ResetState();
			NetworkClient.allClients.Clear();
			ClientScene.prefabs.Clear();
			NetworkManager.singleton = null;
			NetworkDiscovery.ResetState();
		}
	}
}
