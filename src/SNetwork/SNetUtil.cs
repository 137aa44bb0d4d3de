/*
 * Copies between byte arrays and marshalable structures through temporary unmanaged memory.
 */
using System;
using System.Runtime.InteropServices;

namespace SNetwork
{
    public static class SNetUtil
    {        
        /// <summary>
        /// Copies the bytes to unmanaged memory and marshals a new object of the given type from
        /// them, then frees that memory.
        /// </summary>
        public static object ByteToStructure(byte[] buff, Type type)
        {
            IntPtr pointBuff = Marshal.AllocHGlobal(buff.Length);
            Marshal.Copy(buff, 0, pointBuff, buff.Length);
            object recvObj = Marshal.PtrToStructure(pointBuff, type);

            Marshal.FreeHGlobal(pointBuff);


            return recvObj;
        }

        /// <summary>
        /// Sizes the buffer with Marshal.SizeOf and copies the marshaled layout into a new byte
        /// array.
        /// </summary>
        public static byte[] StructureToByte(object obj)
        {
            int nSize = Marshal.SizeOf(obj);
            IntPtr byteBuf = Marshal.AllocHGlobal(nSize);
            Marshal.StructureToPtr(obj, byteBuf, false);

            byte[] buf = new byte[nSize];
            Marshal.Copy(byteBuf, buf, 0, nSize);
            Marshal.FreeHGlobal(byteBuf);

            return buf;
        }
    }  
}
