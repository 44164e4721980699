/*
 * A stepper-motor node driven through Io lines for run, speed and a stop sensor, each using -1 for
 * unset. The Request and Release methods take a byte station id. The Switch methods change run
 * mode, run status or speed and return a bool.
 */
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Base;
using Zenteto.CommonModelLibrary.Model;

namespace Zenteto.CommonModelLibrary.Machine.TaskFlow.ModuleApi
{
    public interface ITaskFlowStepperMotor : ITaskFlowNodeBase, IAbstractNodeBase, IUserEditorComponentObject
    {
        [Description("启动和停止Io序号, -1为未定义")]
        int RunIoIndex { get; set; }

        [Description("高速低速切换Io序号, -1为未定义")]
        int SpeedIoIndex { get; set; }

        [Description("停止感应器信号Io序号, -1为未定义")]
        int StopSensorIoIndex { get; set; }

        bool CheckAllowRun();

        /// <summary>
        /// RequestRun returns a bool, RequestStop and ReleaseStop return an int, and ReleaseRun
        /// returns nothing.
        /// </summary>
        bool RequestRun(byte stationid);

        void ReleaseRun(byte stationid);

        int RequestStop(byte stationid);

        int ReleaseStop(byte stationid);

        bool SwitchRunMode();

        bool SwitchRunStatus();

        bool SwitchSpeedStatus();

        void StartMoving();

        void StopMoving();

        void ChangeToHighSpeed();

        void ChangeToSlowSpeed();

        bool CheckInputStatus(ushort index);

        bool CheckOutputStatus(ushort index);

        bool CheckStopSensorStatus();
    }
}
