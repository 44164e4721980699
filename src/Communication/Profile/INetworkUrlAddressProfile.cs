namespace Zenteto.CommonModelLibrary.Communication.Profile
{
    /// <summary>
    /// 网路设备，如 PLC Robot Camera等
    /// </summary>
    public interface INetworkUrlAddressProfile
    {
        /// <summary>
        /// 设备的Url地址
        /// </summary>
        string Url { get; }
    }
}
