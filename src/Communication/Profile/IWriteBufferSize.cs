namespace Zenteto.CommonModelLibrary.Communication.Profile
{
    /// <summary>
    /// 缓存的包长度
    /// </summary>
    public interface IWriteBufferSize
    {
        /// <summary>
        /// 一次写多少个数;单位取决于某个设备字长
        /// </summary>
        int WriteBufferSize { get;}

        /// <summary>
        /// 写超时
        /// </summary>
        int WriteTimeout { get; }
    }
}
