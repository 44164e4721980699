using System;
using Zenteto.CommonModelLibrary.Machine;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Model.Position;

namespace Zenteto.CommonModelLibrary.Communication.Transfer.Robot
{
    /// <summary>
    /// 机械手通信
    /// </summary>
    public interface IRobotConnection : IConnection
    {
        /// <summary>
        /// 设置机械手运行模式
        /// </summary>
        /// <param name="mode"></param>
        /// <returns>返回结果</returns>
        OperateResult SetRunMode(EnumMachineMode mode);

        /// <summary>
        /// 获取机械手运行模式
        /// </summary>
        /// <param name="mode"></param>
        /// <returns>返回结果</returns>
        OperateResult GetRunMode(out EnumMachineMode mode);

        /// <summary>
        /// 设置机械手运行状态
        /// </summary>
        /// <param name="mode"></param>
        /// <returns>返回结果</returns>
        OperateResult SetRunStatus(EnumMachineStatus mode);

        /// <summary>
        /// 获取机械手运行状态
        /// </summary>
        /// <param name="mode"></param>
        /// <returns>返回结果</returns>
        OperateResult GetRunStatus(out EnumMachineStatus mode);

        /// <summary>
        /// 获取当前机械手当前x，y的值
        /// </summary>
        /// <param name="pt"></param>
        /// <returns></returns>
        OperateResult GetCurrentPosition(out PointXY pt);

        /// <summary>
        /// 获取当前机械手当前内点
        /// </summary>
        /// <param name="p_index"></param>
        /// <param name="pt"></param>
        /// <returns></returns>
        OperateResult GetInnerPosition(int p_index, out PointXY pt);

        /// <summary>
        /// 停止行动
        /// </summary>
        /// <returns></returns>
        OperateResult Stop();

        /// <summary>
        /// 开始相对移动
        /// </summary>
        /// <param name="offset"></param>
        /// <returns></returns>
        OperateResult StartMove(PointXY offset);

        /// <summary>
        /// 开始绝对值移动,输入位置无法到达，系统会输出机械最接近的目标
        /// </summary>
        /// <param name="pt"></param>
        /// <returns></returns>
        OperateResult StartMoveTo(PointXY pt);


        /// <summary>
        /// 开始内部预设点移动
        /// </summary>
        /// <param name="p_index_array">传入机械手预设schedule点</param>
        /// <returns></returns>
        OperateResult StartMoveToInnerPoint(PointXY offset, params int[] p_index_array);

        /// <summary>
        /// 设置自定义点的file
        /// </summary>
        /// <param name="p_index"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        OperateResult SetInnerPointFence(int p_index, PointXY offset);

        /// <summary>
        /// 发送自定义指令
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        OperateResult<String> SendCustomCommand(String value);
    }
}
