/*
 * Frames binary request/response messages for an agent over a byte stream, on top of a head-flag
 * protocol base. Encode writes the head, a 2-byte length, a sequence byte, a command byte, the
 * payload and a CRC16-IBM. On receive, doFilter lets the base locate the head and then holds back
 * until a whole frame has arrived. doParse then reads the same layout back, checks the CRC and
 * builds the message. The match predicate pairs each response with its request by sequence ID and
 * command.
 */
using Zenteto.CommonModelLibrary.Communication.Content;
using Zenteto.CommonModelLibrary.Communication.Message;
using Zenteto.CommonModelLibrary.Communication.Message.MacTester;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Utils;
using Zenteto.Logging;
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Serialization;

namespace Zenteto.CommonModelLibrary.Communication.Protocol.Stream
{
    /// <summary>
    /// Protocol definition that is serialised and cloned like the other stream protocols; the
    /// constructors and Clone all lead through CopyFrom.
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    [DataContract]
    [TypeConverter(typeof(CommunicateProtocolTypeConverter))]
    public class StreamProtocolForIctAgent : StreamProtocolInfoWithHeadFlag
    {

        /// <summary>
        /// Defaults to a TCP client connection.
        /// </summary>
        public StreamProtocolForIctAgent()
            : this(EnumCommunicationProtocolType.TcpClient)
        {
        }

        public StreamProtocolForIctAgent(EnumCommunicationProtocolType p)
            : base(p, "zenteto")
        {

        }

        /// <summary>
        /// Starts from the default state, then deep-copies the settings of other over it.
        /// </summary>
        public StreamProtocolForIctAgent(AbstractProtocolBase other)
            : this()
        {
            this.CopyFrom(other, true);
        }

        public override void CopyFrom(AbstractProtocolBase other, bool deepclone)
        {
            // A null source leaves this instance unchanged.
            if (other == null)
            {
                return;
            }

            base.CopyFrom(other, deepclone);
        }

        public override AbstractProtocolBase Clone()
        {
            return new StreamProtocolForIctAgent(this);
        }



        /// <summary>
        /// A response matches only when both messages are agent binary messages with equal
        /// SequenceID and equal Command; any other message type never matches.
        /// </summary>
        protected override bool OnPredicateMatchTransferMessage(AbstractTransferMessageBase request, AbstractTransferMessageBase response)
        {
            if (request.SequenceID == response.SequenceID
                && (request is IctAgentTransferBinaryMessage)
                && (response is IctAgentTransferBinaryMessage))
            {
                if ((request as IctAgentTransferBinaryMessage).Command == (response as IctAgentTransferBinaryMessage).Command)
                {
                    return true;
                }

                return false;
            }

            return false;
        }


        /// <summary>
        /// Peeks at the length field through a temporary offset, so offset and length stay as the
        /// base left them.
        /// </summary>
        protected override bool doFilter(byte[] buffer, ref int offset, ref int length, out int readlength)
        {
            var total_length = length;
            readlength = 0;
            bool header_result = base.doFilter(buffer, ref offset, ref length, out readlength);
            if (header_result)
            {
                var tmp_offset = offset;

                var data_length = AbstractMessageContentBase.ReadShort(buffer, ref tmp_offset, length, EnumCommunicateDataFormat.Default);

                // A frame needs data_length bytes plus 2 for the length field and 2 for the CRC;
                // for example a length field of 5 needs at least 9 bytes.
                if (length < data_length + 4)
                {
                    // If the base counted the whole input as read, readlength is zeroed so the
                    // partial frame is kept for the next read.
                    if (readlength == total_length)
                    {
                        readlength = 0;
                    }

                    return false;
                }


            }

            return header_result;
        }

        protected override AbstractTransferMessageBase doParse(byte[] buffer, int offset, int length, ref int readlength)
        {

            var data_offset = offset;
            var data_len = AbstractMessageContentBase.ReadShort(buffer, ref data_offset, length, EnumCommunicateDataFormat.Default);

            // Same completeness rule as doFilter, checked again so parsing never reads past the
            // available bytes.
            if (length < data_len + 4)
            {
                LoggerFactory.ForContext(this.GetType()).Warnf("doParse(1) packet.length:{0} must larger than data_len:{1}, buffer:{2}",
                    length, data_len + 4, BinaryUtil.ByteToHexString(buffer, offset, Math.Min(length, 20)));
                readlength = 0;
                return null;
            }


            // The CRC sits right after the data_len bytes and is stored in network order, unlike
            // the length field.
            var local_crc_offset = data_offset + data_len;
            var rec_crc = AbstractMessageContentBase.ReadShort(buffer, ref local_crc_offset, length, EnumCommunicateDataFormat.NetworkOrder);
            // Covers length field, data and CRC, that is data_len + 4.
            var packet_length = (local_crc_offset - offset);

            var uid = buffer[data_offset++];
            var command = buffer[data_offset++];
            short curr_crc = 0;
            if (data_len > 0)
            {
                // CRC spans the length field plus data_len bytes, the same range Encode hashes;
                // with data_len 0 it stays 0.
                curr_crc = (short)Crc16.Crc16Ibm(buffer, offset, data_len + 2);
            }

            // A CRC mismatch is only logged; the message is still returned.
            if (rec_crc != curr_crc)
            {
                LoggerFactory.ForContext(this.GetType()).Warnf("doParse(2) crc error '{0:X}' != '{1:X}', readlength:{2}, data_len:{3}, length:{4}, packet_length:{5}, offset:{6}",
                   rec_crc, curr_crc, readlength, data_len, length, packet_length, offset);
            }




            // Subtracts the bytes after this frame from readlength, so trailing data stays in the
            // buffer.
            readlength = readlength - (length - packet_length);

            return new IctAgentTransferBinaryMessage(buffer, data_offset, data_len, uid) { Command = command };
        }


        public override int Encode(AbstractTransferMessageBase msg, byte[] buffer, ref int offset, int length)
        {
            // Returns 0 and writes nothing when there is no message or no room.
            if (msg == null || length == 0)
            {
                LoggerFactory.GetLogger(this.GetType()).Warnf("Encode(1), msg:{0} is null or length:{1} is 0", msg == null ? "null" : msg.GetType().Name, length);
                return 0;
            }

            int begin_offset = offset;
            IctAgentTransferBinaryMessage agent_msg = msg as IctAgentTransferBinaryMessage;

            Array.Copy(Encoding.ASCII.GetBytes(this.Head), 0, buffer, offset, this.Head.Length);
            offset += this.Head.Length;

            var payload_length_offset = offset;
            short payload_length = 0;

            if (agent_msg.Payload != null)
            {
                // Convert.ToInt16 throws OverflowException if the payload is longer than 32767
                // bytes.
                payload_length = Convert.ToInt16(agent_msg.Payload.Length);
            }

            // The length field counts the sequence and command bytes too, so a 3-byte payload is
            // written as 5.
            AbstractMessageContentBase.WriteShort(buffer, ref offset, Convert.ToInt16(payload_length + 2), EnumCommunicateDataFormat.Default);
            // Only the low byte of SequenceID is sent, in the slot doParse reads as uid; for
            // example 300 goes out as 44.
            buffer[offset++] = Convert.ToByte(0xFF & agent_msg.SequenceID);
            buffer[offset++] = agent_msg.Command;


            short curr_crc = 0;

            if (agent_msg.Payload != null)
            {
                Array.Copy(agent_msg.Payload, 0, buffer, offset, payload_length);
                offset += payload_length;
            }

            // The CRC covers everything from the length field through the payload, but not the
            // head.
            curr_crc = (short)Crc16.Crc16Ibm(buffer, payload_length_offset, offset - payload_length_offset);

            AbstractMessageContentBase.WriteShort(buffer, ref offset, curr_crc, EnumCommunicateDataFormat.NetworkOrder);

            // Returns the bytes written, head and CRC included.
            return offset - begin_offset;
        }
    }
}
