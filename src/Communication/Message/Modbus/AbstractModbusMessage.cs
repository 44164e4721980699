using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Text;

namespace Zenteto.CommonModelLibrary.Communication.Message.Modbus
{
    /// <summary>
    /// Modbus 消息: MBAP头(序列号, 协议标识, 长度) + 从站地址 + 功能码 + 起始地址
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    [DataContract]
    [Description("Modbus通讯消息")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public abstract class AbstractModbusMessage : AbstractTransferMessageBase
    {
        /// <summary>
        /// Modbus 功能码
        /// </summary>
        public enum CommandCode : byte
        {
            /// <summary>读线圈</summary>
            ReadCoil = 0x01,
            /// <summary>读离散输入</summary>
            ReadDiscreteInput = 0x02,
            /// <summary>读保持寄存器</summary>
            ReadHoldingRegister = 0x03,
            /// <summary>读输入寄存器</summary>
            ReadInputRegister = 0x04,
            /// <summary>写单个线圈</summary>
            WriteCoil = 0x05,
            /// <summary>写单个寄存器</summary>
            WriteSingleRegister = 0x06,
            /// <summary>写多个线圈</summary>
            WriteMultipleCoil = 0x0F,
            /// <summary>写多个寄存器</summary>
            WriteMultipleRegister = 0x10,
        }

        /// <summary>
        /// Modbus 异常码
        /// </summary>
        public enum EnumErrorCode : ushort
        {
            /// <summary>成功</summary>
            Success = 0,
            /// <summary>非法功能码</summary>
            IllegalFunction = 0x01,
            /// <summary>非法数据地址</summary>
            IllegalDataAddress = 0x02,
            /// <summary>非法数据值</summary>
            IllegalDataValue = 0x03,
            /// <summary>从站设备故障</summary>
            SlaveDeviceFailure = 0x04,
        }

        /// <summary>
        /// 协议标识(Modbus TCP 为0)
        /// </summary>
        [DataMember]
        public virtual ushort Flag { get; set; }

        /// <summary>
        /// MBAP头中的长度: 后续字节数(从站地址开始)
        /// </summary>
        [DataMember]
        public virtual ushort DataLength { get; set; }

        /// <summary>
        /// 从站地址
        /// </summary>
        [DataMember]
        public virtual byte SlaveAddress { get; set; } = 1;

        /// <summary>
        /// 异常码, Success 表示正常应答
        /// </summary>
        [DataMember]
        public virtual EnumErrorCode ErrorCode { get; set; } = EnumErrorCode.Success;

        /// <summary>
        /// 功能码
        /// </summary>
        [DataMember]
        public virtual CommandCode Command { get; set; } = CommandCode.ReadHoldingRegister;

        /// <summary>
        /// 起始地址
        /// </summary>
        [DataMember]
        public virtual ushort BeginAddress { get; set; }

        protected AbstractModbusMessage(int seqID = 0) : base(seqID)
        {
        }

        public override bool CopyFrom(AbstractTransferMessageBase obj, bool deepclone)
        {
            if (obj == null) return false;
            if (obj is AbstractModbusMessage)
            {
                var other = obj as AbstractModbusMessage;
                this.Flag = other.Flag;
                this.DataLength = other.DataLength;
                this.SlaveAddress = other.SlaveAddress;
                this.ErrorCode = other.ErrorCode;
                this.Command = other.Command;
                this.BeginAddress = other.BeginAddress;
            }
            return base.CopyFrom(obj, deepclone);
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(GetType().Name).Append(",");
            sb.AppendFormat("SeqID:{0},Slave:{1},{2},Addr:{3},Err:{4}", SequenceID, SlaveAddress, Command, BeginAddress, ErrorCode);
            return sb.ToString();
        }
    }

    /// <summary>
    /// 读请求
    /// </summary>
    [Serializable]
    [DataContract]
    public class RequestReadModbusMessage : AbstractModbusMessage
    {
        /// <summary>
        /// 读取数量(寄存器或线圈个数)
        /// </summary>
        [DataMember]
        public virtual ushort ReadSize { get; set; }

        /// <summary>
        /// MBAP长度为6: 从站地址 + 功能码 + 起始地址 + 数量
        /// </summary>
        public RequestReadModbusMessage(int seqID = 0) : base(seqID)
        {
            this.DataLength = 6;
        }

        public override bool CopyFrom(AbstractTransferMessageBase obj, bool deepclone)
        {
            if (obj is RequestReadModbusMessage)
            {
                this.ReadSize = (obj as RequestReadModbusMessage).ReadSize;
            }
            return base.CopyFrom(obj, deepclone);
        }

        public override AbstractTransferMessageBase Clone()
        {
            var tmp = new RequestReadModbusMessage();
            tmp.CopyFrom(this, true);
            return tmp;
        }
    }

    /// <summary>
    /// 写请求
    /// </summary>
    [Serializable]
    [DataContract]
    public class RequestWriteModbusMessage : AbstractModbusMessage, IBinaryMessage
    {
        /// <summary>
        /// 写入的数据(寄存器按大端)
        /// </summary>
        [DataMember]
        public virtual byte[] Payload { get; set; }

        public RequestWriteModbusMessage(int seqID = 0) : base(seqID)
        {
            this.Command = CommandCode.WriteMultipleRegister;
        }

        public override bool CopyFrom(AbstractTransferMessageBase obj, bool deepclone)
        {
            if (obj is RequestWriteModbusMessage)
            {
                var payload = (obj as RequestWriteModbusMessage).Payload;
                this.Payload = (deepclone && payload != null) ? (byte[])payload.Clone() : payload;
            }
            return base.CopyFrom(obj, deepclone);
        }

        public override AbstractTransferMessageBase Clone()
        {
            var tmp = new RequestWriteModbusMessage();
            tmp.CopyFrom(this, true);
            return tmp;
        }
    }

    /// <summary>
    /// 读应答
    /// </summary>
    [Serializable]
    [DataContract]
    public class ResponseReadModbusMessage : AbstractModbusMessage, IBinaryMessage
    {
        /// <summary>
        /// 数据字节数
        /// </summary>
        [DataMember]
        public virtual int PayloadSize { get; set; }

        /// <summary>
        /// 读到的数据
        /// </summary>
        [DataMember]
        public virtual byte[] Payload { get; set; }

        public ResponseReadModbusMessage(int seqID = 0) : base(seqID)
        {
        }

        public override bool CopyFrom(AbstractTransferMessageBase obj, bool deepclone)
        {
            if (obj is ResponseReadModbusMessage)
            {
                var other = obj as ResponseReadModbusMessage;
                this.PayloadSize = other.PayloadSize;
                this.Payload = (deepclone && other.Payload != null) ? (byte[])other.Payload.Clone() : other.Payload;
            }
            return base.CopyFrom(obj, deepclone);
        }

        public override AbstractTransferMessageBase Clone()
        {
            var tmp = new ResponseReadModbusMessage();
            tmp.CopyFrom(this, true);
            return tmp;
        }
    }

    /// <summary>
    /// 写应答
    /// </summary>
    [Serializable]
    [DataContract]
    public class ResponseWriteModbusMessage : AbstractModbusMessage
    {
        /// <summary>
        /// 应答数据: 写多个时为写入数量, 写单个时为写入值
        /// </summary>
        [DataMember]
        public virtual ushort ResponseData { get; set; }

        public ResponseWriteModbusMessage(int seqID = 0) : base(seqID)
        {
        }

        public override bool CopyFrom(AbstractTransferMessageBase obj, bool deepclone)
        {
            if (obj is ResponseWriteModbusMessage)
            {
                this.ResponseData = (obj as ResponseWriteModbusMessage).ResponseData;
            }
            return base.CopyFrom(obj, deepclone);
        }

        public override AbstractTransferMessageBase Clone()
        {
            var tmp = new ResponseWriteModbusMessage();
            tmp.CopyFrom(this, true);
            return tmp;
        }
    }
}
