/*
 * Frames FINS messages carried over TCP. Incoming bytes first pass doFilter, which waits until the
 * header flag plus 12 bytes are buffered. doParse then reads three 4-byte integers (length,
 * command, error code) and builds a data-frame, handshake or error message. When a handshake
 * response is parsed, two of its bytes are kept in DA1 and SA1, and Encode writes them into each
 * later data frame once both are non-zero, so they take effect only after that response. Encode
 * also records the last sent sequence ID, which is the only state CopyFrom carries over.
 */
using Zenteto.CommonModelLibrary.Communication.Message;
using Zenteto.CommonModelLibrary.Communication.Message.Fins;
using Zenteto.CommonModelLibrary.Utils;
using Zenteto.Logging;
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Zenteto.CommonModelLibrary.Communication.Protocol.Fins
{
    [Serializable]
    [ComVisible(true)]
    [DataContract]
    [TypeConverter(typeof(CommunicateProtocolTypeConverter))]
    public class FinsTcpProtocol : AbstractFinsProtocolBase
    {

        /// <summary>
        /// Written by Encode and carried over by CopyFrom; it is excluded from both binary and XML
        /// serialization.
        /// </summary>
        [NonSerialized]
        [XmlIgnore]
        private UInt16 mLastSendSeqID;

        /// <summary>
        /// DA1 and SA1 are filled from a parsed handshake response, and 0 means none has been
        /// received yet. They are neither serialized nor copied by CopyFrom, so a clone starts at 0
        /// and does not patch frames until it parses its own handshake response.
        /// </summary>
        [NonSerialized]
        [XmlIgnore]
        private byte DA1=0;
        [NonSerialized]
        [XmlIgnore]
        private byte SA1=0;

        public FinsTcpProtocol()
            : base(EnumCommunicationProtocolType.FinsTcp)
        {
            this.mLastSendSeqID = 0;
        }
        public FinsTcpProtocol(AbstractProtocolBase other)
            : this()
        {
            this.CopyFrom(other, true);
        }

        /// <summary>
        /// The sequence ID is taken only when the source is also a FinsTcpProtocol. Everything else
        /// is left to the base copy.
        /// </summary>
        public override void CopyFrom(AbstractProtocolBase other, bool deepclone)
        {
            if (other is FinsTcpProtocol)
            {
                mLastSendSeqID = (other as FinsTcpProtocol).mLastSendSeqID;
            }

            base.CopyFrom(other, deepclone);
        }


        public override AbstractProtocolBase Clone()
        {
            return new FinsTcpProtocol(this);
        }


        protected override bool OnPredicateMatchTransferMessage(AbstractTransferMessageBase request, AbstractTransferMessageBase response)
        {
            //因为是TCP，所以可以认为握手是全局只有一次的，屏蔽掉SeqId和内容的判断
            if (request is FinsTcpHandShakeMessage && response is FinsTcpHandShakeMessage)
            {
                return true;
            }


            // Every pair other than two handshakes falls back to the base matching rules.
            return base.OnPredicateMatchTransferMessage(request, response);
        }



        protected override bool doFilter(byte[] buffer, ref int offset, ref int length, out int readlength)
        {
            readlength = 0;

            // The 12 bytes are the three 4-byte integers that doParse reads. Shorter input returns
            // false with readlength 0, so parsing waits for more data.
            if (length < AbstractFinsMessage.HEADER_FLAG.Length + 12)
            {
                return false;
            }


            return base.doFilter(buffer, ref offset, ref length, out readlength);
        }

        protected override AbstractTransferMessageBase doParse(byte[] buffer, int offset, int length, ref int readlength)
        {

            var tmp_offset = offset;

            AbstractFinsMessage msg = null;

            // This count covers everything after the length field: the command, the error code and
            // the body. The whole frame is therefore 4 + msg_data_length bytes. Example: a value
            // of 20 gives 8 bytes of command and error code, a 12-byte body, and 24 bytes
            // consumed.
            int msg_data_length = NetworkBitConverter.ToInt32(buffer, offset);
   
            offset += 4;

            // When the length is non-positive or the frame is not fully buffered, readlength is
            // set to 0 and null is returned, so nothing is consumed and the caller can retry once
            // more data arrives.
            if (msg_data_length <= 0 || length < msg_data_length + 4)
            {
                readlength = 0;
                return null;
            }


            int signcmd = NetworkBitConverter.ToInt32(buffer, offset);
            offset += 4;

            int errcode = NetworkBitConverter.ToInt32(buffer, offset);
            offset += 4;

            try
            {
                if (signcmd == (int)AbstractFinsMessage.CommandCode.DataFrame)
                {

                    msg = new FinsTcpDataFrameMessage(buffer, offset, msg_data_length - 8);

                }
                else if (signcmd == (int)AbstractFinsMessage.CommandCode.HandShake_Req)
                {

                    msg = new FinsTcpHandShakeMessage(AbstractFinsMessage.CommandCode.HandShake_Req, buffer, offset, msg_data_length - 8);

                }
                else if (signcmd == (int)AbstractFinsMessage.CommandCode.HandShake_Resp)
                {
                    msg = new FinsTcpHandShakeMessage(AbstractFinsMessage.CommandCode.HandShake_Resp, buffer, offset, msg_data_length - 8);

                    // Bytes 7 and 3 of this response's body are stored for Encode to write into
                    // later data frames.
                    DA1 = buffer[offset + 7];
                    SA1 = buffer[offset + 3];
                }
                else
                {

                    // Any other command produces an ErrorFinsMessage. A description is filled in
                    // only for command Error with error code 1, 2 or 3; every other combination
                    // leaves it empty.
                    string err_desc = "";
                    if (signcmd == (int)AbstractFinsMessage.CommandCode.Error)
                    {
                        if (errcode == 1)
                        {
                            err_desc = "发送的命令不是有效的FINS命令！";
                        }
                        else if (errcode == 2)
                        {
                            err_desc = "发送的命令长度超出范围！";
                        }
                        else if (errcode == 3)
                        {
                            err_desc = "PLC不支持该‘FINS’命令！";
                        }
                    }

                    // The logged hex starts at offset - 16, which is 4 bytes before the length
                    // field, because offset has already moved 12 bytes past it.
                    LoggerFactory.ForContext(this.GetType()).Warn(
                        "PLC response error , buffer length:" + length + ", offset:" + offset
                        + ", errcode:" + errcode+", "+err_desc + ", Fins buffer:" + BinaryUtil.ByteToHex(buffer, offset - 16, length));

                    // The whole frame is counted as consumed even on error, so the stream moves
                    // past the rejected frame.
                    readlength += (4 + msg_data_length);

                    ErrorFinsMessage errmsg = new ErrorFinsMessage()
                    {
                        Command = (AbstractFinsMessage.CommandCode)signcmd,
                        ErrorCode = (uint)errcode,
                        ErrorDescription = err_desc
                    };

                    errmsg.Payload = new byte[msg_data_length];
                    Array.Copy(buffer, tmp_offset, errmsg.Payload, 0, msg_data_length);

                    return errmsg;

                }


                if (msg != null)
                {
                    msg.Command = (AbstractFinsMessage.CommandCode)signcmd;
                    // The error code is set only when it is non-zero; otherwise the message keeps
                    // its own default.
                    if (errcode != 0)
                    {
                        msg.ErrorCode = (uint)errcode;
                    }

                    // readlength is added to rather than assigned, so any amount the caller
                    // already counted is kept.
                    readlength += (4 + msg_data_length);
                }

            }
            catch (Exception ex)
            {
                // On a constructor exception the result is null and readlength is not advanced.
                msg = null;

                LoggerFactory.ForContext(this.GetType()).Error("Parse Fins message exception cmd:"
                    + ((AbstractFinsMessage.CommandCode)signcmd)
                    + ", (msg_data_length  + 4):" + (msg_data_length + 4)
                    + ", offset:" + offset
                    + ", buffer.length:" + length
                    + ", Fins buffer:" + BinaryUtil.ByteToHex(buffer, offset, length), ex);
            }

            return msg;
        }

        public override int Encode(AbstractTransferMessageBase msg, byte[] buffer, ref int offset, int length)
        {
            if (msg is FinsTcpHandShakeMessage)
            {
                var request = msg as FinsTcpHandShakeMessage;
                mLastSendSeqID = request.SequenceID;

                return request.TryBinaryEncode(buffer, ref offset, length);
            }
            else if (msg is FinsTcpDataFrameMessage)
            {
                var request = msg as FinsTcpDataFrameMessage;
                // The larger of SequenceID and SID is recorded. Example: SequenceID 5 and SID 9
                // records 9.
                mLastSendSeqID = (ushort)Math.Max(request.SequenceID, (ushort)request.SID);

                int rs = request.TryBinaryEncode(buffer, ref offset, length);
                // offset - rs is taken as the start of the frame just encoded, so bytes 20 and 23
                // of that frame are overwritten with the stored handshake values.
                if(DA1>0 && SA1 > 0)
                {
                    // 桥计算机
                    buffer[offset - rs + 20] =DA1;
                    buffer[offset - rs + 23] = SA1;
                }

                return rs;
            }

            // Only handshake and data-frame messages can be encoded; any other type throws.
            throw new InvalidCastException("message type:" + msg.GetType().FullName
                + " is not FinsTcpHandShakeMessage and FinsTcpDataFrameMessage");
        }



    }
}
