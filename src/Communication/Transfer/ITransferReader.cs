/*
 * Links a transfer object to the reader and writer it hands out; the reader returns one message
 * frame per Read, waits up to the given timeout, and can skip ahead with Flush.
 */
using Zenteto.CommonModelLibrary.Model;
using System;

namespace Zenteto.CommonModelLibrary.Communication.Transfer
{
    public interface ITransferObject
    {
        /// <summary>
        /// The reader is IDisposable, so dispose what this returns.
        /// </summary>
        ITransferObjectReader GetTransferReader();

        ITransferObjectWriter GetTransferWriter();
    }

    /// <summary>
    /// 数据读取器
    /// </summary>
    public interface ITransferObjectReader : IDisposable
    {
        /// <summary>
        /// 读取一个数据帧
        /// </summary>
        /// <param name="timeout"></param>
        /// <returns></returns>
        OperateResult<Message.AbstractTransferMessageBase> Read(int timeout = -1);

        /// <summary>
        /// 使数据读取器flush到下个有效开始读取位置
        /// </summary>
        void Flush();
    }
}
