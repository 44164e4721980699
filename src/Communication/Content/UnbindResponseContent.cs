/*
 * Represents the body of a reply to an unbind request: a 16-bit result code followed by a serial
 * number held in a nested StringMessageContent. Binary encoding writes the result code as one word
 * and then hands the same buffer and shared offset to the serial number's encoder; decoding reads
 * the two parts in the same order. The body size is the serial number's size plus two bytes for
 * the word. EnsureArrayObject keeps the nested serial number present and attached to this instance
 * as its parent; the constructor, CheckAndInitialize and ContentByteCount all call it. Changes to
 * DataFmt are passed on to the serial number through NotifyPropertyChanged.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Zenteto.CommonModelLibrary.Communication.Content;
using Zenteto.CommonModelLibrary.Communication.Content.Common;
using Zenteto.CommonModelLibrary.Model;

namespace Zenteto.CommonModelLibrary.Communication.Content
{
    /// <summary>
    /// 解绑请求的响应包体, 包含处理结果与序列号.
    /// </summary>
    [Serializable]
    [DataContract]
    [JsonObject(MemberSerialization.OptOut)]
    [TypeConverter(typeof(MessageContentTypeConverter))]
    public class UnbindResponseContent : AbstractMessageContentBase, IBinaryEncoder, IBinaryDecoder
    {
        #region 属性

        /// <summary>
        /// 处理结果, 操作成功 or 失败
        /// </summary>
        [DataMember]
        [System.ComponentModel.Category("Data")]
        [DisplayName("StringResources.Language.ResultCode")]
        [Description("数值参考附录中的 ProcessResultCode ")]
        [Attr.OrderIndex(200)]
        [Attr.DefaultSize(2)]
        public virtual ProcessResultCode ResultCode
        {
            get
            {
                return mResultCode;
            }
            set
            {
                // A change notification is raised only when the value really differs, so assigning
                // the current code again does nothing.
                if (mResultCode != value)
                {
                    ProcessResultCode oldvalue = mResultCode;
                    mResultCode = value;

                    NotifyPropertyChanged(oldvalue, value);
                }
            }
        }

        /// <summary>
        /// 序列号. 包体数据内为字符串序列化结果, 不含字符串长度指示信息.
        /// </summary>
        [DataMember]
        [System.ComponentModel.Category("Data")]
        [DisplayName("StringResources.Language.SerialNumber")]
        [Description("载具、产品、料盘等的序列号")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Attr.OrderIndex(202)]
        [Attr.ReadOnly(true, false)]
        public virtual StringMessageContent SerialNumber
        {
            get
            {
                return mSerialNumber;
            }
            set
            {
                // A null serial number is rejected before the field is touched; an accepted object
                // is attached to this instance as its parent.
                if (null == value)
                    throw new ArgumentNullException("object can't be null");

                mSerialNumber = value;
                mSerialNumber?.CheckAndInitialize(this);
            }
        }

        #region Implementation of the [AbstractMessageContentBase]

        [DataMember]
        [System.ComponentModel.Category("Design")]
        [DisplayName("StringResources.Language.ContentByteCount")]
        [Description("数据长度, 单位为字节")]
        [Attr.OrderIndex(110)]
        [Attr.DefaultSize(0)]
        [Attr.ReadOnly(true, true)]
        [System.Xml.Serialization.XmlAttribute]
        [JsonIgnore]
        [DesignOnly(true)]
        public override int ContentByteCount
        {
            get
            {
                // Recreates the serial number if it is missing, so the size can be read without a
                // null check.
                EnsureArrayObject();
                // The size is the serial number's byte count plus Marshal.SizeOf(ushort), which is
                // 2, for the result-code word; a serial number reporting 20 bytes gives 22.
                return mSerialNumber.ContentByteCount + System.Runtime.InteropServices.Marshal.SizeOf(typeof(ushort));
            }
        }

        #endregion Implementation of the [AbstractMessageContentBase]

        #endregion 属性

        #region 初始化

        private ProcessResultCode mResultCode = ProcessResultCode.Pass;
        private StringMessageContent mSerialNumber = new StringMessageContent("UnBind.FSN", "载具、料盘等的序列号", EnumCommunicateDataFormat.Default, 20);

        /// <summary>
        /// 初始化类型 UnbindResponseContent 的新实例.
        /// </summary>
        public UnbindResponseContent() : base()
        {
            // Attaches the default serial number to this new instance as its parent.
            EnsureArrayObject();
        }

        /// <summary>
        /// 初始化类型 UnbindResponseContent 的新实例, 使用同类实例进行初始化.
        /// </summary>
        /// <param name="other">拷贝的源对象.</param>
        public UnbindResponseContent(AbstractMessageContentBase other) : this()
        {
            // If other is not an UnbindResponseContent, only the state handled by the base class
            // is copied.
            this.CopyFrom(other, true);
        }

        #region Implementation of the [AbstractMessageContentBase]

        /// <summary>
        /// 深拷贝当前实例, 返回包含着与当前对象完全相同的值的、类型为 AbstractMessageContentBase 的对象.
        /// </summary>
        /// <returns>新的和当前对象相同的类型为 AbstractMessageContentBase 的对象.</returns>
        public override AbstractMessageContentBase Clone()
        {
            // The copy constructor passes true to CopyFrom, so the clone gets a deep copy.
            return new UnbindResponseContent(this);
        }

        #endregion Implementation of the [AbstractMessageContentBase]

        #endregion 初始化

        #region 方法

        /// <summary>
        /// 实例的简明描述.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return $"{ResultCode},{mSerialNumber}";
        }

        #region Implementation of the [AbstractMessageContentBase]

        /// <summary>
        /// 从对象构制.
        /// </summary>
        /// <param name="obj">拷贝的源对象.</param>
        /// <param name="deepclone">是否深拷贝.</param>
        /// <returns>true/false</returns>
        public override bool CopyFrom(AbstractMessageContentBase obj, bool deepclone)
        {
            // A null source leaves this instance unchanged and reports failure.
            if (obj == null) return false;

            if (obj is UnbindResponseContent)
            {
                UnbindResponseContent o = obj as UnbindResponseContent;
                // Writes the field directly and skips the setter, so copying raises no change
                // notification for ResultCode.
                this.mResultCode = o.ResultCode;
                // Copies into the existing serial number object instead of replacing it, so that
                // object stays attached to this instance.
                this.mSerialNumber.CopyFrom(o.mSerialNumber, deepclone);
            }

            // The base result is returned for every non-null source, including sources of other
            // types.
            return base.CopyFrom(obj, deepclone);
        }

        /// <summary>
        /// 用于让对象执行自检与初始化操作.
        /// </summary>
        /// <param name="obj_parent">父级对象. 可能是一个 AbstractMessageContentBase 内容对象, 也可能是一个 IPayload 包体对象.</param>
        public override void CheckAndInitialize(object obj_parent)
        {
            base.CheckAndInitialize(obj_parent);
            // Runs after the base check so that the serial number exists and is attached to this
            // parent.
            EnsureArrayObject();
        }

        /// <summary>
        /// 属性值变化事件.
        /// </summary>
        /// <param name="oldvalue">改变前的值.</param>
        /// <param name="newvalue">改变后的值.</param>
        /// <param name="propertyName">属性名.</param>
        protected override void NotifyPropertyChanged(object oldvalue, object newvalue, [CallerMemberName] string propertyName = "")
        {
            // The property name is compared without regard to case. Copying DataFmt keeps the
            // nested serial number in the same data format as this container.
            if (string.Compare(propertyName, nameof(DataFmt), true) == 0)
            {
                if (mSerialNumber != null) //DataFmt有可能在构造阶段就被赋值
                    mSerialNumber.DataFmt = DataFmt;
            }

            base.NotifyPropertyChanged(oldvalue, newvalue, propertyName);
        }

        #endregion Implementation of the [AbstractMessageContentBase]

        protected virtual void EnsureArrayObject()
        {
            // Recreates the default serial number when the field has been cleared.
            if (mSerialNumber == null)
                mSerialNumber = new StringMessageContent("UnBind.FSN", "载具、产品、料盘等的序列号", EnumCommunicateDataFormat.Default, 20);

            // Reattaches the parent on every call, so calling this method repeatedly does no harm.
            mSerialNumber.CheckAndInitialize(this);

        }


        #endregion 方法

        #region 方法: IBinaryEncoder, IBinaryDecoder

        /// <summary>
        /// 二进制编码入口.注意内存池, 异常抛出.
        /// </summary>
        /// <param name="buffer">临时内存池. 由调用者提供重复使用的内存池对象.</param>
        /// <param name="offset">由于编码可能需要若干次方法调用, 需要记录目前执行到了什么位置, 这个位置通过offset参数传递.</param>
        /// <param name="length">内存池的总长度, 通过此参数传递给被调用函数, 防止函数内部越界访问.</param>
        /// <returns>消息包的长度.</returns>
        public virtual int TryBinaryEncode(byte[] buffer, ref int offset, int length)
        {
            // The size check compares the total buffer length with n and ignores the starting
            // offset.
            int n = this.ContentByteCount;
            if (length < n) throw new OutOfMemoryException($"Buffer.length:{length} smaller than ContentByteCount:{n}");

            // The result code is written first as a 16-bit word, and offset moves past it; the
            // decoder depends on this order.
            this.WriteWord(buffer, ref offset, (ushort)ResultCode);

            // The serial number encoder continues from the advanced offset; its return value is
            // not used.
            mSerialNumber.TryBinaryEncode(buffer, ref offset, length);

            // Returns the computed body size, not the change in offset.
            return n;
        }

        /// <summary>
        /// 二进制解码入口.注意内存池, 异常抛出.
        /// </summary>
        /// <param name="buffer">临时内存池. 由调用者提供重复使用的内存池对象.</param>
        /// <param name="offset">由于解码可能需要若干次方法调用, 需要记录目前执行到了什么位置, 这个位置通过offset参数传递.</param>
        /// <param name="length">内存池的总长度, 通过此参数传递给被调用函数, 防止函数内部越界访问.</param>
        /// <returns>消息包的长度</returns>
        public virtual int TryBinaryDecode(byte[] buffer, ref int offset, int length)
        {
            int n = this.ContentByteCount;
            if (length < n) throw new OutOfMemoryException($"Buffer.length:{length} smaller than ContentByteCount:{n}");

            // Assigns through the setter, so a decoded code that differs from the current one
            // raises a change notification, unlike CopyFrom.
            ResultCode = (ProcessResultCode)this.ReadWord(buffer, ref offset, length);

            // Reads the serial number from the bytes after the word, matching the encoding order.
            mSerialNumber.TryBinaryDecode(buffer, ref offset, length);

            return n;
        }

        #endregion 方法: IBinaryEncoder, IBinaryDecoder

    }
}
