using System;
using System.Runtime.InteropServices;

namespace Zenderia
{
    /// <summary>
    /// Bytes handed to the native core as an unmanaged block and its length; the core takes
    /// ownership of the block and frees it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ByteData
    {
        private IntPtr bytes;
        public int length;

        /// <summary>
        /// Setting copies the bytes into a new unmanaged block; getting copies them back.
        /// </summary>
        public byte[] data
        {
            get
            {
                var result = new byte[length];
                Marshal.Copy(bytes, result, 0, length);
                return result;
            }
            set
            {
                bytes = Marshal.AllocHGlobal(value.Length);
                Marshal.Copy(value, 0, bytes, value.Length);
                length = value.Length;
            }
        }
    }
}
