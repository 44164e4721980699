/*
 * Frames FINS messages over UDP, where each datagram holds one message. doFilter accepts the
 * buffer once at least 12 bytes are present and the first two bytes are C0 00; otherwise it asks
 * the caller to skip 2 bytes. doParse decodes the bytes into a FinsUdpDataFrameMessage and copies
 * its SID into SequenceID so responses can be matched to requests. Encode accepts only that
 * message type and records the last sent sequence ID, which CopyFrom carries to clones.
 */
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Communication.Message;
using Zenteto.CommonModelLibrary.Communication.Message.Fins;
using Zenteto.CommonModelLibrary.Utils;
using Zenteto.Logging;
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using XmlIgnoreAttribute = System.Xml.Serialization.XmlIgnoreAttribute;

namespace Zenteto.CommonModelLibrary.Communication.Protocol.Fins
{
    [Serializable]
    [ComVisible(true)]
    [DataContract]
    [TypeConverter(typeof(CommunicateProtocolTypeConverter))]
    public class FinsUdpProtocol : AbstractFinsProtocolBase
    {


        /// <summary>
        /// Written by Encode and carried over by CopyFrom.
        /// </summary>
        private UInt16 mLastSendSeqID;


        /// <summary>
        /// This value matches the two bytes that doFilter checks. It is hidden from serialization
        /// and from the property grid.
        /// </summary>
        [XmlIgnore]
        [IgnoreDataMember]
        [Browsable(false)]
        [Ignore]
        protected override byte[] HEADER_FLAG { get; set; } = new byte[] { 0xC0, 0x00 };


        public FinsUdpProtocol()
            : base(EnumCommunicationProtocolType.FinsUdp)
        {
            this.mLastSendSeqID = 0;
        }
        public FinsUdpProtocol(AbstractProtocolBase other)
            : this()
        {
            this.CopyFrom(other, true);
        }


        public override AbstractProtocolBase Clone()
        {
            return new FinsUdpProtocol(this);
        }

        public override void CopyFrom(AbstractProtocolBase other, bool deepclone)
        {
            if (other is FinsUdpProtocol)
            {
                mLastSendSeqID = (other as FinsUdpProtocol).mLastSendSeqID;
            }

            base.CopyFrom(other, deepclone);
        }



        protected override bool doFilter(byte[] buffer, ref int offset, ref int length, out int readlength)
        {
            readlength = 0;

            if (length < 12)
            {
                return false;
            }

            // The check uses literal bytes rather than HEADER_FLAG, so changing that property does
            // not change what is accepted.
            if (buffer[offset] == 0xC0 && buffer[offset + 1] == 0x00)
            {
                return true;
            }
            else
            {
                // On a mismatch, 2 bytes are reported as read so the caller can drop them and test
                // again. When fewer than 12 bytes are buffered, readlength stays 0 and the caller
                // waits for more data.
                readlength = readlength + 2;

                return false;
            }

        }


        protected override AbstractTransferMessageBase doParse(byte[] buffer, int offset, int length, ref int readlength)
        {


            FinsUdpDataFrameMessage finsUdpMsg = new FinsUdpDataFrameMessage(0x00);

            // readlength grows by whatever byte count the decoder reports.
            readlength += finsUdpMsg.TryBinaryDecode(buffer, ref offset, length);

            // SID becomes the sequence ID so that a response can be paired with its request.
            finsUdpMsg.SequenceID = finsUdpMsg.SID;
            return finsUdpMsg;

        }

        public override int Encode(AbstractTransferMessageBase msg, byte[] buffer, ref int offset, int length)
        {
            if (msg is FinsUdpDataFrameMessage)
            {
                var request = msg as FinsUdpDataFrameMessage;
                
                // Example: SequenceID 3 and SID 7 records 7.
                mLastSendSeqID = (ushort)Math.Max(request.SequenceID, (ushort)request.SID);

                return request.TryBinaryEncode(buffer, ref offset, length);
            }

            throw new InvalidCastException("message type:" + msg.GetType().FullName
                + " is not FinsUdpDataFrameMessage");
        }




    }
}
