namespace Zenteto.CommonModelLibrary.Communication.Profile
{
    /// <summary>
    /// 网路设备，如 PLC Robot Camera等
    /// </summary>
    public interface INetworkIpAddressProfile
    {
        /// <summary>
        /// 设备的IP地址
        /// </summary>
        string IpAddress { get; }
    }
}
