namespace Zenteto.CommonModelLibrary.Communication.Profile
{
    /// <summary>
    /// 存在分包行为，支持设置单个包的最大长度的接口
    /// </summary>
    public interface ISplitBufferSize
    {
        /// <summary>
        /// 分包读-每个包的长度;单位取决于某个设备字长
        /// </summary>
        int SplitPacketSize { get; }
        
        /// <summary>
        /// 分包写-每个包的长度;单位取决于某个设备字长
        /// </summary>
        int SplitWritePacketSize { get; }
    }
}
