/*
 * Carries a result code and a 32-bit integer value and converts them to and from a fixed 6-byte
 * binary record: the code as a 16-bit word, followed by the integer. Both properties are plain
 * auto-properties, so neither setting them nor decoding raises change notifications. CopyFrom
 * copies both values and then hands the remaining state to the base CopyFrom.
 */
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Model;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Xml;
using System.Xml.Serialization;
using DescriptionAttribute = System.ComponentModel.DescriptionAttribute;
using DesignOnlyAttribute = Zenteto.CommonModelLibrary.Attr.DesignOnlyAttribute;
using JsonIgnoreAttribute = Newtonsoft.Json.JsonIgnoreAttribute;
using ReadOnlyAttribute = Zenteto.CommonModelLibrary.Attr.ReadOnlyAttribute;

namespace Zenteto.CommonModelLibrary.Communication.Content
{
    /// <summary>
    /// 包含多个产品处理结果和整数结果的 对象类
    /// </summary>
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    [JsonObject(MemberSerialization.OptOut)]
    [TypeConverter(typeof(MessageContentTypeConverter))]
    public class ResultCodeWithIntValueContent : AbstractMessageContentBase, IBinaryEncoder, IBinaryDecoder
    {
        /// <inheritdoc />
        [System.Runtime.Serialization.DataMember]
        [Category("Design")]
        [Description("数据长度, 单位为字节")]
        [DisplayName("StringResources.Language.ContentByteCount")]
        [XmlAttribute]
        [JsonIgnore]
        [OrderIndex(110)]
        [DefaultSize(0)]
        [ReadOnly(true, true)]
        [DesignOnly(true)]
        public override int ContentByteCount
        {
            // 2 bytes for the result code word plus 4 for the Int32 value gives 6.
            get { return System.Runtime.InteropServices.Marshal.SizeOf(typeof(UInt16)) + System.Runtime.InteropServices.Marshal.SizeOf(typeof(Int32)); }
        }

        #region Properties

        /// <summary>
        /// Gets or sets the ResultCode
        /// 多个产品处理结果 UInt16数据
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        [Category("Data")]
        [Description("多个产品结果，数值参考附录中的 ProcessResultCode ")]
        [DisplayName("StringResources.Language.ResultCode")]
        [DefaultSize(2)]
        [OrderIndex(200)]
        public virtual ProcessResultCode ResultCode { get; set; }

        /// <summary>
        /// Gets or sets the Value
        /// 任意值，例如 Machine.MarkingYield.Yield.ResultCode
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        [Category("Data")]
        [Description("自定义数据， int 数据类型")]
        [DisplayName("StringResources.Language.ContentValue")]
        [OrderIndex(201)]
        public virtual Int32 Value { get; set; }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ResultCodeWithIntValueContent"/> class.
        /// </summary>
        public ResultCodeWithIntValueContent()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ResultCodeWithIntValueContent"/> class.
        /// </summary>
        /// <param name="other">an <see cref="AbstractMessageContentBase"/> object.</param>
        public ResultCodeWithIntValueContent(AbstractMessageContentBase other)
            : this()
        {
            // Builds a default instance and then copies the source into it. If the source is
            // another content type, only base state is copied.
            this.CopyFrom(other, true);
        }

        #endregion Constructors

        /// <inheritdoc />
        public override AbstractMessageContentBase Clone()
        {
            // Uses the copy constructor, which copies with deepclone set to true.
            return new ResultCodeWithIntValueContent(this);
        }

        /// <inheritdoc />
        public override bool CopyFrom(AbstractMessageContentBase obj, bool deepclone)
        {
            // A null source returns false, and the base copy is skipped.
            if (obj == null) { return false; }
            if (obj is ResultCodeWithIntValueContent)
            {
                var other = obj as ResultCodeWithIntValueContent;
                this.ResultCode = other.ResultCode;
                this.Value = other.Value;
            }

            // Runs for every non-null source, and its result is returned.
            return base.CopyFrom(obj, deepclone);
        }

        #region Binary encode decode
        /// <inheritdoc cref="IBinaryEncoder"/>
        public virtual int TryBinaryEncode(byte[] buffer, ref int offset, int length)
        {
            var bytesMaxCount = this.ContentByteCount;
            // A length below 6 throws OutOfMemoryException before any byte is written.
            if (length < bytesMaxCount) throw new OutOfMemoryException($"Buffer.length:{length} smaller than ContentByteCount:{bytesMaxCount}");

            // The enum is written as its 16-bit value. Decoding reads the same two fields in this
            // order, with offset carried from one call to the next through the ref parameter.
            this.WriteWord(buffer, ref offset, (UInt16)this.ResultCode);
            this.WriteInt(buffer, ref offset, this.Value);

            return bytesMaxCount;
        }

        /// <inheritdoc cref="IBinaryDecoder"/>
        public virtual int TryBinaryDecode(byte[] buffer, ref int offset, int length)
        {
            var bytesMaxCount = this.ContentByteCount;
            if (length < bytesMaxCount) throw new OutOfMemoryException($"Buffer.length:{length} smaller than ContentByteCount:{bytesMaxCount}");

            // The word is cast to the enum unchecked, so a number with no named member is kept as
            // read.
            this.ResultCode = (ProcessResultCode)this.ReadWord(buffer, ref offset, length);
            this.Value = this.ReadInt(buffer, ref offset, length);

            // Returns 6, whatever the read helpers consumed.
            return bytesMaxCount;
        }

        #endregion Binary encode decode

        /// <inheritdoc />
        public override string ToString()
        {
            // A code of Pass with Value 42 gives "Pass,42"; a code with no named member prints as
            // its number.
            return $"{this.ResultCode},{this.Value}";
        }
    }
}
