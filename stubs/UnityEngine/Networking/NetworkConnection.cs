// Stand-in for UNET's NetworkConnection and PlayerController: one end of an in-process loopback link.
using System;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
	public class PlayerController
	{
		public short playerControllerId;
		public NetworkIdentity unetView;
		public GameObject gameObject;

		internal PlayerController(GameObject go, short playerControllerId)
		{
			gameObject = go;
			unetView = go.GetComponent<NetworkIdentity>();
			this.playerControllerId = playerControllerId;
		}
	}

	public class NetworkConnection : IDisposable
	{
		public int hostId;
		public int connectionId;
		public bool isReady;
		public List<PlayerController> playerControllers = new List<PlayerController>();
		internal NetworkConnection peer;
		internal Action<byte[]> remote;
		internal readonly NetworkClient client;
		internal Dictionary<short, NetworkMessageDelegate> handlers;
		internal bool open = true;

		internal NetworkConnection(NetworkClient client, int connectionId, int hostId)
		{
			this.client = client;
			this.connectionId = connectionId;
			this.hostId = hostId;
			handlers = client != null ? client.handlers : NetworkServer.handlers;
		}

		internal bool isLocal
		{
			get { return (client ?? peer?.client)?.isLocal == true; }
		}

		public void RegisterHandler(short msgType, NetworkMessageDelegate handler)
		{
			handlers[msgType] = handler;
		}

		public bool Send(short msgType, MessageBase msg)
		{
			NetworkWriter writer = NetworkLoopback.StartMessage(msgType);
			msg.Serialize(writer);
			return SendBytes(writer.ToArray());
		}

		internal bool SendBytes(byte[] data)
		{
			if (!open || peer == null && remote == null)
			{
				return false;
			}
			if (peer != null)
			{
				NetworkLoopback.Post(peer, data);
			}
			else
			{
				remote(data);
			}
			return true;
		}

		internal void Receive(byte[] data)
		{
			if (!open)
			{
				return;
			}
			NetworkReader reader = new NetworkReader(data) { objects = client != null ? client.objects : NetworkServer.objects };
			reader.ReadInt16();
			short msgType = reader.ReadInt16();
			bool handled = client != null ? client.HandleInternal(msgType, reader) : NetworkServer.HandleInternal(this, msgType, reader);
			if (msgType == MsgType.Disconnect)
			{
				open = false;
			}
			NetworkMessageDelegate handler;
			if (handlers.TryGetValue(msgType, out handler))
			{
				handler(new NetworkMessage { msgType = msgType, conn = this, reader = reader });
			}
			else if (!handled)
			{
				Debug.LogWarning("Unknown message ID " + msgType + " on connection " + connectionId);
			}
		}

		public void Dispose()
		{
			open = false;
			playerControllers.Clear();
		}
	}
}
