/*
 * Models a test start request body: four 16-bit header fields followed by a nested string content
 * that holds a serial number, with conversion to and from a byte buffer. This object owns the
 * nested StringMessageContent. EnsureArrayObject creates it when it is missing and initializes it
 * with this object as parent; this runs from the constructor, from CheckAndInitialize and on every
 * ContentByteCount read. Encoding writes Slot, TestStage, SnType and Timeout, then lets the nested
 * content write itself at the advanced offset, and decoding reads in the same order. A change to
 * DataFmt is passed down so that both objects use one data format.
 */
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Communication.Content.Common;
using Zenteto.CommonModelLibrary.Model;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using DescriptionAttribute = System.ComponentModel.DescriptionAttribute;
using JsonIgnoreAttribute = Newtonsoft.Json.JsonIgnoreAttribute;

namespace Zenteto.CommonModelLibrary.Communication.Content.MacTester
{
    /// <summary>
    /// 支持 XML 序列化/反序列化
    /// 支持对象的二进制编码/解码, 即支持对象的序列化/反序列化到二进制数组, 或者从二进制数组反序列化得到对象
    /// </summary>
    [Serializable]
    [DataContract]
    [JsonObject(MemberSerialization.OptOut)]
    [TypeConverter(typeof(MessageContentTypeConverter))]
    public class MacTesterStartContentV2 : AbstractMessageContentBase, IBinaryEncoder, IBinaryDecoder
    {
        /// <remarks></remarks>
        /// <permission cref="System.Security.PermissionSet">Public Access</permission>
        [DataMember()]
        [Category("Design"), Description("数据长度, 单位为字节"), DisplayName("StringResources.Language.ContentByteCount")]
        [System.ComponentModel.DesignOnly(true)]
        [OrderIndex(110), DefaultSize(0), Attr.ReadOnly(true, true)]
        [XmlAttribute, JsonIgnore]
        public override int ContentByteCount
        {
            get
            {
                EnsureArrayObject();
                // The size depends on the nested content: its own byte count plus four ushort
                // fields at 2 bytes each. The total is 8 bytes more than whatever the serial
                // number content reports.
                return mSerialNumber.ContentByteCount
                    + Marshal.SizeOf(typeof(System.UInt16)) * 4;
            }
        }

        /// <summary>
        /// 穴位号
        /// </summary>
        /// <seealso cref="System.UInt16"/>
        /// <remarks></remarks>
        /// <permission cref="System.Security.PermissionSet">Public Access</permission>
        [DataMember(), Category("Data"), Description("载具或者料盘的穴位号， ushort 数据类型"), DisplayName("StringResources.Language.Slot")]
        [OrderIndex(200)]
        public virtual System.UInt16 Slot
        {
            get;
            set;
        }

        /// <summary>
        /// 测试阶段
        /// </summary>
        /// <seealso cref="System.UInt16"/>
        /// <remarks></remarks>
        /// <permission cref="System.Security.PermissionSet">Public Access</permission>
        [DataMember(), Category("Data"), Description("测试阶段， ushort 数据类型"), DisplayName("测试阶段")]
        [OrderIndex(201)]
        public virtual System.UInt16 TestStage
        {
            get;
            set;
        }

        /// <summary>
        /// 二维码类型
        /// </summary>
        /// <seealso cref="System.UInt16"/>
        /// <remarks></remarks>
        /// <permission cref="System.Security.PermissionSet">Public Access</permission>
        [DataMember(), Category("Data"), Description("二维码类型， 0:产品码，1:载具码"), DisplayName("二维码类型")]
        [OrderIndex(202)]
        public virtual System.UInt16 SnType
        {
            get;
            set;
        }

        /// <summary>
        /// 超时
        /// </summary>
        /// <seealso cref="System.UInt16"/>
        /// <remarks></remarks>
        /// <permission cref="System.Security.PermissionSet">Public Access</permission>
        [DataMember(), Category("Data"), Description("超时时间，单位为秒"), DisplayName("StringResources.Language.Timeout")]
        [OrderIndex(205)]
        public virtual System.UInt16 Timeout
        {
            get;
            set;
        }

        [DataMember()]
        [Category("Data"), Description("二维码"), DisplayName("StringResources.Language.SerialNumber")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [OrderIndex(210)]
        [Attr.ReadOnly(true, false)]
        public virtual StringMessageContent SerialNumber
        {
            get
            {
                return this.mSerialNumber;
            }
            set
            {
                // Null is refused because encoding, copying, sizing and ToString all use the
                // nested content without checking it for null.
                if (value == null)
                    throw new ArgumentNullException("object can't be null");

                mSerialNumber = value;

                if (mSerialNumber != null)
                    mSerialNumber.CheckAndInitialize(this);
            }
        }
        /// <summary>
        /// This default nested content is named SN. The constructor's EnsureArrayObject call then
        /// initializes it with this object as parent.
        /// </summary>
        private StringMessageContent mSerialNumber = new StringMessageContent("SN", "二维码", EnumCommunicateDataFormat.Default, 32);

        public MacTesterStartContentV2()
        {
            EnsureArrayObject();
        }
        public MacTesterStartContentV2(AbstractMessageContentBase other)
            : this()
        {
            this.CopyFrom(other, true);
        }
        public override AbstractMessageContentBase Clone()
        {
            return new MacTesterStartContentV2(this);
        }

        /// <summary>
        /// Creates a new default serial number content only when the field is null, but calls
        /// CheckAndInitialize on every run. Because ContentByteCount calls this method, each size
        /// query initializes the nested object against this parent again.
        /// </summary>
        protected virtual void EnsureArrayObject()
        {
            if (this.mSerialNumber == null)
                this.mSerialNumber = new StringMessageContent("SN", "二维码", EnumCommunicateDataFormat.Default, 32);

            this.mSerialNumber.CheckAndInitialize(this);
        }
        public override bool CopyFrom(AbstractMessageContentBase obj, bool deepclone)
        {
            if (obj == null)
                return false;

            bool flag = base.CopyFrom(obj, deepclone);
            if (obj is MacTesterStartContentV2)
            {
                MacTesterStartContentV2 tmpObj = obj as MacTesterStartContentV2;

                this.Slot = tmpObj.Slot;
                this.TestStage = tmpObj.TestStage;
                this.SnType = tmpObj.SnType;
                this.Timeout = tmpObj.Timeout;
                // The serial number is copied into the existing nested object instead of taking
                // over the source's reference, so the two objects do not share one nested instance
                // and this object's parent link stays in place.
                this.mSerialNumber.CopyFrom(tmpObj.mSerialNumber, deepclone);
            }

            return flag;
        }

        ///<summary>
        /// 使用初始值检查并初始化
        ///</summary>
        ///<param name="obj_parent">所属父对象</param>
        public override void CheckAndInitialize(object obj_parent)
        {
            // Base initialization runs first; then the nested content is ensured and initialized
            // against this object.
            base.CheckAndInitialize(obj_parent);
            EnsureArrayObject();
        }

        /// <summary>
        /// feedback that an object property has been changed.
        /// </summary>
        /// <param name="oldvalue">old value</param>
        /// <param name="newvalue">new value</param>
        /// <param name="propertyName">PropertyName, usually doesn't need to assign, because of CallerMemberName</param>
        /// <remarks></remarks>
        /// <permission cref="System.Security.PermissionSet">Public Access</permission>
        protected override void NotifyPropertyChanged(object oldvalue, object newvalue
            , [CallerMemberName] string propertyName = "")
        {
            // A case-insensitive match on DataFmt copies the new format to the nested serial
            // number content before the change is forwarded to the base notification, keeping the
            // header and the serial number on one format.
            if (String.Compare(propertyName, "DataFmt", true) == 0 && mSerialNumber != null)
                mSerialNumber.DataFmt = this.DataFmt;

            base.NotifyPropertyChanged(oldvalue, newvalue, propertyName);
        }

        #region impl IBinaryEncoder
        #region Encode
        /// <remarks></remarks>
        /// <permission cref="System.Security.PermissionSet">Public Access</permission>
        public virtual int TryBinaryEncode(byte[] buffer, ref int offset, int length)
        {
            int lvActLeng = this.ContentByteCount;

            // Only the supplied length is compared with the whole size, header plus serial number,
            // so a buffer that is too short throws before the four words are written.
            if (length < lvActLeng)
                throw new System.OutOfMemoryException(
                    "Buffer.length:" + length + " smaller than ContentByteCount:" + lvActLeng);

            this.WriteWord(buffer, ref offset, this.Slot);
            this.WriteWord(buffer, ref offset, this.TestStage);
            this.WriteWord(buffer, ref offset, this.SnType);
            this.WriteWord(buffer, ref offset, this.Timeout);
            // The nested content writes right after the 8 header bytes, at the offset the
            // WriteWord calls have already advanced. The same length is passed on. Its return
            // value is not used, because the total comes from ContentByteCount.
            mSerialNumber.TryBinaryEncode(buffer, ref offset, length);

            return lvActLeng;
        }

        #endregion

        #region Decode

        /// <remarks></remarks>
        /// <permission cref="System.Security.PermissionSet">Public Access</permission>
        public virtual int TryBinaryDecode(byte[] buffer, ref int offset, int length)
        {
            int lvActLeng = this.ContentByteCount;

            if (length < lvActLeng)
                throw new System.OutOfMemoryException(
                    "Buffer.length:" + length + " smaller than ContentByteCount:" + lvActLeng);

            this.Slot = this.ReadWord(buffer, ref offset, length);
            this.TestStage = this.ReadWord(buffer, ref offset, length);
            this.SnType = this.ReadWord(buffer, ref offset, length);
            this.Timeout = this.ReadWord(buffer, ref offset, length);
            // Reads the serial number after the four header words, matching the encode layout. A
            // change to the field order on one side must also be made on the other.
            mSerialNumber.TryBinaryDecode(buffer, ref offset, length);

            return lvActLeng;
        }
        #endregion
        #endregion

        public override string ToString()
        {
            // Joins the four header values and the serial number's own string form with commas.
            // For example, slot 1, stage 0, type 0 and timeout 30 give "1,0,0,30," followed by
            // that text.
            return string.Format("{0},{1},{2},{3},{4}", this.Slot, this.TestStage, this.SnType, this.Timeout, mSerialNumber.ToString());
        }
    }
}
