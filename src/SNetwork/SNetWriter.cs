/*
 * Serializes primitive values and strings into a byte array supplied by the caller, advancing one
 * cursor after each write so successive calls lay fields end to end. Multi-byte integers and
 * floats are stored big-endian through IPAddress.HostToNetworkOrder, and strings carry a two-byte
 * length prefix. GetBufferLength reports how many bytes have been written so far, and objects
 * implementing INetSerialize write their fields back through this same writer.
 */
using System.Net;
using System;
using System.Text;

namespace SNetwork {
	public class SNetWriter {
		private byte[] m_Buff;
		/// <summary>
		/// Next free index in m_Buff, which is also the count of bytes written so far. It starts at
		/// 0 and is never reset, so one writer serves one message.
		/// </summary>
		private ushort m_Position;

		public SNetWriter(byte[] buff)
		{
			m_Buff = buff;
		}

		public ushort GetBufferLength()
		{
			return m_Position;
		}

		public void Write(bool value)
		{
			Buffer.BlockCopy (BitConverter.GetBytes(value), 0, m_Buff, m_Position, 1);
			++m_Position;
		}
		
		public void Write(sbyte value)
		{
			m_Buff [m_Position] = (byte)value;
			++m_Position;
		}
		
		public void Write(byte value)
		{
			m_Buff [m_Position] = value;
			++m_Position;
		}
		
		public void Write(short value)
		{
			Buffer.BlockCopy (BitConverter.GetBytes(IPAddress.HostToNetworkOrder(value)), 0, m_Buff, m_Position, 2);
			m_Position += 2;
		}
		
		public void Write(ushort value)
		{
			// The cast keeps the bit pattern. For example, 65535 becomes -1 and is written as FF
			// FF, while 258 is written as 01 02.
			Buffer.BlockCopy (BitConverter.GetBytes(IPAddress.HostToNetworkOrder((short)value)), 0, m_Buff, m_Position, 2);
			m_Position += 2;
		}
		
		public void Write(int value)
		{
			Buffer.BlockCopy (BitConverter.GetBytes(IPAddress.HostToNetworkOrder(value)), 0, m_Buff, m_Position, 4);
			m_Position += 4;
		}
		
		public void Write(uint value)
		{
			Buffer.BlockCopy (BitConverter.GetBytes(IPAddress.HostToNetworkOrder((int)value)), 0, m_Buff, m_Position, 4);
			m_Position += 4;
		}
		
		public void Write(long value)
		{
			Buffer.BlockCopy (BitConverter.GetBytes(IPAddress.HostToNetworkOrder(value)), 0, m_Buff, m_Position, 8);
			m_Position += 8;
		}
		
		public void Write(ulong value)
		{
			Buffer.BlockCopy (BitConverter.GetBytes(IPAddress.HostToNetworkOrder((long)value)), 0, m_Buff, m_Position, 8);
			m_Position += 8;
		}
		
		public void Write(float value)
		{
			byte[] bytes = new byte[4];
			Buffer.BlockCopy (BitConverter.GetBytes(value), 0, bytes, 0, 4);
			// Reinterprets the float's bits as an int so they can be swapped to network order like
			// any 32-bit integer.
			int n32 = BitConverter.ToInt32(bytes, 0);
			Buffer.BlockCopy(BitConverter.GetBytes(IPAddress.HostToNetworkOrder(n32)), 0, m_Buff, m_Position, 4);
			m_Position += 4;
		}
		
		public void Write(double value)
		{
			byte[] bytes = new byte[8];
			Buffer.BlockCopy (BitConverter.GetBytes(value), 0, bytes, 0, 8);
			long n64 = BitConverter.ToInt64(bytes, 0);
			Buffer.BlockCopy(BitConverter.GetBytes(IPAddress.HostToNetworkOrder(n64)), 0, m_Buff, m_Position, 8);
			m_Position += 8;
		}
		
		/// <summary>
		/// The prefix holds the UTF-8 byte count, and exactly that many bytes are copied, as the
		/// reader expects.
		/// </summary>
		public void Write(string value)
		{
			ushort length = (ushort)Encoding.UTF8.GetByteCount(value);
			// An empty string writes only the prefix 00 00.
			Write(length);
			Buffer.BlockCopy(Encoding.UTF8.GetBytes(value), 0, m_Buff, m_Position, length);
			m_Position += length;
		}

		public void Write(INetSerialize value)
		{
			value.Write(this);
		}
	}
}
