/*
 * Carries a slot number and a serial-number string sub-content, and converts them to and from a
 * binary buffer laid out as the 16-bit slot followed by the serial number's bytes. The
 * StringMessageContent child is owned by this object. EnsureArrayObject recreates it when it is
 * null and attaches it to this parent; it runs from the constructor, from CheckAndInitialize and
 * on each read of ContentByteCount. CopyFrom copies into the existing child instead of sharing the
 * source's, and a DataFmt change is passed down to the child.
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
    /// <summary>
    /// 载具、料盘等解绑定 对象类
    /// </summary>
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    [JsonObject(MemberSerialization.OptOut)]
    [TypeConverter(typeof(MessageContentTypeConverter))]
    public class UnbindContent : AbstractMessageContentBase, IBinaryEncoder, IBinaryDecoder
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
                // Makes sure the child exists and is attached before it is measured, so every read
                // of the size also re-initializes the child.
                EnsureArrayObject();
                // Slot is a UInt16, so the size of its type is 2, and the total is the serial
                // number's bytes plus 2.
                return mSerialNumber.ContentByteCount + System.Runtime.InteropServices.Marshal.SizeOf(Slot.GetType());
            }
        }

        #region Properties

        /// <summary>
        /// Backing field; CopyFrom sets it directly, which skips the notification in the setter.
        /// </summary>
        private UInt16 mSlot;

        /// <summary>
        /// 载具或者料盘的穴位号，用于解绑定的二维码,  ushort 数据类型
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        [Category("Data")]
        [Description("载具或者料盘的穴位号， ushort 数据类型")]
        [DisplayName("StringResources.Language.Slot")]
        [OrderIndex(200)]
        public virtual UInt16 Slot
        {
            get { return mSlot; }
            set
            {
                // Only a different value is stored and reported, and the old value is passed along
                // to listeners.
                if (mSlot != value)
                {
                    var temp = mSlot;
                    mSlot = value;
                    NotifyPropertyChanged(temp, value);
                }
            }
        }

        /// <summary>
        /// Default child for the serial number; EnsureArrayObject rebuilds it under the same name
        /// if it is ever null.
        /// </summary>
        private StringMessageContent mSerialNumber = new StringMessageContent(
            "UnBind.FSN",
            "载具、料盘等的序列号",
            EnumCommunicateDataFormat.Default,
            20);
        /// <summary>
        /// Barcode String type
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
                // A null child is refused, so later size, text and binary calls can always
                // dereference it.
                if (value == null) throw new ArgumentNullException("object can't be null");
                mSerialNumber = value;

                // Attaches the assigned child to this object; swapping the child raises no change
                // notification.
                if (mSerialNumber != null) { mSerialNumber.CheckAndInitialize(this); }
            }
        }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="UnbindContent"/> class.
        /// </summary>
        public UnbindContent()
            : base()
        {
            // Attaches the child created by the field initializer to this instance.
            EnsureArrayObject();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UnbindContent"/> class.
        /// </summary>
        /// <param name="other">an <see cref="AbstractMessageContentBase"/> object.</param>
        public UnbindContent(AbstractMessageContentBase other)
            : this()
        {
            this.CopyFrom(other, true);
        }

        #endregion Constructors

        /// <inheritdoc />
        public override AbstractMessageContentBase Clone()
        {
            return new UnbindContent(this);
        }

        /// <summary>
        /// Ensures the array object.
        /// </summary>
        protected virtual void EnsureArrayObject()
        {
            // Field initializers do not run when DataContractSerializer builds an instance, so the
            // child can be null here.
            if (mSerialNumber == null)
            {
                mSerialNumber = new StringMessageContent(
                    "UnBind.FSN",
                    "载具、产品、料盘等的序列号",
                    EnumCommunicateDataFormat.Default,
                    20);
            }
            // Runs even for an existing child, re-attaching it to this parent.
            mSerialNumber.CheckAndInitialize(this);
        }

        /// <inheritdoc />
        public override string ToString()
        {
            // Slot 3 gives "3," followed by the serial number's own text.
            return $"{Slot},{mSerialNumber.ToString()}";
        }

        /// <inheritdoc />
        public override bool CopyFrom(AbstractMessageContentBase obj, bool deepclone)
        {
            if (obj == null) { return false; }
            if (obj is UnbindContent)
            {
                var other = obj as UnbindContent;
                // Slot is copied without a notification. The serial number is copied into this
                // object's own child, with deepclone passed on.
                this.mSlot = other.Slot;
                this.mSerialNumber.CopyFrom(other.mSerialNumber, deepclone);
            }

            return base.CopyFrom(obj, deepclone);
        }

        /// <inheritdoc/>
        public override void CheckAndInitialize(object obj_parent)
        {
            // Runs base initialization first, then ensures the child exists and is attached.
            base.CheckAndInitialize(obj_parent);
            EnsureArrayObject();
        }

        /// <inheritdoc/>
        protected override void NotifyPropertyChanged(object oldvalue, object newvalue, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            // Matches the property name ignoring case. Only a DataFmt change is copied into the
            // child, and this happens before base listeners run.
            if (string.Compare(propertyName, "DataFmt", true) == 0 && mSerialNumber != null) mSerialNumber.DataFmt = this.DataFmt;
            base.NotifyPropertyChanged(oldvalue, newvalue, propertyName);
        }

        #region Binary encode decode
        /// <inheritdoc cref="IBinaryEncoder"/>
        public virtual int TryBinaryEncode(byte[] buffer, ref int offset, int length)
        {
            var bytesMaxCount = this.ContentByteCount;
            // A length below the slot plus serial number size throws OutOfMemoryException before
            // anything is written.
            if (length < bytesMaxCount) throw new OutOfMemoryException($"Buffer.length:{length} smaller than ContentByteCount:{bytesMaxCount}");

            // The slot goes first as a word, then the serial number starts at the offset the word
            // write left. The decoder reads in the same order, and the child's returned count is
            // not used.
            this.WriteWord(buffer, ref offset, this.Slot);
            mSerialNumber.TryBinaryEncode(buffer, ref offset, length);
            return bytesMaxCount;
        }

        /// <inheritdoc cref="IBinaryDecoder"/>
        public virtual int TryBinaryDecode(byte[] buffer, ref int offset, int length)
        {
            var bytesMaxCount = this.ContentByteCount;
            if (length < bytesMaxCount) throw new OutOfMemoryException($"Buffer.length:{length} smaller than ContentByteCount:{bytesMaxCount}");

            // Set through the property, so a changed slot raises a notification.
            this.Slot = this.ReadWord(buffer, ref offset, length);
            mSerialNumber.TryBinaryDecode(buffer, ref offset, length);

            // Returns the size computed before decoding.
            return bytesMaxCount;
        }

        #endregion Binary encode decode
    }
}
