/*
 * Carries one two-byte unsigned word of a protocol message, fixed at two bytes whatever size is
 * given at construction. Encoding and decoding first check the given length against that size.
 * They then pass the buffer and the ref offset to WriteWord or ReadWord, which place the bytes and
 * move offset as they do.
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
    /// 通用，ushort类型的，协议数据内容，继承自GenericMessageContent。
    /// 解析并显示为ushort类型
    /// </summary>
    [Serializable, DataContract, JsonObject(MemberSerialization.OptOut), TypeConverter(typeof(MessageContentTypeConverter))]
    [DefaultSize(2)]
    public class WordMessageContent : GenericMessageContent<ushort>, IBinaryEncoder, IBinaryDecoder
    {
        /// <summary>设计时设置长度，运行时无法更改长度（固定数据长度）</summary>
        [DataMember, Category("Design"), Description("数据长度, 单位为字节"), DisplayName("StringResources.Language.ContentByteCount"), XmlAttribute, JsonIgnore, OrderIndex(110), DefaultSize(0), Attr.ReadOnly(true, true), Attr.DesignOnly(true)]
        public override int ContentByteCount
        {
            // Marshal.SizeOf(typeof(ushort)) is 2, so this content always reports two bytes
            // whatever size the base was built with.
            get { return System.Runtime.InteropServices.Marshal.SizeOf(typeof(ushort)); }
        }

        /// <summary></summary>
        public WordMessageContent()
        {
        }

        /// <summary></summary>
        public WordMessageContent(EnumCommunicateDataFormat data_format) : base(data_format)
        {
        }
        /// <summary></summary>
        /// <param name="name"></param>
        /// <param name="remark"></param>
        public WordMessageContent(string name, string remark, EnumCommunicateDataFormat data_format) : base(name, remark, data_format, System.Runtime.InteropServices.Marshal.SizeOf(typeof(ushort)))
        {
        }
        /// <summary></summary>
        /// <param name="other"></param>
        public WordMessageContent(AbstractMessageContentBase other) : base(other)
        {
        }

        /// <summary>实现克隆接口 需要自己编程实现</summary>
        /// <returns></returns>
        public override AbstractMessageContentBase Clone()
        {
            // Clones through the copy constructor, which copies Value only from another
            // GenericMessageContent<ushort>.
            return new WordMessageContent(this);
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
                // Throws before touching the buffer when length is below 2, so neither the buffer
                // nor offset changes.
                throw new OutOfMemoryException("Buffer.length:" + length + " smaller than ContentByteCount:" + content_size);
            }

            //拷贝粘贴数据
            return this.WriteWord(buffer, ref offset, this.Value);
        }
        /// <summary>实现二进制解析接口</summary>
        public virtual int TryBinaryDecode(byte[] buffer, ref int offset, int length)
        {
            int content_size = this.ContentByteCount;
            //数据长度校验
            if (length < content_size)
            {
                throw new OutOfMemoryException("Buffer.length:" + length + " smaller than ContentByteCount:" + content_size);
            }
            // Assigns through the Value property, so listeners are notified of the decoded word.
            this.Value = this.ReadWord(buffer, ref offset, length);
            // Returns the fixed count of 2, not anything ReadWord reports. Any change to offset is
            // whatever ReadWord made.
            return content_size;
        }
    }
}
