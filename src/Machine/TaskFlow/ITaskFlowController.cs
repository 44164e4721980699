using Zenteto.CommonModelLibrary.Base;
using Zenteto.CommonModelLibrary.Machine.TaskFlow.Profile.Controller;
using Zenteto.CommonModelLibrary.Model;
using Microsoft.Win32;
using System;

namespace Zenteto.CommonModelLibrary.Machine.TaskFlow
{
    /// <summary>
    /// 任务模块的动作
    /// </summary>
    public enum EnumTaskFlowAction
    {
        /// <summary>
        /// 暂停
        /// </summary>
        Pause = 0,

        /// <summary>
        /// 重置
        /// </summary>
        Reset,

        /// <summary>
        /// 继续
        /// </summary>
        Resume,

        /// <summary>
        /// 执行
        /// </summary>
        Execute,

        /// <summary>
        /// 终止
        /// </summary>
        Abort,

        /// <summary>
        /// 废弃
        /// </summary>
        Dispose = Abort
    }

    public interface ITaskFlowController : ITaskFlowBase, ITaskFlowNodeBase, IAbstractNodeBase, IUserEditorComponentObject
    {
        TaskFlowControllerProfile Profile { get; }

        /// <summary>
        /// 任务流程状态发生改变
        /// </summary>
        event DelegateTaskFlowActionChanged OnActionChangedHandler;

        /// <summary>
        /// 机器运行模式发生改变
        /// </summary>
        event DelegateMachineRunModeChanged OnRunModeChangedHandler;

        /// <summary>
        /// 机器进入重置状态
        /// </summary>
        event DelegateMachineResetProcess OnMachineResetHandler;

        /// <summary>
        /// 获取设备的当前运行状态
        /// </summary>
        EnumTaskFlowAction Action { get; }

        /// <summary>
        /// 控制所有的模块
        /// </summary>
        ITaskFlowModule[] Modules { get; }

        /// <summary>
        /// 设置任务动作
        /// </summary>
        /// <returns></returns>
        bool SetTaskAction(EnumTaskFlowAction act);

        /// <summary>
        /// 尾部附加一个流程实例
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        ITaskFlowController AppendModule(ITaskFlowModule value);

        /// <summary>
        /// 在指定的实例后面追加一个对象
        /// </summary>
        /// <param name="ref_obj"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        ITaskFlowController AppendAfterModule(ITaskFlowModule ref_obj, ITaskFlowModule value);

        /// <summary>
        /// 在指定的实例前面插入一个对象
        /// </summary>
        /// <param name="ref_obj"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        ITaskFlowController AppendBeforeModule(ITaskFlowModule ref_obj, ITaskFlowModule value);

        /// <summary>
        /// 用名称获取当前的流程模块
        /// </summary>
        /// <param name="name">要搜索的名字</param>
        /// <returns></returns>
        ITaskFlowModule GetTaskFlowModule(string name);

        /// <summary>
        /// 根据 predicate 获取
        /// </summary>
        /// <param name="match">判断条件 predicate</param>
        /// <returns></returns>
        ITaskFlowModule GetTaskFlowModule(Predicate<ITaskFlowModule> match);

        /// <summary>
        /// 遍历所有的子模块
        /// </summary>
        /// <param name="match"></param>
        /// <returns></returns>
        bool ForeachTaskFlowModule(Predicate<ITaskFlowModule> match);

        /// <summary>
        /// 检查是否可以执行（不进行等待）
        /// </summary>
        /// <returns>true表示当前设备可以进行执行操作，false表示当前设备处于重置中等其他非运行状态</returns>
        bool CheckExecuteAble();

        /// <summary>
        /// 等待设备可以执行（设备是否处于重置状态）
        /// </summary>
        bool WaitExecuteAble();

        /// <summary>
        /// 等待设备可以执行（设备是否处于重置状态）
        /// </summary>
        bool WaitExecuteAble(int timeout);
    }
}
