using Zenteto.CommonModelLibrary.Machine.TaskFlow;
using Zenteto.CommonModelLibrary.Model;
using System;

namespace Zenteto.CommonModelLibrary.Machine.LogicTrace
{
    /// <summary>
    /// 连接成功后触发
    /// </summary>
    /// <param name="device_tracer"></param>
    public delegate void NotifyConnected(IMachineDeviceTrace device_tracer);

    /// <summary>
    /// 关闭之前触发
    /// </summary>
    /// <param name="device_tracer"></param>
    /// <param name="ex"></param>
    public delegate void NotifyDisconnected(IMachineDeviceTrace device_tracer, Exception ex);

    /// <summary>
    /// 机台设备的追踪器: 一个通讯设备在机台逻辑中的代理, 连接和断开时发出通知
    /// </summary>
    public interface IMachineDeviceTrace
    {
        /// <summary>
        /// 连接成功后触发
        /// </summary>
        event NotifyConnected OnConnected;

        /// <summary>
        /// 关闭之前触发
        /// </summary>
        event NotifyDisconnected OnDisconnected;
    }
}
