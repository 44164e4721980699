using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Zenteto.CommonModelLibrary.Communication.Message.MacTester
{
    /// <summary>
    /// ICT测试代理的数据帧: "zenteto" + 长度(2B) + 序号(1B) + 指令(1B) + 数据 + CRC16(2B)
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    [DataContract]
    [Description("ICT测试代理消息")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class IctAgentTransferBinaryMessage : AbstractTransferMessageBase, IBinaryMessage
    {
        /// <summary>
        /// 指令
        /// </summary>
        [DataMember]
        public virtual byte Command { get; set; }

        /// <summary>
        /// 数据
        /// </summary>
        [DataMember]
        public virtual byte[] Payload { get; set; }

        public IctAgentTransferBinaryMessage() : this(0, new byte[0], 0)
        {
        }

        /// <summary>
        /// 构造待发送的消息
        /// </summary>
        public IctAgentTransferBinaryMessage(byte command, byte[] payload, int seqID) : base(seqID)
        {
            this.Command = command;
            this.Payload = payload;
        }

        /// <summary>
        /// 从收到的帧构造
        /// </summary>
        /// <param name="buffer">帧</param>
        /// <param name="offset">数据的起始位置(指令之后)</param>
        /// <param name="datalength">帧中的长度字段: 序号 + 指令 + 数据的字节数</param>
        /// <param name="uid">帧中的序号</param>
        public IctAgentTransferBinaryMessage(byte[] buffer, int offset, int datalength, byte uid) : base(uid)
        {
            this.Command = buffer[offset - 1];
            int count = Math.Max(0, datalength - 2);
            this.Payload = new byte[count];
            Array.Copy(buffer, offset, this.Payload, 0, count);
        }

        public override bool CopyFrom(AbstractTransferMessageBase obj, bool deepclone)
        {
            if (obj is IctAgentTransferBinaryMessage)
            {
                var other = obj as IctAgentTransferBinaryMessage;
                this.Command = other.Command;
                this.Payload = (deepclone && other.Payload != null) ? (byte[])other.Payload.Clone() : other.Payload;
            }
            return base.CopyFrom(obj, deepclone);
        }

        public override AbstractTransferMessageBase Clone()
        {
            var tmp = new IctAgentTransferBinaryMessage();
            tmp.CopyFrom(this, true);
            return tmp;
        }
    }
}
