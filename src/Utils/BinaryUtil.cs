using System;
using System.Text;

namespace Zenteto.CommonModelLibrary.Utils
{
    /// <summary>
    /// 二进制数据辅助函数
    /// </summary>
    public static class BinaryUtil
    {
        /// <summary>
        /// 字节数组转换成十六进制文本, 字节之间用空格分隔
        /// </summary>
        /// <param name="buffer">数据</param>
        /// <param name="offset">起始位置</param>
        /// <param name="count">最多转换的字节数</param>
        public static string ByteToHex(this byte[] buffer, int offset, int count)
        {
            if (buffer == null)
            {
                return string.Empty;
            }
            offset = Math.Max(0, offset);
            int end = Math.Min(buffer.Length, offset + Math.Max(0, count));
            StringBuilder sb = new StringBuilder();
            for (int i = offset; i < end; i++)
            {
                if (sb.Length > 0)
                {
                    sb.Append(' ');
                }
                sb.Append(buffer[i].ToString("X2"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// 字节数组转换成连续的十六进制文本
        /// </summary>
        public static string ByteToHexString(byte[] buffer, int offset, int count)
        {
            return ByteToHex(buffer, offset, count).Replace(" ", string.Empty);
        }

        /// <summary>
        /// 是否为数值类型
        /// </summary>
        public static bool IsNumeric(Type type)
        {
            if (type == null || type.IsEnum)
            {
                return false;
            }
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// 比较两段内存, 相等返回0, 否则返回第一个不同字节的差值
        /// </summary>
        public static int MemoryCompare(byte[] a, byte[] b, int length)
        {
            return MemoryCompare(a, 0, b, 0, length);
        }

        /// <summary>
        /// 比较两段内存, 相等返回0, 否则返回第一个不同字节的差值
        /// </summary>
        public static int MemoryCompare(byte[] a, int aoffset, byte[] b, int boffset, int length)
        {
            for (int i = 0; i < length; i++)
            {
                int diff = a[aoffset + i] - b[boffset + i];
                if (diff != 0)
                {
                    return diff;
                }
            }
            return 0;
        }
    }

    /// <summary>
    /// 字节数组的扩展函数
    /// </summary>
    public static class BinaryExtenstion
    {
        /// <summary>
        /// 在数据区 [offset, offset+length) 的 index 位置上是否为标记 flag
        /// </summary>
        public static bool Mark(this byte[] buffer, int offset, int length, int index, byte[] flag)
        {
            if (buffer == null || flag == null || flag.Length == 0)
            {
                return false;
            }
            if (index < offset || index + flag.Length > offset + length || index + flag.Length > buffer.Length)
            {
                return false;
            }
            for (int i = 0; i < flag.Length; i++)
            {
                if (buffer[index + i] != flag[i])
                {
                    return false;
                }
            }
            return true;
        }
    }
}
