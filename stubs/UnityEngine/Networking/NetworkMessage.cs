// Stand-in for UNET's message types: MessageBase, NetworkMessage, the handler delegate, MsgType ids and error codes.
namespace UnityEngine.Networking
{
	public delegate void NetworkMessageDelegate(NetworkMessage netMsg);

	public abstract class MessageBase
	{
		public virtual void Serialize(NetworkWriter writer)
		{
		}

		public virtual void Deserialize(NetworkReader reader)
		{
		}
	}

	public class NetworkMessage
	{
		public short msgType;
		public NetworkConnection conn;
		public NetworkReader reader;

		public TMsg ReadMessage<TMsg>() where TMsg : MessageBase, new()
		{
			return reader.ReadMessage<TMsg>();
		}
	}

	public class MsgType
	{
		public const short ObjectDestroy = 1;
		public const short Rpc = 2;
		public const short ObjectSpawn = 3;
		public const short Owner = 4;
		public const short Command = 5;
		public const short SyncEvent = 7;
		public const short UpdateVars = 8;
		public const short Connect = 32;
		public const short Disconnect = 33;
		public const short Error = 34;
		public const short Ready = 35;
		public const short AddPlayer = 37;
		public const short Highest = 47;
	}

	public enum NetworkError
	{
		Ok = 0
	}
}

namespace UnityEngine.Networking.NetworkSystem
{
	public class ErrorMessage : MessageBase
	{
		public int errorCode;

		public override void Serialize(NetworkWriter writer)
		{
			writer.Write((ushort)errorCode);
		}

		public override void Deserialize(NetworkReader reader)
		{
			errorCode = reader.ReadUInt16();
		}
	}
}

namespace UnityEngine.Networking.Types
{
	public enum NetworkID : ulong
	{
		Invalid = ulong.MaxValue
	}
}
