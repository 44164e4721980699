using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Base;
using Zenteto.CommonModelLibrary.Communication;
using Zenteto.CommonModelLibrary.Communication.Transfer;
using Zenteto.CommonModelLibrary.Machine.LogicTrace;
using Zenteto.CommonModelLibrary.Model;
using System;
using System.Linq;

namespace Zenteto.CommonModelLibrary.Machine.TaskFlow
{
    /// <summary>
    /// 任务枚举
    /// </summary>
    [Flags()]
    public enum EnumTaskStatus : uint
    {
        /// <summary>
        /// 空闲
        /// </summary>
        Idle = 0x00000000,
        /// <summary>
        /// 请求暂停
        /// </summary>
        RequestPause = 0x00000001,
        /// <summary>
        /// 请求恢复
        /// </summary>
        RequestResume = 0x00000002,
        /// <summary>
        /// 请求准备
        /// </summary>
        RequestPrepare = 0x00000004,
        /// <summary>
        /// 请求重置
        /// </summary>
        RequestReset = 0x00000008,
        /// <summary>
        /// 请求执行
        /// </summary>
        RequestExecute = 0b00100000,
        /// <summary>
        /// 请求停止
        /// </summary>
        RequestStop = 0b01000000,
        /// <summary>
        /// 准备完成
        /// </summary>
        Prepared = 0x00000100,
        /// <summary>
        /// 准备执行
        /// </summary>
        Running = 0x00000200,
        /// <summary>
        /// 暂停中
        /// </summary>
        Paused = 0x00000400,
        /// <summary>
        /// 完成整个任务流程
        /// </summary>
        Finished = 0x00100000,
        /// <summary>
        /// 终止
        /// </summary>
        Aborted = 0x00120000,
        /// <summary>
        /// 废弃
        /// </summary>
        Disposed = 0x00140000,
        /// <summary>
        /// 请求标志
        /// </summary>
        RequestFlag = 0xFF
    }

    /// <summary>
    /// 任务发生改变的状态
    /// </summary>
    /// <param name="task">当前的任务接口实例</param>
    /// <param name="mode">设备的模式</param>
    /// <param name="state">任务的状态</param>
    public delegate void TaskFlowStateChangedEvent(ITaskFlowBase task, EnumMachineMode mode, EnumTaskStatus state);

    /// <summary>
    /// 任务流程状态发生改变
    /// </summary>
    /// <param name="controller">当前任务模块的对象</param>
    /// <param name="from">旧状态</param>
    /// <param name="to">新状态</param>
    /// <param name="keycode">状态改变触发原因键</param>
    public delegate void DelegateTaskFlowActionChanged(ITaskFlowController controller, EnumTaskFlowAction from, EnumTaskFlowAction to, EnumFunctionCode keycode);

    /// <summary>
    /// 机器 运行模式发生改变
    /// </summary>
    /// <param name="controller">当前任务模块的对象</param>
    /// <param name="from">旧状态</param>
    /// <param name="to">新状态</param>
    public delegate void DelegateMachineRunModeChanged(ITaskFlowController controller, EnumMachineMode from, EnumMachineMode to);

    /// <summary>
    /// 机器进入重置状态
    /// </summary>
    /// <param name="controller"></param>
    public delegate void DelegateMachineResetProcess(ITaskFlowController controller, bool flag);

    public interface ITaskFlowBase : ITaskFlowNodeBase, IAbstractNodeBase, IUserEditorComponentObject
    {
        #region 任务执行

        [Description("任务当前状态")]
        EnumTaskStatus Status { get; }

        [Description("设备运行的模式")]
        EnumMachineMode RunMode { get; }

        /// <summary>
        /// 是否为已经释放或废弃（不可操作状态）
        /// </summary>
        bool IsDisposed { get; }

        [Description("任务流程状态发生改变")]
        event TaskFlowStateChangedEvent OnStateChanged;

        /// <summary>
        /// 判断当前任务是否处于重置进程
        /// </summary>
        /// <returns></returns>
        bool IsReseting();

        /// <summary>
        /// 判断当前任务是否处于运行状态
        /// </summary>
        /// <returns></returns>
        bool IsRunning();

        bool IsFinished();

        bool IsPaused();

        #endregion 任务执行

        /// <summary>
        /// 自动重复次数
        /// </summary>
        int AutoRepeatCount { get; set; }

        /// <summary>
        /// 重复的区间时间，毫秒为单位
        /// </summary>
        int RepeatIntervalMillisecond { get; set; }

        /// <summary>
        /// 额外关联数据
        /// </summary>
        Object Tag { get; set; }

        ITaskFlowBase ReName(string value);

        ITaskFlowBase ApendPrefix(string value);

        ITaskFlowBase ApendSuffix(string value);

        /// <summary>
        /// 获取设备的连接
        /// </summary>
        /// <param name="name">连接名称</param>
        /// <returns></returns>
        IConnection GetConnection(string name);

        /// <summary>
        /// 获取设备的连接
        /// </summary>
        /// <param name="device_type">设备类型</param>
        /// <returns></returns>
        IConnection GetConnection(EnumCommunicationDevice device_type);
    }
}
