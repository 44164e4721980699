namespace Zenteto.CommonModelLibrary.Communication.Profile
{
    /// <summary>
    /// 缓存的包长度
    /// </summary>
    public interface IReadBufferSize
    {
        /// <summary>
        /// 一次读多少个数;单位取决于某个设备字长
        /// </summary>
        int ReadBufferSize { get;}

        /// <summary>
        /// 读超时
        /// </summary>
        int ReadTimeout{ get; }
    }
}
