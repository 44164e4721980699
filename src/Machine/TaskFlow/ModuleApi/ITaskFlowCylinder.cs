/*
 * Declares cylinder nodes that switch a trigger output, plus an optional second one, and read
 * start and finish sensors. Each is set by an Io index, with -1 for unset. The TurnOnUtilArrived
 * and TurnOffUtilArrived variants take a timeout defaulting to -1 and return a bool, while plain
 * TurnOn and TurnOff return nothing. The double-sensor variant adds a second start sensor index
 * and a second finish sensor index.
 */
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Base;
using Zenteto.CommonModelLibrary.Model;

namespace Zenteto.CommonModelLibrary.Machine.TaskFlow.ModuleApi
{
    public interface ITaskFlowCylinder : ITaskFlowNodeBase, IAbstractNodeBase, IUserEditorComponentObject
    {
        [Description("气缸开关Io序号, -1为未定义")]
        int TriggerIoIndex { get; set; }

        [Description("扩展气缸开关Io序号, -1为未定义")]
        int SlaveTriggerIoIndex { get; set; }

        [Description("起点感应器Io序号, -1为未定义")]
        int BeginSensorIoIndex { get; set; }

        [Description("终点感应器Io序号, -1为未定义")]
        int FinishSensorIoIndex { get; set; }

        void TurnOn();

        bool TurnOnUtilArrived(int timeout = -1);

        void TurnOff();

        bool TurnOffUtilArrived(int timeout = -1);

        bool CheckBeginSensor();

        bool CheckFinishSensor();

        /// <summary>
        /// The index is a ushort, so unlike the int index properties it cannot carry the -1 "unset"
        /// value.
        /// </summary>
        bool CheckInputStatus(ushort index);

        bool CheckOutputStatus(ushort index);
    }

    public interface ITaskFlowCylinderDoubleSensor : ITaskFlowCylinder, ITaskFlowNodeBase, IAbstractNodeBase, IUserEditorComponentObject
    {
        [Description("第二个起点感应器Io序号, -1为未定义")]
        int SecondBeginSensorIoIndex { get; set; }

        [Description("第二个终点感应器Io序号, -1为未定义")]
        int SecondFinishSensorIoIndex { get; set; }
    }
}
