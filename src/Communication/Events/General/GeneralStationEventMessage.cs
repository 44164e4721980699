/*
 * Represents a station event message that carries a data format plus a request content and a
 * response content. The concrete content types are chosen from the event code through the
 * UserClazzTypeManager singleton. The constructor, an event code change, CopyFrom and
 * CheckAndInitialize all build content objects from EventCode; CopyFrom and CheckAndInitialize
 * fall back to ResultCodeContent when the code is 0. Each new content is attached to this message
 * as parent through its CheckAndInitialize. The content fields are excluded from field-based
 * serialization, while the ReqContent and RespContent properties carry DataMember.
 */
using System;
using System.Linq;
using Zenteto.CommonModelLibrary.Model;
using System.Runtime.Serialization;
using Zenteto.CommonModelLibrary.Machine;
using Zenteto.CommonModelLibrary.Common;
using System.ComponentModel;
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Communication.Content;
using System.Xml.Serialization;
using ReadOnlyAttribute = Zenteto.CommonModelLibrary.Attr.ReadOnlyAttribute;
using XmlIgnoreAttribute = System.Xml.Serialization.XmlIgnoreAttribute;


namespace Zenteto.CommonModelLibrary.Communication.Events.General
{
	#region GeneralStationEventMessage : 常规消息
	/// <summary>
	/// 常规消息结构体
	/// </summary>
	[Serializable]
	[DataContract]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class GeneralStationEventMessage
		: AbstractStationEventBase
	{
        /// <summary>
		/// 消息编码 : DataFmt
		/// </summary>
		private EnumCommunicateDataFormat mDataFmt;
        /// <summary>
        /// 请求消息内容
        /// </summary>
        [NonSerialized]
        [XmlIgnore]
        [IgnoreDataMember]
        private AbstractMessageContentBase mReqContent = null;


        /// <summary>
        /// 回复消息内容
        /// </summary>
        [NonSerialized]
        [XmlIgnore]
        [IgnoreDataMember]
        private AbstractMessageContentBase mRespContent = null;

        #region Property

        /// <summary>
		/// 数据格式
		/// </summary>
		[DataMember]
        [DisplayName("数据格式")]
		[Editor("Zenteto.CommonControlLibrary.PropertyEditor.FlagEnumUITypeEditor,ZentetoCommonControlLibrary", typeof(System.Drawing.Design.UITypeEditor))]
		[Category("Design")]
        [XmlAttribute]
        [OrderIndex(201)]
		public virtual EnumCommunicateDataFormat DataFmt
        {
			get {
				return mDataFmt;
            }
			set {
				// Only a real change notifies, with CallerMemberName supplying "DataFmt".
				if (mDataFmt != value) {
					EnumCommunicateDataFormat oldvalue = mDataFmt;
					mDataFmt = value;
					NotifyPropertyChanged(oldvalue, value) ;
				}
            }
        }

        /// <summary>
        /// Gets or sets the request content.
        /// </summary>
        /// <value>The request content.</value>
        [DataMember]
        [Category("Events")]
        [DisplayName("请求消息内容")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [OrderIndex(220)]
        [ReadOnly(true,false)]
        public virtual
            AbstractMessageContentBase ReqContent
        {
            get { return mReqContent; }
            set {
                // The reference is replaced when there is no current content, when null is
                // assigned, or when the new value has a different type. A value of the same type
                // is instead copied shallowly into the current object, so holders of the old
                // reference see the new data.
                if (mReqContent == null || value == null || !value.GetType().Equals(mReqContent.GetType()))
                {
                    mReqContent = value;
                }
                else
                {
                    mReqContent.CopyFrom(value, false);
                }

                // Assigning null leaves the content null; otherwise the content is attached to
                // this message.
                if (mReqContent != null)
                {
                    mReqContent.CheckAndInitialize(this);
                }
            }
        }

        /// <summary>
        /// Gets or sets the response content.
        /// </summary>
        /// <value>The response content.</value>
        [DataMember]
        [Category("Events")]
        [DisplayName("回复消息内容")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [OrderIndex(221)]
        [ReadOnly(true,false)]
        public virtual
            AbstractMessageContentBase RespContent
        {
            get { return mRespContent; }
            set {
                // Uses the same replace-or-copy rule as ReqContent.
                if (mRespContent == null || value == null || !value.GetType().Equals(mRespContent.GetType()))
                {
                    mRespContent = value;
                }
                else
                {
                    mRespContent.CopyFrom(value, false);
                }

                if (mRespContent != null)
                {
                    mRespContent.CheckAndInitialize(this);
                }

            }
        }


        #endregion Property

        #region Functions
        /// <summary>
        /// Initializes a new instance of the <see cref="GeneralStationEventMessage"/> class.
        /// </summary>
        public GeneralStationEventMessage()
            : this( (CommunicateEventCode)0)
		{
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GeneralStationEventMessage"/> class.
        /// </summary>
        public GeneralStationEventMessage(CommunicateEventCode code)
            :base( code)
		{
			// The contents below are created for the EventCode left by base construction, after
			// the format is set to Default.
			mDataFmt = EnumCommunicateDataFormat.Default;

            // The request and response types both come from the manager singleton for the same
            // event code.
            mReqContent = UserClazzTypeManager<Content.MessageContentTypeConverterManager, AbstractMessageContentBase>.Instance().CreateRequestMessage(EventCode);
            mRespContent = UserClazzTypeManager<Content.MessageContentTypeConverterManager, AbstractMessageContentBase>.Instance().CreateResponseMessage(EventCode);
            // Both contents are attached to this message as parent right after creation.
            mReqContent.CheckAndInitialize(this);
            mRespContent.CheckAndInitialize(this);

		}

        /// <summary>
        /// Initializes a new instance of the <see cref="GeneralStationEventMessage"/> class.
        /// </summary>
        /// <param name="other">The other.</param>
        public GeneralStationEventMessage(AbstractNodeBase other)
            : this()
        {
            // Makes a deep copy. The parameterless constructor first creates contents for event
            // code 0, and CopyFrom replaces them when the source is a GeneralStationEventMessage.
            this.CopyFrom(other, true);
        }

        /// <summary>
        /// Copies from.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <param name="deepclone">if set to <c>true</c> [deepclone].</param>
		public override void CopyFrom( INodeCloneAble obj, bool deepclone)
		{
            // The base part is copied first, so the EventCode checked below is the value after the
            // base copy.
            base.CopyFrom(obj, deepclone);
            
			if(obj is GeneralStationEventMessage )
			{
                GeneralStationEventMessage mobj = obj as GeneralStationEventMessage;
			    mDataFmt = mobj.mDataFmt;

                // A deep copy clones each source content. When a source content is null, a fresh
                // one is created for EventCode, or ResultCodeContent for code 0, and each result
                // is attached to this message.
                if (deepclone)
                {
                    if (mobj.mReqContent != null)
                    {
                        mReqContent = mobj.mReqContent.Clone();
                    }
                    else
                    {
                        if (EventCode != 0)
                            mReqContent = UserClazzTypeManager<Content.MessageContentTypeConverterManager, AbstractMessageContentBase>.Instance().CreateRequestMessage(EventCode);
                        else
                            mReqContent = new ResultCodeContent();
                    }
                    mReqContent.CheckAndInitialize(this);

                    if (mobj.mRespContent != null)
                    {
                        mRespContent = mobj.mRespContent.Clone();
                    }
                    else
                    {
                        if (EventCode != 0)
                            mRespContent = UserClazzTypeManager<Content.MessageContentTypeConverterManager, AbstractMessageContentBase>.Instance().CreateResponseMessage(EventCode);
                        else
                            mRespContent = new ResultCodeContent();
                    }
                    mRespContent.CheckAndInitialize(this);
                }
                else
                {
                    // A shallow copy shares the source's content objects, nulls included, and does
                    // not call CheckAndInitialize on them.
                    mReqContent = mobj.mReqContent;
                    mRespContent = mobj.mRespContent;
                }
            }
        }

        /// <summary>
        /// 深层克隆对象
        /// </summary>
        /// <returns>克隆副本</returns>
		public override INodeCloneAble Clone()
		{
			// Clone goes through the copy constructor, which performs a deep copy.
			return new GeneralStationEventMessage(this);
		}

        /// <summary>
        /// 通知事件代码改变
        /// </summary>
        protected override void OnEventCodePropertyChanged()
        {
            base.OnEventCodePropertyChanged();

            // A nonzero new event code discards both contents and builds fresh ones; changing to 0
            // keeps the current contents and Props.
            if (EventCode != 0)
            {
                mReqContent = UserClazzTypeManager<Content.MessageContentTypeConverterManager, AbstractMessageContentBase>.Instance().CreateRequestMessage(EventCode);
                mReqContent.CheckAndInitialize(this);
                mRespContent = UserClazzTypeManager<Content.MessageContentTypeConverterManager, AbstractMessageContentBase>.Instance().CreateResponseMessage(EventCode);
                mRespContent.CheckAndInitialize(this);

                // Props are reloaded from the manager so they match the new event code.
                Props = UserClazzTypeManager<Content.MessageContentTypeConverterManager, AbstractMessageContentBase>.Instance().GetEventProperties(EventCode);
            }
        }

        /// <summary>
        /// 检查并初始化 mReqContent 属性、 mRespContent 值
        /// </summary>
        /// <param name="obj_parent">父级对象</param> 
        public override void CheckAndInitialize(object obj_parent)
        {
            base.CheckAndInitialize(obj_parent);

            // Props are reloaded only for a nonzero code and only when a content is missing.
            if (EventCode != 0)
            {
                if (mReqContent == null || mRespContent == null)
                    Props = UserClazzTypeManager<Content.MessageContentTypeConverterManager, AbstractMessageContentBase>.Instance().GetEventProperties(EventCode);
            }

            // A missing request content is rebuilt from EventCode, or as ResultCodeContent when
            // the code is 0.
            if (mReqContent == null)
            {
                if (EventCode != 0)
                {
                    mReqContent = UserClazzTypeManager<Content.MessageContentTypeConverterManager, AbstractMessageContentBase>.Instance().CreateRequestMessage(EventCode);
                }
                else
                {
                    mReqContent = new ResultCodeContent();
                }
            }

            // The request content is reattached on every call, whether it was just built or
            // already present.
            mReqContent.CheckAndInitialize(this);



            if (mRespContent == null)
            {
                if (EventCode != 0)
                {
                    mRespContent = UserClazzTypeManager<Content.MessageContentTypeConverterManager, AbstractMessageContentBase>.Instance().CreateResponseMessage(EventCode);
                }
                else
                {
                    mRespContent = new ResultCodeContent();
                }
            }
       

            // The response content is likewise reattached on every call, new or existing.
            mRespContent.CheckAndInitialize(this);
        }

        #endregion Functions
    }
    #endregion GeneralStationEventMessage : 常规消息 

}
