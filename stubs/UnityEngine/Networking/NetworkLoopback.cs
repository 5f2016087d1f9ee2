// Stand-in for UNET's transport: an in-memory queue of serialised messages, delivered once per frame.
using System.Collections.Generic;
using System.Net;
using System.Runtime.CompilerServices;

namespace UnityEngine.Networking
{
	internal static class NetworkLoopback
	{
		static readonly Queue<KeyValuePair<NetworkConnection, byte[]>> queue = new Queue<KeyValuePair<NetworkConnection, byte[]>>();

		[ModuleInitializer]
		internal static void Hook()
		{
			EngineHost.Frame += Pump;
			EngineHost.WorldReset += Reset;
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
