// Stand-in for UNET's NetworkDiscovery: servers started in this process broadcast their data to listening clients on the same port.
using System;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
	public class NetworkDiscovery : MonoBehaviour
	{
		const float BroadcastInterval = 1f;
		const string LoopbackAddress = "::ffff:127.0.0.1";
		static readonly List<NetworkDiscovery> started = new List<NetworkDiscovery>();
		public int broadcastPort = 47777;
		public string broadcastData = "HELLO";
		bool initialized;
		float nextBroadcast;

		public bool running { get; private set; }

		public bool isServer { get; private set; }

		public bool isClient { get; private set; }

		public bool Initialize()
		{
			if (broadcastData.Length >= 1024)
			{
				Debug.LogError("NetworkDiscovery Initialize - data too large. max is 1024");
				return false;
			}
			initialized = true;
			return true;
		}

		public bool StartAsServer()
		{
			return Begin(true);
		}

		public bool StartAsClient()
		{
			return Begin(false);
		}

		bool Begin(bool server)
		{
			if (!initialized || running)
			{
				Debug.LogError("NetworkDiscovery " + (running ? "already started" : "not initialized"));
				return false;
			}
			running = true;
			isServer = server;
			isClient = !server;
			nextBroadcast = Time.unscaledTime;
			started.Add(this);
			return true;
		}

		public void StopBroadcast()
		{
			running = isServer = isClient = false;
			started.Remove(this);
		}

		public virtual void OnReceivedBroadcast(string fromAddress, string data)
		{
		}

		// Called once per frame: each running server, every BroadcastInterval, reaches every client listening on its port.
		internal static void Broadcast()
		{
			started.RemoveAll(d => !d);
			foreach (NetworkDiscovery server in started.ToArray())
			{
				if (!server.isServer || Time.unscaledTime < server.nextBroadcast)
				{
					continue;
				}
				server.nextBroadcast = Time.unscaledTime + BroadcastInterval;
				foreach (Action<int, string> hear in NetworkLoopback.listeners.ToArray())
				{
					hear(server.broadcastPort, server.broadcastData);
				}
			}
		}

		// A broadcast (from this engine or another one in the process) reaches the clients listening on its port.
		internal static void Hear(int port, string data)
		{
			foreach (NetworkDiscovery listener in started.ToArray())
			{
				if (listener && listener.isClient && listener.broadcastPort == port)
				{
					listener.OnReceivedBroadcast(LoopbackAddress, data);
				}
			}
		}

		internal static void ResetState()
		{
			started.Clear();
		}
	}
}
