/*
 * Status-response message content made of two ints, StatusCode and ResultCode, with a fixed binary
 * size of two ints (8 bytes). TryBinaryEncode writes StatusCode then ResultCode through the base
 * WriteInt helper, and TryBinaryDecode reads them back in the same order; the two orders must stay
 * matched for a round trip. CopyFrom copies the base state and then both codes. ToString prints
 * both codes in hex.
 */
using Zenteto.CommonModelLibrary.Communication.Events;
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Utils;
using System;
using System.ComponentModel;
using Newtonsoft.Json;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Zenteto.CommonModelLibrary.Communication.Content.MacTester
{
    /// <summary>
    /// V2版本的状态响应
    /// </summary>
    [Serializable]
    [DataContract]
    [JsonObject(MemberSerialization.OptOut)]
    [TypeConverter(typeof(MessageContentTypeConverter))]
    public class MacTesterStatusResponseContentV2 : AbstractMessageContentBase, IBinaryEncoder, IBinaryDecoder
    {
        #region 基本属性
        /// <summary>
        /// 数据长度
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("数据长度, 单位为字节")]
        [DisplayName("StringResources.Language.ContentByteCount")]
        [Category("Design")]
        [System.Xml.Serialization.XmlAttribute]
        [Newtonsoft.Json.JsonIgnore]
        [OrderIndex(110)]
        [DefaultSize(0)]
        [Zenteto.CommonModelLibrary.Attr.ReadOnly(true)]
        [Zenteto.CommonModelLibrary.Attr.DesignOnly(true)]
        public override int ContentByteCount { get { return Marshal.SizeOf(typeof(int)) * 2; } }

        /// <summary>
        /// 状态编码
        /// </summary>
        [DataMember]
        [Category("Data")]
        [System.ComponentModel.Description("状态编码， int 数据类型, 可以用byte或者bit组合")]
        [DisplayName("StringResources.Language.StatusCode")]
        [OrderIndex(200)]
        public virtual int StatusCode
        {
            get;
            set;
        }

        /// <summary>
        /// 结果编码
        /// </summary>
        [DataMember]
        [Category("Data")]
        [System.ComponentModel.Description("结果编码， int 数据类型, 可以用byte或者bit组合")]
        [DisplayName("StringResources.Language.ResultCode")]
        [OrderIndex(201)]
        public virtual int ResultCode
        {
            get;
            set;
        }
        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public MacTesterStatusResponseContentV2() { }

        /// <summary>
        /// 构造函数
        /// </summary>
        public MacTesterStatusResponseContentV2(EnumCommunicateDataFormat data_format) : base(data_format) { }

        /// <summary>
        /// 构造函数
        /// </summary>
        public MacTesterStatusResponseContentV2(string name, string remark, EnumCommunicateDataFormat data_format) : base(name, remark, data_format, Marshal.SizeOf(typeof(ushort)))
        {
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public MacTesterStatusResponseContentV2(AbstractMessageContentBase other) : base(other)
        {
        }

        #endregion

        #region public methods
        /// <summary>
        /// 拷贝
        /// </summary>
        public override bool CopyFrom(AbstractMessageContentBase obj, bool deepclone)
        {
            // A null source copies nothing and returns false.
            if (obj == null) return false;

            // The base state is copied first. The two codes are copied only when the source is
            // this type or a subclass; any other content type copies only base state, and the
            // result is whatever the base copy reported.
            bool ret = base.CopyFrom(obj, deepclone);
            if (obj is MacTesterStatusResponseContentV2)
            {
                MacTesterStatusResponseContentV2 tmp = obj as MacTesterStatusResponseContentV2;
                ResultCode = tmp.ResultCode;
                StatusCode = tmp.StatusCode;
            }

            return ret;
        }

        /// <summary>
        /// 克隆
        /// </summary>
        public override AbstractMessageContentBase Clone()
        {
            // Builds the copy through the copy constructor, which hands this object to the base
            // constructor.
            return new MacTesterStatusResponseContentV2(this);
        }

        /// <summary>
        /// 编码
        /// </summary>
        public virtual int TryBinaryEncode(byte[] buffer, ref int offset, int length)
        {
            // Marshal.SizeOf(int) is 4, so fsize is 8. Only the length argument is compared: a
            // length of 7 throws before anything is written.
            int fsize = this.ContentByteCount;
            if (length < fsize)
                throw new OutOfMemoryException("Buffer.length:" + length + " smaller than ContentByteCount:" + fsize);

            // offset is passed by ref so the helper can advance it between the two writes;
            // StatusCode goes first.
            WriteInt(buffer, ref offset, this.StatusCode);
            WriteInt(buffer, ref offset, this.ResultCode);

            // Returns the fixed size of 8, not a count measured from how far offset moved.
            return fsize;
        }

        /// <summary>
        /// 解码
        /// </summary>
        public virtual int TryBinaryDecode(byte[] buffer, ref int offset, int length)
        {
            // The decode side uses the same 8-byte check as encoding, with the same exception for
            // a shorter length.
            int fsize = this.ContentByteCount;
            if (length < fsize)
                throw new OutOfMemoryException("Buffer.length:" + length + " smaller than ContentByteCount:" + fsize);

            // Reads in the same order the encoder writes, first StatusCode and then ResultCode.
            this.StatusCode = ReadInt(buffer, ref offset, length);
            this.ResultCode = ReadInt(buffer, ref offset, length);

            return fsize;
        }

        /// <summary>
        /// 打印
        /// </summary>
        public override string ToString()
        {
            // X04 pads to at least four hex digits: StatusCode 26 and ResultCode 1 give
            // "001A,0001". Larger values print more digits, and -1 prints as FFFFFFFF.
            return string.Format("{0:X04},{1:X04}", StatusCode, ResultCode);
        }
        #endregion

    }
}
