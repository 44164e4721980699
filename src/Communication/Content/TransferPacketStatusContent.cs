/*
 * Holds a single packet status and moves it to and from a byte buffer as either one byte or a
 * word, depending on ContentByteCount. The size defaults to the TYPE_INT16 size, and the designer
 * attributes limit it to the range from TYPE_INT8 to TYPE_INT16. Encoding and decoding check the
 * remaining length before touching the buffer, advance the shared offset, and report
 * ContentByteCount as the bytes used.
 */
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Model;
using Newtonsoft.Json;
using Zenteto.CommonModelLibrary.Users;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using DescriptionAttribute = System.ComponentModel.DescriptionAttribute;
using JsonIgnoreAttribute = Newtonsoft.Json.JsonIgnoreAttribute;
using ReadOnlyAttribute = Zenteto.CommonModelLibrary.Attr.ReadOnlyAttribute;
using XmlIgnoreAttribute = System.Xml.Serialization.XmlIgnoreAttribute;

namespace Zenteto.CommonModelLibrary.Communication.Content
{
    [Serializable]
    [DataContract()]
    [JsonObject(MemberSerialization.OptOut)]
    [TypeConverter(typeof(MessageContentTypeConverter))]
    [DefaultSize((int)DataSize.TYPE_INT16)]
    public class TransferPacketStatusContent : AbstractMessageContentBase, IBinaryEncoder, IBinaryDecoder
    {
        [DataMember]
        [Category("Design")]
        [Description("数据长度, 单位为字节")]
        [DisplayName("StringResources.Language.ContentByteCount")]
        [XmlAttribute]
        [JsonIgnore]
        [OrderIndex(110)]
        [IntRange(Min = (int)DataSize.TYPE_INT8, Max = (int)DataSize.TYPE_INT16)]
        [Attr.DesignOnly(true)]
        [Permission(UserRoleTypeEnum.Engineer)]
        public override int ContentByteCount
        {
            // Only redeclared to attach the size range and permission attributes; the storage
            // stays in the base class.
            get => base.ContentByteCount; set => base.ContentByteCount = value;
        }

        /// <summary>
        /// Backing field. The status constructor and CopyFrom write it directly, so neither raises
        /// a change notification.
        /// </summary>
        private EnumPacketStatus mValue;
        
        [DataMember]
        [Category("Data")]
        [Description("状态，数值参考附录中的 EnumPacketStatus ")]
        [DisplayName("StringResources.Language.StatusCode")]
        [XmlAttribute]
        [XmlIgnore()]
        [ReadOnly(true, true)]
        [DefaultSize((int)DataSize.TYPE_INT16)]
        [OrderIndex(1000)]
        public virtual EnumPacketStatus Value
        {
            get
            {
                return mValue;
            }
            // Setting the current value again is a no-op, so listeners only hear about real
            // changes.
            set
            {
                if (mValue == value)
                    return;

                var old = mValue;
                mValue = value;
                NotifyPropertyChanged(old, mValue);
            }
        }

        public TransferPacketStatusContent()
            : base()
        {
        }

        public TransferPacketStatusContent(EnumPacketStatus status)
            :base()
        {
            mValue = status;
        }

        public TransferPacketStatusContent(EnumCommunicateDataFormat data_format)
            :base(data_format)
        {
        }

        public TransferPacketStatusContent(AbstractMessageContentBase other)
            :base(other)
        {
        }

        public override AbstractMessageContentBase Clone()
        {
            return new TransferPacketStatusContent(this);
        }

        /// <summary>
        /// The status is copied only from another TransferPacketStatusContent; any other content
        /// type copies just the base properties. A null source returns false.
        /// </summary>
        public override bool CopyFrom(AbstractMessageContentBase other, bool deepclone)
        {
            if (other == null )
            {
                return false;
            }

            if (other is TransferPacketStatusContent)
            {
                mValue = (other as TransferPacketStatusContent).mValue;
            }

            return base.CopyFrom(other, deepclone);
        }

        public override string ToString()
        {
            return string.Format("{0}", Value);
        }

        #region BinaryDecoderBEncoder
        /// <summary>
        /// Checks the length before writing, so a short buffer throws and leaves both buffer and
        /// offset untouched. A one-byte size writes the status truncated to its low 8 bits. Every
        /// other size writes it as a word, with the status cast to ushort. The return value is
        /// ContentByteCount, not a measured offset difference.
        /// </summary>
        public virtual int TryBinaryEncode(byte[] buffer, ref int offset, int length)
        {
            var len = ContentByteCount;
            if (length < len)
            {
                throw new System.OutOfMemoryException("Buffer.length:" + length + " smaller than ContentByteCount:" + len);
            }
            if (len == (int)DataSize.TYPE_INT8)
                buffer[offset++] = ((byte)Value);
            else
                this.WriteWord(buffer, ref offset, (ushort)Value);
            return len;
        }
        /// <summary>
        /// Performs the same length check as encoding. It assigns through the Value setter, so
        /// decoding a status that differs from the current one raises a change notification. For
        /// the word case, the full remaining length is passed on to ReadWord.
        /// </summary>
        public virtual int TryBinaryDecode(byte[] buffer, ref int offset, int length)
        {
            int len = ContentByteCount;
            if (length < len)
            {
                throw new System.OutOfMemoryException("Buffer.length:" + length + " smaller than ContentByteCount:" + len);
            }
            if (len == (int)DataSize.TYPE_INT8)
                Value = (EnumPacketStatus)buffer[offset++];
            else
                Value = (EnumPacketStatus)this.ReadWord(buffer, ref offset, length);
            return len;
        }
        #endregion
    }
}
