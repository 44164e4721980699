/*
 * A vacuum node with separate inhale and blow outputs and a pressure sensor, each addressed by an
 * Io index where -1 is unset. StartInhale and StartBlow take a timeout defaulting to -1 and return
 * a bool.
 */
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Base;
using Zenteto.CommonModelLibrary.Model;

namespace Zenteto.CommonModelLibrary.Machine.TaskFlow.ModuleApi
{
    public interface ITaskFlowVacSorb : ITaskFlowNodeBase, IAbstractNodeBase, IUserEditorComponentObject
    {
        [Description("吸气Io序号, -1为未定义")]
        int InhaleIoIndex { get; set; }

        [Description("吹气Io序号, -1为未定义")]
        int BlowIoIndex { get; set; }

        [Description("压力感应器Io序号, -1为未定义")]
        int PressureSensorIoIndex { get; set; }

        bool StartInhale(int timeout = -1);

        bool StartBlow(int timeout = -1);

        bool CheckPressureSensor();

        bool CheckInputStatus(ushort index);

        bool CheckOutputStatus(ushort index);
    }
}
