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

}
