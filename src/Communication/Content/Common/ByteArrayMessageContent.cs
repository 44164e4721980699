/*
 * Holds a fixed-size block of bytes for a protocol message and moves it between its Value array
 * and a caller's buffer. The intended size is ContentByteCount from the base class, and the
 * constructors require it to be positive and even. Value is resized to that size in three cases:
 * when a ContentByteCount change is notified, when CheckAndInitialize finds the array empty, and
 * before ToArray. TryBinaryEncode and TryBinaryDecode each copy up to ContentByteCount bytes at
 * offset, swapping the two bytes of each word when DataFmt has SwapOrder. Both then advance offset
 * by the full ContentByteCount. Clone and the copy constructor go through CopyFrom, which copies
 * base state before the bytes.
 */
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Model;
using Newtonsoft.Json;
using Zenteto.Logging;
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using DescriptionAttribute = System.ComponentModel.DescriptionAttribute;
using XmlIgnoreAttribute = System.Xml.Serialization.XmlIgnoreAttribute;

namespace Zenteto.CommonModelLibrary.Communication.Content.Common
{
    /// <summary>
    /// 通用，字节数组类型的，协议数据内容
    /// </summary>
    [Serializable, DataContract, JsonObject(MemberSerialization.OptOut), TypeConverter(typeof(MessageContentTypeConverter))]
    [DefaultSize(20)]
    public class ByteArrayMessageContent : AbstractMessageContentBase, IBinaryEncoder, IBinaryDecoder
    {
        /// <summary>
        /// 构造函数(默认20个byte)
        /// </summary>
        public ByteArrayMessageContent() : this(EnumCommunicateDataFormat.Default, 20)
        {
        }

        /// <summary>数据区，默认 20 字节(10个word)</summary>
        [DataMember, Category("Data"), Description("字节数组，默认byte[20]"), DisplayName("StringResources.Language.ContentValue"), XmlIgnore, Attr.ReadOnly(true, true), OrderIndex(200)]
        public byte[] Value { get; set; } = new byte[20];

        /// <summary>根据数据大小创建对象</summary>
        /// <param name="data_size">数据区大小</param>
        public ByteArrayMessageContent(EnumCommunicateDataFormat data_format, int data_size) : base(data_format, data_size)
        {
            // Rejects zero or negative sizes first. An odd size such as 21 passes this test but
            // fails the next one, so only sizes like 2, 4 or 20 reach the allocation.
            if (data_size <= 0)
            {
                throw new ArgumentOutOfRangeException("data_size:" + data_size + " must larger than 0");
            }
            else if ((data_size % 2) > 0)
            {
                throw new ArgumentException("数据长度:" + data_size + " 必须是偶数");
            }
            // Replaces the 20-byte initial array, so Value starts as exactly data_size zero bytes.
            this.Value = new byte[data_size];
        }
        /// <summary>根据指定参数构造对象</summary>
        public ByteArrayMessageContent(string name, string remark, EnumCommunicateDataFormat data_format, int max_data_size) : base(name, remark, data_format, max_data_size)
        {
            // Applies the same positive and even checks as the format-and-size constructor, here
            // to max_data_size.
            if (max_data_size <= 0)
            {
                throw new ArgumentOutOfRangeException("max_data_size:" + max_data_size + " must larger than 0");
            }
            else if ((max_data_size % 2) > 0)
            {
                throw new ArgumentException("数据长度:" + max_data_size + " 必须是偶数");
            }
            this.Value = new byte[max_data_size];
        }
        /// <summary></summary>
        public ByteArrayMessageContent(AbstractMessageContentBase other) : this(other.Name, other.Remark, other.DataFmt, other.ContentByteCount)
        {
            // The chained constructor supplies name, remark, format and size. CopyFrom then copies
            // base state, and the bytes as well when other is also a ByteArrayMessageContent.
            this.CopyFrom(other, true);
        }

        /// <summary>拷贝赋值函数</summary>
        /// <param name="obj"></param>
        public override bool CopyFrom(AbstractMessageContentBase obj, bool deepclone)
        {
            if (null == obj)
            {
                return false;
            }
            // Base state is copied first. The returned flag comes only from this base call, so a
            // change in the bytes alone does not make it true.
            bool bChanged = base.CopyFrom(obj, deepclone);
            if (obj is ByteArrayMessageContent)
            {
                ByteArrayMessageContent bamc = obj as ByteArrayMessageContent;
                // Reallocates only when the lengths differ. An equal-length array is overwritten
                // in place, and this instance never shares the source's array.
                if (this.Value == null || this.Value.Length != bamc.Value.Length)
                {
                    this.Value = new byte[bamc.Value.Length];
                }
                Array.Copy(bamc.Value, this.Value, bamc.Value.Length);
            }
            return bChanged;
        }

        /// <summary>
        /// 检测并补定初始化对象
        /// </summary>
        /// <param name="obj_parent">父对象</param>
        public override void CheckAndInitialize(object obj_parent)
        {
            base.CheckAndInitialize(obj_parent);

            // Only a missing or empty array is replaced here. A non-empty array of the wrong
            // length is left for EnsureArrayObject to resize.
            if (null == this.Value || this.Value.Length == 0)
            {
                this.Value = new byte[this.ContentByteCount];
            }
        }

        /// <summary>
        /// 通过修改Value字节数组大小符合标准的
        /// </summary>
        protected virtual void EnsureArrayObject()
        {
            if (null == this.Value)
            {
                this.Value = new byte[this.ContentByteCount];
            }
            else
            {
                // Resizes while keeping the leading bytes. With Value of length 4 and
                // ContentByteCount 6, the four bytes are kept and two zeros follow; with
                // ContentByteCount 2, only the first two remain.
                if (this.Value.Length != this.ContentByteCount)
                {
                    byte[] bTemp = new byte[this.ContentByteCount];
                    Array.Clear(bTemp, 0, this.ContentByteCount);
                    if (this.Value != null)
                    {
                        Array.Copy(this.Value, bTemp, Math.Min(this.Value.Length, this.ContentByteCount));
                    }
                    this.Value = bTemp;
                }
            }
        }

        /// <summary></summary>
        /// <param name="oldvalue"></param>
        /// <param name="newvalue"></param>
        /// <param name="propertyName"></param>
        protected override void NotifyPropertyChanged(object oldvalue, object newvalue, [CallerMemberName] string propertyName = "")
        {
            base.NotifyPropertyChanged(oldvalue, newvalue, propertyName);

            // Matches the property name case-insensitively. Only a ContentByteCount change
            // triggers a resize, using the same keep-the-prefix, zero-pad rule as
            // EnsureArrayObject.
            if (string.Compare(propertyName, nameof(this.ContentByteCount), true) == 0)
            {
                if (this.Value == null || this.Value.Length != this.ContentByteCount)
                {
                    byte[] bTemp = new byte[this.ContentByteCount];
                    Array.Clear(bTemp, 0, this.ContentByteCount);
                    if (this.Value != null)
                    {
                        Array.Copy(this.Value, bTemp, Math.Min(this.Value.Length, this.ContentByteCount));
                    }
                    this.Value = bTemp;
                }
            }
        }

        /// <summary></summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Writes the bytes in decimal, separated by commas; for example, {1, 255} gives
            // "1,255".
            return string.Join<byte>(",", this.Value);
        }
        /// <summary>实现克隆接口 需要自己编程实现</summary>
        /// <returns></returns>
        public override AbstractMessageContentBase Clone()
        {
            return new ByteArrayMessageContent(this);
        }
        /// <summary>转换为数组 需要自己编程实现</summary>
        public virtual byte[] ToArray()
        {
            // Resizing first ensures the result has exactly ContentByteCount bytes. LINQ ToArray
            // returns a new array, so callers cannot alter Value through it.
            this.EnsureArrayObject();
            return this.Value.ToArray();
        }

        /// <summary></summary>
        /// <param name="buffer"></param>
        /// <param name="offset"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public virtual int TryBinaryEncode(byte[] buffer, ref int offset, int length)
        {
            int content_size = this.ContentByteCount;

            //数据长度校验
            if (length < content_size)
            {
                // The caller must pass a length of at least ContentByteCount; otherwise nothing is
                // written and offset is unchanged.
                throw new OutOfMemoryException("Buffer.length:" + length + " smaller than ContentByteCount:" + content_size);
            }
            if (null == this.Value || this.Value.Length == 0)
            {
                // Zeroes the target region before throwing, so those buffer bytes are not left
                // holding earlier data.
                Array.Clear(buffer, offset, content_size);
                throw new ArgumentNullException(nameof(this.Value));
            }

            // Zeroing first means a Value shorter than ContentByteCount leaves zeros at the tail.
            // For example, ContentByteCount 4 with Value {1,2} writes 1,2,0,0.
            Array.Clear(buffer, offset, content_size);

            //拷贝数组
            int bagsize = Math.Min(content_size, this.Value.Length);
            if ((this.DataFmt & EnumCommunicateDataFormat.SwapOrder) == EnumCommunicateDataFormat.SwapOrder)
            {
                // Swaps each byte pair. Value {0x12,0x34,0x56,0x78} is written to the buffer as 34
                // 12 78 56.
                int iWordCount = bagsize / 2;
                for (int w = 0; w < iWordCount; w++)
                {
                    int windex = w * 2;
                    buffer[offset + windex] = this.Value[windex + 1];
                    buffer[offset + windex + 1] = this.Value[windex];
                }
                if ((bagsize % 2) > 0 && this.Value.Length > bagsize)
                {
                    buffer[offset + bagsize - 1] = this.Value[bagsize];
                }
            }
            else
            {
                Array.Copy(this.Value, 0, buffer, offset, bagsize);
            }
            // Offset moves by ContentByteCount rather than by the number of bytes copied, so the
            // next field starts after the whole region. The return value is the same count.
            offset += content_size;

            //返回读取的字节数
            return content_size;
        }
        /// <summary>二进制解析</summary>
        public virtual int TryBinaryDecode(byte[] buffer, ref int offset, int length)
        {
            int content_size = this.ContentByteCount;
            //数据长度校验
            if (length < content_size)
            {
                throw new OutOfMemoryException("Buffer.length:" + length + " smaller than ContentByteCount:" + content_size);
            }
            if (null == this.Value || this.Value.Length == 0)
            {
                // Throws when there is no array to fill, before reading anything from the buffer
                // or moving offset.
                throw new ArgumentNullException(nameof(this.Value));
            }
            //拷贝数组
            int bagsize = Math.Min(content_size, this.Value.Length);
            if ((this.DataFmt & EnumCommunicateDataFormat.SwapOrder) == EnumCommunicateDataFormat.SwapOrder)
            {
                // Reverses the encode swap: buffer bytes 34 12 become Value {0x12,0x34}.
                int iWordCount = bagsize / 2;
                for (int w = 0; w < iWordCount; w++)
                {
                    int windex = w * 2;
                    this.Value[windex] = buffer[offset + windex + 1];
                    this.Value[windex + 1] = buffer[offset + windex];
                }
                if ((bagsize % 2) > 0 && buffer.Length > (offset + bagsize))
                {
                    this.Value[bagsize - 1] = buffer[offset + bagsize];
                }
            }
            else
            {
                // Overwrites only bagsize bytes. If Value is longer than ContentByteCount, its
                // later bytes keep their previous contents.
                Array.Copy(buffer, offset, this.Value, 0, bagsize);
            }
            // Advances by the full ContentByteCount, as encode does, so encode and decode step
            // through a buffer in the same way.
            offset += content_size;
            return content_size;
        }
    }
}
