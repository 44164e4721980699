/*
 * Holds a text value as a protocol data field whose size is given at construction, 20 by default,
 * and must be positive and even. The Value setter passes only real changes on to the base. When
 * ContentByteCount changes, the change hook shortens Value to at most that many characters. At
 * size zero, encode and decode do nothing. Otherwise they check the caller's length and hand the
 * size to the inherited WriteString and ReadString. A decode failure is logged instead of thrown.
 */
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Model;
using Newtonsoft.Json;
using Zenteto.Logging;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using DescriptionAttribute = System.ComponentModel.DescriptionAttribute;
using XmlIgnoreAttribute = System.Xml.Serialization.XmlIgnoreAttribute;

namespace Zenteto.CommonModelLibrary.Communication.Content.Common
{
    /// <summary>
    /// 示例、默认指令格式定义。
    /// 通用，字符串类型的，协议数据内容。
    /// 解析并显示为字符串
    /// </summary>
    [Serializable, DataContract, JsonObject(MemberSerialization.OptOut), TypeConverter(typeof(MessageContentTypeConverter))]
    public class StringMessageContent : GenericMessageContent<string>, IBinaryEncoder, IBinaryDecoder
    {
        /// <summary>指令字符串定义</summary>
        [DataMember, Category("Data"), Description("字符串，默认长度为20个字节"), DisplayName("StringResources.Language.ContentValue"), XmlAttribute, XmlIgnore, Attr.ReadOnly(true, true), OrderIndex(1000)]
        public override string Value
        {
            get { return base.Value; }
            set {
                // When the new string equals the current one, the base setter is skipped, so
                // whatever the base does on assignment does not run for unchanged text.
                if (base.Value != value)
                {
                    base.Value = value;
                }
            }
        }

        /// <summary></summary>
        public StringMessageContent() : this(EnumCommunicateDataFormat.Default, 20)
        {
            // Runs after the chained constructor, which already set Value to empty and checked
            // that 20 is positive and even.
            this.Value = string.Empty;
        }
        /// <summary></summary>
        public StringMessageContent(EnumCommunicateDataFormat data_format, int max_data_size) : base(data_format, max_data_size)
        {
            // Zero and negative sizes are rejected first, so an even size such as 0 never reaches
            // the parity check.
            if (max_data_size <= 0)
            {
                throw new ArgumentOutOfRangeException("data_size:" + max_data_size + " must larger than 0");
            }
            else if ((max_data_size % 2) > 0)
            {
                // An odd size fails, so 21 throws while 20 passes.
                throw new ArgumentException("数据长度:" + max_data_size + " 必须是偶数");
            }
            this.Value = string.Empty;
        }
        /// <summary></summary>
        public StringMessageContent(string name, string remark, EnumCommunicateDataFormat data_format, int max_data_size) : base(name, remark, data_format, max_data_size)
        {
            if (max_data_size <= 0)
            {
                throw new ArgumentOutOfRangeException("data_size:" + max_data_size + " must larger than 0");
            }
            else if ((max_data_size % 2) > 0)
            {
                throw new ArgumentException("数据长度:" + max_data_size + " 必须是偶数");
            }
            this.Value = string.Empty;
        }
        /// <summary></summary>
        public StringMessageContent(string value) : this()
        {
            // This runs after the parameterless constructor, so the size stays at 20, and this
            // setter does not shorten the text to that size.
            this.Value = value;
        }
        /// <summary></summary>
        public StringMessageContent(AbstractMessageContentBase other) : base(other)
        {
        }

        /// <summary>实现克隆接口 需要自己编程实现</summary>
        /// <returns></returns>
        public override AbstractMessageContentBase Clone()
        {
            // Copies through the AbstractMessageContentBase constructor, so the base decides what
            // is copied.
            return new StringMessageContent(this);
        }

        /// <summary></summary>
        /// <param name="oldvalue"></param>
        /// <param name="newvalue"></param>
        /// <param name="propertyName"></param>
        protected override void NotifyPropertyChanged(object oldvalue, object newvalue, [CallerMemberName] string propertyName = "")
        {
            // The base hook runs first, so size-driven truncation happens after the base has
            // handled the change.
            base.NotifyPropertyChanged(oldvalue, newvalue, propertyName);

            // The name is compared ignoring case, so only a ContentByteCount change triggers
            // truncation.
            if (string.Compare(propertyName, nameof(this.ContentByteCount), true) == 0)
            {
                // A size of 0 or a null Value skips truncation, so text is never cut to an empty
                // string here.
                if (this.ContentByteCount > 0 && this.Value != null && this.Value.Length > this.ContentByteCount)
                {
                    // Counts characters, not bytes: with ContentByteCount 10 and a 12-character
                    // Value, the first 10 characters are kept.
                    this.Value = this.Value.Substring(0, this.ContentByteCount);
                }
            }
        }

        /// <summary></summary>
        /// <param name="buffer"></param>
        /// <param name="offset"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public virtual int TryBinaryEncode(byte[] buffer, ref int offset, int length)
        {
            // Reads the configured size once, so the zero test, the length check and WriteString
            // all use the same value.
            int content_size = this.ContentByteCount;
            //如果数据长度为0，返回
            if (content_size == 0)
            {
                // A zero-size field writes nothing and reports 0, even when the length is 0 too.
                return content_size;
            }
            //数据长度校验
            if (length < content_size)
            {
                // The check comes before WriteString, so a short length leaves the buffer and
                // offset untouched.
                throw new OutOfMemoryException("Buffer.length:" + length + " smaller than ContentByteCount:" + content_size);
            }
            //拷贝粘贴数据
            this.WriteString(this.Value, buffer, ref offset, content_size);

            // Reports the configured size as written, whatever the actual length of Value is.
            return content_size;
        }
        /// <summary>二进制解析</summary>
        public virtual int TryBinaryDecode(byte[] buffer, ref int offset, int length)
        {
            int content_size = this.ContentByteCount;
            //如果数据长度为0，返回
            if (content_size == 0)
            {
                // A zero-size field reads nothing, and Value keeps its previous text.
                return content_size;
            }
            //数据长度校验
            if (length < content_size)
            {
                throw new OutOfMemoryException("Buffer.length:" + length + " smaller than ContentByteCount:" + content_size);
            }
            // The try covers only ReadString, so the size and length checks above still throw to
            // the caller.
            try
            {
                this.Value = this.ReadString(buffer, ref offset, content_size);
            }
            catch (Exception ex)
            {
                // The log records offset as it stands after the failure, along with size, DataFmt
                // and buffer length. Value keeps its previous text.
                LoggerFactory.ForContext(this.GetType().Name).Error("parse TryBinaryDecode offset:" + offset + ", size:" + content_size + ", DataFmt:" + this.DataFmt + ", buffer.Length:" + buffer.Length + " ,exception:", ex);
            }
            // Returns the configured size even after a logged failure, so a caller that adds this
            // to its position continues past the field.
            return content_size;
        }
    }
}
