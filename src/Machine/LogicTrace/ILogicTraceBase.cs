using System;
using Zenteto.CommonModelLibrary.Communication.Content;
using Zenteto.CommonModelLibrary.Communication.Events;

namespace Zenteto.CommonModelLibrary.Machine.LogicTrace
{
    /// <summary>
    /// 逻辑追踪器
    /// </summary>
    public interface ILogicTraceBase : IDisposable
    {
        /// <summary>
        /// 是否已经释放
        /// </summary>
        bool IsDisposed { get; }
    }

    /// <summary>
    /// 逻辑追踪管理器, 由主程序实现并把机台事件分发给逻辑追踪器
    /// </summary>
    public interface ILogicTraceManager
    {
    }

    /// <summary>
    /// 机台事件消息: 事件编码、请求和应答内容
    /// </summary>
    public interface IMachineEventMessageTrace
    {
        /// <summary>
        /// 事件编码
        /// </summary>
        CommunicateEventCode EventCode { get; }

        /// <summary>
        /// 事件名称
        /// </summary>
        string Name { get; }

        /// <summary>
        /// 请求内容
        /// </summary>
        AbstractMessageContentBase RequestMessage { get; }

        /// <summary>
        /// 应答内容
        /// </summary>
        AbstractMessageContentBase ResponseMessage { get; }

        /// <summary>
        /// 设置应答结果, 应答将发回设备
        /// </summary>
        void SetResponseResult(AbstractMessageContentBase response);
    }

    /// <summary>
    /// 机台事件的处理者
    /// </summary>
    public interface ILogicTracerEventCallback
    {
        /// <summary>
        /// 处理机台事件
        /// </summary>
        /// <returns>已处理返回true</returns>
        bool OnLogicTraceEventChanged(ILogicTraceManager tracemanager, IMachineEventMessageTrace event_trace);
    }
}
