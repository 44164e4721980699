/*
 * Models a custom test command message body that holds a 16-bit command and a 32-bit parameter,
 * and converts it to and from a byte buffer. Encoding writes Command and then Value through the
 * base class's WriteWord and WriteInt helpers, which advance the caller's offset. Decoding reads
 * the two values back in the same order, so the two methods must stay in step. ContentByteCount
 * fixes the expected size, and both directions check it against the given length before touching
 * the buffer. Cloning goes through the copy constructor, which calls CopyFrom.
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
    public class MacTesterCustomCommandContent : AbstractMessageContentBase, IBinaryEncoder, IBinaryDecoder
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
                // The size comes from the field types: 2 bytes for the ushort command plus 4 bytes
                // for the int parameter gives 6. Encode and decode check against this value and
                // return it.
                return
                    Marshal.SizeOf(typeof(System.UInt16))// ushort 测试命令 2byte
                    + Marshal.SizeOf(typeof(System.Int32)); // 4byte 测试参数 int
            }
        }

        /// <summary>
        /// 测试命令
        /// </summary>
        /// <seealso cref="System.UInt16"/>
        /// <remarks></remarks>
        /// <permission cref="System.Security.PermissionSet">Public Access</permission>
        [DataMember(), Category("Data"), Description("自定义测试命令， ushort 数据类型"), DisplayName("自定义测试命令")]
        [OrderIndex(200)]
        public virtual System.UInt16 Command
        {
            get;
            set;
        }

        /// <summary>
        /// 请求（命令）值
        /// </summary>
        /// <seealso cref="System.Int32"/>
        /// <remarks></remarks>
        /// <permission cref="System.Security.PermissionSet">Public Access</permission>
        [DataMember()]
        [Category("Data"), Description("测试参数， int 数据类型"), DisplayName("StringResources.Language.ContentValue")]
        [OrderIndex(201)]
        public virtual int Value
        {
            get;
            set;
        }

        public MacTesterCustomCommandContent()
        {           
        }
        public MacTesterCustomCommandContent(AbstractMessageContentBase other)
            : this()
        {
            // Copies into a freshly built instance with deep cloning, so Clone yields a separate
            // object with the same Command and Value.
            this.CopyFrom(other, true);
        }
        public override AbstractMessageContentBase Clone()
        {
            return new MacTesterCustomCommandContent(this);
        }

        public override bool CopyFrom(AbstractMessageContentBase obj, bool deepclone)
        {
            if (obj == null)
                return false;

            // The base copy runs for any content type, and its result is what the method returns.
            // Command and Value are copied only when the source is also this type, so another
            // content type still reports whatever the base reported.
            bool flag = base.CopyFrom(obj, deepclone);
            if (obj is MacTesterCustomCommandContent)
            {
                MacTesterCustomCommandContent tmpObj = obj as MacTesterCustomCommandContent;

                this.Command = tmpObj.Command;
                this.Value = tmpObj.Value;
            }

            return flag;
        }

        #region impl IBinaryEncoder
        #region Encode
        /// <remarks></remarks>
        /// <permission cref="System.Security.PermissionSet">Public Access</permission>
        public virtual int TryBinaryEncode(byte[] buffer, ref int offset, int length)
        {
            int lvActLeng = this.ContentByteCount;

            // Only the supplied length is compared with the 6 required bytes. For example, a
            // length of 4 throws before any byte is written, and offset is left unchanged.
            if (length < lvActLeng)
                throw new System.OutOfMemoryException(
                    "Buffer.length:" + length + " smaller than ContentByteCount:" + lvActLeng);

            this.WriteWord(buffer, ref offset, this.Command);
            this.WriteInt(buffer, ref offset, this.Value);

            // Returns the declared size; the caller gets the new position through the ref offset.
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

            // Fields are read in the order they are written, command first, so each decoded value
            // lands in the right property.
            this.Command = this.ReadWord(buffer, ref offset, length);
            this.Value = this.ReadInt(buffer, ref offset, length);

            return lvActLeng;
        }
        #endregion
        #endregion

        public override string ToString()
        {
            // Joins the two values with a comma; for example, command 3 and value -1 give "3,-1".
            return string.Format("{0},{1}", this.Command, this.Value);
        }
    }
}
