/*
 * Encodes Modbus RTU read and write requests into frames that end in a CRC, and decodes replies
 * into read or write response messages. RTU frames carry no transaction id, so Encode stamps each
 * request and doParse stamps each response with a fixed id per kind: 1 for reads and 2 for writes.
 * Words go through DataFmt in network byte order, while the CRC word is written with the default
 * format. doFilter only rejects very short windows and otherwise defers to the base filter.
 */
namespace Zenteto.CommonModelLibrary.Communication.Protocol.Modbus
{
    using Attr;
    using Zenteto.CommonModelLibrary.Communication.Content;
    using Zenteto.CommonModelLibrary.Communication.Message;
    using Zenteto.CommonModelLibrary.Communication.Message.Modbus;
    using Zenteto.CommonModelLibrary.Communication.Profile;
    using Zenteto.CommonModelLibrary.Model;
    using Zenteto.CommonModelLibrary.Utils;
    using System;
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;
    using XmlIgnoreAttribute = System.Xml.Serialization.XmlIgnoreAttribute;

    [Serializable]
    [ComVisible(true)]
    [DataContract]
    [TypeConverter(typeof(CommunicateProtocolTypeConverter))]
    public class ModbusRtuProtocol : AbstractProtocolBase, ISplitBufferSize
    {
        private byte mSlaveAddress;

        [NonSerialized]
        [XmlIgnore]
        private const ushort READ_SEQUENCEID = 1;

        [NonSerialized]
        [XmlIgnore]
        private const ushort WRITE_SEQUENCEID = 2;

        [DataMember]
        [XmlAttribute]
        [OrderIndex(10)]
        [NotEqual(Value = EnumCommunicationProtocolType.None)]
        [Category("Design"), Attr.ReadOnly(true, true)]
        public override EnumCommunicationProtocolType Model { get { return EnumCommunicationProtocolType.ModBusRtu; } }

        [Browsable(false)]
        public virtual int SplitPacketSize
        {
            get { return 248; }
        }

        [Browsable(false)]
        public virtual int SplitWritePacketSize
        {
            get { return 248; }
        }

        [DataMember]
        [XmlAttribute]
        [OrderIndex(20)]
        [Category("Data")]
        public virtual byte SlaveAddress
        {
            get { return this.mSlaveAddress; }
            set
            {
                if (this.mSlaveAddress != value)
                {
                    var oldvalue = this.mSlaveAddress;
                    this.mSlaveAddress = value;
                    this.NotifyPropertyChanged(oldvalue, value, "SlaveAddress");
                }
            }
        }

        #region Function

        /// <summary>
        /// Uses slave address 1 when none is given.
        /// </summary>
        public ModbusRtuProtocol() : this(1)
        {

        }

        /// <summary>
        /// NetworkOrder is the DataFmt used by every ReadWord and WriteWord call here except the
        /// CRC write.
        /// </summary>
        public ModbusRtuProtocol(byte slave_address) : base(EnumCommunicationProtocolType.ModBusRtu, EnumCommunicateDataFormat.NetworkOrder)
        {
            this.mSlaveAddress = slave_address;
        }

        public ModbusRtuProtocol(AbstractProtocolBase other) : this()
        {
            this.CopyFrom(other, true);
        }

        public override void CopyFrom(AbstractProtocolBase other, bool deepclone)
        {
            base.CopyFrom(other, deepclone);

            if (other is ModbusRtuProtocol)
            {
                ModbusRtuProtocol obj = other as ModbusRtuProtocol;
                // Only the slave address is specific to this type; any other protocol type
                // contributes just its base settings.
                this.mSlaveAddress = obj.SlaveAddress;
            }
        }

        public override AbstractProtocolBase Clone()
        {
            return new ModbusRtuProtocol(this);
        }

        protected override AbstractTransferMessageBase doParse(byte[] buffer, int offset, int length, ref int readlength)
        {
            int startoffset = offset;
            byte slaveId = buffer[offset++];
            byte rfnNo = buffer[offset++];
            AbstractModbusMessage.EnumErrorCode errCode = AbstractModbusMessage.EnumErrorCode.Success;
            // A set high bit in the function byte marks an exception reply, whose next byte is the
            // error code; clearing that bit gives the command. For example, 01 83 02 yields slave
            // 1, command 3 and error code 2.
            if ((rfnNo & 0x80) == 0x80)
            {
                errCode = (AbstractModbusMessage.EnumErrorCode)(ushort)buffer[offset++];
            }

            AbstractModbusMessage.CommandCode cmd = (AbstractModbusMessage.CommandCode)(byte)(rfnNo & (~0x80));

            // Commands below 5 are parsed as reads and 5 through 16 as writes. From 17 upward the
            // command is rejected with NotSupportedException.
            if ((byte)cmd < 5)
            {
                ResponseReadModbusMessage message = new ResponseReadModbusMessage()
                {
                    SequenceID = READ_SEQUENCEID,
                    Flag = 0,
                    DataLength = 0,
                    SlaveAddress = slaveId,
                    ErrorCode = errCode,
                };

                // An exception reply ends after the error code, so no byte count is read.
                if (errCode != AbstractModbusMessage.EnumErrorCode.Success)
                {
                    return message;
                }
                else
                {
                    // The byte count comes before the data. For example, 01 03 04 00 0A 00 0B
                    // gives PayloadSize 4 and the payload 00 0A 00 0B.
                    message.PayloadSize = buffer[offset++];
                    if (message.PayloadSize == 0)
                    {
                        return message;
                    }
                }

                // The byte count must not exceed the bytes left in the window, startoffset +
                // length − offset; otherwise the copy below would overrun.
                if (message.PayloadSize > startoffset + length - offset)
                {
                    throw new ArgumentOutOfRangeException("doParse Modbus response error, not enough bytes count:" + (startoffset + length - offset) + " < " + message.PayloadSize);
                }

                message.Payload = new byte[message.PayloadSize];

                Array.Copy(buffer, offset, message.Payload, 0, message.PayloadSize);

                offset += message.PayloadSize;

                return message;
            }
            else if ((byte)cmd <= 16)
            {
                // A write reply carries a begin address word and a response data word; on an
                // exception both become 0 and no more bytes are read. Object initializer members
                // are assigned in order, so BeginAddress is read before ResponseData.
                return new ResponseWriteModbusMessage()
                {
                    SequenceID = WRITE_SEQUENCEID,
                    Flag = 0,
                    DataLength = 0,
                    SlaveAddress = slaveId,
                    ErrorCode = errCode,
                    BeginAddress = errCode != AbstractModbusMessage.EnumErrorCode.Success ? (ushort)0 : AbstractMessageContentBase.ReadWord(buffer, ref offset, length, this.DataFmt),
                    ResponseData = errCode != AbstractModbusMessage.EnumErrorCode.Success ? (ushort)0 : AbstractMessageContentBase.ReadWord(buffer, ref offset, length, this.DataFmt),
                };
            }

            throw new NotSupportedException("doParse Modbus response, not support the fuction code:0x" + rfnNo.ToString("X02"));
        }

        protected override bool doFilter(byte[] buffer, ref int offset, ref int length, out int readlength)
        {
            readlength = 0;

            // A window under four bytes reports no frame, leaving offset and length unchanged and
            // readlength at 0.
            if (length < 4)
            {
                return false;
            }
            return base.doFilter(buffer, ref offset, ref length, out readlength);
        }

        public override int Encode(AbstractTransferMessageBase msg, byte[] buffer, ref int offset, int length)
        {
            if (msg is RequestReadModbusMessage)
            {
                int oldoffset = offset;

                RequestReadModbusMessage message = msg as RequestReadModbusMessage;
                // The request itself is changed, so its id equals the one doParse puts on read
                // replies.
                message.SequenceID = READ_SEQUENCEID;

                buffer[offset++] = message.SlaveAddress;
                buffer[offset++] = (byte)(message.Command);

                AbstractMessageContentBase.WriteWord(buffer, ref offset, message.BeginAddress, this.DataFmt);
                AbstractMessageContentBase.WriteWord(buffer, ref offset, message.ReadSize, this.DataFmt);

                // The CRC covers every byte from oldoffset through the read size. The six-byte
                // read body plus two CRC bytes makes the method return 8.
                ushort crc = Crc16.Calulate(buffer, oldoffset, offset - oldoffset);
                AbstractMessageContentBase.WriteWord(buffer, ref offset, crc, EnumCommunicateDataFormat.Default);

                return offset - oldoffset;
            }
            else if (msg is RequestWriteModbusMessage)
            {
                int oldoffset = offset;

                RequestWriteModbusMessage message = msg as RequestWriteModbusMessage;
                message.SequenceID = WRITE_SEQUENCEID;

                buffer[offset++] = message.SlaveAddress;
                buffer[offset++] = (byte)(message.Command);

                AbstractMessageContentBase.WriteWord(buffer, ref offset, message.BeginAddress, this.DataFmt);

                // A single-coil write sends exactly two value bytes. Missing bytes, or a null
                // Payload, become 0, so Payload {0xFF} gives FF 00, and bytes past the second are
                // ignored.
                if (message.Command == AbstractModbusMessage.CommandCode.WriteCoil)
                {
                    for (int i = 0; i < 2; i++)
                    {
                        if (message.Payload == null || i >= message.Payload.Length)
                        {
                            buffer[offset++] = 0;
                        }
                        else
                        {
                            buffer[offset++] = message.Payload[i];
                        }
                    }
                }
                else
                {
                    // The register count is half the payload length, rounded down, so a 5-byte
                    // payload reports 2 registers but still sends all 5 bytes. The byte count is
                    // cast to byte, so lengths over 255 wrap. Payload must not be null on this
                    // path.
                    ushort count = (ushort)(message.Payload.Length / 2);
                    AbstractMessageContentBase.WriteWord(buffer, ref offset, count, this.DataFmt);

                    buffer[offset++] = (byte)message.Payload.Length;

                    Array.Copy(message.Payload, 0, buffer, offset, message.Payload.Length);

                    offset += message.Payload.Length;
                }

                // The CRC again spans the whole frame. A 4-byte register payload gives 2 + 2 + 2 +
                // 1 + 4 = 11 bytes plus the CRC, so the method returns 13.
                ushort crc = Crc16.Calulate(buffer, oldoffset, offset - oldoffset);
                AbstractMessageContentBase.WriteWord(buffer, ref offset, crc, EnumCommunicateDataFormat.Default);

                return offset - oldoffset;
            }

            throw new InvalidCastException("message type:" + msg.GetType().FullName + " is not RequestReadModbusMessage and RequestWriteModbusMessage");
        }

        #endregion Function
    }
}
