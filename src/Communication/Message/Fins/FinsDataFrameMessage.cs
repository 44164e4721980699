using Zenteto.CommonModelLibrary.Communication.Message;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Utils;
using Zenteto.Logging;
using System;
using System.ComponentModel;
using System.Net;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Text;

namespace Zenteto.CommonModelLibrary.Communication.Message.Fins
{
    /// <summary>
    /// FINS协议数据格式解析。
    /// (主要用于与PLC之间的通讯).
    ///
    /// Header (Command Code)
    //   • 0102: Memory Area Read (02 hex)
    //   • 0104: Multiple Memory Area Read (30 hex)
    //   • 0106: Memory Area Data Transfer（26 hex）
    //   • 0112: Parameter Area Read(2C)
    //   • 0306: Run（33)
    //   • 0307: Stop（32)
    //
    ///   • 0902: Broadcast Test ResultsRead（18 hex）
    ///   • 05FF: Status Read（37 hex）
    ///   • 07 01: Read Clock（仅PLC）
    /// </summary>
    [DataContract]
    [Serializable]
    [ComVisible(true)]
    [Description("FINS数据类")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public abstract class FinsDataFrameMessage : AbstractFinsMessage, IBinaryMessage
    {
        #region Props

        #region Header-Content

        //(信息帧标志(ICF) 1: 是否要回复
        public byte ICF { get; set; }

        //返回true表示此报文一定要回复。（PLC内部设计）
        /// <summary>
        /// ICF 帧说明
        /// 		    Bit
        //Use		0	1	2	3	4	5	6	7
        //Command	Response required    	Message type
        //Response	Response required = 	Message type
        /// </summary>
        /// <returns></returns>
        public bool IsMustReplay()
        {
            // True only when ICF is exactly 0x80. The constructor default 0x81 and every response
            // value return false.
            return ICF == 0x80 ? true : false;
        }

        public FinsDataFrameMessage RequestReplay(bool flag = false)
        {
            // true gives 0x80 and false gives 0x81, so only RequestReplay(true) makes IsMustReplay
            // return true.
            this.ICF = (byte)(flag ? 0x80 : 0x81);
            return this;
        }

        public FinsDataFrameMessage SetAsResponse()
        {
            ICF = 0xC0;
            return this;
        }

        /// <summary>
        /// 返回true，表示该条报文为回复报文
        /// </summary>
        /// <returns></returns>
        public override bool IsResponse()
        {
            // Only bit 0x40 is tested: 0xC0 and 0xC1 are responses, while 0x80 and 0x81 are
            // requests.
            return (ICF & 0x40) == 0x40 ? true : false;
        }

        public byte RSV { get; set; }

        //GCT1 桥接数:0表示不经过任何网桥
        public byte GCT { get; set; }

        public FinsDataFrameMessage SetNetworkLevel(int level = 2)
        {
            // Level 1 maps to GCT 1 and level 0 to GCT 2. Every other value, including the default
            // 2, maps to GCT 0.
            if (level == 1)
            {
                GCT = 1;
            }
            else if (level == 0)
            {
                GCT = 2;
            }
            else
            {
                GCT = 0;
            }
            return this;
        }

        //目的网络地址 0 当前网络目(
        public byte DNA { get; set; }

        //目的节点地址 1 PLC节点地址 切换 DA1（即PLC 地址）
        public byte DA1 { get; set; }

        public override AbstractFinsMessage SetRemoteAddress(string ipaddress)
        {
            if (String.IsNullOrEmpty(ipaddress))
            {
                throw new ArgumentNullException("ipaddress can't be null.");
            }

            // DA1 keeps only one byte of the converted address and the other three are dropped.
            // Addresses that share that byte give the same node number.
            int t = IPAddress.HostToNetworkOrder((int)IPUtility.ConvertToNumber(ipaddress));
            DA1 = NetworkBitConverter.GetBytes(t)[0];
            return this;
        }

        public override AbstractFinsMessage SetRemoteAddress(System.Net.IPEndPoint ipaddress)
        {
            if (ipaddress == null)
            {
                throw new ArgumentNullException("ipaddress can't be null.");
            }
            // Delegates to the IPAddress overload, so the port is ignored.
            return SetRemoteAddress(ipaddress.Address);
        }

        public override AbstractFinsMessage SetRemoteAddress(System.Net.IPAddress ipaddress)
        {
            if (ipaddress == null)
            {
                throw new ArgumentNullException("ipaddress can't be null.");
            }
            // Same single-byte reduction as the string overload.
            int t = IPAddress.HostToNetworkOrder((int)IPUtility.ConvertToNumber(ipaddress));
            DA1 = NetworkBitConverter.GetBytes(t)[0];
            return this;
        }

        //目的单位地址 0 CPU单位，00为CPU单位
        public byte DA2 { get; set; }

        //源网络地址 0 当前网络
        public byte SNA { get; set; }

        //3源节点地址 254 开机第三节旨256-IPl=3+l=4：
        public byte SA1 { get; set; }

        public override AbstractFinsMessage SetLocalAddress(string ipaddress)
        {
            if (String.IsNullOrEmpty(ipaddress))
            {
                throw new ArgumentNullException("ipaddress can't be null.");
            }

            // SA1 keeps only one byte of the converted address, as DA1 does in SetRemoteAddress.
            int t = IPAddress.HostToNetworkOrder((int)IPUtility.ConvertToNumber(ipaddress));
            SA1 = NetworkBitConverter.GetBytes(t)[0];
            return this;
        }

        public override AbstractFinsMessage SetLocalAddress(System.Net.IPEndPoint ipaddress)
        {
            if (ipaddress == null)
            {
                throw new ArgumentNullException("ipaddress can't be null.");
            }
            return SetLocalAddress(ipaddress.Address);
        }

        public override AbstractFinsMessage SetLocalAddress(System.Net.IPAddress ipaddress)
        {
            if (ipaddress == null)
            {
                throw new ArgumentNullException("ipaddress can't be null.");
            }
            // Same single-byte reduction as the string overload.
            int t = IPAddress.HostToNetworkOrder((int)IPUtility.ConvertToNumber(ipaddress));
            SA1 = NetworkBitConverter.GetBytes(t)[0];
            return this;
        }

        //源单位地址 0 PC单位
        public byte SA2 { get; set; }

        //服务ID 0 不做详细定义

        public byte SID { get; set; }

        //MRC在Res中显示错误代码0004；
        public byte MRC { get; set; }

        //在Res中显示错误代码02个。
        public byte SRC { get; set; }

        public FinsDataFrameMessage SetWriteMode(bool write = false)
        {
            // MRC is always 0x01 here. Only SRC tells write (0x02) from read (0x01), and
            // IsWriteMode tests SRC alone.
            MRC = 0x01;
            if (write)
            {
                SRC = 0x02;
            }
            else
            {
                SRC = 0x01;
            }

            return this;
        }

        public bool IsWriteMode()
        {
            // Any SRC other than 0x02, including values parsed from other commands, counts as
            // read.
            return SRC == 0x02 ? true : false;
        }

        #endregion Header-Content

        #region Data

        /// <summary>
        ///  内存区域分类代码
        /// </summary>
        public EnumPlcDataBlockArea BitState { get; set; }

        ///最开始分配节点地址2byte
        public UInt16 RegisterAddress { get; set; }

        // 偏移地址
        public byte RegisterOffset { get; set; }

        // 读取次数。
        public UInt16 PayloadLength { get; set; }

        // 只读数据部分
        public byte[] Payload { get; private set; }

        #endregion Data
        #endregion Props

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(this.GetType().Name).Append(",");
            sb.Append(this.Command).Append(",");
            sb.AppendFormat("Err:{0:X8}", this.ErrorCode).Append(",");
            sb.AppendFormat("SeqID:{0:X2}", this.SequenceID).Append(",");
            sb.AppendFormat("{0:X2} {1:X2} {2:X2}", ICF, RSV, GCT).Append(",");
            sb.AppendFormat("DA:{0:X2} {1:X2} {2:X2}", DNA, DA1, DA2).Append(",");
            sb.AppendFormat("SA:{0:X2} {1:X2} {2:X2}", SNA, SA1, SA2).Append(",");
            sb.AppendFormat("SID:{0:X2} ", SID).Append(",");
            sb.AppendFormat("RW:{0:X2} {1:X2}", MRC, SRC).Append(",");
            sb.AppendFormat("Flag:{0}", BitState).Append(",");
            sb.AppendFormat("Addr:{0:X4}", RegisterAddress).Append(",");
            sb.AppendFormat("{0:X2} ", RegisterOffset).Append(",");
            sb.AppendFormat("PayloadLength:{0}", PayloadLength).Append(",");
            if (Payload != null)
            {
                sb.AppendFormat("Payload.Length:{0}", Payload.Length).Append(", Payload:");
                // At most the first 48 payload bytes are printed, with a space before each group
                // of four.
                int count = Math.Min(48, Payload.Length);
                for (int i = 0; i < count; i++)
                {
                    if ((i % 4) == 0)
                    {
                        sb.Append(" ");
                    }
                    sb.AppendFormat("{0:X2}", Payload[i]);
                }
            }
            else
            {
                sb.Append("PayLoad is null");
            }
            return sb.ToString();
        }

        /// <summary>
        /// 构造数据帧实例。
        /// <para>根据数据头，反解数据帧。</para>
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="offset"></param>
        /// <param name="count"></param>
        public FinsDataFrameMessage(byte[] buffer, int offset, int count)
            : this(0)
        {
            ParsePayload(buffer, ref offset, count);
            // SequenceID takes the SID byte parsed from the frame, replacing the 0 passed to the
            // chained constructor.
            this.SequenceID = this.SID;
        }

        #region Construct

        public FinsDataFrameMessage(byte seqID = 0)
        : base(CommandCode.DataFrame, seqID)
        {
            // A new message defaults to a write request (SRC 0x02) in the DM area, with ICF 0x81
            // and SID 0xFF.
            this.ICF = 0x81;
            this.RSV = 0;
            this.GCT = 0x02;
            this.DNA = 0;
            this.DA1 = 0;
            this.DA2 = 0;
            this.SNA = 0;
            this.SA1 = 0;
            this.SA2 = 0;
            this.SID = 0xFF;
            this.MRC = 0x01;
            this.SRC = 0x02;
            this.BitState = EnumPlcDataBlockArea.DM;
            this.RegisterAddress = 0;
            this.RegisterOffset = 0;
            this.PayloadLength = 0;
        }

        public FinsDataFrameMessage(DataBlockInfo info, byte seqID = 0)
        : this(seqID)
        {
            this.BitState = info.Flag;
            this.RegisterAddress = info.BeginAddress;
            // The bit offset is kept only for DMBits. Convert.ToByte throws OverflowException for
            // a BitOffset outside 0 to 255.
            if (info.Flag == EnumPlcDataBlockArea.DMBits)
            {
                this.RegisterOffset = Convert.ToByte(info.BitOffset);
            }
            else
            {
                this.RegisterOffset = 0;
            }
        }

        public FinsDataFrameMessage(FinsDataFrameMessage other)
        : base(CommandCode.DataFrame, (byte)(0xff & other.SequenceID))
        {
            // The base receives only the low byte of the other's SequenceID before every field is
            // copied over.
            CopyFrom(other, true);
        }

        public void CopyFromWithOutPayload(FinsDataFrameMessage other)
        {
            if (other == null)
            {
                return;
            }

            // deepclone is false for the base part here.
            base.CopyFrom(other, false);

            this.ICF = other.ICF;
            this.RSV = other.RSV;
            this.GCT = other.GCT;
            this.DNA = other.DNA;
            this.DA1 = other.DA1;
            this.DA2 = other.DA2;
            this.SNA = other.SNA;
            this.SA1 = other.SA1;
            this.SA2 = other.SA2;
            this.SID = other.SID;
            this.MRC = other.MRC;
            this.SRC = other.SRC;
            this.BitState = other.BitState;
            this.RegisterAddress = other.RegisterAddress;
            this.RegisterOffset = other.RegisterOffset;
            // PayloadLength is reset, but Payload is left untouched, so an array this object
            // already held survives.
            this.PayloadLength = 0;
        }

        public override bool CopyFrom(AbstractTransferMessageBase obj, bool deepclone)
        {
            if (obj == null)
            {
                return false;
            }

            if (obj is FinsDataFrameMessage)
            {
                FinsDataFrameMessage other = (obj as FinsDataFrameMessage);
                this.ICF = other.ICF;
                this.RSV = other.RSV;
                this.GCT = other.GCT;
                this.DNA = other.DNA;
                this.DA1 = other.DA1;
                this.DA2 = other.DA2;
                this.SNA = other.SNA;
                this.SA1 = other.SA1;
                this.SA2 = other.SA2;
                this.SID = other.SID;
                this.MRC = other.MRC;
                this.SRC = other.SRC;
                this.BitState = other.BitState;
                this.RegisterAddress = other.RegisterAddress;
                this.RegisterOffset = other.RegisterOffset;
                this.PayloadLength = other.PayloadLength;

                // The payload always goes into a new array, whatever deepclone says. When other
                // has none, this object's existing Payload is kept.
                if (other.Payload != null)
                {
                    this.Payload = new byte[other.Payload.Length];
                    Buffer.BlockCopy(other.Payload, 0, this.Payload, 0, this.Payload.Length);
                }
            }
            // An object of another type gets only the base fields copied, and the base result is
            // returned either way.
            return base.CopyFrom(obj, deepclone);
        }
        #endregion Construct

        #region IIotMessage Members

        protected virtual int ParsePayload(byte[] buffer, ref int offset, int count)
        {
            int begin_offset = offset;

            // The buffer must hold at least the fixed fields read here. A shorter one throws
            // IndexOutOfRangeException partway through, after some properties are already
            // overwritten.
            this.ICF = buffer[offset++];
            this.RSV = buffer[offset++];
            this.GCT = buffer[offset++];
            this.DNA = buffer[offset++];
            this.DA1 = buffer[offset++];
            this.DA2 = buffer[offset++];
            this.SNA = buffer[offset++];
            this.SA1 = buffer[offset++];
            this.SA2 = buffer[offset++];

            this.SID = buffer[offset++];
            this.MRC = buffer[offset++];
            this.SRC = buffer[offset++];

            // Bit 0x40 of ICF decides the layout. A response carries a 2-byte end code where a
            // request carries the area code, address, bit offset and count. The 12 header bytes
            // from ICF to SRC come first, so a read request is 18 bytes and response data starts
            // at byte 14.
            if (this.IsResponse())
            {
                // The end code is read as one value in NetworkBitConverter order first, and then
                // the two reads below step over the same two bytes as main and sub code.
                this.ErrorCode = (UInt16)NetworkBitConverter.ToInt16(buffer, offset);
                byte main_code = buffer[offset++];
                byte sub_code = buffer[offset++];

                string info = "";

                bool check_code = CheckEndCode(main_code, sub_code, out info);

                if (false == check_code)
                {
                    // Only the first 32 bytes of the frame, or count if smaller, go into the log.
                    LoggerFactory.ForContext(this.GetType()).FormWarnf("PLC报错,错误编码:0x{0:X04} - {1}, 主码:0x{2:X02}, 次码:0x{3:X02}, buffer:{4}",
                        this.ErrorCode, info, main_code, sub_code, buffer.ByteToHex(begin_offset, Math.Min(32, count)));
                }
                else
                {
                    // Any end code that CheckEndCode accepts is stored as zero, including main
                    // code 00 with a sub code other than 01. Callers therefore see ErrorCode 0 on
                    // success.
                    this.ErrorCode = 0;
                }
                this.ErrorDescription = info;

                // Only read responses carry data after the end code; write responses end there. A
                // response has no area code, so SetPayload sizes this data by whatever BitState
                // the object already holds (DM after the byte[] constructor) and pads an odd count
                // to whole words.
                if (false == IsWriteMode())
                {
                    // count is measured from begin_offset, so this is the rest of the frame after
                    // the fields read so far. With count 20 and a 14-byte response head, 6 bytes
                    // of data remain.
                    int left_length = count - (offset - begin_offset);
                    if (left_length > 0)
                    {
                        SetPayload(buffer, offset, left_length);
                        offset += left_length;
                    }
                }
            }
            else
            {
                byte flag = buffer[offset++];

                // These area codes must stay in step with the table in FillPayloadData. An unknown
                // byte throws NotSupportedException, with offset left inside the frame.
                if (flag == 0x82)
                {
                    this.BitState = EnumPlcDataBlockArea.DM;
                }
                else if (flag == 0xB0)
                {
                    this.BitState = EnumPlcDataBlockArea.CIO;
                }
                else if (flag == 0xB1)
                {
                    this.BitState = EnumPlcDataBlockArea.WR;
                }
                else if (flag == 0xB2)
                {
                    this.BitState = EnumPlcDataBlockArea.HR;
                }
                else if (flag == 0xB3)
                {
                    this.BitState = EnumPlcDataBlockArea.AR;
                }
                else if (flag == 0x02)
                {
                    this.BitState = EnumPlcDataBlockArea.DMBits;
                }
                else
                {
                    throw new NotSupportedException("ParsePayload(), EnumPlcDataBlockArea not support :" + flag.ToString("X2"));
                }

                this.RegisterAddress = (UInt16)NetworkBitConverter.ToInt16(buffer, offset);
                offset += 2;
                this.RegisterOffset = buffer[offset++];

                this.PayloadLength = (UInt16)NetworkBitConverter.ToInt16(buffer, offset);
                offset += 2;
                if (IsWriteMode())
                {
                    int left_length = count - (offset - begin_offset);
                    if (left_length > 0)
                    {
                        SetPayload(buffer, offset, left_length);
                        offset += left_length;
                    }
                }
            }
            return offset - begin_offset;
        }

        protected virtual void FillPayload(byte[] payload, ref int offset, int count)
        {
            // Keeps SequenceID and SID in sync before encoding. With SequenceID 0, a nonzero SID
            // is adopted, so a new message (SID 0xFF) ends up with SequenceID 0xFF. Otherwise SID
            // takes the low byte, e.g. 0x1234 gives 0x34.
            if (SequenceID == 0)
            {
                if ((SID > 0))
                {
                    SequenceID = SID;
                }
            }
            else if (SequenceID > 0)
            {
                SID = (byte)(SequenceID & 0xFF);
            }

            payload[offset++] = this.ICF;
            payload[offset++] = this.RSV;
            payload[offset++] = this.GCT;
            payload[offset++] = this.DNA;
            payload[offset++] = this.DA1;
            payload[offset++] = this.DA2;
            payload[offset++] = this.SNA;
            payload[offset++] = this.SA1;
            payload[offset++] = this.SA2;

            payload[offset++] = this.SID;
            payload[offset++] = this.MRC;
            payload[offset++] = this.SRC;

            FillPayloadData(payload, ref offset, count);
        }

        protected virtual void FillPayloadData(byte[] payload, ref int offset, int count)
        {
            if (this.IsResponse())
            {
                // The end code is written in the same NetworkBitConverter order that ParsePayload
                // reads, so an encoded response decodes to the same ErrorCode.
                byte[] ecode = NetworkBitConverter.GetBytes((ushort)this.ErrorCode);
                Buffer.BlockCopy(ecode, 0, payload, offset, 2);
                offset += 2;

                if (false == IsWriteMode())
                {
                    if (this.Payload != null && this.Payload.Length > 0)
                    {
                        Buffer.BlockCopy(this.Payload, 0, payload, offset, this.Payload.Length);
                        offset += this.Payload.Length;
                    }
                }
            }
            else
            {
                if (this.BitState == EnumPlcDataBlockArea.DM)
                {
                    payload[offset++] = 0x82;
                }
                else if (this.BitState == EnumPlcDataBlockArea.CIO)
                {
                    payload[offset++] = 0xB0;
                }
                else if (this.BitState == EnumPlcDataBlockArea.WR)
                {
                    payload[offset++] = 0xB1;
                }
                else if (this.BitState == EnumPlcDataBlockArea.HR)
                {
                    payload[offset++] = 0xB2;
                }
                else if (this.BitState == EnumPlcDataBlockArea.AR)
                {
                    payload[offset++] = 0xB3;
                }
                else if (this.BitState == EnumPlcDataBlockArea.DMBits)
                {
                    payload[offset++] = 0x02;
                }
                else
                {
                    // When this throws, offset has already moved past the header and this byte, so
                    // the buffer holds a partial frame.
                    payload[offset++] = 0x00;
                    throw new NotSupportedException("FillPayloadData(), not support :" + this.BitState);
                }

                byte[] bytes = NetworkBitConverter.GetBytes(this.RegisterAddress);
                Buffer.BlockCopy(bytes, 0, payload, offset, 2);
                offset += 2;

                payload[offset++] = this.RegisterOffset;

                // A write request sends a count computed from Payload and ignores PayloadLength. A
                // read request sends PayloadLength as the number of items wanted.
                if (IsWriteMode())
                {
                    int size = 0;
                    if ((Payload != null) && (Payload.Length > 0))
                    {
                        if (this.BitState == EnumPlcDataBlockArea.DMBits)
                        {
                            size = Payload.Length;
                        }
                        else
                        {
                            // Word areas count 2-byte words, rounded up: 5 bytes give size 3.
                            size = Payload.Length / 2;
                            if ((Payload.Length % 2) > 0)
                            {
                                size += 1;
                            }
                        }
                    }

                    bytes = NetworkBitConverter.GetBytes((short)size);
                    Buffer.BlockCopy(bytes, 0, payload, offset, 2);
                    offset += 2;

                    if (size > 0)
                    {
                        Buffer.BlockCopy(this.Payload, 0, payload, offset, this.Payload.Length);
                        if (this.BitState == EnumPlcDataBlockArea.DMBits)
                        {
                            offset += size;
                        }
                        else
                        {
                            // SetPayload pads word-area data to an even length, so size * 2 equals
                            // Payload.Length unless BitState changed after the data was set.
                            offset += size * 2;
                        }
                    }
                }
                else
                {
                    // The cast to Int16 keeps the bit pattern, so counts above 0x7FFF are still
                    // sent as the same two bytes.
                    bytes = NetworkBitConverter.GetBytes((Int16)this.PayloadLength);
                    Buffer.BlockCopy(bytes, 0, payload, offset, 2);
                    offset += 2;
                }
            }
        }

        public FinsDataFrameMessage SetPayload(byte[] payload)
        {
            if (payload == null)
            {
                throw new ArgumentNullException("payload");
            }

            return SetPayload(payload, 0, payload.Length);
        }

        public FinsDataFrameMessage SetPayload(byte[] payload, int offset, int count)
        {
            // A count of zero is rejected with the same exception as a null array.
            if (payload == null || count == 0)
            {
                throw new ArgumentNullException("payload");
            }

            // Set BitState before calling, because it decides the unit. Bit areas count single
            // bytes and word areas count 2-byte words. For a word area, 5 bytes become a 6-byte
            // array with a trailing zero and PayloadLength 3.
            if (this.BitState == EnumPlcDataBlockArea.DMBits)
            {
                Payload = new byte[count];
                PayloadLength = (ushort)count;
            }
            else
            {
                int newCount = count;
                if ((count % 2) > 0)
                {
                    newCount += 1;
                }

                PayloadLength = (ushort)(newCount / 2);
                Payload = new byte[newCount];
            }
            Buffer.BlockCopy(payload, offset, this.Payload, 0, count);
            return this;
        }

        public FinsDataFrameMessage ToResponse()
        {
            // Payload is cleared and RegisterAddress zeroed. Only the node bytes SA1 and DA1 are
            // swapped; DNA/SNA and DA2/SA2 stay as they were.
            FinsDataFrameMessage newinfo = (FinsDataFrameMessage)this.Clone();
            newinfo.Payload = null;
            byte temp = newinfo.SA1;
            newinfo.SA1 = newinfo.DA1;
            newinfo.DA1 = temp;
            newinfo.RegisterAddress = 0;
            // Keeps the read/write choice of the request but resets MRC to 0x01. SetAsResponse
            // then sets ICF to 0xC0.
            newinfo.SetWriteMode(this.IsWriteMode());
            newinfo.SetAsResponse();

            return newinfo;
        }

        public FinsDataFrameMessage SwitchIpAddress()
        {
            // The same swap as ToResponse, done in place on this object.
            byte temp = this.SA1;
            this.SA1 = this.DA1;
            this.DA1 = temp;
            return this;
        }

        public virtual byte[] GetContentPayload()
        {
            // Returns the internal array itself, so changes made by the caller alter the message.
            return Payload;
        }
        #endregion

        #region IBinaryMessage Members

        public override int TryBinaryEncode(byte[] buffer, ref int offset, int length)
        {
            int begin_offset = offset;
            // The buffer must have room for the 12 header bytes plus the data part. The return
            // value is the number of bytes written.
            FillPayload(buffer, ref offset, length);
            return offset - begin_offset;
        }

        public override int TryBinaryDecode(byte[] buffer, ref int offset, int length)
        {
            return ParsePayload(buffer, ref offset, length);
        }
        #endregion IBinaryMessage Members

        /// <summary>
        /// 校验结束代码，返回是否成功。如果失败，info返回结束代码的错误描述。
        /// </summary>
        /// <param name="Main"></param>
        /// <param name="Sub"></param>
        /// <param name="info"></param>
        /// <returns></returns>
        protected virtual bool CheckEndCode(byte Main, byte Sub, out string info)
        {
            info = "";

            // Main code 00 counts as success for every sub code except 01. Any main/sub pair not
            // listed falls through to "unknown exception" and fails.
            switch (Main)
            {
                case 0x00:
                    {
                        switch (Sub)
                        {
                            case 0x00: 
                                return true;
                            case 0x01:
                                {
                                    info = "service canceled"; 
                                    return false;
                                }
                            default: return true;
                        }
                    }
                case 0x01:
                    {
                        switch (Sub)
                        {
                            case 0x01: { info = "local node not in network"; return false; }
                            case 0x02: { info = "token timeout"; return false; }
                            case 0x03: { info = "retries failed"; return false; }
                            case 0x04: { info = "too many send frames"; return false; }
                            case 0x05: { info = "node address range error"; return false; }
                            case 0x06: { info = "node address duplication"; return false; }
                        }
                        break;
                    }
                case 0x02:
                    {
                        switch (Sub)
                        {
                            case 0x01: { info = "destination node not in network"; return false; }
                            case 0x02: { info = "unit missing"; return false; }
                            case 0x03: { info = "third node missing"; return false; }
                            case 0x04: { info = "destination node busy"; return false; }
                            case 0x05: { info = "response timeout"; return false; }
                        }
                        break;
                    }
                case 0x03:
                    {
                        switch (Sub)
                        {
                            case 0x01: { info = "communications controller error"; return false; }
                            case 0x02: { info = "CPU unit error"; return false; }
                            case 0x03: { info = "controller error"; return false; }
                            case 0x04: { info = "unit number error"; return false; }
                        }
                        break;
                    }
                case 0x04:
                    {
                        switch (Sub)
                        {
                            case 0x01: { info = "undefined command"; return false; }
                            case 0x02: { info = "not supported by model/version"; return false; }
                        }
                        break;
                    }
                case 0x05:
                    {
                        switch (Sub)
                        {
                            case 0x01: { info = "destination address setting error"; return false; }
                            case 0x02: { info = "no routing tables"; return false; }
                            case 0x03: { info = "routing table error"; return false; }
                            case 0x04: { info = "too many relays"; return false; }
                        }
                        break;
                    }
                case 0x10:
                    {
                        switch (Sub)
                        {
                            case 0x01: { info = "command too long"; return false; }
                            case 0x02: { info = "command too short"; return false; }
                            case 0x03: { info = "elements/data don't match"; return false; }
                            case 0x04: { info = "command format error"; return false; }
                            case 0x05: { info = "header error"; return false; }
                        }
                        break;
                    }
                case 0x11:
                    {
                        switch (Sub)
                        {
                            case 0x01: { info = "area classification missing"; return false; }
                            case 0x02: { info = "access size error"; return false; }
                            case 0x03: { info = "address range error"; return false; }
                            case 0x04: { info = "address range exceeded"; return false; }
                            case 0x06: { info = "program missing"; return false; }
                            case 0x09: { info = "relational error"; return false; }
                            case 0x0A: { info = "duplicate data access"; return false; }
                            case 0x0B: { info = "response too long"; return false; }
                            case 0x0C: { info = "parameter error"; return false; }
                        }
                        break;
                    }
                case 0x20:
                    {
                        switch (Sub)
                        {
                            case 0x02: { info = "protected"; return false; }
                            case 0x03: { info = "table missing"; return false; }
                            case 0x04: { info = "data missing"; return false; }
                            case 0x05: { info = "program missing"; return false; }
                            case 0x06: { info = "file missing"; return false; }
                            case 0x07: { info = "data mismatch"; return false; }
                        }
                        break;
                    }
                case 0x21:
                    {
                        switch (Sub)
                        {
                            case 0x01: { info = "read-only"; return false; }
                            case 0x02: { info = "protected , cannot write data link table"; return false; }
                            case 0x03: { info = "cannot register"; return false; }
                            case 0x05: { info = "program missing"; return false; }
                            case 0x06: { info = "file missing"; return false; }
                            case 0x07: { info = "file name already exists"; return false; }
                            case 0x08: { info = "cannot change"; return false; }
                        }
                        break;
                    }
                case 0x22:
                    {
                        switch (Sub)
                        {
                            case 0x01: { info = "not possible during execution"; return false; }
                            case 0x02: { info = "not possible while running"; return false; }
                            case 0x03: { info = "wrong PLC mode"; return false; }
                            case 0x04: { info = "wrong PLC mode"; return false; }
                            case 0x05: { info = "wrong PLC mode"; return false; }
                            case 0x06: { info = "wrong PLC mode"; return false; }
                            case 0x07: { info = "specified node not polling node"; return false; }
                            case 0x08: { info = "step cannot be executed"; return false; }
                        }
                        break;
                    }
                case 0x23:
                    {
                        switch (Sub)
                        {
                            case 0x01: { info = "file device missing"; return false; }
                            case 0x02: { info = "memory missing"; return false; }
                            case 0x03: { info = "clock missing"; return false; }
                        }
                        break;
                    }
                case 0x24:
                    {
                        switch (Sub)
                        {
                            case 0x01: { info = "table missing"; return false; }
                        }
                        break;
                    }
                case 0x25:
                    {
                        switch (Sub)
                        {
                            case 0x02: { info = "memory error"; return false; }
                            case 0x03: { info = "I/O setting error"; return false; }
                            case 0x04: { info = "too many I/O points"; return false; }
                            case 0x05: { info = "CPU bus error"; return false; }
                            case 0x06: { info = "I/O duplication"; return false; }
                            case 0x07: { info = "CPU bus error"; return false; }
                            case 0x09: { info = "SYSMAC BUS/2 error"; return false; }
                            case 0x0A: { info = "CPU bus unit error"; return false; }
                            case 0x0D: { info = "SYSMAC BUS No. duplication"; return false; }
                            case 0x0F: { info = "memory error"; return false; }
                            case 0x10: { info = "SYSMAC BUS terminator missing"; return false; }
                        }
                        break;
                    }
                case 0x26:
                    {
                        switch (Sub)
                        {
                            case 0x01: { info = "no protection"; return false; }
                            case 0x02: { info = "incorrect password"; return false; }
                            case 0x04: { info = "protected"; return false; }
                            case 0x05: { info = "service already executing"; return false; }
                            case 0x06: { info = "service stopped"; return false; }
                            case 0x07: { info = "no execution right"; return false; }
                            case 0x08: { info = "settings required before execution"; return false; }
                            case 0x09: { info = "necessary items not set"; return false; }
                            case 0x0A: { info = "number already defined"; return false; }
                            case 0x0B: { info = "error will not clear"; return false; }
                        }
                        break;
                    }
                case 0x30:
                    {
                        switch (Sub)
                        {
                            case 0x01: { info = "no access right"; return false; }
                        }
                        break;
                    }
                case 0x40:
                    {
                        switch (Sub)
                        {
                            case 0x01: { info = "service aborted"; return false; }
                        }
                        break;
                    }
            }

            info = "unknown exception";
            return false;
        }
    }
}
