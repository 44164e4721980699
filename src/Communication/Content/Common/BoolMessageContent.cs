using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Model;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Zenteto.CommonModelLibrary.Communication.Content.Common
{
    /// <summary>
    /// 通用，bool类型的，协议数据内容，继承自GenericMessageContent。
    /// 二进制为 ContentByteCount 个字节: 非0为true
    /// </summary>
    [Serializable, DataContract, JsonObject(MemberSerialization.OptOut), TypeConverter(typeof(MessageContentTypeConverter))]
    [DefaultSize(1)]
    public class BoolMessageContent : GenericMessageContent<bool>, IBinaryEncoder, IBinaryDecoder
    {
        /// <summary></summary>
        public BoolMessageContent() : base(EnumCommunicateDataFormat.Default, 1)
        {
        }

        /// <summary></summary>
        /// <param name="data_format">数据格式</param>
        /// <param name="data_size">数据长度, 单位为字节</param>
        public BoolMessageContent(EnumCommunicateDataFormat data_format, int data_size) : base(data_format, data_size)
        {
        }

        /// <summary></summary>
        /// <param name="other"></param>
        public BoolMessageContent(AbstractMessageContentBase other) : base(other)
        {
        }

        /// <summary>实现克隆接口</summary>
        public override AbstractMessageContentBase Clone()
        {
            return new BoolMessageContent(this);
        }

        /// <summary>二进制编码: true 写 1, false 写 0</summary>
        public virtual int TryBinaryEncode(byte[] buffer, ref int offset, int length)
        {
            int content_size = this.ContentByteCount;
            if (length < content_size)
            {
                throw new OutOfMemoryException("Buffer.length:" + length + " smaller than ContentByteCount:" + content_size);
            }
            Array.Clear(buffer, offset, content_size);
            buffer[offset] = (byte)(this.Value ? 1 : 0);
            offset += content_size;
            return content_size;
        }

        /// <summary>二进制解析: 任意字节非0为true</summary>
        public virtual int TryBinaryDecode(byte[] buffer, ref int offset, int length)
        {
            int content_size = this.ContentByteCount;
            if (length < content_size)
            {
                throw new OutOfMemoryException("Buffer.length:" + length + " smaller than ContentByteCount:" + content_size);
            }
            bool value = false;
            for (int i = 0; i < content_size; i++)
            {
                value |= buffer[offset + i] != 0;
            }
            this.Value = value;
            offset += content_size;
            return content_size;
        }
    }
}
