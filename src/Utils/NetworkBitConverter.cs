using System;

namespace Zenteto.CommonModelLibrary.Utils
{
    /// <summary>
    /// 网络字节序(大端)的 BitConverter
    /// </summary>
    public static class NetworkBitConverter
    {
        private static byte[] reverse(byte[] bytes)
        {
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }
            return bytes;
        }

        private static byte[] read(byte[] buffer, int offset, int count)
        {
            byte[] bytes = new byte[count];
            Buffer.BlockCopy(buffer, offset, bytes, 0, count);
            return reverse(bytes);
        }

        public static byte[] GetBytes(short value) { return reverse(BitConverter.GetBytes(value)); }
        public static byte[] GetBytes(ushort value) { return reverse(BitConverter.GetBytes(value)); }
        public static byte[] GetBytes(int value) { return reverse(BitConverter.GetBytes(value)); }
        public static byte[] GetBytes(uint value) { return reverse(BitConverter.GetBytes(value)); }
        public static byte[] GetBytes(long value) { return reverse(BitConverter.GetBytes(value)); }
        public static byte[] GetBytes(ulong value) { return reverse(BitConverter.GetBytes(value)); }
        public static byte[] GetBytes(float value) { return reverse(BitConverter.GetBytes(value)); }
        public static byte[] GetBytes(double value) { return reverse(BitConverter.GetBytes(value)); }

        public static short ToInt16(byte[] buffer, int offset) { return BitConverter.ToInt16(read(buffer, offset, 2), 0); }
        public static ushort ToUInt16(byte[] buffer, int offset) { return BitConverter.ToUInt16(read(buffer, offset, 2), 0); }
        public static int ToInt32(byte[] buffer, int offset) { return BitConverter.ToInt32(read(buffer, offset, 4), 0); }
        public static long ToInt64(byte[] buffer, int offset) { return BitConverter.ToInt64(read(buffer, offset, 8), 0); }
        public static ulong ToUInt64(byte[] buffer, int offset) { return BitConverter.ToUInt64(read(buffer, offset, 8), 0); }
        public static float ToSingle(byte[] buffer, int offset) { return BitConverter.ToSingle(read(buffer, offset, 4), 0); }
        public static double ToDouble(byte[] buffer, int offset) { return BitConverter.ToDouble(read(buffer, offset, 8), 0); }

        /// <summary>
        /// ToSingle 的别名
        /// </summary>
        public static float ToFloat(byte[] buffer, int offset) { return ToSingle(buffer, offset); }
    }
}
