/*
 * Implements the Keyence PLC protocol, which is an ASCII protocol. Encode writes a request as a
 * text command line, and doFilter cuts incoming data at the END_FLAG terminator. doParse turns the
 * hex text back into bytes and maps two-character error replies to error codes. In FIFO mode, a
 * queue of request sequence ids is kept through PushOne and PopOne. Replies that carry sequence id
 * 0 are accepted for a request without comparing ids, because the reply itself has no id. Changing
 * IsFifoMode always empties that queue.
 */
using System;

using System.ComponentModel;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Runtime.InteropServices;
using System.Collections.Concurrent;

using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Utils;
using Zenteto.CommonModelLibrary.Communication.Message;
using Zenteto.CommonModelLibrary.Communication.Protocol;
using Zenteto.CommonModelLibrary.Communication.Message.Keyence;
using XmlIgnoreAttribute = System.Xml.Serialization.XmlIgnoreAttribute;

namespace Zenteto.CommonModelLibrary.Communication.Protocol.Keyence
{
	[Serializable]
	[ComVisible(true)]
	[DataContract]
    [TypeConverterAttribute(typeof(CommunicateProtocolTypeConverter))]
    public class KeyencePlcProtocol: AbstractProtocolBase
        , IFifoMode
    {
        [NonSerialized]
        [XmlIgnore]
        public static readonly byte[] END_FLAG = new byte[] { 0x0D, 0x0A };

        /// <summary>
        /// Starts in FIFO mode; copies and deserialization write this field directly, so they skip
        /// the notification and Reset in the setter.
        /// </summary>
        private bool mIsFifoMode = true;
        [DataMember]
        [XmlAttribute]
        [Category("Data")]
        [OrderIndex(121)]
        public virtual bool IsFifoMode
        {
            get { return mIsFifoMode; }
            set
            {
                if (mIsFifoMode != value)
                {
                    var oldvalue = mIsFifoMode;
                    mIsFifoMode = value;
                    NotifyPropertyChanged(oldvalue, value, nameof(IsFifoMode));
                    // Switching mode in either direction drops every queued id, so old ids cannot
                    // pair with later replies.
                    Reset();
                }
            }
        }

        [DataMember]
        [XmlAttribute]
        [OrderIndex(10)]
        [NotEqual(Value = EnumCommunicationProtocolType.None)]
        [Category("Design")]
        [Attr.ReadOnly(true, true)]
        public override EnumCommunicationProtocolType Model
        {
            get
            {
                return base.Model;
            }
            set
            {
                base.Model = value;
            }
        }

        [NonSerialized]
        [XmlIgnore]
        private ConcurrentQueue<UInt16> mRequestSequenceIds = new ConcurrentQueue<UInt16>();

        /// <summary>
        /// 反序列化(DataContract)不执行字段初始化, 在设置 IsFifoMode 之前建立队列
        /// </summary>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            mRequestSequenceIds = new ConcurrentQueue<UInt16>();
        }

        public KeyencePlcProtocol()
            : base(EnumCommunicationProtocolType.KeyencePlc, EnumCommunicateDataFormat.Default, EnumDeviceVendorType.Keyence)
        {
        }

        public KeyencePlcProtocol(AbstractProtocolBase other)
            : this()
        {
            CopyFrom(other, true);
            if (other is KeyencePlcProtocol)
            {
                // Sets the field directly, as CopyFrom above does, so the copy gets no change
                // notification and no queue reset.
                mIsFifoMode = (other as KeyencePlcProtocol).mIsFifoMode;
            }
        }

        public override AbstractProtocolBase Clone()
        {
            return new KeyencePlcProtocol(this);
        }

        public override void CopyFrom(AbstractProtocolBase obj, bool deepclone)
        {
            base.CopyFrom(obj, deepclone);
            if (obj is KeyencePlcProtocol)
            {
                var an = (obj as KeyencePlcProtocol);
                this.mIsFifoMode = an.mIsFifoMode;
            }
        }

        /// <summary>
        /// Drains the queue one id at a time until it reports empty.
        /// </summary>
        public void Reset()
        {
            UInt16 id = 0;
            while (mRequestSequenceIds.TryDequeue(out id)) { }
        }

        /// <summary>
        /// Outside FIFO mode the id is ignored, so PopOne then returns 0.
        /// </summary>
        public void PushOne(UInt16 seqid)
        {
            if (this.mIsFifoMode)
            {
                this.mRequestSequenceIds.Enqueue(seqid);
            }
        }

        /// <summary>
        /// Returns 0 when the queue is empty, which looks the same as a real id of 0.
        /// </summary>
        public UInt16 PopOne()
        {
            UInt16 id = 0;
            this.mRequestSequenceIds.TryDequeue(out id);
            return id;
        }

        protected override bool OnPredicateMatchTransferMessage(AbstractTransferMessageBase request, AbstractTransferMessageBase response)
        {
            // Takes on the request's id so later steps see a matched pair; a reply with a nonzero
            // id still goes through the base comparison.
            if(this.mIsFifoMode && response.SequenceID == 0)
            {
                response.SequenceID = request.SequenceID;
                return true;
            }
            return base.OnPredicateMatchTransferMessage(request, response);
        }

        protected override AbstractTransferMessageBase doParse(byte[] buffer, int offset, int length, ref int readlength)
        {
            int l = length;
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            byte[] bytes = null;
            if (l >= 4) //2-byte data is 4-character string 4-byte data is 8-character string
            {
                // Each value is four hex characters plus one separator, so the last group needs no
                // separator: "3A30,1A6C" has length 9, factor (9+1)/5 = 2, and gives bytes 3A 30
                // 1A 6C.
                int factor = (l + 1) / 5;
                int n = 0;
                int p = offset;
                bytes = new byte[2 * factor];
                for (int i = 0; i < factor; i++)
                {
                    // Each group starts five characters after the previous one, so the separator
                    // character is never read.
                    p = offset + i * 5;
                    for (int j = 0; j < 2; j++)
                    {
                        char c1 = Convert.ToChar(buffer[p++]);
                        char c2 = Convert.ToChar(buffer[p++]);
                        sb.Clear();
                        sb.Append(c1).Append(c2);
                        // A non-hex character throws a FormatException here.
                        bytes[n++] = Convert.ToByte(sb.ToString(), 16);
                    }
                }
            }
            else
            {
                // Replies shorter than four characters, such as two-character error codes, are
                // kept as raw bytes.
                bytes = new byte[l];
                Buffer.BlockCopy(buffer, offset, bytes, 0, l);
            }

            var response = new ResponseKeyenceMessage(bytes, 0, bytes.Length, 0);
            // The warning is logged for any 'E' reply. A second character outside '0' to '5'
            // leaves ErrorCode at whatever the message constructor set.
            if (l == 2)
            {
                if (bytes[0] == 'E')
                {
                    if (bytes[1] == '0')
                    {
                        response.ErrorCode = AbstractKeyenceMessage.EnumErrorCode.AddressError;//AddressError;
                    }
                    else if (bytes[1] == '1')
                    {
                        response.ErrorCode = AbstractKeyenceMessage.EnumErrorCode.CommandError;//CommandError;
                    }
                    else if (bytes[1] == '2')
                    {
                        response.ErrorCode = AbstractKeyenceMessage.EnumErrorCode.Unauthorized;//Unauthorized;
                    }
                    else if (bytes[1] == '3')
                    {
                        response.ErrorCode = AbstractKeyenceMessage.EnumErrorCode.DisableWrite;//DisableWrite;
                    }
                    else if (bytes[1] == '4')
                    {
                        response.ErrorCode = AbstractKeyenceMessage.EnumErrorCode.CpuError;//CpuError;
                    }
                    else if (bytes[1] == '5')
                    {
                        response.ErrorCode = AbstractKeyenceMessage.EnumErrorCode.CpuBusy;//CpuBusy;
                    }
                    Zenteto.Logging.LoggerFactory.GetLogger(this.GetType()).Warn("keyence response error:" + response.ErrorCode);
                }
            }

            return response;
        }

        protected override bool doFilter(byte[] buffer, ref int offset, ref int length, out int readlength)
        {
            readlength = 0;
            // Fewer than four bytes is treated as incomplete, even if a terminator is already
            // present.
            if (length < 4)
            {
                return false;
            }
            var d = buffer;
            int vl = offset + length;
            int i = offset;
            try
            {
                for (; i < vl; i++)
                {
                    if (d.Mark(offset, length, i, END_FLAG))
                    {
                        // Offset stays put. Length becomes the body without the terminator, and
                        // readlength adds the terminator back: with a terminator at 6 from offset
                        // 0, length becomes 6 and readlength 8.
                        length = i - offset;
                        readlength = length + END_FLAG.Length;
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures during the scan surface as a FormatException with the original
                // exception text.
                throw new FormatException("filter fins buffer exception:" + ex.ToString());
            }
            readlength = 0;
            return false;
        }

        public override int Encode(AbstractTransferMessageBase msg, byte[] buffer, ref int offset, int length)
        {
            if (msg is RequestKeyenceMessage)
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                RequestKeyenceMessage m = msg as RequestKeyenceMessage;
                //RDS DM1234.H 3A30,1A6C,D6EB,7C53,862A
                //WRS DM1234.H 3000 1000 xxxx, wR, write 04, 00
                sb.Append(m.Command.ToString()).Append(" ");
                // Flag is upper-cased and the address follows with no gap; the ".H" suffix and a
                // space come next.
                sb.AppendFormat("{0}{1}", m.Flag.ToString().ToUpper(), m.BlockAddress);
                sb.AppendFormat(".H", 0).Append(" ");
                // PayloadLength is written in decimal and counts words, so the payload must hold
                // twice that many bytes.
                sb.AppendFormat("{0}", m.PayloadLength);
                if (m.Command == AbstractKeyenceMessage.EnumCommandCode.WRS)
                {
                    var wm = m as RequestWriteKeyenceMessage;
                    int p = 0;
                    // Each word becomes four hex digits from two payload bytes: PayloadLength 2
                    // with payload 30 00 10 00 gives "WRS DM1234.H 2 3000 1000" when Flag prints
                    // as DM.
                    for (int i = 0; i < m.PayloadLength; i++)
                    {
                        p = i * 2;
                        sb.Append(' ').AppendFormat("{0:X02}", wm.Payload[p]).AppendFormat("{0:X02}", wm.Payload[p + 1]);
                    }
                }
                var tmp = System.Text.Encoding.ASCII.GetBytes(sb.ToString());
                Buffer.BlockCopy(tmp, 0, buffer, offset, tmp.Length);
                offset += tmp.Length;
                // Only one terminator byte is appended, the first byte of END_FLAG; the returned
                // count and offset both include it.
                buffer[offset] = 0x0D;
                offset += 1;

                return tmp.Length + 1;

            }
            else if (msg is ResponseKeyenceMessage)
            {
                // Response payloads are copied out unchanged, with no terminator added.
                var m = (msg as ResponseKeyenceMessage).Payload;
                Buffer.BlockCopy(m, 0, buffer, offset, m.Length);
                offset += m.Length;
                return m.Length;
            }
            // Any message type other than the two Keyence types is rejected, and nothing is
            // written to the buffer.
            throw new InvalidCastException("message type:" + msg.GetType().FullName + " is not RequestKeyenceMessage and ResponseKeyenceMessage");
        }
    }//class
}//namespace
