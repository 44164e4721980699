using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Utils;
using System;
using Zenteto.CommonModelLibrary.Model.Motion;
using Zenteto.CommonModelLibrary.Model.Motion.Motor;
using Zenteto.CommonModelLibrary.Model.Args.Motion;
using Zenteto.CommonModelLibrary.Communication.Profile.MotionCard;

namespace Zenteto.CommonModelLibrary.Communication.Transfer.MotionCard
{
    /// <summary>
    /// 电机驱动状态机
    /// </summary>
    public enum EnumMotorAxisStatus
    {
        Unkown = 0,
        /// <summary>
        /// 电机无法使用，或者驱动器没有准备好
        /// </summary>
        NotReady = 1,

        /// <summary>
        /// 电源关闭
        /// </summary>
        SwitchOnDisable = 2,

        /// <summary>
        /// 电源开启
        /// </summary>
        ReadyToSwitchOn = 3,

        /// <summary>
        /// 电机运转状态开启
        /// </summary>
        SwitchOn = 4,

        /// <summary>
        /// 可使用状态
        /// </summary>
        OperateEnable = 5,

        /// <summary>
        /// 急停
        /// </summary>
        QuickStop = 6,

        /// <summary>
        /// 活跃故障
        /// </summary>
        FaultActive = 7,

        /// <summary>
        /// 故障锁定状态
        /// </summary>
        Fault = 8,
    };

    /// <summary>
    /// 用于和运动控制卡进行主机端的通信连接
    /// </summary>
    public interface IMotionConnection : IIoConnection
    {
        /// <summary>
        /// 获取轴数量
        /// </summary>
        int GetAxisCount();

        /// <summary>
        /// 获取某个轴的配置文件
        /// </summary>
        /// <param name="axis">轴号</param>
        /// <returns>轴属性，包含脉冲方式、限位个数、最大速度、最大行程</returns>
        MotorAxisProfile GetAxisProfile(UInt16 axis);


        /// <summary>
        /// 获取轴的脉冲值
        /// </summary>
        /// <param name="axis">轴号</param>
        /// <returns></returns>
        Int32 GetAxisPulse(UInt16 axis);

        /// <summary>
        /// 获取驱动器的输入输出状态
        /// </summary>
        /// <param name="axis">轴号</param>
        /// <returns>访问IO名，例如SEVON、ZERO</returns>
        Int64 GetAxisIoStatus(UInt16 axis);

        /// <summary>
        /// 获取驱动器的输入输出状态
        /// </summary>
        /// <param name="axis">轴号</param>
        /// <returns>访问IO名，例如SEVON、ZERO</returns>
        bool CheckAxisIoStatus(UInt16 axis, EnumFunctionCode io_type);

        /// <summary>
        /// 获取电机驱动的状态
        /// </summary>
        /// <param name="axis">轴号</param>
        /// <param name="errcode">发生冲突的码</param>
        /// <returns>状态</returns>
        EnumMotorAxisStatus GetAxisStatus(UInt16 axis, ref String errcode);

        /// <summary>
        /// 清除当前所有的错误警报
        /// </summary>
        /// <param name="axis">轴号</param>
        /// <returns>
        /// 00000 电机已进入操作状态
        /// 10001 电机未上电
        /// 错误码 电机内部有错误存在
        /// </returns>
        short ClearAxisError(UInt16 axis);

        /// <summary>
        /// 清空警报
        /// </summary>
        /// <param name="softmode">是否是内部的清空警报，
        /// 如果是内部发出的，则可适应主控制卡端内部的异常的情况
        /// 终止错误，否则将当前所有错误清空发送，
        /// 这种操作存在电机全部点较时间，5秒左右</param>
        /// <returns></returns>
        short ClearMotionCardError(Boolean softmode = true , int cardindex = -1);

        /// <summary>
        /// 伺服电机是否使能
        /// </summary>
        /// <param name="axis">轴号</param>
        /// <returns></returns>
        bool CheckSevonStatus(UInt16 axis);

        /// <summary>
        /// 伺服电机是否发生对外的危险警报
        /// </summary>
        /// <param name="axis">轴号</param>
        /// <returns></returns>
        bool CheckAlarmStatus(UInt16 axis);

        /// <summary>
        /// 伺服电机是否在原点
        /// </summary>
        /// <param name="axis">轴号</param>
        /// <returns></returns>
        bool CheckHomeStatus(UInt16 axis);

        /// <summary>
        /// 检查急停端口状态
        /// </summary>
        /// <param name="axis">轴号</param>
        /// <returns></returns>
        bool CheckEmergencyStatus(UInt16 axis);

        /// <summary>
        /// 伺服电机是否在最大限位点
        /// </summary>
        /// <param name="axis">轴号</param>
        /// <returns></returns>
        bool CheckFrontEndStatus(UInt16 axis);

        /// <summary>
        /// 伺服电机是否在最小限位点
        /// </summary>
        /// <param name="axis">轴号</param>
        /// <returns></returns>
        bool CheckBackEndStatus(UInt16 axis);

        /// <summary>
        /// 锁定电机，进入禁能状态
        /// </summary>
        /// <param name="axis">轴号</param>
        /// <param name="isLock">锁不锁定</param>
        /// <returns></returns>
        int LockRotor(UInt16 axis, bool isLock);

        /// <summary>
        /// 电机是否移动完成
        /// </summary>
        /// <param name="axis"></param>
        /// <returns></returns>
        bool IsMovingDone(UInt16 axis);

        /// <summary>
        /// 改变移动速率
        /// </summary>
        /// <param name="axis">轴号</param>
        /// <returns>
        /// 00000 指令发送成功
        /// 20101 参数错误，轴号超出范围
        /// 错误码 电机内部有错误存在
        /// </returns>
        int ChangeSpeed(UInt16 axis , double max_speed);

        /// <summary>
        /// 获取速度信息
        /// </summary>
        /// <param name="axis">轴号</param>
        /// <returns>
        /// 返回电机量纲移动速度，如果超时，则返回-1
        /// </returns>
        double GetSpeed(UInt16 axis);

        /// <summary>
        /// 获取电机的环形位置
        /// </summary>
        /// <param name="axis">轴号</param>
        /// <returns>
        /// 返回电机当前的环形移动实际位置，如果超时，则返回-1
        /// </returns>
        Int32 GetPosition(UInt16 axis);

        /// <summary>
        /// 获取电机当前的量纲移动实际位置，单位为mm
        /// </summary>
        /// <param name="axis">轴号</param>
        /// <returns>
        /// 返回电机量纲移动实际位置，如果超时，则返回-1
        /// </returns>
        double GetPositionUnit(UInt16 axis);

        /// <summary>
        /// 将脉冲位置换算为量纲位置
        /// </summary>
        /// <param name="axis">轴号</param>
        /// <param name="position">脉冲位置</param>
        /// <returns></returns>
        double ConvertPositionToUnit(UInt16 axis, int position);

        /// <summary>
        /// 电机停止移动，需要等待会才能完全停止移动
        /// </summary>
        /// <param name="axis">轴号</param>
        /// <param name="emergencyStop">是否急停，否则是减速停止</param>
        /// <returns>
        /// 00000 指令发送成功
        /// 20101 参数错误，轴号超出范围
        /// 错误码 电机内部有错误存在
        /// </returns>
        int StopMoving(UInt16 axis, Boolean emergencyStop);

        /// <summary>
        /// 急停所有电机
        /// </summary>
        /// <param name="cardindex">传入卡索引号</param>
        /// <returns></returns>
        int EmergencyStopAllAxis(int cardindex);

        /// <summary>
        /// 设置当前位置为原点位置
        /// </summary>
        /// <param name="axis">轴号</param>
        /// <returns>
        /// 00000 指令发送成功
        /// 20101 参数错误，轴号超出范围
        /// 错误码 电机内部有错误存在
        /// </returns>
        int SetCurrentPositionAsHome(UInt16 axis);

        /// <summary>
        /// 设置当前位置为指定位置
        /// </summary>
        /// <param name="axis">轴号</param>
        /// <returns>
        /// 00000 指令发送成功
        /// 20101 参数错误，轴号超出范围
        /// 错误码 电机内部有错误存在
        /// </returns>
        int SetCurrentPosition(UInt16 axis,int position);

        /// <summary>
        /// 重置目标位置
        /// </summary>
        /// <param name="axis">轴号</param>
        /// <returns>
        /// 00000 指令发送成功
        /// 20101 参数错误，轴号超出范围
        /// 错误码 电机内部有错误存在
        /// </returns>
        int ResetTargetPosition(UInt16 axis , int position);

        /// <summary>
        /// 让某轴启动运动到某个范围,并且进行轴状态监听，当轴状态到指定位置完成后，调用完成回掉
        /// </summary>
        /// <param name="profile"></param>
        /// <param name="stoped_callback">轴停止之后回调方法,为null表示不进行回调</param>
        /// <returns>
        /// 00000 指令发送成功，指令已进入队列
        /// 20102 参数错误，电机移动速度超出最大量程
        /// 20103 参数错误，电机超时量程
        /// 20201 参数错误，轴号超出范围
        /// 10001 电机未上电，电机使能状态未生效
        /// 错误码 电机内部有错误存在
        /// </returns>
        OperateResult StartMoving(AbstractMotorMoveProfile profile, Action<IMotionConnection, OperateResult> stoped_callback = null);

        /// <summary>
        /// 让某几轴启动运动到某几个范围,并且进行轴状态监听，当轴状态到指定位置完成后，就发起回调
        /// </summary>
        /// <param name="profile"></param>
        /// <param name="moving_callback"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        OperateResult StartSyncMoving(AbstractMotorMoveProfile profile, SyncMotorMovingCallback moving_callback , int timeout = -1);

        /// <summary>
        /// 启动多轴，存在存放联动指定，或者联动间隙等待的
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        OperateResult StartSyncMultiMoving(SyncMotorMovingCallback moving_callback , int timeout, params MotorMoveProfile[] args);

        /// <summary>
        /// 让执行某根轴执行Home进程
        /// </summary>
        /// <param name="profile"></param>
        /// <param name="stoped_callback">轴停止之后回调方法,为null表示不进行回调</param>
        /// <returns>
        /// 00000 指令发送成功
        /// 20103 参数错误，电机超时量程
        /// 20201 参数错误，轴号超出范围
        /// 10001 电机未上电，电机伺服状态未开启
        /// 错误码 电机内部有错误存在
        /// </returns>
        OperateResult GoHome(MotorMoveProfile profile, Action<IMotionConnection, OperateResult> stoped_callback = null);

        /// <summary>
        /// 让某些轴按照同步的方式执行他们的Home动作
        /// </summary>
        /// <param name="profile"></param>
        /// <param name="moving_callback"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        OperateResult SyncGoHome(MotorMoveProfile profile, SyncMotorMovingCallback moving_callback, int timeout = -1);

        /// <summary>
        /// 获取电机当前详细状态，包括是否到达限定位置等等
        /// </summary>
        /// <param name="axis"></param>
        /// <returns></returns>
        MotorStatusChangedEventArgs GetMotorAxisStatusDetail(UInt16 axis);
    }

    /// <summary>
    /// 动作回调
    /// direction 方向
    /// position 当前位置
    /// speed 当前速度
    /// 返回值决定继续运动或者强制停止运动
    /// </summary>
    /// <param name="connection"></param>
    /// <param name="axis"></param>
    /// <param name="direction"></param>
    /// <param name="speed"></param>
    /// <param name="position"></param>
    /// <returns></returns>
    public delegate EnumMotorMoveAction SyncMotorMovingCallback(IMotionConnection connection, UInt16 axis, EnumMotorMoveDirection direction, double speed, double position); 
}
