// Stand-in for UNET's NetworkWriter: a growing little-endian byte buffer with varints and Unity types.
using System;
using System.Buffers.Binary;
using System.Text;

namespace UnityEngine.Networking
{
	public class NetworkWriter
	{
		byte[] buffer = new byte[64];

		public int Position { get; private set; }

		public byte[] ToArray()
		{
			byte[] copy = new byte[Position];
			Array.Copy(buffer, copy, Position);
			return copy;
		}

		Span<byte> Take(int count)
		{
			if (Position + count > buffer.Length)
			{
				Array.Resize(ref buffer, Math.Max(buffer.Length * 2, Position + count));
			}
			Span<byte> span = buffer.AsSpan(Position, count);
			Position += count;
			return span;
		}

		public void Write(byte value)
		{
			Take(1)[0] = value;
		}

		public void Write(bool value)
		{
			Write((byte)(value ? 1 : 0));
		}

		public void Write(short value)
		{
			BinaryPrimitives.WriteInt16LittleEndian(Take(2), value);
		}

		public void Write(ushort value)
		{
			BinaryPrimitives.WriteUInt16LittleEndian(Take(2), value);
		}

		public void Write(int value)
		{
			BinaryPrimitives.WriteInt32LittleEndian(Take(4), value);
		}

		public void Write(uint value)
		{
			BinaryPrimitives.WriteUInt32LittleEndian(Take(4), value);
		}

		public void Write(long value)
		{
			BinaryPrimitives.WriteInt64LittleEndian(Take(8), value);
		}

		public void Write(float value)
		{
			BinaryPrimitives.WriteSingleLittleEndian(Take(4), value);
		}

		public void Write(string value)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(value ?? "");
			WriteChunk(bytes);
		}

		public void Write(Vector3 value)
		{
			Write(value.x);
			Write(value.y);
			Write(value.z);
		}

		public void Write(Quaternion value)
		{
			Write(value.x);
			Write(value.y);
			Write(value.z);
			Write(value.w);
		}

		public void Write(NetworkInstanceId value)
		{
			WritePackedUInt32(value.Value);
		}

		public void Write(NetworkIdentity value)
		{
			WritePackedUInt32(value ? value.netId.Value : 0);
		}

		public void Write(GameObject value)
		{
			Write(value ? value.GetComponent<NetworkIdentity>() : null);
		}

		public void Write(MessageBase msg)
		{
			msg.Serialize(this);
		}

		public void WritePackedUInt32(uint value)
		{
			WritePackedUInt64(value);
		}

		public void WritePackedUInt64(ulong value)
		{
			while (value >= 0x80)
			{
				Write((byte)(value | 0x80));
				value >>= 7;
			}
			Write((byte)value);
		}

		internal void WriteChunk(byte[] bytes)
		{
			WritePackedUInt32((uint)bytes.Length);
			bytes.CopyTo(Take(bytes.Length));
		}
	}
}
