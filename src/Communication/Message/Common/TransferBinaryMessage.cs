using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Text;

namespace Zenteto.CommonModelLibrary.Communication.Message.Common
{
    /// <summary>
    /// 数据流协议的原始二进制帧
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    [DataContract]
    [Description("二进制数据流消息")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class TransferBinaryMessage : AbstractTransferMessageBase, IBinaryMessage, IBinaryEncoder
    {
        /// <summary>
        /// 帧数据
        /// </summary>
        [DataMember]
        public virtual byte[] Payload { get; set; }

        public TransferBinaryMessage() : this(new byte[0], 0, 0, 0)
        {
        }

        public TransferBinaryMessage(byte[] buffer, int offset, int count, int seqID) : base(seqID)
        {
            this.Payload = new byte[count];
            Array.Copy(buffer, offset, this.Payload, 0, count);
        }

        /// <summary>
        /// 写入帧数据
        /// </summary>
        public virtual int TryBinaryEncode(byte[] buffer, ref int offset, int length)
        {
            if (length < Payload.Length)
            {
                throw new OutOfMemoryException("Buffer.length:" + length + " smaller than Payload.Length:" + Payload.Length);
            }
            Array.Copy(Payload, 0, buffer, offset, Payload.Length);
            offset += Payload.Length;
            return Payload.Length;
        }

        public override bool CopyFrom(AbstractTransferMessageBase obj, bool deepclone)
        {
            if (obj is TransferBinaryMessage)
            {
                var payload = (obj as TransferBinaryMessage).Payload;
                this.Payload = (deepclone && payload != null) ? (byte[])payload.Clone() : payload;
            }
            return base.CopyFrom(obj, deepclone);
        }

        public override AbstractTransferMessageBase Clone()
        {
            var tmp = new TransferBinaryMessage();
            tmp.CopyFrom(this, true);
            return tmp;
        }
    }

    /// <summary>
    /// 数据流协议的文本帧(UTF-8)
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    [DataContract]
    [Description("文本数据流消息")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class TransferStringMessage : AbstractTransferMessageBase, IBinaryEncoder
    {
        /// <summary>
        /// 帧文本
        /// </summary>
        [DataMember]
        public virtual string Text { get; set; }

        public TransferStringMessage() : this(string.Empty, 0)
        {
        }

        public TransferStringMessage(string text, int seqID) : base(seqID)
        {
            this.Text = text;
        }

        public TransferStringMessage(byte[] buffer, int offset, int count, int seqID)
            : this(Encoding.UTF8.GetString(buffer, offset, count), seqID)
        {
        }

        /// <summary>
        /// 写入帧文本
        /// </summary>
        public virtual int TryBinaryEncode(byte[] buffer, ref int offset, int length)
        {
            byte[] data = Encoding.UTF8.GetBytes(Text ?? string.Empty);
            if (length < data.Length)
            {
                throw new OutOfMemoryException("Buffer.length:" + length + " smaller than Text.Length:" + data.Length);
            }
            Array.Copy(data, 0, buffer, offset, data.Length);
            offset += data.Length;
            return data.Length;
        }

        public override bool CopyFrom(AbstractTransferMessageBase obj, bool deepclone)
        {
            if (obj is TransferStringMessage)
            {
                this.Text = (obj as TransferStringMessage).Text;
            }
            return base.CopyFrom(obj, deepclone);
        }

        public override AbstractTransferMessageBase Clone()
        {
            var tmp = new TransferStringMessage();
            tmp.CopyFrom(this, true);
            return tmp;
        }

        public override string ToString()
        {
            return Text;
        }
    }
}
