/*
 * Models the payload of a post-data message as a 16-bit result code, a fixed-size serial number
 * string and a fixed-size block of raw bytes. EnsureArrayObject recreates any missing child and
 * attaches both to this object. It runs from the constructor, CheckAndInitialize and the
 * ContentByteCount getter. Encoding writes the result code word, then the serial, then the data
 * block through one shared offset, and decoding reads them back in the same order. A deep CopyFrom
 * replaces the data block with a clone while the serial is always copied in place, and a change of
 * DataFmt is pushed to both children.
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
using System.Runtime.InteropServices;
using DescriptionAttribute = System.ComponentModel.DescriptionAttribute;
using DesignOnlyAttribute = Zenteto.CommonModelLibrary.Attr.DesignOnlyAttribute;
using JsonIgnoreAttribute = Newtonsoft.Json.JsonIgnoreAttribute;
using ReadOnlyAttribute = Zenteto.CommonModelLibrary.Attr.ReadOnlyAttribute;

namespace Zenteto.CommonModelLibrary.Communication.Content
{
    /// <summary>
    /// PostData 命令附加内容
    /// </summary>
    [Serializable]
    [DataContract]
    [JsonObject(MemberSerialization.OptOut)]
    [TypeConverter(typeof(MessageContentTypeConverter))]
    public class PostDataContent : AbstractMessageContentBase, IBinaryEncoder, IBinaryDecoder
    {
        #region Memeber

        /// <summary>
        /// Starts as Pass; encoded as one 16-bit word ahead of the serial.
        /// </summary>
        private ProcessResultCode mResultCode = ProcessResultCode.Pass;

        /// <summary>
        /// Serial field, created with 20 as its size argument.
        /// </summary>
        private StringMessageContent mSerialNumber = new StringMessageContent("Post.SN", "载具、产品、料盘等的序列号", EnumCommunicateDataFormat.Default, 20);

        /// <summary>
        /// Raw data block, created with 20 as its size argument.
        /// </summary>
        private ByteArrayMessageContent mValue = new ByteArrayMessageContent("Post.Data", "二进制数据内容", EnumCommunicateDataFormat.Default, 20);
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
                // The getter can create and parent missing children.
                EnsureArrayObject();
                // The total is the serial size plus the data size plus 2 for the result word. If
                // each child reports 20 bytes, it is 42.
                return mSerialNumber.ContentByteCount + mValue.ContentByteCount + Marshal.SizeOf(typeof(UInt16));
            }
        }

        [Category("Data")]
        [DisplayName("StringResources.Language.ResultCode")]
        [Description("数值参考附录中的 ProcessResultCode ")]
        [DataMember]
        [OrderIndex(200)]
        [DefaultSize(2)]
        public virtual ProcessResultCode ResultCode
        {
            get { return mResultCode; }
            set
            {
                // Only a changed code is stored and announced.
                if (mResultCode != value)
                {
                    ProcessResultCode oldvalue = mResultCode;
                    mResultCode = value;

                    NotifyPropertyChanged(oldvalue, value);
                }
            }
        }

        [Category("Data")]
        [DisplayName("StringResources.Language.SerialNumber")]
        [Description("载具、产品、料盘等的序列号")]
        [DataMember]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [OrderIndex(202)]
        [ReadOnly(true, false)]
        public virtual StringMessageContent SerialNumber
        {
            get
            {
                return mSerialNumber;
            }
            set
            {
                // Null is rejected so the rest of the class can use the field without checks.
                if (null == value)
                {
                    throw new ArgumentNullException("object can't be null");
                }

                mSerialNumber = value;
                if (null != mSerialNumber)
                {
                    // Attaches the new serial to this object.
                    mSerialNumber.CheckAndInitialize(this);
                }
            }
        }

        [Category("Data")]
        [DisplayName("StringResources.Language.ContentValue")]
        [Description("二进制数据内容")]
        [DataMember]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [OrderIndex(205)]
        [ReadOnly(true, false)]
        public virtual ByteArrayMessageContent Value
        {
            get
            {
                return mValue;
            }
            set
            {
                // Same null rule as SerialNumber.
                if (null == value)
                {
                    throw new ArgumentNullException("object can't be null");
                }

                mValue = value;
                if (null != mValue)
                {
                    // The new data block is parented to this content.
                    mValue.CheckAndInitialize(this);
                }
            }
        }
        #endregion

        #region ctor

        public PostDataContent() : base()
        {
            // Parents the children built by the field initializers.
            EnsureArrayObject();
        }

        public PostDataContent(AbstractMessageContentBase other)
            : this()
        {
            // Deep copy; the type-specific fields come across only from another PostDataContent.
            CopyFrom(other, true);
        }
        #endregion

        protected virtual void EnsureArrayObject()
        {
            if (null == mSerialNumber)
            {
                // Rebuilt with the same settings as the field initializer.
                mSerialNumber = new StringMessageContent("Post.SN", "载具、产品、料盘等的序列号", EnumCommunicateDataFormat.Default, 20);
            }
            // The serial is parented on every call.
            mSerialNumber.CheckAndInitialize(this);

            if (null == mValue)
            {
                mValue = new ByteArrayMessageContent("Post.Data", "二进制数据内容", EnumCommunicateDataFormat.Default, 20);
            }
            // The data block is parented the same way, whether it is new or existing.
            mValue.CheckAndInitialize(this);
        }
        #region override
        public override AbstractMessageContentBase Clone()
        {
            // Uses the copy constructor, so the clone is deep.
            return new PostDataContent(this);
        }

        public override string ToString()
        {
            // Result code, serial and data, comma-separated.
            return string.Format("{0},{1},{2}", ResultCode, mSerialNumber.ToString(), mValue.ToString());
        }

        public override bool CopyFrom(AbstractMessageContentBase obj, bool deepclone)
        {
            if (null == obj)
            {
                // A null source returns false and nothing is copied.
                return false;
            }

            bool result = base.CopyFrom(obj, deepclone);

            if (obj is PostDataContent)
            {
                PostDataContent content = obj as PostDataContent;

                // Written to the field directly, so unlike the setter this raises no change
                // notification.
                this.mResultCode = content.ResultCode;
                // The serial is copied into this object's existing instance.
                this.mSerialNumber.CopyFrom(content.mSerialNumber, deepclone);

                if (deepclone)
                {
                    // A deep copy takes a clone of the source block and parents it here, so the
                    // two objects never share it.
                    this.mValue = content.mValue.Clone() as ByteArrayMessageContent;
                    this.mValue.CheckAndInitialize(this);
                }
                else
                {
                    // A shallow copy reuses this object's own block.
                    this.mValue.CopyFrom(content.mValue, deepclone);
                }
            }

            // Only the base copy decides the return value.
            return result;
        }

        public override void CheckAndInitialize(object obj_parent)
        {
            base.CheckAndInitialize(obj_parent);
            // Base first, then the children are ensured.
            this.EnsureArrayObject();
        }


        protected override void NotifyPropertyChanged(object oldvalue, object newvalue, [CallerMemberName]string propertyName = "")
        {

            // Case-insensitive check. Both children take the new DataFmt before listeners hear of
            // the change.
            if (0 == string.Compare(propertyName, "DataFmt", true))
            {
                if (null != mSerialNumber)
                {
                    mSerialNumber.DataFmt = DataFmt;
                }
                if (null != mValue)
                {
                    mValue.DataFmt = DataFmt;
                }
            }
            base.NotifyPropertyChanged(oldvalue, newvalue, propertyName);
        }
        #endregion

        public virtual int TryBinaryEncode(byte[] buffer, ref int offset, int length)
        {
            int datasize = this.ContentByteCount;
            // The whole payload must fit in length; otherwise this throws before writing.
            if (length < datasize)
            {
                throw new OutOfMemoryException("Buffer.length:" + length + " smaller than ContentByteCount:" + datasize);
            }
            // The result code goes out first as a 16-bit word.
            this.WriteWord(buffer, ref offset, (ushort)this.ResultCode);

            mSerialNumber.TryBinaryEncode(buffer, ref offset, length);
            mValue.TryBinaryEncode(buffer, ref offset, length);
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

            // Read through the property, so a different code raises a notification, unlike in
            // CopyFrom.
            ResultCode = (ProcessResultCode)this.ReadWord(buffer, ref offset, length);

            // Then the serial and the data are read, mirroring the encode order.
            mSerialNumber.TryBinaryDecode(buffer, ref offset, length);
            mValue.TryBinaryDecode(buffer, ref offset, length);
            return datasize;
        }
    }
}
