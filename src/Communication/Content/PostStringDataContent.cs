/*
 * Carries a result code and two string sub-contents, a serial number and a data value, and
 * converts them to and from a binary buffer. The two StringMessageContent children are owned by
 * this object. EnsureArrayObject recreates them if they are null and attaches them to this parent
 * through CheckAndInitialize; it runs from the constructor, from CheckAndInitialize and on every
 * read of ContentByteCount. CopyFrom copies into the existing children instead of replacing them,
 * and a change of DataFmt is pushed down to both children. The binary layout is a 16-bit result
 * code, then the serial number's bytes, then the value's bytes.
 */
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Communication.Content.Common;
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
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    [JsonObject(MemberSerialization.OptOut)]
    [TypeConverter(typeof(MessageContentTypeConverter))]
    public class PostStringDataContent : AbstractMessageContentBase, IBinaryEncoder, IBinaryDecoder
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
            get
            {
                // Recreates or re-attaches the children before measuring, so the size is never
                // taken from a null child. As a result, every read of this property also calls
                // CheckAndInitialize on both children.
                EnsureArrayObject();
                // Total = serial number bytes + value bytes + 2 for the result code word. The two
                // child sizes are whatever each child's own ContentByteCount reports.
                return mSerialNumber.ContentByteCount + mValue.ContentByteCount
                    + System.Runtime.InteropServices.Marshal.SizeOf(typeof(UInt16));
            }
        }

        #region Properties

        /// <summary>
        /// Starts as Pass, so a newly constructed object encodes Pass until a result is set.
        /// </summary>
        private ProcessResultCode mResultCode = ProcessResultCode.Pass;

        /// <summary>
        /// Gets or sets the ResultCode
        /// 交换结果的代码
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        [Category("Data")]
        [Description("数值参考附录中的 ProcessResultCode ")]
        [DisplayName("StringResources.Language.ResultCode")]
        [OrderIndex(200)]
        [DefaultSize(2)]
        public virtual ProcessResultCode ResultCode
        {
            get { return mResultCode; }
            set
            {
                if (mResultCode == value) return;
                var temp = mResultCode;
                mResultCode = value;
                NotifyPropertyChanged(temp, value);
            }
        }

        /// <summary>
        /// Default child for the serial number; EnsureArrayObject uses the same arguments when it
        /// has to recreate it.
        /// </summary>
        private StringMessageContent mSerialNumber = new StringMessageContent(
            "Post.SN",
            "载具、产品、料盘等的序列号",
            EnumCommunicateDataFormat.Default,
            20);

        /// <summary>
        /// Gets or sets the SerialNumber
        /// 模组序列号, 用于 Post 的字符串类型数据
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        [Category("Data")]
        [Description("载具、产品、料盘等的序列号")]
        [DisplayName("StringResources.Language.SerialNumber")]
        [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
        [OrderIndex(202)]
        [ReadOnly(true, false)]
        public virtual StringMessageContent SerialNumber
        {
            get { return mSerialNumber; }
            set
            {
                // Null is rejected so the child is never null when ContentByteCount, ToString or
                // the binary methods dereference it.
                if (value == null) throw new ArgumentNullException("object can't be null");
                mSerialNumber = value;
                // Attaches the newly assigned child to this object as its parent. Swapping the
                // child raises no change notification.
                if (mSerialNumber != null) { mSerialNumber.CheckAndInitialize(this); }
            }
        }

        private StringMessageContent mValue = new StringMessageContent(
            "Post.Data",
            "字符串型数据内容",
            EnumCommunicateDataFormat.Default,
            20);
        /// <summary>
        /// Gets or sets the Value
        /// 字符串型数据内容
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        [Category("Data")]
        [Description("字符串型数据内容")]
        [DisplayName("StringResources.Language.ContentValue")]
        [OrderIndex(205)]
        [ReadOnly(true, false)]
        public virtual StringMessageContent Value
        {
            get { return mValue; }
            set
            {
                // Same rule as SerialNumber: a null value throws, and the new child is attached to
                // this parent.
                if (value == null) throw new ArgumentNullException("object can't be null");
                mValue = value;
                if (mValue != null) { mValue.CheckAndInitialize(this); }
            }
        }
        #endregion Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PostStringDataContent"/> class.
        /// </summary>
        public PostStringDataContent() : base()
        {
            // The field initializers have already created the children; this call attaches them to
            // this instance.
            EnsureArrayObject();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PostStringDataContent"/> class.
        /// </summary>
        /// <param name="other">an <see cref="AbstractMessageContentBase"/> object.</param>
        public PostStringDataContent(AbstractMessageContentBase other)
            : this()
        {
            this.CopyFrom(other, true);
        }

        #endregion Constructors

        /// <inheritdoc />
        public override AbstractMessageContentBase Clone()
        {
            return new PostStringDataContent(this);
        }

        /// <summary>
        /// Ensures the array object.
        /// </summary>
        protected virtual void EnsureArrayObject()
        {
            // Field initializers do not run when DataContractSerializer builds an instance, so
            // either child can be null here. A null child is recreated with its default arguments.
            if (mSerialNumber == null)
            {
                mSerialNumber = new StringMessageContent(
                    "Post.SN",
                    "载具、产品、料盘等的序列号",
                    EnumCommunicateDataFormat.Default,
                    20);
            }

            // Called even when the child already existed, so a child assigned from elsewhere is
            // re-attached to this parent.
            mSerialNumber.CheckAndInitialize(this);
            if (mValue == null)
            {
                mValue = new StringMessageContent(
                    "Post.Data",
                    "字符串型数据内容",
                    EnumCommunicateDataFormat.Default,
                    20);
            }

            mValue.CheckAndInitialize(this);
        }

        /// <inheritdoc />
        public override string ToString()
        {
            // Joins the result code, the serial number text and the value text with commas, and
            // each child is formatted by its own ToString.
            return $"{this.ResultCode},{mSerialNumber.ToString()},{mValue.ToString()}";
        }

        /// <inheritdoc />
        public override bool CopyFrom(AbstractMessageContentBase obj, bool deepclone)
        {
            if (obj == null) { return false; }
            if (obj is PostStringDataContent)
            {
                var other = obj as PostStringDataContent;
                // The backing field is set directly, so copying raises no ResultCode notification.
                this.mResultCode = other.ResultCode;
                // Copies into this object's own child rather than sharing the source's, which
                // keeps each child's parent link intact. deepclone is passed on to the child copy.
                this.mSerialNumber.CopyFrom(other.mSerialNumber, deepclone);
                this.mValue.CopyFrom(other.mValue, deepclone);
            }

            return base.CopyFrom(obj, deepclone);
        }

        /// <inheritdoc/>
        public override void CheckAndInitialize(object obj_parent)
        {
            // Runs base initialization first, then ensures the children exist and attaches them to
            // this object.
            base.CheckAndInitialize(obj_parent);
            EnsureArrayObject();
        }

        /// <inheritdoc/>
        protected override void NotifyPropertyChanged(object oldvalue, object newvalue, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            // Property names are compared ignoring case. Only a DataFmt change is pushed down to
            // both children, which keeps their format equal to this object's before listeners are
            // told.
            if (string.Compare(propertyName, "DataFmt", true) == 0)
            {
                if (mSerialNumber != null) mSerialNumber.DataFmt = this.DataFmt;
                if (mValue != null) mValue.DataFmt = this.DataFmt;
            }

            base.NotifyPropertyChanged(oldvalue, newvalue, propertyName);
        }

        #region Binary encode decode
        /// <inheritdoc cref="IBinaryEncoder"/>
        public virtual int TryBinaryEncode(byte[] buffer, ref int offset, int length)
        {
            var bytesMaxCount = this.ContentByteCount;
            // The size check covers the whole record including both children. A shorter length
            // throws OutOfMemoryException and nothing is written.
            if (length < bytesMaxCount) throw new OutOfMemoryException($"Buffer.length:{length} smaller than ContentByteCount:{bytesMaxCount}");

            // Layout: result code word, then the serial number bytes, then the value bytes, and
            // the decoder reads in the same order. Each child receives the same offset by ref and
            // the same length, and the counts they return are not used.
            this.WriteWord(buffer, ref offset, (UInt16)this.ResultCode);
            mSerialNumber.TryBinaryEncode(buffer, ref offset, length);
            mValue.TryBinaryEncode(buffer, ref offset, length);
            return bytesMaxCount;
        }

        /// <inheritdoc cref="IBinaryDecoder"/>
        public virtual int TryBinaryDecode(byte[] buffer, ref int offset, int length)
        {
            var bytesMaxCount = this.ContentByteCount;
            if (length < bytesMaxCount) throw new OutOfMemoryException($"Buffer.length:{length} smaller than ContentByteCount:{bytesMaxCount}");

            UInt16 newvalue = this.ReadWord(buffer, ref offset, length);
            // A word above 0xFF keeps only its high byte: 0x0300 becomes 3, and 0x0102 becomes 1
            // with the low byte dropped. Words from 0 to 0xFF pass through unchanged.
            if (newvalue > 0xFF) { newvalue = Convert.ToUInt16(0xFF & (newvalue >> 8)); }
            // Set through the property, so a different code raises a change notification.
            this.ResultCode = (ProcessResultCode)newvalue;
            mSerialNumber.TryBinaryDecode(buffer, ref offset, length);
            mValue.TryBinaryDecode(buffer, ref offset, length);

            // Returns the size computed before decoding, not the bytes the children reported.
            return bytesMaxCount;
        }

        #endregion Binary encode decode
    }
}
