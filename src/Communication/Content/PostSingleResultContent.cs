/*
 * Models a single-result feedback payload: a result code word followed by a nested string value,
 * with conversion to and from a byte buffer. ContentByteCount is 2 for the code plus whatever the
 * nested StringMessageContent reports. Encoding writes the code and then lets the string write
 * itself at the advanced offset. EnsureArrayObject recreates the string value when it is null and
 * attaches it to this object as parent; the constructor, the size getter and CheckAndInitialize
 * call it. A DataFmt change on this object is copied into the string value.
 */
using System;
using System.Linq;
using Zenteto.CommonModelLibrary.Model;
using System.Runtime.Serialization;
using Zenteto.CommonModelLibrary.Common;
using Zenteto.CommonModelLibrary.Communication.Content.Common;
using System.CodeDom.Compiler;
using System.ComponentModel;
using Zenteto.CommonModelLibrary.Attr;
using System.Xml.Serialization;
using System.Drawing.Design;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using DescriptionAttribute = System.ComponentModel.DescriptionAttribute;
using DesignOnlyAttribute = Zenteto.CommonModelLibrary.Attr.DesignOnlyAttribute;
using JsonIgnoreAttribute = Newtonsoft.Json.JsonIgnoreAttribute;
using ReadOnlyAttribute = Zenteto.CommonModelLibrary.Attr.ReadOnlyAttribute;


namespace Zenteto.CommonModelLibrary.Communication.Content
{
    /// <summary>
    /// 单个结果后馈协议内容
    /// </summary>
    [Serializable]
    [DataContract]
    [TypeConverter(typeof(Zenteto.CommonModelLibrary.Communication.Content.MessageContentTypeConverter))]
    [JsonObject(MemberSerialization.OptOut)]
    public class PostSingleResultContent
        : AbstractMessageContentBase
        , IBinaryEncoder
        , IBinaryDecoder
    {
        #region Property
        /// <summary>
        /// 按字节为单位，计算数据帧的长度
        /// </summary>
        /// <returns>按字节为单位，返回数据帧的长度</returns>
        [DataMember]
        [Category("Design")]
        [Description("数据长度, 单位为字节")]
        [DisplayName("StringResources.Language.ContentByteCount")]
        [XmlAttribute]
        [JsonIgnore]
        [OrderIndex(110)]
        [DefaultSize(0)]
        [ReadOnly(true,true)]
        [DesignOnly(true)]
        public override
            int ContentByteCount
        { 
            get
            {
                // Recreates and reattaches the value if needed before its size is read.
                EnsureArrayObject();
                // The 2 is the result code word; for example, a value whose ContentByteCount is 10
                // gives 12.
                return  Value.ContentByteCount +
                        2; 
            } 
        }

        /// <summary>
        /// ResultCode
        /// </summary>
        private ProcessResultCode mResultCode = ProcessResultCode.Pass;

        /// <summary>
        /// 结果码
        /// </summary>
        [DataMember]
        [Category("Data")]
        [Description("数值参考附录中的 ProcessResultCode ")]
        [DisplayName("StringResources.Language.ResultCode")]
        [OrderIndex(200)]
        [DefaultSize(2)]
        public virtual
            ProcessResultCode ResultCode
        {
            get { return mResultCode; }
            set {
                // Notifies only when the code actually changes.
                if (mResultCode != value)
                {
                    ProcessResultCode oldValue = mResultCode;
                    mResultCode = value;
                    this.NotifyPropertyChanged(oldValue, value);
                }
            }
        }

        /// <summary>
        /// 字符串数据
        /// </summary>
        private StringMessageContent mValue = new StringMessageContent("Value","字符串型数据内容",EnumCommunicateDataFormat.Default,20);


        /// <summary>
        /// 字符串型数据内容
        /// </summary>
        [DataMember]
        [Category("Data")]
        [Description("字符串型数据内容")]
        [DisplayName("StringResources.Language.ContentValue")]
        [OrderIndex(205)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [ReadOnly(true,false)]
        public StringMessageContent Value
        {
            get { return mValue; }
            set {
                // Null is rejected, so Value can be replaced but not cleared; the new value is
                // attached to this object as parent.
                if( value == null)
                    throw new ArgumentNullException( "object can't be null");
                mValue = value;
                if (mValue != null)
                {
                    mValue.CheckAndInitialize(this);
                }
            }
        }



        #region Functions
        /// <summary>
        /// Initializes a new instance of the <see cref="PostSingleResultContent"/> class.
        /// </summary>
        public PostSingleResultContent() 
        {
            // Attaches the default string value to this instance before any copy or size query.
            EnsureArrayObject();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PostSingleResultContent"/> class.
        /// </summary>
        /// <param name="other">The other.</param>
        public PostSingleResultContent(AbstractMessageContentBase other)
            : this()
        {
            // The default value already exists, so CopyFrom fills it in place.
            this.CopyFrom(other, true);
        }

        /// <summary>
        /// 深层克隆对象
        /// </summary>
        /// <returns>克隆副本</returns>
        public override AbstractMessageContentBase Clone()
        {
            // Clone uses the copy constructor with deepclone true, giving the copy a separate
            // value object.
            return new PostSingleResultContent(this);
        }


        /// <summary>
        /// 清空 <see cref="Value" /> 属性时，构造一个新的值
        /// </summary>
        protected virtual void EnsureArrayObject()
        {
            // The default string is rebuilt only when the field is null; the parent link is set on
            // every call.
            if (mValue == null)
            {
                mValue = new StringMessageContent("Value", "字符串型数据内容", EnumCommunicateDataFormat.Default, 20);
            }

            mValue.CheckAndInitialize(this);
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>A <see cref="System.String" /> that represents this instance.</returns>
        public override string ToString()
        {
            // Prints the result code, by enum name when defined, then the value's own string, for
            // example "Pass," followed by the text.
            return string.Format("{0},{1}", ResultCode, mValue.ToString());
        }

        /// <summary>
        /// Copies from.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <param name="deepclone">if set to <c>true</c> [deepclone].</param>
        public override bool CopyFrom( AbstractMessageContentBase obj, bool deepclone)
        {
            // A null source returns false without copying.
            if (obj == null) { return false; }
			if(obj is PostSingleResultContent )
			{
                PostSingleResultContent push_obj = obj as PostSingleResultContent;
			    // The code is set on the field, so it raises no notification. The source's Value
			    // is copied into the existing value object rather than shared.
			    mResultCode = push_obj.ResultCode;
                mValue.CopyFrom(push_obj.Value, deepclone);
			}

            // The base copy runs last, and its result is returned; a source of another type gets
            // only this base copy.
            return base.CopyFrom(obj,deepclone);
        }

        /// <summary> 
        /// 检查并初始化 mValue 值
        /// </summary>
        /// <param name="obj_parent">父级对象</param> 
        public override void CheckAndInitialize(object obj_parent)
        {
            // Base initialization runs first, then the value is ensured and attached to this
            // instance.
            base.CheckAndInitialize(obj_parent);
			EnsureArrayObject();
        }

        /// <summary>
        /// 通知属性变化
        /// </summary>
        /// <param name="oldvalue">原值</param>
        /// <param name="newvalue">新值</param>
        /// <param name="propertyName">属性名</param>
        protected override void NotifyPropertyChanged(object oldvalue, object newvalue, [CallerMemberName]string propertyName = "")
        {
            // This is a case-insensitive match on the property name; a DataFmt change is copied
            // into the string value.
            if( string.Compare(propertyName,"DataFmt",true)==0)
            {
                if (mValue != null)
                {
                    mValue.DataFmt = this.DataFmt;
                }
            }
            base.NotifyPropertyChanged(oldvalue, newvalue, propertyName);
        }
        #endregion Functions

        #region IBinaryEncoder
        /// <summary>
        /// <see cref="IBinaryEncoder.TryBinaryEncode(byte[], ref int, int)"/>
        /// </summary>
        public virtual
            int TryBinaryEncode(byte[] buffer, ref int offset, int length)
        {
            int contentByteCount = ContentByteCount;
            // The full size, value included, is checked first, and a shorter length throws
            // OutOfMemoryException before any write.
            if (length < contentByteCount)
                throw new System.OutOfMemoryException("Buffer.length:" + length + " smaller than ContentByteCount:" + contentByteCount);

            // One word for the result code; the string value then continues at the advanced offset
            // with the same length argument.
            WriteWord(buffer, ref offset, (ushort)mResultCode);
            mValue.TryBinaryEncode(buffer, ref offset, length);
            return contentByteCount;
        }

        /// <summary>
        /// <see cref="IBinaryDecoder.TryBinaryDecode(byte[], ref int, int)"/>
        /// </summary>
        public virtual
            int TryBinaryDecode(byte[] buffer, ref int offset, int length)
        {
            int contentByteCount = ContentByteCount;
            if (length < contentByteCount)
                throw new System.OutOfMemoryException("Buffer.length:" + length + " smaller than ContentByteCount:" + contentByteCount);

            // The setter is used, so a changed code notifies. Any word is accepted as a
            // ProcessResultCode without a range check.
            ResultCode = (ProcessResultCode)ReadWord(buffer, ref offset, length);
            // The string value decodes in place, and the precomputed size is returned.
            mValue.TryBinaryDecode(buffer, ref offset, length);
            return contentByteCount;
        }
        #endregion IBinaryDecoder
    }
#endregion  PostResult<PostCommandValue> : 单个结果后馈
}
