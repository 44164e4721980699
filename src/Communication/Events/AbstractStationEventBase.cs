/*
 * Defines the common base for events exchanged between stations. Each event carries an event code,
 * a Props value looked up from the type manager for that code, an optional related device name and
 * a back-reference to its container. Setters raise change notifications only when the value really
 * changes, and an EventCode change is passed on to OnEventCodePropertyChanged so that subclasses
 * can rebuild whatever depends on the code. CopyFrom writes fields directly, so copying raises no
 * notifications. ToTransferMessage and ReorderStationEvents are hooks: the first throws unless
 * overridden, and the second does nothing here.
 */
using System;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Communication.Message;
using Zenteto.CommonModelLibrary.Exceptions;
using Zenteto.CommonModelLibrary.Communication.Protocol;
using Zenteto.CommonModelLibrary.Attr;
using System.Xml.Serialization;
using Zenteto.CommonModelLibrary.Common;
using Zenteto.CommonModelLibrary.Communication.Content;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using XmlIgnoreAttribute = System.Xml.Serialization.XmlIgnoreAttribute;

namespace Zenteto.CommonModelLibrary.Communication.Events
{
	/// <summary>
	/// 站与站之间的通信事件
	/// </summary>
	[Serializable]
    [DataContract]
	[TypeConverter(typeof(ExpandableObjectConverter))]
    public abstract class AbstractStationEventBase : AbstractNodeBase, IEventBase
    {
        #region Properties

        /// <summary>
        /// 属性
        /// </summary>
        [DataMember,Category("Design"),DisplayName("自定义属性")
            , XmlAttribute
            , OrderIndex(102)
            , Editor("Zenteto.CommonControlLibrary.PropertyEditor.FlagEnumUITypeEditor,ZentetoCommonControlLibrary", typeof(System.Drawing.Design.UITypeEditor))]
        public virtual EventProperties Props { get; set; }

        /// <summary>
        /// 命令对应的编码, 在EventFramework中注册时设置这个值
        /// 每一个Case都注册同样的事件， 更改这里将不会引起重复注册消息，只会修改到同一个事件上。
        /// </summary>
        [NonSerialized]
        [IgnoreDataMember]
        [XmlIgnore]
        private CommunicateEventCode mEventCode;


        /// <summary>
        /// 当前的命令编码
        /// </summary>
        [DataMember, Category("Events"), DisplayName("命令编码")
            , XmlAttribute
            , OrderIndex(105)]
        public virtual CommunicateEventCode EventCode
        {
            get { return mEventCode; }
            set
            {
                // Assigning the same code does nothing, so neither observers nor the subclass
                // rebuild hook run.
                if (mEventCode != value)
                {
                    // The old value is kept before the field is overwritten so that observers
                    // receive both the old and the new code.
                    var old = mEventCode;
                    mEventCode = value;
                    NotifyPropertyChanged(old, value, "EventCode");
                }
            }
        }

        /// <summary>
        /// Starts as an empty string rather than null.
        /// </summary>
        private string mRefDeviceName = string.Empty;
        /// <summary>
        /// 由于本版本遗留目标模拟器的过渡设置, 可以设置关联的设备名称
        /// </summary>
        [DataMember
            , Zenteto.CommonModelLibrary.Attr.Description("关联设备名称, 如果设置了，该消息只传送给指定设备处理")
            , DisplayName("关联设备") 
            , Editor("Zenteto.CommonControlLibrary.PropertyEditor.ListMachineDeviceUITypeEditor,ZentetoCommonControlLibrary", typeof(System.Drawing.Design.UITypeEditor))
            , DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
            , Category("Design")
            , OrderIndex(110)]
        public virtual string RefDeviceName
        {
            get
            {
                return mRefDeviceName;
            }
            set
            {
                // Strings are compared by value. Null and empty count as different, so switching
                // between them still raises a notification.
                if (mRefDeviceName != value)
                {
                    var old = mRefDeviceName;
                    mRefDeviceName = value;
                    NotifyPropertyChanged(old, value, "RefDeviceName");
                }
            }
        }
        /// <summary>
        /// 由消息关联父层容其, 方便访问 以及确保callback的服务端事件类型为实际容器类型
        /// 该引用不做序列化
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        [IgnoreDataMember]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IStationEventContainer EventContainer
        {
            get;
            // Only code in this assembly can assign the container, for example the container's
            // CreateStationEvent.
            internal set;
        }
        #endregion

        #region Notify Free Property Member
        /// <summary>
        /// 如果属性变更，通知外部关注的Observer
        /// </summary>
        /// <param name="oldvalue"></param>
        /// <param name="newvalue"></param>
        /// <param name="propertyName"></param>
        protected override void NotifyPropertyChanged(object oldvalue, object newvalue, [CallerMemberName] string propertyName = "")
        {
            // The base notification runs first, then the EventCode hook.
            base.NotifyPropertyChanged(oldvalue, newvalue, propertyName);
            // The comparison ignores case, so any spelling of "EventCode" reaches the hook.
            if (string.Compare("EventCode", propertyName, true) == 0)
            {
                OnEventCodePropertyChanged();
            }
        }

        /// <summary>
        /// Empty by default. PlcStationEventMessage overrides it to rebuild its contents for the
        /// new code.
        /// </summary>
        protected virtual void OnEventCodePropertyChanged()
        {
        }
        #endregion

        #region 构造
        /// <summary>
        /// 默认构造函数
        /// </summary>
        public AbstractStationEventBase() : this(CommunicateEventCode.None)
        {
        }

        /// <summary>
        /// 带参数的构造函数
        /// </summary>
        /// <param name="code"></param>
        public AbstractStationEventBase(CommunicateEventCode code)
        {
            // Writes the field rather than the property, so construction raises no notification
            // and does not run OnEventCodePropertyChanged.
            mEventCode = code;
            // Props is looked up for the given code, including CommunicateEventCode.None from the
            // default constructor.
            this.Props = UserClazzTypeManager<MessageContentTypeConverterManager, AbstractMessageContentBase>.Instance().GetEventProperties(code);
            this.EventContainer = null;
        }

        /// <summary>
        /// 拷贝构造函数
        /// </summary>
        /// <param name="other"></param>
        protected AbstractStationEventBase(AbstractStationEventBase other) : this()
        {
            // this() first builds a None-coded instance, and CopyFrom then overwrites its fields
            // from the source.
            CopyFrom(other, true);
        }

        #endregion

        #region 复制接口

        /// <summary>
        /// 给克隆函数使用，或者放到别的实例
        /// </summary>
        public override void CopyFrom(INodeCloneAble obj, bool deepclone)
        {
            // A null source leaves this instance unchanged.
            if (obj == null)
            {
                return;
            }
            // The base part is copied even when the source is not a station event. In that case
            // only the base part is copied.
            base.CopyFrom(obj, deepclone);
            var t = obj as AbstractStationEventBase;
            if (t != null)
            {
                // All four members are assigned directly, whatever the value of deepclone. No
                // notification fires, and the copy refers to the same container as the source.
                Props = t.Props;
                mEventCode = t.mEventCode;
                mRefDeviceName = t.mRefDeviceName;
                EventContainer = t.EventContainer;
            }
        }

        #endregion
        #region 嵌入的内存值设置, using socket setBytes and getbytes
        /// <summary>
        /// 对复合类型中成员属性的值的修改进行通知
        /// </summary>
        public override void CheckAndInitialize(object obj_parent)
        {
            base.CheckAndInitialize(obj_parent);
        }
		#endregion

		/// <summary>
		/// 将当前的StationEvent 转换为网络数据包(当协议对当前的站事件对象具有识别能力的时候)
		/// </summary>
		public virtual AbstractTransferMessageBase ToTransferMessage(EnumCommunicationProtocolType proto_model)
		{
			// The default fails for every protocol. A subclass must override this to produce a
			// transfer message.
			throw new NotImplementedException(string.Concat("Not implemented for protocol:", proto_model));
		}

        /// <summary>
        /// The container calls this with the node that precedes this event. The base implementation
        /// does nothing.
        /// </summary>
        public virtual void ReorderStationEvents(LinkedListNode<AbstractStationEventBase> prev)
        {
        }
    }
    
}
