using Zenteto.CommonModelLibrary.Base;
using Zenteto.CommonModelLibrary.Communication.Transfer;
using Zenteto.CommonModelLibrary.Model;

namespace Zenteto.CommonModelLibrary.Machine.TaskFlow
{
    /// <summary>
    /// 任务流程节点
    /// </summary>
    public interface ITaskFlowNodeBase : IAbstractNodeBase, IUserEditorComponentObject
    {
        /// <summary>
        /// 获取设备的连接
        /// </summary>
        /// <returns></returns>
        IConnection GetConnection();
    }
}
