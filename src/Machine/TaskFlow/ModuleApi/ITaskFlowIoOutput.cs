/*
 * A single-output node whose IoIndex uses -1 for unset. CheckStatus takes no index, while
 * CheckOutputStatus asks about any output by an explicit ushort index.
 */
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Base;
using Zenteto.CommonModelLibrary.Model;

namespace Zenteto.CommonModelLibrary.Machine.TaskFlow.ModuleApi
{
    public interface ITaskFlowIoOutput : ITaskFlowNodeBase, IAbstractNodeBase, IUserEditorComponentObject
    {
        [Description("Io序号, -1为未定义")]
        int IoIndex { get; set; }

        bool CheckStatus();

        void TurnOn();

        void TurnOff();

        bool CheckOutputStatus(ushort index);
    }
}
