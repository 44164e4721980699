using System;
using Zenteto.CommonModelLibrary.Communication;
using Zenteto.CommonModelLibrary.Machine.TaskFlow;

namespace Zenteto.CommonModelLibrary.Machine.LogicTrace
{
    /// <summary>
    /// 产线机台的追踪器: 机台的运行模式、设备和任务流程模块, 由任务流程控制器实现
    /// </summary>
    public interface ILineMachineTrace
    {
        /// <summary>
        /// 机台运行模式
        /// </summary>
        EnumMachineMode RunMode { get; }

        /// <summary>
        /// 按名称获取设备追踪器
        /// </summary>
        IMachineDeviceTrace GetTraceDevice(string name);

        /// <summary>
        /// 按设备类型获取设备追踪器
        /// </summary>
        IMachineDeviceTrace GetTraceDevice(EnumCommunicationDevice device_type);

        /// <summary>
        /// 遍历机台的任务流程模块, 直到 match 返回 true
        /// </summary>
        /// <returns>找到返回true</returns>
        bool ForeachTaskFlowModule(Predicate<ITaskFlowModule> match);
    }
}
