namespace Zenteto.CommonModelLibrary.Communication.Transfer
{
    public enum ConnectionState
    {
        /// <summary>
        /// 未初始化
        /// </summary>
        NotInitialized = 0,

        /// <summary>
        /// 已初始化
        /// </summary>
        Initialized = 1,

        /// <summary>
        /// 未连接
        /// </summary>
        Disconnected = 2,

        /// <summary>
        /// 连接中
        /// </summary>
        Connecting = 3,

        /// <summary>
        /// 已连接
        /// </summary>
        Connected = 4,

        /// <summary>
        /// 已禁用连接
        /// </summary>
        Disabled = 5,

        /// <summary>
        /// 已回收
        /// </summary>
        Disposed = 6
    }
}
