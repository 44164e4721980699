using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using Zenteto.CommonModelLibrary.Communication.Content;
using Zenteto.CommonModelLibrary.Model;

namespace Zenteto.CommonModelLibrary.Communication.Message.Mitsubishi
{
    /// <summary>
    /// 三菱 MC 协议(3E帧, 二进制)的批量读写请求
    /// <para>请求数据: 指令(2B) + 子指令(2B) + 起始软元件地址(3B, 小端) + 软元件代码(1B) + 点数(2B) [+ 写入数据]</para>
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    [DataContract]
    [Description("三菱MC协议请求")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class RequestMitsubishiMcMessage : AbstractTransferMessageBase, IBinaryMessage
    {
        /// <summary>批量读取(字单位)</summary>
        public const ushort COMMAND_BATCH_READ = 0x0401;
        /// <summary>批量写入(字单位)</summary>
        public const ushort COMMAND_BATCH_WRITE = 0x1401;

        /// <summary>
        /// 指令
        /// </summary>
        [DataMember]
        public virtual ushort Command { get; set; } = COMMAND_BATCH_READ;

        /// <summary>
        /// 子指令, 0表示字单位
        /// </summary>
        [DataMember]
        public virtual ushort SubCommand { get; set; }

        /// <summary>
        /// 软元件代码, 例如 D=0xA8, M=0x90, X=0x9C, Y=0x9D
        /// </summary>
        [DataMember]
        public virtual byte DeviceCode { get; set; } = 0xA8;

        /// <summary>
        /// 起始软元件地址
        /// </summary>
        [DataMember]
        public virtual int BeginAddress { get; set; }

        /// <summary>
        /// 软元件点数(字数)
        /// </summary>
        [DataMember]
        public virtual ushort Points { get; set; }

        /// <summary>
        /// 写入的数据
        /// </summary>
        [DataMember]
        public virtual byte[] Payload { get; set; }

        public RequestMitsubishiMcMessage(int seqID = 0) : base(seqID)
        {
        }

        /// <summary>
        /// 批量读取请求
        /// </summary>
        public RequestMitsubishiMcMessage(byte device_code, int begin_address, ushort points, int seqID = 0) : base(seqID)
        {
            this.Command = COMMAND_BATCH_READ;
            this.DeviceCode = device_code;
            this.BeginAddress = begin_address;
            this.Points = points;
        }

        /// <summary>
        /// 批量写入请求, 点数为数据的字数
        /// </summary>
        public RequestMitsubishiMcMessage(byte device_code, int begin_address, byte[] data, int seqID = 0) : base(seqID)
        {
            this.Command = COMMAND_BATCH_WRITE;
            this.DeviceCode = device_code;
            this.BeginAddress = begin_address;
            this.Payload = data;
            this.Points = (ushort)((data.Length + 1) / 2);
        }

        /// <summary>
        /// 编码请求数据(不含3E帧头和监视定时器)
        /// </summary>
        public virtual byte[] EncodePacketPayload(EnumCommunicateDataFormat fmt)
        {
            int datalength = (this.Payload == null) ? 0 : this.Points * 2;
            byte[] buffer = new byte[10 + datalength];
            int offset = 0;
            AbstractMessageContentBase.WriteWord(buffer, ref offset, this.Command, fmt);
            AbstractMessageContentBase.WriteWord(buffer, ref offset, this.SubCommand, fmt);
            buffer[offset++] = (byte)(this.BeginAddress & 0xFF);
            buffer[offset++] = (byte)((this.BeginAddress >> 8) & 0xFF);
            buffer[offset++] = (byte)((this.BeginAddress >> 16) & 0xFF);
            buffer[offset++] = this.DeviceCode;
            AbstractMessageContentBase.WriteWord(buffer, ref offset, this.Points, fmt);
            if (this.Payload != null)
            {
                Array.Copy(this.Payload, 0, buffer, offset, this.Payload.Length);
            }
            return buffer;
        }

        public override bool CopyFrom(AbstractTransferMessageBase obj, bool deepclone)
        {
            if (obj is RequestMitsubishiMcMessage)
            {
                var other = obj as RequestMitsubishiMcMessage;
                this.Command = other.Command;
                this.SubCommand = other.SubCommand;
                this.DeviceCode = other.DeviceCode;
                this.BeginAddress = other.BeginAddress;
                this.Points = other.Points;
                this.Payload = (deepclone && other.Payload != null) ? (byte[])other.Payload.Clone() : other.Payload;
            }
            return base.CopyFrom(obj, deepclone);
        }

        public override AbstractTransferMessageBase Clone()
        {
            var tmp = new RequestMitsubishiMcMessage();
            tmp.CopyFrom(this, true);
            return tmp;
        }
    }

    /// <summary>
    /// 三菱 MC 协议(3E帧, 二进制)的应答: 结束代码之后的数据
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    [DataContract]
    [Description("三菱MC协议应答")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ResponseMitsubishiMcMessage : AbstractTransferMessageBase, IBinaryMessage
    {
        /// <summary>
        /// 读到的数据
        /// </summary>
        [DataMember]
        public virtual byte[] Payload { get; private set; }

        /// <summary>
        /// 结束代码, 0 表示正常结束
        /// </summary>
        [DataMember]
        public virtual ushort EndCode { get; set; }

        public ResponseMitsubishiMcMessage() : this((ushort)0)
        {
        }

        public ResponseMitsubishiMcMessage(ushort seqID) : base(seqID)
        {
        }

        /// <summary>
        /// 设置应答数据
        /// </summary>
        public ResponseMitsubishiMcMessage SetPayload(byte[] buffer, int offset, int count)
        {
            this.Payload = new byte[count];
            Array.Copy(buffer, offset, this.Payload, 0, count);
            return this;
        }

        public override bool CopyFrom(AbstractTransferMessageBase obj, bool deepclone)
        {
            if (obj is ResponseMitsubishiMcMessage)
            {
                var payload = (obj as ResponseMitsubishiMcMessage).Payload;
                this.EndCode = (obj as ResponseMitsubishiMcMessage).EndCode;
                this.Payload = (deepclone && payload != null) ? (byte[])payload.Clone() : payload;
            }
            return base.CopyFrom(obj, deepclone);
        }

        public override AbstractTransferMessageBase Clone()
        {
            var tmp = new ResponseMitsubishiMcMessage();
            tmp.CopyFrom(this, true);
            return tmp;
        }
    }
}
