using Zenteto.CommonModelLibrary.Communication.Message;
using Zenteto.CommonModelLibrary.Model;
using System;

namespace Zenteto.CommonModelLibrary.Communication.Transfer
{
    /// <summary>
    /// 数据传输器
    /// </summary>
    public interface ITransferObjectWriter : IDisposable
    {
        /// <summary>
        /// 写入一个数据帧
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        OperateResult Write(AbstractTransferMessageBase msg);
    }
}
