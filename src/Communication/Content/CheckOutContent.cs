/*
 * Models the payload of a check-out message as a fixed-size serial number string followed by a
 * block of result codes. EnsureArrayObject recreates any missing child and attaches both to this
 * object. It runs from the constructor, CheckAndInitialize and the ContentByteCount getter.
 * Encoding and decoding pass one shared offset through the serial and then the result block, so
 * the serial always comes first on the wire. A deep CopyFrom replaces the result block with a
 * clone, while a shallow one copies into the existing block.
 */
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Communication.Content.Common;
using Zenteto.CommonModelLibrary.Model;
using Newtonsoft.Json;
using System;
using System.Runtime.Serialization;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Xml.Serialization;
using DescriptionAttribute = System.ComponentModel.DescriptionAttribute;
using DesignOnlyAttribute = Zenteto.CommonModelLibrary.Attr.DesignOnlyAttribute;
using JsonIgnoreAttribute = Newtonsoft.Json.JsonIgnoreAttribute;
using ReadOnlyAttribute = Zenteto.CommonModelLibrary.Attr.ReadOnlyAttribute;

namespace Zenteto.CommonModelLibrary.Communication.Content
{
    /// <summary>
    /// CheckOut 命令附加内容
    /// </summary>
    [Serializable]
    [DataContract]
    [JsonObject(MemberSerialization.OptOut)]
    [TypeConverter(typeof(MessageContentTypeConverter))]
    public class CheckOutContent : AbstractMessageContentBase, IBinaryEncoder, IBinaryDecoder
    {
        #region Member

        /// <summary>
        /// Serial number field, created with 20 as its size argument.
        /// </summary>
        private StringMessageContent mSerialNumber = new StringMessageContent("CheckOut.FSN", "载具、产品、料盘等的序列号", EnumCommunicateDataFormat.Default, 20);

        /// <summary>
        /// Result codes with 8 as the size. MultiResultCodeContent needs a positive even size, and
        /// its encoders use one byte per code.
        /// </summary>
        private MultiResultCodeContent mResults = new MultiResultCodeContent("CheckOut.Result", "多个产品结果，数值参考附录中的 ProcessResultCode ", EnumCommunicateDataFormat.Default, 8);
        #endregion

        #region Properties

        [Category("Design")]
        [DisplayName("StringResources.Language.ContentByteCount")]
        [Description("数据长度, 单位为字节")]
        [DataMember]
        [XmlAttribute]
        [JsonIgnore]
        [DefaultSize(0)]
        [OrderIndex(110)]
        [ReadOnly(true, true)]
        [DesignOnly(true)]
        public override int ContentByteCount
        {
            get
            {
                // May create and parent missing children before sizing.
                EnsureArrayObject();
                // The size is the sum of the two children with no extra header. For example, a
                // 20-byte serial plus 8 result bytes gives 28.
                return mSerialNumber.ContentByteCount + Results.ContentByteCount;
            }
        }

        [Category("Data")]
        [DisplayName("StringResources.Language.SerialNumber")]
        [Description("载具、产品、料盘等的序列号")]
        [DataMember]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [OrderIndex(200)]
        [ReadOnly(true, false)]
        public StringMessageContent SerialNumber
        {
            get
            {
                return mSerialNumber;
            }
            set
            {
                // Null is refused so later members can use the field without checks.
                if (null == value)
                {
                    throw new ArgumentNullException("object can't be null");
                }

                mSerialNumber = value;
                if (null != mSerialNumber)
                {
                    // Attaches the new serial to this object as its parent.
                    mSerialNumber.CheckAndInitialize(this);
                }
            }
        }

        [Category("Data")]
        [DisplayName("StringResources.Language.ResultCode")]
        [Description("多个产品结果，数值参考附录中的 ProcessResultCode ")]
        [DataMember]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [OrderIndex(201)]
        [ReadOnly(true, false)]
        public MultiResultCodeContent Results
        {
            get
            {
                return mResults;
            }
            set
            {
                // Same null rule as SerialNumber.
                if (null == value)
                {
                    throw new ArgumentNullException("object can't be null");
                }

                mResults = value;
                if (null != mResults)
                {
                    // The assigned block is parented to this content.
                    mResults.CheckAndInitialize(this);
                }
            }
        }
        #endregion

        #region ctor

        public CheckOutContent() : base()
        {
            // Parents the children built by the field initializers to this object.
            EnsureArrayObject();
        }

        public CheckOutContent(AbstractMessageContentBase other)
            : this()
        {
            // Deep copy; only base data is taken unless other is a CheckOutContent.
            CopyFrom(other, true);
        }
        #endregion

        #region override
        public override AbstractMessageContentBase Clone()
        {
            // Uses the copy constructor, giving a deep copy.
            return new CheckOutContent(this);
        }

        public override string ToString()
        {
            // Serial and result codes, comma-separated; the results part is itself comma-joined.
            return string.Format("{0},{1}", mSerialNumber.ToString(), mResults.ToString());
        }

        protected virtual void EnsureArrayObject()
        {
            // Recreates a missing child with the same settings as its field initializer.
            if (null == mSerialNumber)
            {
                mSerialNumber = new StringMessageContent("CheckOut.FSN", "载具、产品、料盘等的序列号", EnumCommunicateDataFormat.Default, 20);
            }

            if (null == mResults)
            {
                mResults = new MultiResultCodeContent("CheckOut.Result", "多个产品结果，数值参考附录中的 ProcessResultCode ", EnumCommunicateDataFormat.Default, 8);
            }
            // Parenting runs on every call, not only for new objects.
            mSerialNumber.CheckAndInitialize(this);
            mResults.CheckAndInitialize(this);
        }

        public override bool CopyFrom(AbstractMessageContentBase obj, bool deepclone)
        {
            if (null == obj)
            {
                // A null source returns false and nothing is copied.
                return false;
            }
            bool result = base.CopyFrom(obj, deepclone);

            if (obj is CheckOutContent)
            {
                CheckOutContent content = obj as CheckOutContent;

                // The serial is always copied into the existing object, whatever deepclone says.
                mSerialNumber.CopyFrom(content.mSerialNumber, deepclone);
                
                if (deepclone)
                {
                    // A deep copy replaces the block with a clone of the source's block and
                    // parents it here, so the two objects do not share it.
                    mResults = content.Results.Clone() as MultiResultCodeContent;
                    mResults.CheckAndInitialize(this);
                }
                else
                {
                   // A shallow copy keeps this object's block and copies the source's codes into
                   // it.
                   mResults.CopyFrom(content.Results, deepclone);
                }
            }

            // The result reflects the base copy only.
            return result;
        }

        public override void CheckAndInitialize(object obj_parent)
        {
            base.CheckAndInitialize(obj_parent);
            // Base first, then the children are ensured and parented.
            this.EnsureArrayObject();
        }

        protected override void NotifyPropertyChanged(object oldvalue, object newvalue, [CallerMemberName]string propertyName = "")
        {

            // Matches the name ignoring case. On a format change both children adopt the parent's
            // DataFmt before listeners are notified.
            if (0 == string.Compare(propertyName, "DataFmt", true))
            {
                if (null != mSerialNumber)
                {
                    mSerialNumber.DataFmt = DataFmt;
                }

                if (null != mResults)
                {
                    mResults.DataFmt = DataFmt;
                }
            }
            base.NotifyPropertyChanged(oldvalue, newvalue, propertyName);
        }
        #endregion


        public virtual int TryBinaryEncode(byte[] buffer, ref int offset, int length)
        {
            int datasize = this.ContentByteCount;
            // The buffer must hold the whole payload; a short one throws before writing.
            if (length < datasize)
            {
                throw new OutOfMemoryException("Buffer.length:" + length + " smaller than ContentByteCount:" + datasize);
            }
            // Wire order is the serial, then the results, both advancing offset.
            mSerialNumber.TryBinaryEncode(buffer, ref offset, length);
            mResults.TryBinaryEncode(buffer, ref offset, length);
            // Returns the computed total size.
            return datasize;
        }

        public virtual int TryBinaryDecode(byte[] buffer, ref int offset, int length)
        {
            int datasize = this.ContentByteCount;
            if (length < datasize)
            {
                throw new OutOfMemoryException("Buffer.length:" + length + " smaller than ContentByteCount:" + datasize);
            }
            // Must read in the same order that encode writes.
            mSerialNumber.TryBinaryDecode(buffer, ref offset, length);
            mResults.TryBinaryDecode(buffer, ref offset, length);
            return datasize;
        }
    }
}
