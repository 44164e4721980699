/*
 * Models the payload of a bind message as a 16-bit slot number followed by two fixed-size string
 * fields, a carrier serial and a product serial. EnsureArrayObject rebuilds any missing string
 * field and attaches both to this object as parent. The constructor, CheckAndInitialize and the
 * ContentByteCount getter all run it first. Binary encoding and decoding walk the same three
 * fields in the same order through one shared buffer offset, so the wire layout is slot, carrier
 * serial, product serial. CopyFrom copies into the existing child objects, and a change of DataFmt
 * is pushed down to both strings.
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
    /// 绑定命令附加消息内容
    /// </summary>
    [Serializable]
    [DataContract]
    [JsonObject(MemberSerialization.OptOut)]
    [TypeConverter(typeof(MessageContentTypeConverter))]
    public class BindContent : AbstractMessageContentBase, IBinaryEncoder, IBinaryDecoder
    {
        #region memeber 

        /// <summary>
        /// Carrier serial field, created with 20 as its size argument; its ContentByteCount feeds
        /// this object's total size.
        /// </summary>
        private StringMessageContent mCarrierSN = new StringMessageContent("Bind.FSN", "载具、料盘等的序列号", EnumCommunicateDataFormat.Default, 20);

        private StringMessageContent mProductSN = new StringMessageContent("Bind.PSN", "产品的序列号", EnumCommunicateDataFormat.Default, 20);

        /// <summary>
        /// Slot number, written and read as one 16-bit word ahead of the two serials.
        /// </summary>
        private UInt16 mSlot = 0;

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
                // Reading the size can allocate and parent a missing child, so this getter has
                // side effects.
                EnsureArrayObject();
                // Total bytes are both string sizes plus 2 for the UInt16 slot. For example, if
                // each string reports 20 bytes, the total is 42.
                return mCarrierSN.ContentByteCount + mProductSN.ContentByteCount + Marshal.SizeOf(Slot.GetType());
            }
        }

        [Category("Data")]
        [DisplayName("StringResources.Language.Slot")]
        [Description("载具或者料盘的穴位号， ushort 数据类型")]
        [DataMember]
        [OrderIndex(200)]
        public virtual UInt16 Slot
        {
            get { return mSlot; }
            set
            {
                // Only a real change stores the value and raises a notification, so setting the
                // same slot again is silent.
                if (mSlot != value)
                {
                    UInt16 oldvalue = mSlot;
                    mSlot = value;
                    NotifyPropertyChanged(oldvalue, value);
                }
            }
        }

        [Category("Data")]
        [DisplayName("StringResources.Language.CarrierSerialNumber")]
        [Description("载具、料盘等的序列号")]
        [DataMember]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [OrderIndex(202)]
        [ReadOnly(true, false)]
        public virtual StringMessageContent CarrierSN
        {
            get
            {
                return mCarrierSN;
            }
            set
            {
                // Null is rejected so that encode, decode and ToString can use the field without
                // checks.
                if (null == value)
                {
                    throw new ArgumentNullException("object can't be null");
                }
                mCarrierSN = value;
                if (null != mCarrierSN)
                {
                    // Parents the new object to this content, as EnsureArrayObject does for the
                    // defaults.
                    mCarrierSN.CheckAndInitialize(this);
                }

            }
        }

        [Category("Data")]
        [DisplayName("StringResources.Language.ProductSerialNumber")]
        [Description("产品的序列号")]
        [DataMember]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [OrderIndex(205)]
        [ReadOnly(true, false)]
        public virtual StringMessageContent ProductSN
        {
            get
            {
                return mProductSN;
            }
            set
            {
                if (null == value)
                {
                    throw new ArgumentNullException("object can't be null");
                }

                mProductSN = value;
                if (null != mProductSN)
                {
                    mProductSN.CheckAndInitialize(this);
                }
            }
        }
        #endregion

        #region ctor

        public BindContent() : base()
        {
            // Children built by the field initializers still need CheckAndInitialize(this) to know
            // their parent, and this call does it.
            EnsureArrayObject();
        }

        public BindContent(AbstractMessageContentBase other)
            : this()
        {
            // Deep copy from any content; the bind-specific fields are copied only when other is a
            // BindContent, otherwise only the base part.
            CopyFrom(other, true);
        }
        #endregion

        #region override
        public override AbstractMessageContentBase Clone()
        {
            // Goes through the copy constructor, so the clone is deep.
            return new BindContent(this);
        }

        protected virtual void EnsureArrayObject()
        {
            // Recreates a lost child with the same name, remark, format and size as the field
            // initializer.
            if (null == mCarrierSN)
            {
                mCarrierSN = new StringMessageContent("Bind.FSN", "载具、料盘等的序列号", EnumCommunicateDataFormat.Default, 20);
            }
            if (null == mProductSN)
            {
                mProductSN = new StringMessageContent("Bind.PSN", "产品的序列号", EnumCommunicateDataFormat.Default, 20);
            }
            // Both children are attached again on every call, whether or not they were just
            // created.
            mCarrierSN.CheckAndInitialize(this);
            mProductSN.CheckAndInitialize(this);
        }

        public override bool CopyFrom(AbstractMessageContentBase obj, bool deepclone)
        {
            if (null == obj)
            {
                // A null source returns false and leaves this object unchanged.
                return false;
            }
            // The return value is whatever the base copy reports; the field copies below do not
            // change it.
            bool result = base.CopyFrom(obj, deepclone);

            if (obj is BindContent)
            {
                BindContent content = obj as BindContent;

                // Slot goes through its setter, so a changed value raises a notification. The
                // strings are copied into this object's own children, so existing references to
                // them stay valid.
                this.Slot = content.Slot;
                this.mCarrierSN.CopyFrom(content.mCarrierSN, deepclone);
                this.mProductSN.CopyFrom(content.mProductSN, deepclone);
            }

            return result;
        }

        public override void CheckAndInitialize(object obj_parent)
        {
            base.CheckAndInitialize(obj_parent);
            // Base initialization runs first, then the children are ensured and parented.
            this.EnsureArrayObject();
        }

        protected override void NotifyPropertyChanged(object oldvalue, object newvalue, [CallerMemberName]string propertyName = "")
        {

            // The property name is compared ignoring case. When the format changes, both serial
            // fields take the parent's DataFmt before the base notification goes out, so listeners
            // see children already in the new format.
            if (0 == string.Compare(propertyName, "DataFmt", true))
            {
                if (null != mCarrierSN)
                {
                    mCarrierSN.DataFmt = DataFmt;
                }
                if (null != mProductSN)
                {
                    mProductSN.DataFmt = DataFmt;
                }
            }
            base.NotifyPropertyChanged(oldvalue, newvalue, propertyName);
        }

        #endregion


        public virtual int TryBinaryEncode(byte[] buffer, ref int offset, int length)
        {
            int datasize = this.ContentByteCount;
            // The whole payload must fit in length bytes; a short buffer throws before anything is
            // written.
            if (length < datasize)
            {
                throw new OutOfMemoryException("Buffer.length:" + length + " smaller than ContentByteCount:" + datasize);
            }
            // This order is the wire layout: slot word, carrier serial, product serial, each one
            // advancing the shared offset.
            this.WriteWord(buffer, ref offset, this.mSlot);
            this.mCarrierSN.TryBinaryEncode(buffer, ref offset, length);
            this.mProductSN.TryBinaryEncode(buffer, ref offset, length);
            // Returns the computed size, not a count measured from the offset.
            return datasize;
        }

        public virtual int TryBinaryDecode(byte[] buffer, ref int offset, int length)
        {
            int datasize = this.ContentByteCount;
            if (length < datasize)
            {
                throw new OutOfMemoryException("Buffer.length:" + length + " smaller than ContentByteCount:" + datasize);
            }
            // Must mirror the encode order exactly. Slot is set through the property, so a new
            // slot raises a notification.
            this.Slot = this.ReadWord(buffer, ref offset, length);
            this.mCarrierSN.TryBinaryDecode(buffer, ref offset, length);
            this.mProductSN.TryBinaryDecode(buffer, ref offset, length);
            return datasize;
        }

        public override string ToString()
        {
            // Slot, carrier serial and product serial, comma-separated.
            return string.Format("{0},{1},{2}",Slot, mCarrierSN.ToString(), mProductSN.ToString());
        }
    }
}
