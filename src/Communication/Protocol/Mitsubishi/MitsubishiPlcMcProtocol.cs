/*
 * Frames requests and decodes responses for a Mitsubishi PLC link, and can track outstanding
 * request sequence ids in FIFO order. Encode writes a fixed header, a length word, two zero bytes
 * and then the request payload. doFilter scans incoming bytes for the two-byte response head flag
 * and moves the window just past it, and doParse reads a short header, the end code and the
 * payload from there. Parsed responses carry SequenceID 0, so in FIFO mode
 * OnPredicateMatchTransferMessage pairs each one with the request it is tested against. PushOne,
 * PopOne and Reset share one concurrent queue, and changing IsFifoMode empties it.
 */
namespace Zenteto.CommonModelLibrary.Communication.Protocol.Mitsubishi
{
    using Attr;
    using Zenteto.CommonModelLibrary.Communication.Content;
    using Zenteto.CommonModelLibrary.Communication.Message;
    using Zenteto.CommonModelLibrary.Communication.Message.Mitsubishi;
    using Zenteto.CommonModelLibrary.Communication.Profile;
    using Zenteto.CommonModelLibrary.Model;
    using Zenteto.CommonModelLibrary.Utils;
    using System;
    using System.Collections.Concurrent;
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;
    using XmlIgnoreAttribute = System.Xml.Serialization.XmlIgnoreAttribute;

    [Serializable]
    [ComVisible(true)]
    [DataContract]
    [TypeConverter(typeof(CommunicateProtocolTypeConverter))]
    public class MitsubishiPlcMcProtocol : AbstractProtocolBase, IFifoMode
    {
        /// <summary>
        /// True only when a constructor runs; DataContract deserialization skips this initializer,
        /// so the value then comes from the serialized IsFifoMode.
        /// </summary>
        private bool mIsFifoMode = true;

        [NonSerialized]
        [XmlIgnore]
        private ConcurrentQueue<ushort> mRequestSequenceIds = new ConcurrentQueue<ushort>();

        /// <summary>
        /// 反序列化(DataContract)不执行字段初始化, 在设置 IsFifoMode 之前建立队列
        /// </summary>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            // IsFifoMode's setter calls Reset, which dequeues from this queue, so without it a
            // serialized true value would hit a null queue while being applied.
            mRequestSequenceIds = new ConcurrentQueue<ushort>();
        }

        [DataMember]
        [XmlAttribute]
        [Category("Data")]
        [OrderIndex(121)]
        public virtual bool IsFifoMode
        {
            get { return this.mIsFifoMode; }
            set
            {
                if (this.mIsFifoMode != value)
                {
                    var oldvalue = this.mIsFifoMode;
                    this.mIsFifoMode = value;
                    this.NotifyPropertyChanged(oldvalue, value, nameof(IsFifoMode));

                    // Every mode change discards all queued ids, both when turning FIFO mode on
                    // and when turning it off.
                    this.Reset();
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
            get { return base.Model; }
            set { base.Model = value; }
        }

        [DataMember]
        [XmlAttribute]
        [OrderIndex(125)]
        [Category("Design")]
        public virtual EnumMitsubishPlcModel PlcModel
        {
            get { return this.mPlcModel; }
            set
            {
                if (mPlcModel != value)
                {
                    var oldvalue = this.mPlcModel;
                    mPlcModel = value;
                    this.NotifyPropertyChanged(oldvalue, value, nameof(PlcModel));
                }
            }
        }
        private EnumMitsubishPlcModel mPlcModel;

        [DataMember]
        [XmlAttribute]
        [OrderIndex(126)]
        [Category("Design")]
        [DisplayName("PLC站点编号")]
        public virtual byte PlcStationID
        {
            get { return this.mPlcStationID; }
            set
            {
                if (mPlcStationID != value)
                {
                    var oldvalue = this.mPlcStationID;
                    mPlcStationID = value;
                    this.NotifyPropertyChanged(oldvalue, value, "PlcStationID");
                }
            }
        }
        private byte mPlcStationID;

        public MitsubishiPlcMcProtocol() : base(EnumCommunicationProtocolType.Mitsubishi, EnumCommunicateDataFormat.Default, EnumDeviceVendorType.Mitsubishi)
        {
        }

        public MitsubishiPlcMcProtocol(AbstractProtocolBase other) : this()
        {
            // The parameterless constructor runs first, so the queue and base defaults exist
            // before CopyFrom overwrites the settings.
            this.CopyFrom(other, true);
        }

        public override AbstractProtocolBase Clone()
        {
            return new MitsubishiPlcMcProtocol(this);
        }

        public override void CopyFrom(AbstractProtocolBase obj, bool deepclone)
        {
            base.CopyFrom(obj, deepclone);

            // When obj is some other protocol type, only the base settings are copied.
            if (obj is MitsubishiPlcMcProtocol)
            {
                MitsubishiPlcMcProtocol other = obj as MitsubishiPlcMcProtocol;
                // Fields are assigned directly rather than through the setters, so no change
                // notification fires and the queue is not reset.
                this.mIsFifoMode = other.mIsFifoMode;
                this.mPlcModel = other.mPlcModel;
                this.mPlcStationID = other.mPlcStationID;
            }
        }

        public void Reset()
        { 
            // Loops on TryDequeue until it fails, discarding each id.
            ushort id = 0;
            while (this.mRequestSequenceIds.TryDequeue(out id)) ;
        }

        public void PushOne(ushort seqid)
        {
            // With FIFO mode off, the id is dropped, and a later PopOne returns 0.
            if (!this.mIsFifoMode)
            { 
                return;
            }
            this.mRequestSequenceIds.Enqueue(seqid);
        }

        public ushort PopOne()
        {
            ushort id = 0;
            // On an empty queue, TryDequeue leaves id at 0, so a returned 0 looks the same as a
            // pushed id of 0.
            this.mRequestSequenceIds.TryDequeue(out id);
            return id;
        }



        protected override bool OnPredicateMatchTransferMessage(AbstractTransferMessageBase request, AbstractTransferMessageBase response)
        {
            // doParse builds every response with SequenceID 0. In FIFO mode this branch therefore
            // accepts the response for the given request and copies that request's id onto it.
            // With FIFO mode off, or with a nonzero id, the base rule decides.
            if (this.mIsFifoMode && response.SequenceID == 0)
            {
                response.SequenceID = request.SequenceID;
                return true;
            }

            return base.OnPredicateMatchTransferMessage(request, response);
        }

        [NonSerialized]
        [XmlIgnore]
        public static readonly byte[] RESP_HEAD_FLAG =new byte[] {0xD0, 0x00};

        protected override bool doFilter(byte[] buffer, ref int offset, ref int length, out int readlength)
        {
            readlength = 0;

            // A window shorter than 11 bytes is reported as holding no frame yet, even if the flag
            // is already present.
            int resplength = 11;

            if (length < resplength)
            {
                return false;
            }

            byte[] bufferTmp = buffer;

            int indexend = offset + length;
            int indexbegin = offset;

            try
            { 
                while (indexbegin < indexend)
                {
                    // Mark receives the whole window and the candidate position indexbegin; the
                    // first position it accepts wins.
                    if (bufferTmp.Mark(offset, length, indexbegin, RESP_HEAD_FLAG))
                    {
                        // Example: offset 0, length 20, flag at byte 3 gives indexbegin 5 and sub
                        // 5. So readlength is 5, length 15 and offset 5, which starts the window
                        // just after the flag.
                        indexbegin += RESP_HEAD_FLAG.Length;
                        int sub = indexbegin - offset;
                        readlength += sub;
                        length = length - sub;
                        offset = indexbegin;

                        return true;
                    }

                    indexbegin++;
                }
            }
            catch(Exception ex)
            {
                // Any exception from the scan is rethrown as FormatException that carries the
                // original text.
                throw new FormatException("filter fins buffer exception:" + ex.ToString());
            }

            // No flag was found: offset and length stay as given and nothing is consumed.
            readlength = 0;
            return false;
        }

        protected override AbstractTransferMessageBase doParse(byte[] buffer, int offset, int length, ref int readlength)
        {
            int startoffset = offset;

            // These five header bytes only move offset forward; none of them reaches the response
            // object.
            byte responsecode = buffer[offset++];
            byte reserved1 = buffer[offset++];
            byte plc_id = buffer[offset++];
            byte reserved2 = buffer[offset++];
            byte statecode = buffer[offset++];

            ushort datalength = AbstractMessageContentBase.ReadWord(buffer, ref offset, 2, this.DataFmt);

            // readlength covers the header bytes read so far plus datalength, which counts the end
            // code and the payload. For example, if the five bytes and a two-byte length word took
            // 7 bytes and datalength is 6, readlength grows by 13.
            readlength += (datalength + (offset - startoffset));

            ushort endInfoCode = AbstractMessageContentBase.ReadWord(buffer, ref offset, 2, this.DataFmt);

            ResponseMitsubishiMcMessage response = new ResponseMitsubishiMcMessage((ushort)0);
            response.EndCode = endInfoCode;

            // The data length includes the two-byte end code, so the payload is datalength − 2. A
            // datalength of 2 or less gives no payload. The check compares the payload size with
            // the bytes left in the window, startoffset + length − offset.
            int iVal = datalength - 2;
            if (iVal > startoffset + length - offset)
            {
                throw new ArgumentOutOfRangeException("doParse Mc response error, not enough bytes count:" + (startoffset + length - offset) + " < " + iVal);
            }

            if (iVal > 0)
            {
                response.SetPayload(buffer, offset, iVal);
                offset += iVal;
            }

            return response;
        }

        public override int Encode(AbstractTransferMessageBase msg, byte[] buffer, ref int offset, int length)
        {
            RequestMitsubishiMcMessage requestMessage = msg as RequestMitsubishiMcMessage;

            if (requestMessage != null)
            {
                int oldoffset = offset;

                // The payload is built first so its length can go into the header.
                byte[] payload = requestMessage.EncodePacketPayload(this.DataFmt);

                // These seven fixed bytes do not depend on PlcModel or PlcStationID.
                buffer[offset++] = (byte)(0x50);
                buffer[offset++] = 0x00;
                buffer[offset++] = 0x00;
                buffer[offset++] = 0xFF;
                buffer[offset++] = 0xFF;
                buffer[offset++] = 0x03;
                buffer[offset++] = 0x00;

                // The length word counts the two zero bytes written after it plus the payload, and
                // Convert.ToUInt16 throws OverflowException above 65535. For example, a 12-byte
                // payload gives 14, and with a two-byte word the method returns 7 + 2 + 2 + 12 =
                // 23.
                int requestdatalength = 2 + payload.Length;

                AbstractMessageContentBase.WriteWord(buffer, ref offset, Convert.ToUInt16(requestdatalength), this.DataFmt);

                buffer[offset++] = 0x00;
                buffer[offset++] = 0x00;

                Array.Copy(payload, 0, buffer, offset, payload.Length);
                offset = offset + payload.Length;
                // The length argument is not consulted, so buffer must have room for the whole
                // frame from offset.
                return offset - oldoffset;
            }

            throw new InvalidCastException("message type:" + msg.GetType().FullName + " is not ReadMitsubishiMcMessage and WriteMitsubishiMcMessage");
        }
    }
}
