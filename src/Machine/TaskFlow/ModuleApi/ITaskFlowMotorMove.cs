/*
 * A motor-motion node. MoveProfile holds the motion parameters and BackHomeMode selects the homing
 * mode. MoveEventMonitor hands listeners the module, axis, direction, speed and position of a
 * move.
 */
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Base;
using Zenteto.CommonModelLibrary.Machine.TaskFlow;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Model.Motion;
using Zenteto.CommonModelLibrary.Model.Motion.Motor;

namespace Zenteto.CommonModelLibrary.Machine.TaskFlow.ModuleApi
{
    public delegate void SyncMotorMovingModuleEventListener(ITaskFlowModule module, ushort axis, EnumMotorMoveDirection direction, double speed, double position);

    public interface ITaskFlowMotorMove : ITaskFlowNodeBase, IAbstractNodeBase, IUserEditorComponentObject
    {
        [Description("马达运动参数")]
        MotorMoveProfile MoveProfile { get; set; }

        [Description("回原模式")]
        int BackHomeMode { get; set; }

        [Description("马达运动监控器")]
        event SyncMotorMovingModuleEventListener MoveEventMonitor;

        /// <summary>
        /// Returns an int, not a bool as IsMovingDone does.
        /// </summary>
        int LockRotor(bool isLock);

        bool IsMovingDone();
    }
}
