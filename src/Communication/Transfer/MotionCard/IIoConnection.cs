using System;
using System.Collections.Generic;
using Zenteto.CommonModelLibrary.Communication.Profile.MotionCard;
using Zenteto.CommonModelLibrary.Common;
using Zenteto.CommonModelLibrary.Utils;
using Zenteto.CommonModelLibrary.Model;

namespace Zenteto.CommonModelLibrary.Communication.Transfer.MotionCard
{
    public interface IIoConnection : IMotionCardConnectionBase
    {
        /// <summary>
        /// 使用本接口必须先初始化，才能调用
        /// 获取IO卡个数
        /// </summary>
        /// <returns>IO卡个数</returns>
        int GetCardCount();

        /// <summary>
        /// 获取总的IO端口数
        /// </summary>
        /// <returns></returns>
        int GetTotalIoCount(bool input_or_output);

        /// <summary>
        /// 获取总的IO端口数
        /// </summary>
        /// <returns></returns>
        int GetTotalIoCount(out int input_count , out int output_count);

        /// <summary>
        /// 获取某个IO的基本轮廓信息
        /// </summary>
        /// <param name="io_index">IO索引，input和output公用
        /// </param>
        /// <returns>IO的基本轮廓信息</returns>
        IoBitProfile GetIoBitProfile(int io_index, bool input_or_output);

        /// <summary>
        /// 检查某个输入端口状态
        /// </summary>
        /// <param name="index">起始端点索引</param>
        /// <param name="in_out">端点方向类型</param>
        /// <returns>是否开启</returns>
        bool CheckStatus(UInt16 index , bool in_out);

        /// <summary>
        /// 检查某个输入端口状态
        /// </summary>
        /// <param name="index">起始端点索引</param>
        /// <returns>是否开启</returns>
        bool CheckInputStatus(UInt16 index);


        /// <summary>
        /// 检查某个输出端口状态
        /// </summary>
        /// <param name="index">起始端点索引</param>
        /// <returns>是否开启</returns>
        bool CheckOutputStatus(UInt16 index);


        /// <summary>
        /// 开启某个端口，0~255
        /// </summary>
        /// <param name="index"></param>
        void TurnOn(UInt16 index);

        /// <summary>
        /// 关闭某个端口, 0~255
        /// </summary>
        /// <param name="index"></param>
        void TurnOff(UInt16 index);


        /// <summary>
        /// 从指定的位置开始进行批量采集，长度为256个IO读取
        /// </summary>
        /// <param name="input_or_output"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        int GetMultiStatus(bool input_or_output,out BitSet result);


        /// <summary>
        /// 设置IO状态,长度256以内
        /// </summary>
        /// <param name="datalist"></param>
        /// <returns></returns>
        long SetMultiStatus(params KeyValuePair<ushort , bool>[] datalist);
    }
}
