/*
 * A task-flow node that sends text to the device named by DeviceName. DeviceName is settable, so
 * the target can change after creation, and SendString's delay defaults to 0.
 */
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Base;
using Zenteto.CommonModelLibrary.Communication;
using Zenteto.CommonModelLibrary.Model;

namespace Zenteto.CommonModelLibrary.Machine.TaskFlow.ModuleApi
{
    public interface ITaskFlowCommunicate : ITaskFlowNodeBase, IAbstractNodeBase, IUserEditorComponentObject
    {
        string DeviceName { get; set; }

        /// <summary>
        /// 发送字符串
        /// </summary>
        /// <param name="msg">要发送的字符串</param>
        /// <param name="delay">发送延迟时间</param>
        void SendString(string msg, int delay = 0);
    }
}
