/*
 * Maps each gateway server member to its list of gateway URLs and remote-assistance endpoints, and
 * maps an endpoint string back to its member. CheckServerUrl pings the host of every URL of every
 * member except Unkown and picks the member whose host answered fastest. It writes that member
 * into the static RecommendServer as well as returning it, so later readers of that field see the
 * result of the last check.
 */
namespace Zenteto.CommonModelLibrary.Model
{
    using Zenteto.CommonModelLibrary.Utils;
    using Zenteto.Logging;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// 网关服务器映射
    /// </summary>
    public sealed class EnumGatewayServerHelper
    {
        // 推荐服务器地址
        public static EnumGatewayServerMap RecommendServer = EnumGatewayServerMap.ZENTETO;

        /// <summary>
        /// 获取网关服务
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        public static string[] GetServerUrl(EnumGatewayServerMap v)
        {
            // KSLT_A
            if(v== EnumGatewayServerMap.KSLT_A)
                return new string[] { "http://10.33.20.10:9812/gateway/v2", "http://10.33.20.14:9812/gateway/v2" };
            // KSLT_D
            if (v == EnumGatewayServerMap.KSLT_D)
                return new string[] { "http://10.32.15.80:9812/gateway/v2", "http://10.32.15.84:9812/gateway/v2" };
            // ZENTETO
            return new string[] { "http://gateway-server.example:9812/gateway/v2" };
        }

        /// <summary>
        /// 获取远程协助服务器地址
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        public static string[] GetRemoteAssistanceServerUrl(EnumGatewayServerMap v)
        {
            // KSLT_A and KSLT_D each get one endpoint and a third named member gets another. Any
            // other value, including Unkown, gets the KSLT_A and KSLT_D endpoints together.
            if (v == EnumGatewayServerMap.KSLT_A)
                return new string[] { "10.33.20.94:8284" };
            if (v == EnumGatewayServerMap.KSLT_D)
                return new string[] { "10.32.15.89:8284" };
            else if(v == EnumGatewayServerMap.ZENTETO)
                return new string[] { "172.17.201.229:8284" };
            return new string[] { "10.33.20.94:8284", "10.32.15.89:8284" };
           
        }

        /// <summary>
        /// 根据IP获取远程服务地点
        /// </summary>
        /// <param name="ipaddress"></param>
        /// <returns></returns>
        public static EnumGatewayServerMap GetRemoteAssistanceServerType(string ipaddress)
        {
            // Null or empty input maps to Unkown without comparing.
            if (string.IsNullOrEmpty(ipaddress))
                return EnumGatewayServerMap.Unkown;

            // This comparison is case-sensitive and culture-sensitive against the exact host:port
            // strings returned above, so an address without the port maps to Unkown.
            if (string.Compare(ipaddress, "10.33.20.94:8284") == 0)
                return EnumGatewayServerMap.KSLT_A;
            else if (string.Compare(ipaddress, "10.32.15.89:8284") == 0)
                return EnumGatewayServerMap.KSLT_D;
            else if (string.Compare(ipaddress, "172.17.201.229:8284") == 0)
                return EnumGatewayServerMap.ZENTETO;
            return EnumGatewayServerMap.Unkown;
        }

        /// <summary>
        /// Pairs a server member with a heartbeat value that starts at -1 until set.
        /// </summary>
        [Serializable]
        public class ServerHeartbeat
        {
            public EnumGatewayServerMap Server { get; set; }
            public int Heartbeat { get; set; }
            public ServerHeartbeat(EnumGatewayServerMap serv)
            {
                Server = serv;
                Heartbeat = -1;
            }
        }

        /// <summary>
        /// 检查网关服务器地址
        /// </summary>
        /// <returns></returns>
        public static EnumGatewayServerMap CheckServerUrl()
        {
            // The minimum starts at int.MaxValue so the first non-negative ping wins. If every
            // ping is negative, KSLT_A is recommended by default.
            int self_min = int.MaxValue;
            EnumGatewayServerMap min_server = EnumGatewayServerMap.KSLT_A;
            foreach (EnumGatewayServerMap v in Enum.GetValues(typeof(EnumGatewayServerMap)))
            {
                if (v == EnumGatewayServerMap.Unkown)
                    continue;
                try
                {
                    string[] urls = GetServerUrl(v);
                    foreach (string url in urls)
                    {
                        // Lowercases the URL and strips the seven-character scheme prefix, then
                        // takes the text before the first colon as the host to ping.
                        string ip = url.ToLower();
                        if (ip.StartsWith("http"))
                            ip = ip.Remove(0, 7); 
                        string[] parts = ip.Split(new char[] { ':' });
                        if (parts == null || parts.Length == 0)
                            continue;
                        int val = NetUtils.Ping(parts[0], 300);
                        // Negative ping results are skipped. Example: if member A answers 40 and
                        // 25 and member B answers -1 and 30, A wins with 25.
                        if (val >= 0 && val < self_min)
                        {
                            min_server = v;
                            self_min = val;
                        }
                    }

                }
                catch (Exception ee)
                {
                    // An exception is logged for that member only, and the scan goes on with the
                    // next member.
                    LoggerFactory.ForContext("EnumGatewayServerHelper").Error("CheckServerUrl(3), server:" + v.ToString() + " exception:", ee);
                }
            }
            RecommendServer = min_server;
            return min_server;
        }
    }
}
