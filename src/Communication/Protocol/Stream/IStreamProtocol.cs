/*
 * Turns stream bytes into transfer messages and back: Decode parses a message from a byte segment
 * and reports the bytes consumed, Encode writes a message into a buffer at a given offset, and
 * PredicateMatch pairs each reply with its request.
 */
using Zenteto.CommonModelLibrary.Communication.Message;
using System;

namespace Zenteto.CommonModelLibrary.Communication.Protocol.Stream
{
    public interface IStreamProtocol
    {
        AbstractTransferMessageBase Decode(ArraySegment<byte> buffer, out int readlength);
        int Encode(AbstractTransferMessageBase msg, byte[] buffer, ref int offset, int length);

        /// <summary>
        /// 断言响应数据帧一定是由指定的请求数据帧触发(响应结合请求)
        /// </summary>
        /// <returns></returns>
        bool PredicateMatch(AbstractTransferMessageBase request, AbstractTransferMessageBase response);
    }
}
