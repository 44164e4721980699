using System;
using System.Net.NetworkInformation;

namespace Zenteto.CommonModelLibrary.Utils
{
    /// <summary>
    /// 网络辅助函数
    /// </summary>
    public static class NetUtils
    {
        /// <summary>
        /// Ping 一个主机
        /// </summary>
        /// <param name="host">主机名或IP地址</param>
        /// <param name="timeout">超时(毫秒)</param>
        /// <returns>往返时间(毫秒), 失败返回-1</returns>
        public static int Ping(string host, int timeout)
        {
            try
            {
                using (var ping = new Ping())
                {
                    PingReply reply = ping.Send(host, timeout);
                    if (reply != null && reply.Status == IPStatus.Success)
                    {
                        return (int)reply.RoundtripTime;
                    }
                }
            }
            catch (Exception)
            {
            }
            return -1;
        }
    }
}
