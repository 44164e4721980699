/*
 * Represents one PLC event as a pair of PlcMessageContent objects, a request and a response, whose
 * values come from the type manager for the current event code. DataFmt is pushed down to both
 * contents whenever it changes. The content setters copy into the existing instance when the
 * runtime type matches and otherwise replace it, then re-initialize the content with this event as
 * parent. A change of EventCode reaches OnEventCodePropertyChanged, which rebuilds both contents
 * and Props. CheckAndInitialize recreates any missing content, and CopyFrom either clones the
 * contents or shares them, depending on the deepclone flag.
 */
using System;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Communication.Message;
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Communication.Content.PLC;
using Zenteto.CommonModelLibrary.Common;
using Zenteto.CommonModelLibrary.Communication.Content;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Xml.Schema;

using Newtonsoft.Json;
using XmlIgnoreAttribute = System.Xml.Serialization.XmlIgnoreAttribute;

namespace Zenteto.CommonModelLibrary.Communication.Events.PLC
{
	/// <summary>
	/// PLC 通信使用的事件，从请求事件数据包类型IEventRequest 扩展
	/// </summary>
	[Serializable]
    [DataContract]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class PlcStationEventMessage : AbstractStationEventBase
    {
        #region Properties

        /// <summary>
        /// 数据格式化方式
        /// </summary>
        [DataMember, DisplayName("数据格式")
            , XmlAttribute
            , Editor("Zenteto.CommonControlLibrary.PropertyEditor.FlagEnumUITypeEditor,ZentetoCommonControlLibrary", typeof(System.Drawing.Design.UITypeEditor))
            , Category("Design")
            , OrderIndex(201)]
        public virtual EnumCommunicateDataFormat DataFmt
        {
            get
            {
                return mDataFmt;
            }
            set
            {
                // Reassigning the same format neither updates the contents nor notifies.
                if (mDataFmt != value)
                {
                    var old = mDataFmt;
                    mDataFmt = value;
                    // Both contents are updated before the notification, so observers already see
                    // matching formats in the event and its contents.
                    if (mReqContent != null)
                        mReqContent.DataFmt = value;
                    if (mRespContent != null)
                        mRespContent.DataFmt = value;
                    NotifyPropertyChanged(old, value, "DataFmt");
                }
            }
        }
        /// <summary>
        /// Matches the container's default format.
        /// </summary>
        private EnumCommunicateDataFormat mDataFmt = EnumCommunicateDataFormat.SwapOrder;

        /// <summary>
        /// The backing fields are excluded from serialization. The contents are serialized through
        /// the ReqContent and RespContent properties, so deserialization goes through their
        /// setters.
        /// </summary>
        [NonSerialized]
        [XmlIgnore]
        [IgnoreDataMember]
        private PlcMessageContent mReqContent;

        /// <summary>
        /// 当前命令请求
        /// </summary>
        [DataMember, Category("Events"), DisplayName("PLC消息内容")
            , DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
            , OrderIndex(220)
            , Zenteto.CommonModelLibrary.Attr.ReadOnly(true, false)]
        public virtual PlcMessageContent ReqContent
        {
            get { return mReqContent; }
            set
            {
                // When both objects exist and have the same runtime type, the value is copied into
                // the current instance with deepclone false, so references to the old instance
                // stay valid. Otherwise the field is replaced, and assigning null clears it.
                if (mReqContent != null && value != null && value.GetType().Equals(mReqContent.GetType()))
                {
                    mReqContent.CopyFrom(value, false);
                }
                else
                {
                    mReqContent = value;
                }
                if(mReqContent != null)
                {
                    // A content that is kept or assigned is re-initialized with this event as its
                    // parent. A null content skips this step.
                    mReqContent.CheckAndInitialize(this);
                }
                
            }
        }

        [NonSerialized]
        [XmlIgnore]
        [IgnoreDataMember]
        private PlcMessageContent mRespContent;

        /// <summary>
        /// 当前命令应答
        /// </summary>
        [DataMember, Category("Events"), DisplayName("DGS消息内容")
            , DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
            , OrderIndex(221)
            , Zenteto.CommonModelLibrary.Attr.ReadOnly(true, false)]
        public virtual PlcMessageContent RespContent
        {
            get { return mRespContent; }
            set
            {
                // Follows the same rule as ReqContent: copy into an instance of the same type,
                // otherwise replace the field.
                if (mRespContent != null && value != null && value.GetType().Equals(mRespContent.GetType()))
                {
                    mRespContent.CopyFrom(value, false);
                }
                else
                {
                    mRespContent = value;
                }
                if(mRespContent != null)
                {
                    // Reparents the response content to this event.
                    mRespContent.CheckAndInitialize(this);
                }
            }
        }

        /// <summary>
        /// 自动计算消息内部的地址段
        /// </summary>
        [DataMember]
        [XmlAttribute]
        [System.ComponentModel.Description("true:容许自动修改起始地址")]
        [DisplayName("自动计算地址")]
        [Category("Events")]
        [OrderIndex(202)]
        public virtual bool AutoReOrderEvents { get; set; } = true;
        #endregion
        #region 构造
        /// <summary>
        /// 默认构造函数
        /// </summary>
        public PlcStationEventMessage() : this(CommunicateEventCode.None)
        {
        }

        /// <summary>
        /// 带参数的构造函数
        /// </summary>
        /// <param name="code"></param>
        public PlcStationEventMessage(CommunicateEventCode code) : base(code)
        {
            // The base constructor has already set the code and looked up Props.
            mDataFmt = EnumCommunicateDataFormat.SwapOrder;
            // The content is not given mDataFmt here, so it keeps PlcMessageContent's own default
            // format.
            var vv = new PlcMessageContent();
            vv.EventCode = code;
            // The request value is created for the given code even when that code is None.
            vv.Value = UserClazzTypeManager<MessageContentTypeConverterManager, AbstractMessageContentBase>.Instance().CreateRequestMessage(code);
            // The content is initialized with this event as parent before it is stored.
            vv.CheckAndInitialize(this);
            mReqContent = vv;
            vv = new PlcMessageContent();
            vv.EventCode = code;
            // Builds the response side the same way, using CreateResponseMessage.
            vv.Value = UserClazzTypeManager<MessageContentTypeConverterManager, AbstractMessageContentBase>.Instance().CreateResponseMessage(code);
            vv.CheckAndInitialize(this);
            mRespContent = vv;
        }

        /// <summary>
        /// 拷贝构造函数
        /// </summary>
        /// <param name="other"></param>
        protected PlcStationEventMessage(PlcStationEventMessage other) : this()
        {
            // this() builds None-coded contents, which CopyFrom then replaces or shares.
            CopyFrom(other, true);
        }

        #endregion

        #region 复制接口

        /// <summary>
        /// 给克隆函数使用，或者放到别的实例
        /// </summary>
        public override void CopyFrom(INodeCloneAble obj, bool deepclone)
        {
            if (obj == null)
            {
                return;
            }
            // The base copy sets the code through its field and does not run the rebuild hook, so
            // the contents are taken from the source below.
            base.CopyFrom(obj, deepclone);
            var t = obj as PlcStationEventMessage;
            if (t != null)
            {
                // Writing the field skips the setter, so the format is not pushed into the
                // contents from here.
                mDataFmt = t.mDataFmt;
                if (deepclone)
                {
                    // A source content is cloned. When the source has none, a new content is built
                    // from the code already copied by the base and from the copied format.
                    if (t.mReqContent != null)
                    {
                        mReqContent = t.mReqContent.Clone() as PlcMessageContent;
                    }
                    else
                    {
                        mReqContent = new PlcMessageContent { EventCode = EventCode, DataFmt = mDataFmt };
                        if (EventCode != CommunicateEventCode.None)
                        {
                            // The value is filled in only for a real code. With None, the value is
                            // left unset.
                            mReqContent.Value = UserClazzTypeManager<MessageContentTypeConverterManager, AbstractMessageContentBase>.Instance().CreateRequestMessage(EventCode);
                        }
                    }
                    // The cloned or new content is reparented to this event.
                    mReqContent.CheckAndInitialize(this);
                    if (t.mRespContent != null)
                    {
                        mRespContent = t.mRespContent.Clone() as PlcMessageContent;
                    }
                    else
                    {
                        mRespContent = new PlcMessageContent { EventCode = EventCode, DataFmt = mDataFmt };
                        if (EventCode != CommunicateEventCode.None)
                        {
                            mRespContent.Value = UserClazzTypeManager<MessageContentTypeConverterManager, AbstractMessageContentBase>.Instance().CreateResponseMessage(EventCode);
                        }
                    }
                    mRespContent.CheckAndInitialize(this);
                }
                else
                {
                    // A shallow copy shares the source's content instances and does not
                    // re-initialize them with this event, unlike the deep branch.
                    mReqContent = t.mReqContent;
                    mRespContent = t.mRespContent;
                }
            }
        }

        public override INodeCloneAble Clone()
        {
            // Cloning always copies deeply, because the copy constructor passes true.
            return new PlcStationEventMessage(this);
        }
        #endregion
        /// <summary>
        /// 检验命令类型是否发生变化
        /// </summary>
        protected override void OnEventCodePropertyChanged()
        {
            base.OnEventCodePropertyChanged();
            // Changing the code to None leaves the existing contents and Props untouched.
            if (EventCode != CommunicateEventCode.None)
            {
                if (mReqContent == null)
                    mReqContent = new PlcMessageContent { DataFmt = mDataFmt };
                mReqContent.EventCode = EventCode;
                // The value is always replaced with a fresh message for the new code, which
                // discards any values entered for the previous code.
                mReqContent.Value = UserClazzTypeManager<MessageContentTypeConverterManager, AbstractMessageContentBase>.Instance().CreateRequestMessage(EventCode);
                mReqContent.CheckAndInitialize(this);
                if (mRespContent == null)
                    mRespContent = new PlcMessageContent { DataFmt = mDataFmt };
                mRespContent.EventCode = EventCode;
                // The response side is rebuilt the same way with CreateResponseMessage.
                mRespContent.Value = UserClazzTypeManager<MessageContentTypeConverterManager, AbstractMessageContentBase>.Instance().CreateResponseMessage(EventCode);
                mRespContent.CheckAndInitialize(this);
                //update properties
                Props = UserClazzTypeManager<MessageContentTypeConverterManager, AbstractMessageContentBase>.Instance().GetEventProperties(EventCode);
            }
        }
        #region 嵌入的内存值设置, using socket setBytes and getbytes
        /// <summary>
        /// 对复合类型中成员属性的值的修改进行通知, 
        /// 当该成员为拥有对象类型时，调用当前方法
        /// </summary>
        public override void CheckAndInitialize(object obj_parent)
        {
            // The base part is initialized first.
            base.CheckAndInitialize(obj_parent);

            //update properties,这个步骤尽量前置
            if (EventCode != CommunicateEventCode.None)
            {
                // Props is refreshed here only when a content is missing, which suggests the event
                // was never fully built. A fully built event keeps its current Props.
                if(mReqContent == null || mRespContent == null)
                {
                    Props = UserClazzTypeManager<MessageContentTypeConverterManager, AbstractMessageContentBase>.Instance().GetEventProperties(EventCode);
                }
            }
            //新建对象
            if (mReqContent == null)
            {
                // A recreated content takes the current code and format. Its value is created only
                // for a real code.
                mReqContent = new PlcMessageContent { EventCode = EventCode, DataFmt = mDataFmt };
                if (EventCode != CommunicateEventCode.None)
                {
                    mReqContent.Value = UserClazzTypeManager<MessageContentTypeConverterManager, AbstractMessageContentBase>.Instance().CreateRequestMessage(EventCode);
                }
            }
            // Runs for an existing content as well, so the request content is always reparented to
            // this event.
            mReqContent.CheckAndInitialize(this);
            if (mRespContent == null)
            {
                // The response content is recreated under the same rules as the request.
                mRespContent = new PlcMessageContent { EventCode = EventCode, DataFmt = mDataFmt };
                if (EventCode != CommunicateEventCode.None)
                {
                    mRespContent.Value = UserClazzTypeManager<MessageContentTypeConverterManager, AbstractMessageContentBase>.Instance().CreateResponseMessage(EventCode);
                }
            }
            // Reparents the response content on every call, as for the request.
            mRespContent.CheckAndInitialize(this);
        }
        #endregion
    }

}
