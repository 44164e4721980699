using Zenteto.CommonModelLibrary.Machine;
using Zenteto.CommonModelLibrary.Model;
using System;
using System.Collections.Generic;

namespace Zenteto.CommonModelLibrary.Communication.Transfer.Cnc
{
    [Flags]
    public enum EnumAlarmType : byte
    {
        NC_Alarm = 1,
        PLC_Alarm = 2,
        Other_Alarm = 8,
    }

    /// <summary>
    /// 提供和CNC机床通信的通信类。
    /// </summary>
    public interface ICncConnection : IConnection
    {
        int Index { get; }

        /// <summary>
        /// 添加了，机床状态,并且以触发的方式快速更新
        /// </summary>
        EnumMachineStatus MachineStatus { get; }

        /// <summary>
        /// 添加了，机床模式，并且以触发的方式快速更新
        /// </summary>
        EnumMachineMode MachineMode { get; }


        /// <summary>
        /// 启动CNC机床
        /// </summary>
        /// <param name="values"></param>
        /// <returns></returns>
        OperateResult TriggerCommandRun(params Object[] values);

        /// <summary>
        /// 停止CNC机床
        /// </summary>
        /// <param name="values"></param>
        /// <returns></returns>
        OperateResult TriggerCommandStop(params Object[] values);

        /// <summary>
        /// 暂停CNC机床
        /// </summary>
        /// <param name="values"></param>
        /// <returns></returns>
        OperateResult TriggerCommandPause(params Object[] values);

        /// <summary>
        /// 获取机台序列号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        OperateResult GetSerialNo(out string value);

        /// <summary>
        /// 获取机台版本号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        OperateResult GetVersion(out string value);

        /// <summary>
        /// 获取机台的警报ID数组
        /// </summary>
        /// <param name="alarm">NC_Alarm、PLC_Alarm、Other_Alarm</param>
        /// <param name="value">警报ID数组</param>
        /// <returns></returns>
        OperateResult GetAlarm(EnumAlarmType alarm, ref IList<string> value);

        /// <summary>
        /// 读取机台参数
        /// </summary>
        /// <param name="group">主类型</param>
        /// <param name="item">次要类型</param>
        /// <param name="length">长度[1-255]</param>
        /// <param name="value">返回数组</param>
        /// <returns>状态码</returns>
        OperateResult GetParameter(int group, int item, int length, ref IList<Object> value);

        /// <summary>
        /// 修改机台参数
        /// </summary>
        /// <param name="group">主类型</param>
        /// <param name="item">次要类型</param>
        /// <param name="value">传入变量参数</param>
        /// <returns></returns>
        OperateResult SetParameter(int group, int item, params Object[] value);


        /// <summary>
        /// 读取机台当前运行状态
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        OperateResult GetRunStatus(out EnumMachineStatus value);

        /// <summary>
        /// 读取机台当前运行模式
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        OperateResult GetRunMode(out EnumMachineMode value);

        /// <summary>
        /// 写入机台加工计数MCode
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        OperateResult SetProcessCountMCode(int value);

        /// <summary>
        /// 读取机台加工计数MCode
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        OperateResult GetProcessCountMCode(out int value);

        /// <summary>
        /// 读取机台当前加工计数完成数量
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        OperateResult GetProcessCount(out int value);

        /// <summary>
        /// 设置机台当前加工计数完成数量
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        OperateResult SetProcessCount(int value);

        /// <summary>
        /// 读取机台当前加工计数最大数量
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        OperateResult GetMaxProcessCount(out int value);

        /// <summary>
        /// 设置机台当前加工计数最大数量
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        OperateResult SetMaxProcessCount(int value);

        /// <summary>
        /// 检查隔板门状态
        /// </summary>
        /// <param name="value">bit0 left Door; bit1 right Door</param>
        /// <returns></returns>
        OperateResult CheckDoorStatus(out int value);

        /// <summary>
        /// 读取刀具寿命
        /// </summary>
        /// <param name="tool_index">刀具编号</param>
        /// <param name="lost_time">当前消耗值</param>
        /// <param name="max_time">寿命最大值</param>
        /// <returns></returns>
        OperateResult GetToolLifeValue(int tool_index, out long lost_time, out long max_time);

        /// <summary>
        /// 设置刀具寿命
        /// </summary>
        /// <param name="tool_index">刀具编号</param>
        /// <param name="lost_time">当前消耗值</param>
        /// <param name="max_time">寿命最大值</param>
        /// <returns></returns>
        OperateResult SetToolLifeValue(int tool_index, long lost_time, long max_time);
        

        /// <summary>
        /// 读取机台上电运转时间
        /// </summary>
        /// <param name="value"></param>
        /// <returns>秒</returns>
        OperateResult GetAliveTime(out long value);

        /// <summary>
        /// 设置机台上电运转时间
        /// </summary>
        /// <param name="value"></param>
        /// <returns>秒</returns>
        OperateResult SetAliveTime(long value);

        /// <summary>
        /// 读取机台启动运转时间
        /// </summary>
        /// <param name="value"></param>
        /// <returns>秒</returns>
        OperateResult GetRunTime(out long value);
        /// <summary>
        /// 设置机台启动运转时间
        /// </summary>
        /// <param name="value"></param>
        /// <returns>秒</returns>
        OperateResult SetRunTime(long value);

        /// <summary>
        /// 读取机台上一次开始工作执行时间
        /// </summary>
        /// <param name="value"></param>
        /// <returns>BCD 格式，每一次开始工作变化</returns>
        OperateResult GetStartTime(out long value);

        /// <summary>
        /// 设置机台上一次工作 开始时间
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        OperateResult SetStartTime(long value);

        /// <summary>
        /// 读取机台加工当前工件开始加工时间
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        OperateResult GetProcessingTime(out long value);

        /// <summary>
        /// 设置机台加工当前工件开始加工时间
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        OperateResult SetProcessingTime(long value);


        /// <summary>
        /// 读取机台加工切削计时
        /// </summary>
        /// <param name="value">单位ms</param>
        /// <returns></returns>
        OperateResult GetProcessingCutTime(out long value);

        /// <summary>
        /// 设置机加工切削计时
        /// </summary>
        /// <param name="value">单位ms</param>
        /// <returns></returns>
        OperateResult SetProcessingCutTime(long value);



        /// <summary>
        /// CNC专用，用以读取IO状态（一般情况不用）
        /// </summary>
        /// <param name="addr"></param>
        /// <param name="flag"></param>
        /// <returns></returns>
        OperateResult GetIoStatus(string addr, out bool flag);

        /// <summary>
        /// CNC专用，用以读取IO状态（一般情况不用）
        /// </summary>
        /// <param name="addr"></param>
        /// <param name="length"></param>
        /// <param name="flag">返回状态数组，与长度有关</param>
        /// <returns></returns>
        OperateResult GetMultiIoStatus(string addr, int length, out bool[] flag);

        /// <summary>
        /// CNC专用，用以设置IO状态（一般情况不用）
        /// </summary>
        /// <param name="addr"></param>
        /// <param name="flag"></param>
        /// <returns></returns>
        OperateResult SetIoStatus(string addr, bool flag);

        /// <summary>
        /// CNC专用，用以设置IO状态（一般情况不用）
        /// </summary>
        /// <param name="addr"></param>
        /// <param name="flag"></param>
        /// <returns></returns>
        OperateResult SetMultiIoStatus(string addr, params bool[] flag);

        /// <summary>
        /// 测试API功能强制强制开断使用
        /// </summary>
        /// <param name="values"></param>
        /// <returns></returns>
        OperateResult TestApi(params Object[] values);
    }
}
