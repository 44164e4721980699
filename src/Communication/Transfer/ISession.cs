using Zenteto.CommonModelLibrary.Communication.Profile;
using Zenteto.CommonModelLibrary.Model;
using System;

namespace Zenteto.CommonModelLibrary.Communication.Transfer
{
    /// <summary>
    /// session是传输用的会话对象
    /// </summary>
    public interface ISession
    {
        /// <summary>
        /// 获取当前会话的名字
        /// </summary>
        string Name { get; }

        /// <summary>
        /// 尝试0连接，如果已经存在连接，则直接读取已存在连接
        /// 而后调用相应的函数
        /// </summary>
        /// <param name="profile"></param>
        /// <param name="connectOptions"></param>
        /// <param name="callback"></param>
        OperateResult TryConnect(AbstractCommunicationProfile profile, EnumTryConnectOptions connectOptions, Action<IConnection> callback = null);

        /// <summary>
        /// 销毁连接
        /// </summary>
        /// <param name="connection_name">连接的名称</param>
        /// <returns></returns>
        bool DisposeConnection(string connection_name);

        /// <summary>
        /// 通过连接id查询连接
        /// </summary>
        /// <param name="connectionID"></param>
        /// <returns></returns>
        IConnection GetConnectionByID(long connectionID);

        /// <summary>
        /// 通过连接名查询连接
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        IConnection GetConnectionByName(string name);

        /// <summary>
        /// 通过轮询方式读取所有的连接
        /// </summary>
        /// <returns></returns>
        IConnection[] ListAllConnection();

        /// <summary>
        /// 读取连接数量
        /// </summary>
        /// <returns></returns>
        int CountConnection();

        /// <summary>
        /// 打开会话
        /// </summary>
        OperateResult Open();

        /// <summary>
        /// 关闭会话
        /// </summary>
        void Close();
    }

    /// <summary>
    /// 设备连接通知
    /// </summary>
    /// <param name="connection"></param>
    public delegate void NotifyDeviceConnected(IConnection connection);

    /// <summary>
    /// 设备断开通知
    /// </summary>
    /// <param name="connection"></param>
    /// <param name="ex"></param>
    public delegate void NotifyDeviceDisconnected(IConnection connection, Exception ex);

    /// <summary>
    /// 设备收到消息通知
    /// </summary>
    /// <param name="connection"></param>
    /// <param name="cmd"></param>
    /// <param name="message"></param>
    /// <returns></returns>
    public delegate OperateResult NotifyDeviceRecievedMessage(IConnection connection, uint cmd, object message);

    /// <summary>
    /// 会话状态
    /// </summary>
    public enum SessionState
    {
        NotInitialized = 0,
        Initialized = 1,
        Disposed = 2,
    }
}
