/*
 * Models a slot response message body that carries a 16-bit slot number and a 16-bit result code,
 * and converts it to and from a byte buffer. Encoding writes Slot and then ResultCode through the
 * base class's WriteWord helper, which advances the caller's offset. Decoding reads the same two
 * words back in that order. The fixed 4-byte ContentByteCount is checked against the given length
 * before either direction touches the buffer. The base class copies the shared state, and the
 * CopyFrom override here adds the two fields when the source is a slot response.
 */
using Zenteto.CommonModelLibrary.Attr;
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
    public class MacTesterSlotResponseContent : AbstractMessageContentBase, IBinaryEncoder, IBinaryDecoder
    {
        /// <remarks></remarks>
        /// <permission cref="System.Security.PermissionSet">Public Access</permission>
        [DataMember()]
        [Category("Design"), Description("数据长度, 单位为字节"), DisplayName("StringResources.Language.ContentByteCount")]
        [Attr.DesignOnly(true)]
        [OrderIndex(110), DefaultSize(0), Attr.ReadOnly(true, true)]
        [XmlAttribute, JsonIgnore]
        public override int ContentByteCount
        {
            // Two ushort fields at 2 bytes each give 4 bytes. Encode and decode require at least
            // this length and return it as their result.
            get { return Marshal.SizeOf(typeof(System.UInt16)) * 2; }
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
        /// 结果编码
        /// </summary>
        /// <seealso cref="System.UInt16"/>
        /// <remarks></remarks>
        /// <permission cref="System.Security.PermissionSet">Public Access</permission>
        [DataMember(), Category("Data"), Description("结果编码， ushort 数据类型"), DisplayName("StringResources.Language.ResultCode")]
        [OrderIndex(201)]
        public virtual System.UInt16 ResultCode
        {
            get;
            set;
        }

        /// <summary>
        /// Slot and ResultCode stay at zero until they are assigned, copied or decoded.
        /// </summary>
        public MacTesterSlotResponseContent()
        {
        }

        /// <remarks></remarks>
        /// <permission cref="System.Security.PermissionSet">Public Access</permission>
        public MacTesterSlotResponseContent(EnumCommunicateDataFormat data_format)
            : base(data_format)
        {
        }

        /// <remarks></remarks>
        /// <permission cref="System.Security.PermissionSet">Public Access</permission>
        public MacTesterSlotResponseContent(string name, string remark, EnumCommunicateDataFormat data_format)
            : base(name, remark, data_format, Marshal.SizeOf(typeof(System.UInt16)))
        {
        }

        /// <summary>
        /// 拷贝构造函数, 深度复制
        /// </summary>
        /// <param name="other">另一个实例对象。默认值: null</param>
        public MacTesterSlotResponseContent(AbstractMessageContentBase other)
            : base(other)
        {
        }

        public override bool CopyFrom(AbstractMessageContentBase obj, bool deepclone)
        {
            if (obj == null)
                return false;

            // The base part is copied whatever the source type, and its outcome is what gets
            // returned. Slot and ResultCode are copied only when the source is also a slot
            // response; otherwise they keep their current values.
            bool flag = base.CopyFrom(obj, deepclone);
            if (obj is MacTesterSlotResponseContent)
            {
                MacTesterSlotResponseContent tmpObj = obj as MacTesterSlotResponseContent;

                this.ResultCode = tmpObj.ResultCode;
                this.Slot = tmpObj.Slot;
            }

            return flag;
        }

        public override AbstractMessageContentBase Clone()
        {
            // Builds the copy through the constructor that takes another content object, which
            // passes it straight to the base class constructor.
            return new MacTesterSlotResponseContent(this);
        }

        #region impl IBinaryEncoder
        #region Encode
        /// <remarks></remarks>
        /// <permission cref="System.Security.PermissionSet">Public Access</permission>
        public virtual int TryBinaryEncode(byte[] buffer, ref int offset, int length)
        {
            int lvActLeng = this.ContentByteCount;

            // Only the supplied length is compared with the 4 required bytes, so a length of 3
            // throws before anything is written and offset stays where it was.
            if (length < lvActLeng)
                throw new System.OutOfMemoryException(
                    "Buffer.length:" + length + " smaller than ContentByteCount:" + lvActLeng);

            this.WriteWord(buffer, ref offset, this.Slot);
            this.WriteWord(buffer, ref offset, this.ResultCode);

            // Reports the fixed size; the caller reads the advanced position from offset.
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

            // The read order mirrors the encode order, Slot before ResultCode. Changing the order
            // on only one side would swap the two values.
            this.Slot = this.ReadWord(buffer, ref offset, length);
            this.ResultCode = this.ReadWord(buffer, ref offset, length);

            return lvActLeng;
        }
        #endregion
        #endregion

        public override string ToString()
        {
            // Formats the slot and the result code separated by a comma; for example, slot 2 with
            // code 0 gives "2,0".
            return string.Format("{0},{1}", this.Slot, this.ResultCode);
        }
    }
}
