/*
 * Defines the shared base for communication profiles: configuration nodes that hold a device type,
 * a thread priority, a processing timeout, a protocol object, a list of custom key/value settings
 * and an event container. Construction, CopyFrom and CheckAndInitialize each make sure the
 * protocol and event container exist and pass them to CheckAndInitialize(this) so they are
 * attached to this profile. The kind of event container follows the protocol: a PLC-mode protocol
 * gets a PlcStationEventContainer and any other gets a plain StationEventContainer. That choice is
 * made again when the protocol or its Model changes. The custom settings are looked up by key
 * while holding a lock on the profile instance.
 */
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Base;
using Zenteto.CommonModelLibrary.Communication.Protocol;
using Zenteto.CommonModelLibrary.Communication.Protocol.Stream;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Model.Data;
using Zenteto.CommonModelLibrary.Users;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Numerics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Timers;
using System.Xml.Serialization;

namespace Zenteto.CommonModelLibrary.Communication.Profile
{
    /// <summary>
    /// Concrete profiles supply GetCommunicationMode and may override the virtual properties and
    /// the container factory.
    /// </summary>
    [Serializable]
    [ComVisible(true), DataContract()]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public abstract class AbstractCommunicationProfile : AbstractNodeBase
    {
        /// <summary>
        /// Chains through the overloads down to the protected constructor, so a bare profile gets
        /// an empty name, the PLC device type and a new StreamProtocolInfo.
        /// </summary>
        public AbstractCommunicationProfile()
            :this(string.Empty)
        {

        }
        public AbstractCommunicationProfile(string name)
            :this(name, EnumCommunicationDevice.PLC)
        {

        }
        public AbstractCommunicationProfile(string name, EnumCommunicationDevice device)
            : this(name, device, new StreamProtocolInfo())
        {
        }

        /// <summary>
        /// The order of steps matters because CreateStationEventContainer reads mProtocol: the
        /// protocol is set before the container is built so the container kind can reflect PLC
        /// mode.
        /// </summary>
        protected AbstractCommunicationProfile(string name, EnumCommunicationDevice device, AbstractProtocolBase protocol)
            : base(name)
        {
            mDeviceType = device;
            // This replaces the 8000 from the field initializer, which runs before this body, so a
            // newly constructed profile reports a timeout of 5000.
            mProcessTimeout = 5000;
            // A null protocol argument falls back to a stream protocol, so mProtocol is not null
            // once construction ends.
            if (null == protocol )
                mProtocol = new StreamProtocolInfo();
            else
                mProtocol = protocol;
            mPriority = ThreadPriority.Normal;
            CustomValues = new List<StringKeyValuePair>();
            EventContainer = CreateStationEventContainer();
        }

        /// <summary>
        /// Builds a default profile first so every member exists, then deep-copies other; if other
        /// is not a communication profile, only the base node state is copied.
        /// </summary>
        public AbstractCommunicationProfile(AbstractNodeBase other)
            :this()
        {
            CopyFrom(other,true);
        }

        public abstract EnumCommunicationMode GetCommunicationMode();

        /// <summary>
        /// Scalar settings are copied directly; the deepclone flag only changes how the protocol,
        /// the event container and the custom values are taken.
        /// </summary>
        public override void CopyFrom(INodeCloneAble obj, bool deepclone)
        {
            if (obj == null)
                return;
            base.CopyFrom(obj, deepclone);
            if (obj is AbstractCommunicationProfile)
            {
                AbstractCommunicationProfile srcobj = obj as AbstractCommunicationProfile;
                mProcessTimeout = srcobj.mProcessTimeout;
                mDeviceType = srcobj.mDeviceType;
                mPriority = srcobj.mPriority;
                // The list is cleared first so the copy replaces this profile's existing entries
                // instead of merging with them.
                CustomValues.Clear();
                if (deepclone)
                {
                    // Deep copy: the source protocol, container and each custom pair are cloned,
                    // and each clone is passed to CheckAndInitialize(this), so edits to the copy
                    // do not reach the source objects.
                    if (null != srcobj.mProtocol)
                        mProtocol = srcobj.Protocol.Clone();
                    else
                        mProtocol = new StreamProtocolInfo();
                    mProtocol.CheckAndInitialize(this);
                    if (null != srcobj.EventContainer)
                    {
                        EventContainer = srcobj.EventContainer.Clone();
                        EventContainer.CheckAndInitialize(this);
                    }
                    else
                    {
                        EventContainer = CreateStationEventContainer();
                    }
                    foreach (StringKeyValuePair p in srcobj.CustomValues)
                    {
                        StringKeyValuePair newp = p.Clone();
                        CustomValues.Add(newp);
                        newp.CheckAndInitialize(this);
                    }
                }
                else
                {
                    // Shallow copy keeps this profile's own protocol object and copies the
                    // source's protocol settings into it, while the event container and the custom
                    // pair objects are the same instances as the source's, each passed to
                    // CheckAndInitialize(this).
                    mProtocol.CopyFrom(srcobj.mProtocol, false);
                    mProtocol.CheckAndInitialize(this);
                    EventContainer = srcobj.EventContainer;
                    EventContainer.CheckAndInitialize(this);
                    CustomValues.AddRange(srcobj.CustomValues);
                    foreach (StringKeyValuePair p in CustomValues)
                        p.CheckAndInitialize(this);
                }
            }
        }

        /// <summary>
        /// Backing fields for the notifying properties below; the constructor overwrites the
        /// timeout and sets the others again.
        /// </summary>
        private EnumCommunicationDevice mDeviceType = EnumCommunicationDevice.PLC;
        private ThreadPriority mPriority = ThreadPriority.Normal;
        private int mProcessTimeout = 8000;
        private AbstractProtocolBase mProtocol;

        /// <summary>
        /// 通讯的类型
        /// </summary>
        [DataMember()]
        [XmlAttribute]
        [DisplayName("StringResources.Language.DeviceType")]
        [Category("Design")]
        [OrderIndex(20)]
        [Permission(UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
        [NotEqual(Value = EnumCommunicationDevice.Unkown)]
        public virtual EnumCommunicationDevice DeviceType
        {
            get
            {
                return mDeviceType;
            }
            set
            {
                // Assigning an equal value raises nothing; otherwise the old and new values are
                // reported, with the property name filled in by CallerMemberName.
                if (mDeviceType != value)
                {
                    EnumCommunicationDevice oldvlaue = mDeviceType;
                    mDeviceType = value;
                    NotifyPropertyChanged(oldvlaue, value);
                }
            }
        }

        [DataMember()]
        [DisplayName("StringResources.Language.Priority")]
        [XmlAttribute()]
        [Permission(UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
        [Category("Design")]
        [OrderIndex(21)]
        public virtual ThreadPriority Priority
        {
            get { return mPriority; }
            set
            {
                if (mPriority != value)
                {
                    ThreadPriority old = mPriority;
                    mPriority = value;
                    NotifyPropertyChanged(old, value);
                }
            }
        }

        /// <summary>
        /// 接口通讯线路使用的数据发送的超时，读取的超时时间
        /// </summary>
        [DataMember()]
        [DisplayName("StringResources.Language.ProcessTimeout")]
        [XmlAttribute]
        [Permission(UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
        [Category("Design")]
        [OrderIndex(22)]
        public virtual int ProcessTimeout
        {
            get { return mProcessTimeout; }
            set
            {
                // Any integer is stored as given; no range is enforced here.
                if (mProcessTimeout != value)
                {
                    int old = mProcessTimeout;
                    mProcessTimeout = value;
                    NotifyPropertyChanged(old, value);
                }
            }
        }

        /// <summary>
        /// 通讯协议码头的选择。配置不同的协议码头的类型。
        /// </summary>
        [DataMember()]
        [DisplayName("StringResources.Language.Protocol")]
        [Category("Design")]
        [Permission(UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
        [OrderIndex(23)]
        public virtual AbstractProtocolBase Protocol
        {
            get { return mProtocol; }
            set
            {
                // A new non-null protocol is attached to this profile before listeners are told of
                // the change; a null value is stored as given, and a later CheckAndInitialize
                // replaces it with a stream protocol.
                if ((mProtocol!= value))
                {
                    AbstractProtocolBase old = mProtocol;
                    mProtocol = value;
                    if (null != mProtocol)
                    {
                        mProtocol.CheckAndInitialize(this);
                    }
                    NotifyPropertyChanged(old, value);
                }
            }
        }

        /// <summary>
        /// 客户自定义属性
        /// </summary>
        [DataMember()]
        [DisplayName("StringResources.Language.CustomSettings")]
        [Category("Design")]
        [OrderIndex(30)]
        public List<StringKeyValuePair> CustomValues { get; set; } = new List<StringKeyValuePair>();

        /// <summary>
        /// 定义一堆事件的容器！这些都是基本事件。
        /// </summary>
        [DataMember()]
        [Category("StringResources.Language.Category_Events")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [OrderIndex(5000)]
        public virtual Communication.Events.StationEventContainer EventContainer { get; set; }

        public virtual string ToShortDescription()
        {
            return Name;
        }

        /// <summary>
        /// Produces TypeName[Name,DeviceType,Model,Enable,Remark,], with a trailing comma before
        /// the bracket because the separator is appended after Remark; Protocol must be non-null
        /// here because its Model is read.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(this.GetType().Name).Append("[")
                .Append(Name).Append(",")
                .Append(DeviceType.ToString()).Append(",")
                .Append(Protocol.Model.ToString()).Append(",")
                .Append(Enable).Append(",")
                .Append(Remark).Append(",")
                .Append("]");
            return sb.ToString();
        }

        /// <summary>
        /// Gives a comma-separated summary with no type name or brackets; Enable is written as the
        /// word Enable or Disable, and the protocol is shown through its own ToString.
        /// </summary>
        public virtual string ToConnectionDescription()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(Name).Append(",")
                .Append((Enable ? "Enable" : "Disable")).Append(",")
                .Append(DeviceType.ToString()).Append(",")
                .Append((Protocol.ToString())).Append(",")
                .Append(Remark);
            return sb.ToString();
        }

        /// <summary>
        /// Works as an upsert: the first pair whose key compares equal (string.Compare is
        /// case-sensitive and uses the current culture) has its value overwritten and is returned;
        /// otherwise a new pair is appended and returned.
        /// </summary>
        public StringKeyValuePair AddCustomProperty(string key,string value)
        {
            // Locks on the profile instance, which is the same lock the other custom-property
            // methods and CheckAndInitialize take, so their list access does not interleave.
            lock(this)
            {
                // A null list, as can come from the public setter or from data-contract
                // deserialization, which skips constructors and initializers, is replaced by an
                // empty one before the search.
                if (null == CustomValues)
                    CustomValues = new List<StringKeyValuePair>();
                foreach(StringKeyValuePair p in CustomValues)
                {
                    if (string.Compare(p.Key, key) == 0)
                    {
                        p.Value = value;
                        return p;
                    }
                }
                StringKeyValuePair item = new StringKeyValuePair(key,value);
                CustomValues.Add(item);
                return item;
            }
        }

        /// <summary>
        /// Removes the first pair with a matching key and returns it, or returns null when there is
        /// none; returning right after Remove means the loop never continues over the changed list.
        /// </summary>
        public StringKeyValuePair RemoveCustomProperty(string key)
        {
            lock (this)
            {
                if (null == CustomValues)
                    CustomValues =new List<StringKeyValuePair>();
                foreach (StringKeyValuePair p in CustomValues)
                {
                    if (string.Compare(p.Key, key) == 0)
                    {
                        CustomValues.Remove(p);
                        return p;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first matching value, or an empty string when the key is absent, so a
        /// missing key reads the same as a stored empty value.
        /// </summary>
        public string GetCustomPropertyValue(string key)
        {
            lock (this)
            {
                if (null == CustomValues)
                    CustomValues = new List<StringKeyValuePair>();
                foreach (StringKeyValuePair p in CustomValues)
                {
                    if (string.Compare(p.Key, key) == 0)
                    {
                        return p.Value;
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Parses the first matching value with int.Parse; a missing key or a value that fails to
        /// parse, such as "abc" or "3000000000", yields default_value, while "12" yields 12. Later
        /// pairs with the same key are not consulted.
        /// </summary>
        public int GetCustomPropertyInteger(string key, int default_value)
        {
            lock (this)
            {
                if (null == CustomValues)
                    CustomValues = new List<StringKeyValuePair>();
                foreach (StringKeyValuePair p in CustomValues)
                {
                    if (string.Compare(p.Key, key) == 0)
                    {
                        try
                        {
                            return int.Parse(p.Value);
                        }
                        catch
                        {

                        }
                        return default_value;
                    }
                }
            }
            return default_value;
        }
        /// <summary>
        /// Calls action for each pair in list order while holding the lock, and a null action does
        /// nothing; the action must not add or remove this profile's custom values, because the
        /// list is being enumerated.
        /// </summary>
        public void EnumCustomProperty(Action<string,string> action)
        {
            if (null == action)
                return;
            lock (this)
            {
                if (null == CustomValues)
                        CustomValues = new List<StringKeyValuePair>();
                    foreach (StringKeyValuePair p in CustomValues)
                    {
                    action(p.Key, p.Value);
                    }
            }
        }

        /// <summary>
        /// Runs the base step first, then, under the lock, makes sure the custom list, the event
        /// container and the protocol exist, and attaches each of them to this profile.
        /// </summary>
        public override void CheckAndInitialize(object obj_parent)
        {
            base.CheckAndInitialize(obj_parent);
            lock (this)
            {
                if (null == CustomValues)
                    CustomValues =new List<StringKeyValuePair>();
                else
                {
                    foreach (StringKeyValuePair p in CustomValues)
                    {
                        p.CheckAndInitialize(this);
                    }
                }
                if (null == EventContainer)
                    EventContainer = CreateStationEventContainer();
                EventContainer.CheckAndInitialize(this);
                // A container without a name takes the profile's name.
                if (string.IsNullOrEmpty(EventContainer.Name))
                    EventContainer.Name = Name;
                // A missing protocol becomes a stream protocol, the same fallback the constructor
                // uses.
                if (null == mProtocol)
                    mProtocol = new StreamProtocolInfo();
                mProtocol.CheckAndInitialize(this);
            }
        }

        /// <summary>
        /// A PLC-mode protocol gives a PlcStationEventContainer; anything else, including a null
        /// protocol, gives a plain StationEventContainer. Either one is named after the profile and
        /// attached to it before it is returned.
        /// </summary>
        protected virtual Communication.Events.StationEventContainer CreateStationEventContainer()
        {
            Communication.Events.StationEventContainer obj = null;
            if (null != mProtocol && mProtocol.IsPlcMode())
            {
                obj = new Zenteto.CommonModelLibrary.Communication.Events.PLC.PlcStationEventContainer();
                obj.Name = Name;
            }
            else
            {
                obj = new Zenteto.CommonModelLibrary.Communication.Events.StationEventContainer();
                obj.Name = Name;
            }
            obj.CheckAndInitialize(this);
            return obj;
        }

        protected override void NotifyPropertyChanged(object oldvalue, object newvalue, [CallerMemberName] string propertyName = "")
        {
            base.NotifyPropertyChanged(oldvalue, newvalue, propertyName);
            // The name comparison ignores case, and a Name change is copied onto the event
            // container so the two names stay the same.
            if (string.Compare(propertyName, "Name", true) == 0)
            {
                if (EventContainer != null)
                    EventContainer.Name = Name;
            }
        }

        public override void NotifyPropertyValueChangedEventHandler(object sender, PropertyChangedEventArgs e)
        {
            base.NotifyPropertyValueChangedEventHandler(sender, e);
            // Reacts to a Model change raised by this profile's own protocol object, or to any
            // Protocol change, by making the container kind match the protocol mode.
            if ((string.Compare(e.PropertyName, "Model",true) == 0 && sender.Equals(mProtocol)) || (string.Compare(e.PropertyName, "Protocol",true) == 0))
            {
                // In PLC mode an existing PLC container is kept so its configured events survive;
                // otherwise a new PLC-tagged container replaces the old one, whose events are not
                // carried over, and the property collection is reset.
                if (mProtocol.IsPlcMode())
                {
                    if (null != EventContainer && EventContainer is Zenteto.CommonModelLibrary.Communication.Events.PLC.PlcStationEventContainer)
                    {
                        return;
                    }
                    EventContainer = new Zenteto.CommonModelLibrary.Communication.Events.PLC.PlcStationEventContainer();
                    EventContainer.DeviceType = EnumCommunicationDevice.PLC;
                    EventContainer.Name = Name;
                    EventContainer.CheckAndInitialize(this);
                    this.ResetPropertyCollection();
                }
                else
                {
                    // In non-PLC mode only a missing or PLC container is replaced, by a plain
                    // container tagged IPC; an existing plain container is left as it is.
                    if (null == EventContainer || EventContainer is Zenteto.CommonModelLibrary.Communication.Events.PLC.PlcStationEventContainer)
                    {
                        EventContainer = new Zenteto.CommonModelLibrary.Communication.Events.StationEventContainer();
                        EventContainer.DeviceType = EnumCommunicationDevice.IPC;
                        EventContainer.Name = Name;
                        EventContainer.CheckAndInitialize(this);
                        this.ResetPropertyCollection();
                    }
                }
            }
        }


    }
}
