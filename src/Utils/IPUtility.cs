using System.Net;

namespace Zenteto.CommonModelLibrary.Utils
{
    /// <summary>
    /// IP地址辅助函数
    /// </summary>
    public static class IPUtility
    {
        /// <summary>
        /// IPv4 地址转换成数值: a.b.c.d -> a&lt;&lt;24 | b&lt;&lt;16 | c&lt;&lt;8 | d
        /// </summary>
        public static uint ConvertToNumber(string ipaddress)
        {
            return ConvertToNumber(IPAddress.Parse(ipaddress.Trim()));
        }

        /// <summary>
        /// IPv4 地址转换成数值: a.b.c.d -> a&lt;&lt;24 | b&lt;&lt;16 | c&lt;&lt;8 | d
        /// </summary>
        public static uint ConvertToNumber(IPAddress ipaddress)
        {
            byte[] b = ipaddress.MapToIPv4().GetAddressBytes();
            return ((uint)b[0] << 24) | ((uint)b[1] << 16) | ((uint)b[2] << 8) | b[3];
        }
    }
}
