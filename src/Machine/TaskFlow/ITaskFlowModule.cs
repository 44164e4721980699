using Zenteto.CommonModelLibrary.Base;
using Zenteto.CommonModelLibrary.Machine.LogicTrace;
using Zenteto.CommonModelLibrary.Machine.TaskFlow.Profile.Module;
using Zenteto.CommonModelLibrary.Model;
using System;

namespace Zenteto.CommonModelLibrary.Machine.TaskFlow
{
    public interface ITaskFlowModule : ITaskFlowBase, ITaskFlowNodeBase, IAbstractNodeBase, IUserEditorComponentObject
    {
        /// <summary>
        /// 模块配置
        /// </summary>
        TaskFlowModuleProfile Profile { get; }

        /// <summary>
        /// 引用的设备实体
        /// </summary>
        ILineMachineTrace Machine { get; }

        /// <summary>
        /// 运行参数统计|最大耗时
        /// </summary>
        long RunElapsedTimeMax { get; }
        /// <summary>
        /// 运行参数统计|最小耗时
        /// </summary>
        long RunElapsedTimeMin { get; }
        /// <summary>
        /// 运行参数统计|平均耗时
        /// </summary>
        long RunElapsedTimeAverage { get; }
        /// <summary>
        /// 运行参数统计|最近耗时
        /// </summary>
        long RunElapsedTimeLast { get; }

        /// <summary>
        /// 引用设备的名称
        /// </summary>
        string RefDeviceName { get; }

        /// <summary>
        /// 子任务执行实例
        /// </summary>
        ITaskFlowModule[] Modules { get; }
        /// <summary>
        /// 获取子节点第一个
        /// </summary>
        ITaskFlowModule FirstChild { get; }
        /// <summary>
        /// 获取父节点
        /// </summary>
        ITaskFlowModule Parent { get; }
        /// <summary>
        /// 前置对象
        /// </summary>
        ITaskFlowModule Previous { get; }
        /// <summary>
        /// 后置对象
        /// </summary>
        ITaskFlowModule Next { get; }

        /// <summary>
        /// 附加到一个流程实例前端
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        ITaskFlowModule AppendPrevious(ITaskFlowModule value);

        /// <summary>
        /// 附加到一个流程实例后端
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        ITaskFlowModule AppendNext(ITaskFlowModule value);

        /// <summary>
        /// 附加一个流程实例
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        ITaskFlowModule AppendModule(ITaskFlowModule value);

        /// <summary>
        /// 在指定的实例后面追加一个对象
        /// </summary>
        /// <param name="ref_obj"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        ITaskFlowModule AppendAfterModule(ITaskFlowModule ref_obj, ITaskFlowModule value);

        /// <summary>
        /// 在指定的实例前面插入一个对象
        /// </summary>
        /// <param name="ref_obj"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        ITaskFlowModule AppendBeforeModule(ITaskFlowModule ref_obj, ITaskFlowModule value);

        /// <summary>
        /// 获取子节点指定名称的流程节点
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        ITaskFlowModule GetChildTaskFlowModule(string name);

        /// <summary>
        /// 获取子节点满足条件的流程节点
        /// </summary>
        /// <param name="match"></param>
        /// <returns></returns>
        ITaskFlowModule GetChildTaskFlowModule(Predicate<ITaskFlowModule> match);

        /// <summary>
        /// 遍历所有的子模块
        /// </summary>
        /// <param name="match"></param>
        /// <returns></returns>
        bool ForeachChildTaskFlowModule(Predicate<ITaskFlowModule> match);

        ITaskFlowModule FindTaskFlowModule(Predicate<ITaskFlowModule> match);

        ITaskFlowModule FindTaskFlowModule(string name);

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
