/*
 * Reads packet fields one after another from a byte buffer. Each overload decodes one value at the
 * current offset and then moves the offset past it. Multi-byte numbers are big-endian on the wire
 * and are converted with IPAddress.NetworkToHostOrder. Message types implementing INetSerialize
 * call these overloads in their field order.
 */
using System;
using System.Net;
using System.Text;

namespace SNetwork
{
    public class SNetReader
    {
        byte[] m_Buff;
        /// <summary>
        /// Offset of the next unread byte. It only grows as values are read.
        /// </summary>
        ushort m_Position = 0;

        public SNetReader(byte[] buff)
        {
            m_Buff = buff;
        }

        /// <summary>
        /// Returns how many bytes have been consumed so far, not the size of the buffer.
        /// </summary>
        public ushort GetBufferLength()
        {
            return m_Position;
        }

        public void Read(ref bool value)
        {
            // BitConverter.ToBoolean treats any nonzero byte as true.
            value = BitConverter.ToBoolean(m_Buff, m_Position);
            m_Position++;
        }

        public void Read(ref sbyte value)
        {
            value = (sbyte)m_Buff[m_Position];
            m_Position++;
        }

        public void Read(ref byte value)
        {
            value = m_Buff[m_Position];
            m_Position++;
        }

        public void Read(ref short value)
        {
            // On a little-endian host, the bytes 00 2A are first read as 0x2A00 and then swapped
            // back to 42.
            value = IPAddress.NetworkToHostOrder(BitConverter.ToInt16(m_Buff, m_Position));
            m_Position += 2;
        }

        public void Read(ref ushort value)
        {
            value = (ushort)IPAddress.NetworkToHostOrder(BitConverter.ToInt16(m_Buff, m_Position));
            m_Position += 2;
        }

        public void Read(ref int value)
        {
            value = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_Buff, m_Position));
            m_Position += 4;
        }

        public void Read(ref uint value)
        {
            value = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_Buff, m_Position));
            m_Position += 4;
        }

        public void Read(ref long value)
        {
            value = IPAddress.NetworkToHostOrder(BitConverter.ToInt64(m_Buff, m_Position));
            m_Position += 8;
        }

        public void Read(ref ulong value)
        {
            value = (ulong)IPAddress.NetworkToHostOrder(BitConverter.ToInt64(m_Buff, m_Position));
            m_Position += 8;
        }

        public void Read(ref float value)
        {
            // The 4 bytes are swapped as if they were an int, and their bits are then
            // reinterpreted as a float. This works because byte order does not depend on the type.
            int ip = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_Buff, m_Position));
            byte[] arr = new byte[4];
            Buffer.BlockCopy(BitConverter.GetBytes(ip), 0, arr, 0, 4);
            
            value = BitConverter.ToSingle(arr, 0);
            m_Position += 4;
        }

        public void Read(ref double value)
        {
            long ip = IPAddress.NetworkToHostOrder(BitConverter.ToInt64(m_Buff, m_Position));
            byte[] arr = new byte[8];
            Buffer.BlockCopy(BitConverter.GetBytes(ip), 0, arr, 0, 8);

            value = BitConverter.ToDouble(arr, 0);
            m_Position += 8;
        }

        /// <summary>
        /// Reads a 2-byte big-endian length and then that many UTF-8 bytes. For example, 00 03 61
        /// 62 63 yields "abc" and advances the offset by 5. A length of 0 yields an empty string.
        /// </summary>
        public void Read(ref string value)
        {
            ushort strLength = 0;
            Read(ref strLength);

            value = Encoding.UTF8.GetString(m_Buff, m_Position, strLength);
            m_Position += strLength;
        }

        /// <summary>
        /// The message decodes itself by calling back into this reader, which shares its offset.
        /// </summary>
        public void Read(INetSerialize value)
        {
            value.Read(this);
        }
    }
}
