/*
 * Declares a device trace that exchanges raw bytes or text with a device. Post methods take an
 * optional delay and return nothing. Send methods return the reply inside an OperateResult and
 * take a timeout that defaults to -1.
 */
using Zenteto.CommonModelLibrary.Communication.Transfer;
using Zenteto.CommonModelLibrary.Machine.TaskFlow;
using Zenteto.CommonModelLibrary.Model;
using System;

namespace Zenteto.CommonModelLibrary.Machine.LogicTrace
{
    /// <summary>
    /// Tcp 事件
    /// </summary>
    /// <param name="device_tracer"></param>
    /// <param name="cmd"></param>
    /// <param name="message"></param>
    /// <returns></returns>
    public delegate OperateResult NotifyConnectionRecievedMessage(IMachineDeviceTrace device_tracer, uint cmd, Object message);

    public interface IMachineStreamDeviceTrace : IMachineDeviceTrace, IAbstractNodeBase
    {
        #region 发送于接收数据

        void PostBinary(byte[] data, int delay_time=0);

        void PostString(string data, int delay_time=0);

        OperateResult<string> SendString(string data, int time_out = -1);

        /// <summary>
        /// Only the slice from offset to offset plus length is sent.
        /// </summary>
        OperateResult<byte[]> SendBinary(byte[] data, int offset, int length, int time_out = -1);

        #endregion
    }
}
