/*
 * Holds an array of process result codes and converts it to and from bytes, one byte per code. The
 * constructors need a positive even size and allocate the array to that length. EnsureArrayObject
 * and the ContentByteCount notification resize the array when the reported size changes, keeping
 * the leading entries. In WordSwap format each pair of codes is exchanged on the wire, which
 * relies on the even length. CopyFrom matches the source's length, and Clone goes through the copy
 * constructor using the source's name, remark, format and byte count.
 */
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Communication.Content.Common;
using Zenteto.CommonModelLibrary.Model;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Xml.Serialization;
using DescriptionAttribute = System.ComponentModel.DescriptionAttribute;
using ReadOnlyAttribute = Zenteto.CommonModelLibrary.Attr.ReadOnlyAttribute;
using XmlIgnoreAttribute = System.Xml.Serialization.XmlIgnoreAttribute;

namespace Zenteto.CommonModelLibrary.Communication.Content
{
    /// <summary>
    /// 多结果集 数据内容 ProcessResultCode Content, 保存多个 16 int 的数据
    /// </summary>
    [Serializable]
    [DataContract]
    [JsonObject(MemberSerialization.OptOut)]
    [TypeConverter(typeof(MessageContentTypeConverter))]
    public class MultiResultCodeContent : AbstractMessageContentBase, IBinaryEncoder, IBinaryDecoder
    {
        #region Properties

        /// <summary>
        /// One code per byte of content, so its length normally equals ContentByteCount.
        /// </summary>
        [Category("Data")]
        [DisplayName("StringResources.Language.ResultCode")]
        [Description("多个产品结果，数值参考附录中的 ProcessResultCode ")]
        [DataMember]
        [XmlIgnore]
        [ReadOnly(true, true)]
        [OrderIndex(200)]
        public ProcessResultCode[] Value { get; set; }

        #endregion

        #region ctor

        /// <summary>
        /// Default format with 8 codes.
        /// </summary>
        public MultiResultCodeContent() : this(EnumCommunicateDataFormat.Default) { }

        public MultiResultCodeContent(EnumCommunicateDataFormat data_format) : this(data_format, 8) { }

        public MultiResultCodeContent(EnumCommunicateDataFormat data_format, int data_size) :
            base(data_format, data_size)
        {
            // Sizes of zero or below are rejected.
            if (data_size <= 0)
            {
                throw new ArgumentOutOfRangeException("data_size:" + data_size + " must larger than 0");
            }
            // Odd sizes are rejected because WordSwap handles codes two at a time. For example, 7
            // throws and 8 is accepted.
            if ((data_size % 2) > 0)
            {
                throw new System.ArgumentException("数据长度:" + data_size + " 必须是偶数");
            }
            // Array length equals the byte size, so 8 bytes give 8 codes.
            Value = new ProcessResultCode[data_size];
        }

        public MultiResultCodeContent(string name, string remark, EnumCommunicateDataFormat data_format, int max_data_size) :
            base(name, remark, data_format, max_data_size)
        {
            if (max_data_size <= 0)
            {
                throw new ArgumentOutOfRangeException("data_size:" + max_data_size + " must larger than 0");
            }
            if ((max_data_size % 2) > 0)
            {
                throw new System.ArgumentException("数据长度:" + max_data_size + " 必须是偶数");
            }
            Value = new ProcessResultCode[max_data_size];
        }

        /// <summary>
        /// Sizes the new object from other's ContentByteCount, so a zero or odd count throws before
        /// the copy.
        /// </summary>
        public MultiResultCodeContent(AbstractMessageContentBase other)
            : this(other.Name, other.Remark, other.DataFmt, other.ContentByteCount)
        {
            CopyFrom(other, true);
        }

        #endregion
        #region override
        public override bool CopyFrom(AbstractMessageContentBase obj, bool deepclone)
        {
            if (null == obj)
            {
                return false;
            }

            // The result from the base copy is returned unchanged.
            bool result = base.CopyFrom(obj, deepclone);

            if (obj is MultiResultCodeContent)
            {
                MultiResultCodeContent content = obj as MultiResultCodeContent;

                // Reallocates only when the lengths differ, then copies every code from the
                // source.
                if ((null == Value) || (Value.Length != content.Value.Length))
                {
                    Value = new ProcessResultCode[content.Value.Length];
                }

                Array.Copy(content.Value, Value, content.Value.Length);
            }
            return result;
        }

        public override void CheckAndInitialize(object obj_parent)
        {
            base.CheckAndInitialize(obj_parent);

            // Allocates only when the array is missing or empty; a non-empty array of another
            // length is left as is.
            if ((null == Value) || (Value.Length == 0))
            {
                Value = new ProcessResultCode[ContentByteCount];
            }
        }

        protected virtual void EnsureArrayObject()
        {
            // Unlike CheckAndInitialize, this also corrects a length mismatch.
            if (null == Value)
            {
                Value = new ProcessResultCode[ContentByteCount];
            }
            else if (Value.Length != ContentByteCount)
            {
                // Resizes while keeping the prefix. With 8 codes and a size of 10, the first 8 are
                // copied and the last 2 stay zero; shrinking to 6 keeps the first 6.
                ProcessResultCode[] new_array = new ProcessResultCode[ContentByteCount];
                Array.Clear(new_array, 0, ContentByteCount);

                Array.Copy(Value, new_array, Math.Min(Value.Length, ContentByteCount));
                Value = new_array;
            }
        }

        public override string ToString()
        {
            // Each code's text, comma-joined.
            return string.Join(",", Value);
        }

        protected override void NotifyPropertyChanged(object oldvalue, object newvalue, [CallerMemberName]string propertyName = "")
        {
            base.NotifyPropertyChanged(oldvalue, newvalue, propertyName);
            // After the base notification, a change of ContentByteCount resizes the array by the
            // same prefix-keeping rule as EnsureArrayObject.
            if ((0 == string.Compare(propertyName, "ContentByteCount", true)) &&
                ((null == Value) || (Value.Length != ContentByteCount)))
            {
                ProcessResultCode[] new_array = new ProcessResultCode[ContentByteCount];
                Array.Clear(new_array, 0, ContentByteCount);
                if (null != Value)
                {
                    Array.Copy(Value, new_array, Math.Min(Value.Length, ContentByteCount));
                }
                Value = new_array;
            }
        }
        public override AbstractMessageContentBase Clone()
        {
            // The copy constructor makes a deep, separately owned copy.
            return new MultiResultCodeContent(this);
        }
        #endregion

        public virtual ProcessResultCode[] ToArray()
        {
            // The size is corrected first, so callers get an array that matches ContentByteCount.
            this.EnsureArrayObject();
            // LINQ ToArray returns a new array, so edits to it do not reach Value.
            return Value.ToArray();
        }

        public virtual int TryBinaryEncode(byte[] buffer, ref int offset, int length)
        {
            int datasize = this.ContentByteCount;
            // Throws before writing when length is below the content size.
            if (length < datasize)
            {
                throw new OutOfMemoryException("Buffer.length:" + length + " smaller than ContentByteCount:" + datasize);
            }

            // With a missing or empty array, ContentByteCount zero bytes are written at offset
            // instead.
            if ((this.Value == null) || (this.Value.Length == 0))
            {
                Array.Clear(buffer, offset, this.ContentByteCount);
                return this.ContentByteCount;
            }

            if (this.DataFmt == EnumCommunicateDataFormat.WordSwap)
            {
                // Steps two codes at a time and writes the second one first, so codes 1,2,3,4 go
                // out as bytes 2,1,4,3.
                for (int i = 0; i < this.Value.Length; i++, i++)
                {
                    // Casting to UInt16 and then to byte keeps only the low 8 bits of each code.
                    buffer[offset++] = (byte)((UInt16)this.Value[i + 1]);
                    buffer[offset++] = (byte)((UInt16)this.Value[i]);
                }
            }
            else
            {
                for (int i = 0; i < this.Value.Length; i++)
                {
                    // The default format writes the codes in array order, one byte each.
                    buffer[offset++] = (byte)(UInt16)this.Value[i];
                }
            }

            // Returns the array length, which is the number of bytes written in either branch.
            return this.Value.Length;
        }

        public virtual int TryBinaryDecode(byte[] buffer, ref int offset, int length)
        {
            int datasize = this.ContentByteCount;
            if (length < datasize)
            {
                throw new OutOfMemoryException("Buffer.length:" + length + " smaller than ContentByteCount:" + datasize);
            }

            // Nothing is read when there is no array; the content size is returned.
            if ((this.Value == null) || (this.Value.Length == 0))
            {
                return this.ContentByteCount;
            }

            if (this.DataFmt == EnumCommunicateDataFormat.WordSwap)
            {
                // Reverses the WordSwap pairing, so bytes 2,1,4,3 give codes 1,2,3,4.
                for (int i = 0; i < this.Value.Length; i++, i++)
                {
                    Value[i + 1] = (ProcessResultCode)buffer[offset++];
                    Value[i] = (ProcessResultCode)buffer[offset++];
                }
            }
            else
            {
                for (int i = 0; i < this.Value.Length; i++)
                {
                    // Each byte becomes one code, in order.
                    Value[i] = (ProcessResultCode)buffer[offset++];
                }
            }

            return this.Value.Length;
        }
    }
}
