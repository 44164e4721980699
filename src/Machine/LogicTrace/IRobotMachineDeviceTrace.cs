using Zenteto.CommonModelLibrary.Machine.TaskFlow;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Model.Position;

namespace Zenteto.CommonModelLibrary.Machine.LogicTrace
{
    public interface IRobotMachineDeviceTrace : IMachineDeviceTrace, IAbstractNodeBase
    {
        /// <summary>
        /// 设置设备的模式
        /// </summary>
        /// <param name="mode"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        OperateResult SetRunMode(EnumMachineMode mode, int value);

        /// <summary>
        /// 获取设备的模式
        /// </summary>
        /// <param name="mode"></param>
        /// <returns></returns>
        OperateResult GetRunMode(out EnumMachineMode mode);

        /// <summary>
        /// 设置设备的运行状态
        /// </summary>
        /// <param name="status"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        OperateResult SetRunStatus(EnumMachineStatus status, int value);

        /// <summary>
        /// 获取设备的运行状态
        /// </summary>
        /// <param name="mode"></param>
        /// <returns></returns>
        OperateResult GetRunStatus(out EnumMachineStatus mode);

        /// <summary>
        /// 获取设备当前的位置
        /// </summary>
        /// <param name="pt"></param>
        /// <returns></returns>
        OperateResult GetCurrentPosition(out PointXY pt);

        /// <summary>
        /// 获取设备内部指定点的位置
        /// </summary>
        /// <param name="p_index"></param>
        /// <param name="pt"></param>
        /// <returns></returns>
        OperateResult GetInnerPosition(int p_index, out PointXY pt);

        /// <summary>
        /// 停止运行
        /// </summary>
        /// <returns></returns>
        OperateResult Stop();

        /// <summary>
        /// 启动运动
        /// </summary>
        /// <param name="offset"></param>
        /// <returns></returns>
        OperateResult StartMove(PointXY offset);

        /// <summary>
        /// 启动移动
        /// </summary>
        /// <param name="pt"></param>
        /// <returns></returns>
        OperateResult StartMoveTo(PointXY pt);

        /// <summary>
        /// 启动移动到指定的位置列表
        /// </summary>
        /// <param name="offset"></param>
        /// <param name="p_index_array"></param>
        /// <returns></returns>
        OperateResult StartMoveToInnerPoint(PointXY offset, params int[] p_index_array);

        /// <summary>
        /// 设置设备内部指定点的栅栏
        /// </summary>
        /// <param name="p_index"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        OperateResult SetInnerPointFence(int p_index, PointXY offset);

        /// <summary>
        /// 发送自定义指令
        /// </summary>
        /// <param name="value">指令命令行</param>
        /// <param name="resp_value">返回的消息</param>
        /// <returns></returns>
        OperateResult SendCustomCommand(string value, out string resp_value);
    }
}
