/*
 * Models an alarm payload made of an alarm code, an on/off status and a nested string detail, and
 * converts it to and from a byte buffer. The binary layout is the code word, then the status word,
 * then whatever the nested StringMessageContent writes, and ContentByteCount adds those parts
 * together. EnsureArrayObject recreates the detail when it is null and attaches it to this object
 * as parent; the constructor, the size getter and CheckAndInitialize all call it. A DataFmt change
 * on this object is pushed down to the detail so both parts use the same format.
 */
using System;
using System.Linq;
using Zenteto.CommonModelLibrary.Model;
using System.Runtime.Serialization;
using Zenteto.CommonModelLibrary.Machine;
using Zenteto.CommonModelLibrary.Common;
using System.Runtime.InteropServices;
using Zenteto.CommonModelLibrary.Communication.Content.Common;
using System.Xml.Serialization;
using System.Drawing.Design;
using System.Runtime.CompilerServices;
using Zenteto.CommonModelLibrary.Attr;
using System.ComponentModel;
using Newtonsoft.Json;
using DescriptionAttribute = System.ComponentModel.DescriptionAttribute;
using JsonIgnoreAttribute = Newtonsoft.Json.JsonIgnoreAttribute;
using ReadOnlyAttribute = Zenteto.CommonModelLibrary.Attr.ReadOnlyAttribute;

namespace Zenteto.CommonModelLibrary.Communication.Content
{
	/// <summary>
	/// 报警详细信息结构体
	/// </summary>
	[Serializable]
	[DataContract]
    [TypeConverter(typeof(Zenteto.CommonModelLibrary.Communication.Content.MessageContentTypeConverter))]
    [JsonObject(MemberSerialization.OptOut)]
    public class AlarmDetailContent
        : AbstractMessageContentBase
        , IBinaryEncoder
        , IBinaryDecoder
	{
        #region Property
        /// <summary>
        /// 报警编码
        /// </summary>
        private ushort mAlarmCode;

        /// <summary>
        /// 报警状态
        /// </summary>
        private bool mAlarmStatus;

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
        [System.ComponentModel.DesignOnly(true)]
        public override
            int ContentByteCount
        { 
            // The size is a fixed head plus the detail's own size: Marshal.SizeOf on the ushort
            // type of AlarmCode gives 2, and times 2 covers the code and status words.
            get 
            {
                // Reading the size can recreate and reattach the detail, so this getter has side
                // effects but never dereferences a null detail.
                EnsureArrayObject();
                // Worked example: a detail whose ContentByteCount is 10 gives 10 + 2*2 = 14 bytes.
                return  mDetail.ContentByteCount +
                        Marshal.SizeOf( AlarmCode.GetType())*2 ; 
            } 
        }



        /// <summary>
        /// 报警编码
        /// </summary>
        [DataMember]
        [Category("Data")]
        [Description("报警编码")]
        [DisplayName("报警编码")]
        [OrderIndex(200)]
        public virtual
            ushort AlarmCode
        {
            get { return mAlarmCode; }
            set {
                // Only a real change raises a notification, and CallerMemberName supplies
                // "AlarmCode" as the property name.
                if (mAlarmCode != value)
                {
                    var oldValue = mAlarmCode;
                    mAlarmCode = value;
                    NotifyPropertyChanged(oldValue, value);
                }
            }
        }

        /// <summary>
        /// 报警状态， 1: 表示开始报警，0：表示报警解除 
        /// </summary>
        [DataMember]
        [Category("Data")]
        [Description("报警状态， 1: 表示开始报警，0：表示报警解除")]
        [DisplayName("报警状态")]
        [DefaultSize(2)]
        [OrderIndex(201)]
        public virtual
            bool AlarmStatus
        {
            get { return mAlarmStatus; }
            set {
                if (mAlarmStatus != value)
                {
                    var oldValue = mAlarmStatus;
                    mAlarmStatus = value;
                    NotifyPropertyChanged(oldValue, value);
                }
            }
        }

        /// <summary>
        /// 报警详细信息说明
        /// </summary>
        [DataMember]
        [Category("Data")]
        [Description("报警详细信息说明")]
        [DisplayName("报警信息")]
        [OrderIndex(202)]
        [ReadOnly(true,false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public virtual
            StringMessageContent Detail
        {
            get { return mDetail; }
            set {
                // Null is rejected, so Detail can be replaced but never cleared; the new instance
                // is then attached to this object as parent.
                if( value == null )
                    throw new ArgumentNullException("object can't be null");
                mDetail = value;
                if (mDetail != null)
                {
                    mDetail.CheckAndInitialize(this);
                }
            }
		}

        
		/// <summary>
		/// Default detail created with the same arguments EnsureArrayObject uses when it must
		/// rebuild it.
		/// </summary>
		private StringMessageContent mDetail = new StringMessageContent("Alarm", "报警详细信息说明", EnumCommunicateDataFormat.Default, 20);
        #endregion Property


        #region Functions
        /// <summary>
        /// Initializes a new instance of the <see cref="AlarmDetailContent"/> class.
        /// </summary>
        public AlarmDetailContent()
        {
			EnsureArrayObject();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AlarmDetailContent"/> class.
        /// </summary>
        /// <param name="other">The other.</param>
        public AlarmDetailContent(AbstractMessageContentBase other)
            : this()
        {
            // The parameterless constructor has already created the detail, so CopyFrom fills that
            // object instead of replacing it.
            this.CopyFrom(other, true);
        }

        /// <summary>
        /// 深层克隆对象
        /// </summary>
        /// <returns>克隆副本</returns>
        public override AbstractMessageContentBase Clone()
        {
            // Clone goes through the copy constructor with deepclone true, so the copy owns a
            // separate detail object.
            return new AlarmDetailContent(this);
        }

        /// <summary>
        /// 清空 <see cref="Detail"/> 属性时，构造一个新的值
        /// </summary>
        protected virtual void EnsureArrayObject()
        {
            // The default detail is rebuilt only when the field is null; the parent link is
            // refreshed on every call.
            if (mDetail == null)
            {
                mDetail = new StringMessageContent("Alarm", "报警详细信息说明", EnumCommunicateDataFormat.Default, 20);
            }

            mDetail.CheckAndInitialize(this);
        }


        /// <summary>
        /// Copies from.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <param name="deepclone">if set to <c>true</c> [deepclone].</param>
        public override bool CopyFrom( AbstractMessageContentBase obj, bool deepclone)
        {
            // A null source copies nothing and returns false.
            if (obj == null) { return false; }
            // The base part is copied first, and its result is what the method returns. The alarm
            // fields are copied only when the source is also an AlarmDetailContent.
            var rValue = base.CopyFrom(obj, deepclone);
			if(obj is AlarmDetailContent )
			{
                AlarmDetailContent push_obj = obj as AlarmDetailContent;
                // Fields are assigned directly, so copying raises no change notifications for code
                // or status.
                mAlarmCode = push_obj.mAlarmCode;
                mAlarmStatus = push_obj.mAlarmStatus;
                // The source detail is copied into the existing detail object, so the copy does
                // not share the source's instance.
                mDetail.CopyFrom(push_obj.mDetail, deepclone);
			}
            return rValue;
        }

        /// <summary> 
        /// 检查并初始化 mDetail 值
        /// </summary>
        /// <param name="obj_parent">父级对象</param> 
        public override void CheckAndInitialize(object obj_parent)
        {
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
            // This is a case-insensitive name match. On a DataFmt change the detail takes the
            // parent's format before the base notification runs.
            if( string.Compare(propertyName,"DataFmt",true)==0)
            {
                if (mDetail != null)
                {
                    mDetail.DataFmt = this.DataFmt;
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
            // The full size, detail included, is computed once and checked before anything is
            // written. A length below it throws OutOfMemoryException.
            int contentByteCount = ContentByteCount;
            if (length < contentByteCount)
                throw new System.OutOfMemoryException("Buffer.length:" + length + " smaller than ContentByteCount:" + contentByteCount);

            // WriteWord advances offset, so the code, status and detail land back to back.
            WriteWord(buffer, ref offset, mAlarmCode);
            {
                // True is written as the word 1 and false as 0.
                int val = mAlarmStatus ? 1 : 0;
                WriteWord(buffer, ref offset, Convert.ToUInt16(val));
            }
            // The detail encodes at the advanced offset and receives the same length argument.
            mDetail.TryBinaryEncode(buffer, ref offset, length);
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

            // Decoding assigns fields directly, so unlike the setters it raises no change
            // notifications.
            mAlarmCode = ReadWord(buffer, ref offset, length);
            {
                // Any nonzero status word counts as active: a word of 2 decodes to true and is
                // encoded back as 1.
                if (ReadWord(buffer, ref offset, length) != 0)
                {
                    mAlarmStatus = true;
                }
                else
                {
                    mAlarmStatus = false;
                }
            }
            // The detail decodes in place from the offset just past the two words, and the
            // precomputed size is returned.
            mDetail.TryBinaryDecode(buffer, ref offset, length);
            return contentByteCount;
        } 
        #endregion IBinaryDecoder

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>A <see cref="System.String" /> that represents this instance.</returns>
        public override string ToString()
        {
            // Returns the code, status and detail joined by commas; for example, code 5 with an
            // active alarm starts with "5,True,".
            return string.Format("{0},{1},{2}", mAlarmCode, mAlarmStatus, mDetail.ToString());
        }

    }

}
