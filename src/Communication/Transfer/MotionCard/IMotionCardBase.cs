using Zenteto.CommonModelLibrary.Utils;
using System;
using System.Numerics;
using Zenteto.CommonModelLibrary.Model.Motion.Motor;
using Zenteto.CommonModelLibrary.Communication.Profile.MotionCard;
using Zenteto.CommonModelLibrary.Common;

namespace Zenteto.CommonModelLibrary.Communication.Transfer.MotionCard
{
    /// <summary>
    /// 运动控制卡基本接口
    /// </summary>
    public interface IMotionCardBase : IDisposable
    {
        /// <summary>
        /// 输入端口总个数
        /// </summary>
        UInt16 InputPortCount { get; }

        /// <summary>
        /// 输出端口总个数
        /// </summary>
        UInt16 OutputPortCount { get; }

        /// <summary>
        /// 总端口数
        /// </summary>
        UInt16 TotalInputPortCount { get; }

        /// <summary>
        /// 总端口数
        /// </summary>
        UInt16 TotalOutputPortCount { get; }


        /// <summary>
        /// 当前连接的motion所使用的Profile
        /// </summary>
        ExtendIoModuleProfile Profile { get; }

        /// <summary>
        /// 客户卡的版本
        /// </summary>
        String CardVersion { get; }

        /// <summary>
        /// 获取当前卡的的Profile的索引
        /// </summary>
        UInt16 CardIndex { get; }
       
        bool IsDisposed { get; }

        /// <summary>
        /// 获取板卡号
        /// </summary>
        /// <returns>板卡号</returns>
        UInt16 GetCardNo();

        /// <summary>
        /// 获取板卡号
        /// </summary>
        /// <returns>板卡号</returns>
        UInt16 GetCardNo(UInt16 card_index);

        /// <summary>
        /// 获取总的IO端口数
        /// </summary>
        /// <returns></returns>
        int GetIoCount(bool input_or_output);

        /// <summary>
        /// 获取总的IO端口数
        /// </summary>
        /// <returns></returns>
        int GetIoCount(out int input_count, out int output_count);

        /// <summary>
        /// 获取某个IO端点的bit位情况
        /// </summary>
        /// <returns></returns>
        IoBitProfile GetIoBitProfile(int io_index, bool input_or_output);

        /// <summary>
        /// 检查IO端点序号
        /// <param name="io_index">IO序号，低位判断</param>
        /// </summary>
        bool CheckIndexLowValid(bool input_or_output, UInt16 io_index);


        /// <summary>
        /// 设置IO状态
        /// </summary>
        /// <param name="io_index"></param>
        /// <param name="isTrue"></param>
        /// <returns></returns>
        Int64 WriteBit(ref UInt16 io_index, bool isTrue);
    }
}
