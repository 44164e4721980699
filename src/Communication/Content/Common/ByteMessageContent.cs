/*
 * Carries a single byte of a protocol message, fixed at one byte whatever size is given at
 * construction, and reads or writes it directly at the buffer offset. The value storage, change
 * notification and copying come from GenericMessageContent<byte>. DataFmt is not consulted, since
 * a single byte has no order to swap.
 */
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Model;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using DescriptionAttribute = System.ComponentModel.DescriptionAttribute;
using JsonIgnoreAttribute = Newtonsoft.Json.JsonIgnoreAttribute;

namespace Zenteto.CommonModelLibrary.Communication.Content.Common
{
    /// <summary>
    /// 通用，byte类型的，协议数据内容，继承自GenericMessageContent。
    /// 解析并显示为16进制
    /// </summary>
    [Serializable, DataContract, JsonObject(MemberSerialization.OptOut), TypeConverter(typeof(MessageContentTypeConverter))]
    [DefaultSize(1)]
    public class ByteMessageContent : GenericMessageContent<byte>, IBinaryEncoder, IBinaryDecoder
    {
        /// <summary>设计时设置长度，运行时无法更改长度（固定数据长度）</summary>
        [DataMember, Category("Design"), Description("数据长度, 单位为字节"), DisplayName("StringResources.Language.ContentByteCount"), XmlAttribute, JsonIgnore, OrderIndex(110), DefaultSize(0), Attr.ReadOnly(true, true), Attr.DesignOnly(true)]
        public override int ContentByteCount
        {
            // Fixed at 1 whatever size the base was given, so the length checks and return values
            // below all use 1.
            get { return 1; }
        }

        /// <summary></summary>
        public ByteMessageContent()
        {
            // Assigns through the Value property, so unlike the base constructor this raises the
            // property-change notification.
            this.Value = 0;
        }

        /// <summary></summary>
        /// <param name="name"></param>
        /// <param name="remark"></param>
        public ByteMessageContent(string name, string remark) : base(name, remark, EnumCommunicateDataFormat.Default, System.Runtime.InteropServices.Marshal.SizeOf(typeof(byte)))
        {
        }
        /// <summary></summary>
        /// <param name="other"></param>
        public ByteMessageContent(AbstractMessageContentBase other) : base(other)
        {
        }

        /// <summary>实现克隆接口 需要自己编程实现</summary>
        /// <returns></returns>
        public override AbstractMessageContentBase Clone()
        {
            // The copy constructor goes through GenericMessageContent's CopyFrom, which copies the
            // byte only from another GenericMessageContent<byte>.
            return new ByteMessageContent(this);
        }

        /// <summary></summary>
        /// <param name="buffer"></param>
        /// <param name="offset"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public virtual int TryBinaryEncode(byte[] buffer, ref int offset, int length)
        {
            int content_size = this.ContentByteCount;

            //数据长度校验
            if (length < content_size)
            {
                // A length of 0 lands here; the call throws and neither the buffer nor offset
                // changes.
                throw new OutOfMemoryException("Buffer.length:" + length + " smaller than ContentByteCount:" + content_size);
            }

            //拷贝粘贴数据
            buffer[offset++] = this.Value;

            // The post-increment above has already moved offset by one, matching this return
            // value.
            return content_size;
        }
        /// <summary>二进制解析</summary>
        public virtual int TryBinaryDecode(byte[] buffer, ref int offset, int length)
        {
            int content_size = this.ContentByteCount;
            //数据长度校验
            if (length < content_size)
            {
                throw new OutOfMemoryException("Buffer.length:" + length + " smaller than ContentByteCount:" + content_size);
            }
            // Assigning through Value notifies listeners of the new byte. The post-increment moves
            // offset past the byte that was read.
            this.Value = buffer[offset++];

            return content_size;
        }
    }
}
