/*
 * Callback contract for connection lifecycle: connect, disconnect with its exception, and each
 * received message with its command number, answered by an OperateResult.
 */
using System;

namespace Zenteto.CommonModelLibrary.Communication.Transfer
{
    /// <summary>
    /// 可订阅连接状态的接口 Nodes/App 实现此接口后可以注册到 connection 中以监听连接状态
    /// </summary>
    public interface IConnectionNotifyListener
    {
        void OnConnected(IConnection connection);
        void OnDisconnected(IConnection connection, Exception ex);
        Model.OperateResult OnConnectionRecievedMessage(IConnection connection, uint cmd, object message);
    }
}
