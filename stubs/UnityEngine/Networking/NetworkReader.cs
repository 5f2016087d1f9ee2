// Stand-in for UNET's NetworkReader: reads back what NetworkWriter wrote; object ids resolve on the receiving side.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.Networking
{
	public class NetworkReader
	{
		readonly byte[] buffer;
		internal Dictionary<uint, NetworkIdentity> objects;

		public NetworkReader(byte[] buffer)
		{
			this.buffer = buffer;
		}

		public int Position { get; private set; }

		ReadOnlySpan<byte> Take(int count)
		{
			if (Position + count > buffer.Length)
			{
				throw new IndexOutOfRangeException("NetworkReader: read past the end of the message");
			}
			Position += count;
			return buffer.AsSpan(Position - count, count);
		}

		public byte ReadByte()
		{
			return Take(1)[0];
		}

		public bool ReadBoolean()
		{
			return ReadByte() != 0;
		}

		public short ReadInt16()
		{
			return BinaryPrimitives.ReadInt16LittleEndian(Take(2));
		}

		public ushort ReadUInt16()
		{
			return BinaryPrimitives.ReadUInt16LittleEndian(Take(2));
		}

		public int ReadInt32()
		{
			return BinaryPrimitives.ReadInt32LittleEndian(Take(4));
		}

		public uint ReadUInt32()
		{
			return BinaryPrimitives.ReadUInt32LittleEndian(Take(4));
		}

		public long ReadInt64()
		{
			return BinaryPrimitives.ReadInt64LittleEndian(Take(8));
		}

		public float ReadSingle()
		{
			return BinaryPrimitives.ReadSingleLittleEndian(Take(4));
		}

		public string ReadString()
		{
			return Encoding.UTF8.GetString(Take((int)ReadPackedUInt32()));
		}

		public Vector3 ReadVector3()
		{
			return new Vector3(ReadSingle(), ReadSingle(), ReadSingle());
		}

		public Quaternion ReadQuaternion()
		{
			return new Quaternion(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle());
		}

		public NetworkIdentity ReadNetworkIdentity()
		{
			NetworkIdentity found;
			(objects ?? NetworkServer.objects).TryGetValue(ReadPackedUInt32(), out found);
			return found ? found : null;
		}

		public GameObject ReadGameObject()
		{
			NetworkIdentity found = ReadNetworkIdentity();
			return found ? found.gameObject : null;
		}

		public uint ReadPackedUInt32()
		{
			return (uint)ReadPackedUInt64();
		}

		public ulong ReadPackedUInt64()
		{
			ulong value = 0;
			for (int shift = 0; ; shift += 7)
			{
				byte b = ReadByte();
				value |= (ulong)(b & 0x7F) << shift;
				if (b < 0x80)
				{
					return value;
				}
			}
		}

		public T ReadMessage<T>() where T : MessageBase, new()
		{
			T msg = new T();
			msg.Deserialize(this);
			return msg;
		}

		internal NetworkReader ReadChunk()
		{
			return new NetworkReader(Take((int)ReadPackedUInt32()).ToArray()) { objects = objects };
		}
	}
}
