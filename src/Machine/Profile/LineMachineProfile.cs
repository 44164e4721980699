/*
 * Holds the settings of one machine station: polling and heartbeat periods, run mode, serial
 * number, slot counts, the name of a station it depends on, target throughput, an update tick
 * count, alarm details and a list of attached communication-device profiles. Each property setter
 * writes its backing field only when the value differs, then raises a change notification carrying
 * the old and new value. Copying goes through CopyFrom, which lets the base class copy first and
 * then writes fields directly. It then clears both child lists, refills them with clones or shared
 * instances, and passes each child to CheckAndInitialize with this profile as parent. The first
 * attached device serves as the main device, and the interval getters return -1 unless both the
 * profile and that device are enabled.
 */
namespace Zenteto.CommonModelLibrary.Machine.Profile
{
    using Communication;
    using Communication.Profile;
    using Data;
    using Machine.TaskFlow.Profile.Controller;
    using Model;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;
    using Users;

    /// <summary>
    /// Marked for DataContract serialization and shown in property grids as an expandable object;
    /// the Attr.Permission and Attr.OrderIndex attributes on the members control who may edit them
    /// and their display order.
    /// </summary>
    [Serializable]
    [System.Runtime.InteropServices.ComVisible(true)]
    [DataContract]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class LineMachineProfile : TaskFlowControllerProfile, ICommunicationDeviceContainer
    {
        /// <summary>
        /// 轮讯频率 默认 500
        /// </summary>
        private int mLoopReadInterval = 500;
        /// <summary>
        /// 心跳频率 默认 2000
        /// </summary>
        private int mHeartBeatInterval = 2000;
        /// <summary>
        /// Unlike the other fields, the run mode is not reset in the name constructor, so it keeps
        /// this initializer value of Normal until CopyFrom or the setter changes it.
        /// </summary>
        private EnumMachineMode mMachineMode = EnumMachineMode.Normal;
        /// <summary>
        /// 机台序列号
        /// </summary>
        private string mSerialNumber = string.Empty;

        /// <summary>
        /// 载具储位数量
        /// </summary>
        private int mCarrierSlotCount = 1;
        /// <summary>
        /// 载盘穴位数量
        /// </summary>
        private int mTraySlotCount = 1;

        /// <summary>
        /// 依赖的工站名称
        /// </summary>
        private string mDepandMachine = string.Empty;

        /// <summary>
        /// 目标uph
        /// </summary>
        private int mTargetUph = ConstMachineDefine.UPH;

        /// <summary>
        /// The order of this list matters, because MainDevice always returns the element at index
        /// 0; the setter is private, so callers change the contents but never the list instance.
        /// </summary>
        [DataMember]
        [Category("Default")]
        [Description("关联联机设备")]
        [DisplayName("关联联机设备")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Attr.Permission(UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
        [Attr.OrderIndex(8000)]
        public virtual List<AbstractCommunicationProfile> AttachDevices { get; private set; } = new List<AbstractCommunicationProfile>();


        #region LineMachineProfile Design properties

        [DataMember]
        [XmlAttribute]
        [Category("Design")]
        [Description("轮询频率, 默认500毫秒")]
        [DisplayName("StringResources.Language.LoopReadInterval")]
        [Attr.Permission(UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
        [Attr.OrderIndex(510)]
        public virtual int LoopReadInterval
        {
            get
            {
                return mLoopReadInterval;
            }
            set
            {
                // The equality guard means assigning the current value raises no notification; the
                // old value is captured before the write so both values reach
                // NotifyPropertyChanged.
                if (mLoopReadInterval != value)
                {
                    var _oldvalue = mLoopReadInterval;
                    mLoopReadInterval = value;
                    NotifyPropertyChanged(_oldvalue, value, "LoopReadInterval");
                }
            }
        }

        [DataMember]
        [XmlAttribute]
        [Category("Design")]
        [Description("心跳检测频率， 默认2000毫秒")]
        [DisplayName("StringResources.Language.HeartBeatInterval")]
        [Attr.Permission(UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
        [Attr.OrderIndex(520)]
        public virtual int HeartBeatInterval
        {
            get
            {
                return mHeartBeatInterval;
            }
            set
            {
                if (mHeartBeatInterval != value)
                {
                    var _oldvalue = mHeartBeatInterval;
                    mHeartBeatInterval = value;
                    NotifyPropertyChanged(_oldvalue, value, "HeartBeatInterval");
                }
            }
        }

        [DataMember]
        [XmlAttribute]
        [Category("Design")]
        [Description("运行模式")]
        [DisplayName("StringResources.Language.MachineMode")]
        [Attr.Permission(UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
        [Attr.OrderIndex(521)]
        public virtual EnumMachineMode MachineMode
        {
            get
            {
                return mMachineMode;
            }
            set
            {
                if (mMachineMode != value)
                {
                    var _OldValue = mMachineMode;
                    mMachineMode = value;
                    NotifyPropertyChanged(_OldValue, value, "MachineMode");
                }
            }
        }

        /// <summary>
        /// Not marked with Attr.Permission, unlike the polling, heartbeat and mode settings.
        /// </summary>
        [DataMember]
        [XmlAttribute]
        [Description("机台序列号")]
        [DisplayName("StringResources.Language.SerialNumber")]
        [Category("Design")]
        [Attr.OrderIndex(530)]
        public virtual string SerialNumber
        {
            get { return mSerialNumber; }
            set
            {
                // The comparison ignores case, so changing "ab12" to "AB12" counts as equal: the
                // field keeps its old casing and no notification is raised.
                if (string.Compare(mSerialNumber, value, true) != 0)
                {
                    var _oldvalue = mSerialNumber;
                    mSerialNumber = value;
                    NotifyPropertyChanged(_oldvalue, value, "SerialNumber");
                }
            }
        }

        [DataMember]
        [XmlAttribute]
        [Category("Design")]
        [Description("载具穴位数量")]
        [DisplayName("StringResources.Language.CarrierSlotCount")]
        [Attr.OrderIndex(540)]
        public virtual int CarrierSlotCount
        {
            get
            {
                return mCarrierSlotCount;
            }
            set
            {
                if (mCarrierSlotCount != value)
                {
                    var _oldvalue = mCarrierSlotCount;
                    mCarrierSlotCount = value;
                    NotifyPropertyChanged(_oldvalue, value, "CarrierSlotCount");
                }
            }
        }

        [DataMember]
        [XmlAttribute]
        [Description("载盘穴位数量")]
        [DisplayName("StringResources.Language.TraySlotCount")]
        [Category("Design")]
        [Attr.OrderIndex(550)]
        public virtual int TraySlotCount
        {
            get
            {
                return mTraySlotCount;
            }
            set
            {
                if (mTraySlotCount != value)
                {
                    var _oldvalue = mTraySlotCount;
                    mTraySlotCount = value;
                    NotifyPropertyChanged(_oldvalue, value, "TraySlotCount");
                }
            }
        }

        [DataMember]
        [XmlAttribute]
        [Description("依赖的工站名称")]
        [DisplayName("StringResources.Language.DepandMachine")]
        [Category("Design")]
        [Attr.Permission(UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
        [Attr.OrderIndex(570)]
        public virtual string DepandMachine
        {
            get { return mDepandMachine; }
            set
            {
                // Case-insensitive like SerialNumber, so a rename that only changes letter case is
                // ignored.
                if (string.Compare(mDepandMachine, value, true) != 0)
                {
                    var _oldvalue = mDepandMachine;
                    mDepandMachine = value;
                    NotifyPropertyChanged(_oldvalue, value, "DepandMachine");
                }
            }
        }

        [DataMember]
        [XmlAttribute]
        [Description("目标UPH")]
        [DisplayName("StringResources.Language.TargetUph")]
        [Category("Design")]
        [Attr.OrderIndex(580)]
        public virtual int TargetUph
        {
            get
            {
                return mTargetUph;
            }
            set
            {
                if (mTargetUph != value)
                {
                    var _oldvalue = mTargetUph;
                    mTargetUph = value;
                    NotifyPropertyChanged(_oldvalue, value, "TargetUph");
                }
            }
        }

        /// <summary>
        /// Computed rather than stored, so it is excluded from both serializers; it returns null
        /// when no device is attached.
        /// </summary>
        [IgnoreDataMember]
        [XmlIgnore]
        [Category("Device")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Attr.OrderIndex(590)]
        public virtual AbstractCommunicationProfile MainDevice
        {
            get
            {
                if (AttachDevices.Count > 0)
                {
                    return AttachDevices[0];
                }

                return null;
            }
        }

        /// <summary>
        /// The getter hands out the live list, so edits to the returned list change this profile
        /// directly.
        /// </summary>
        [DataMember]
        [Category("Alarm")]
        [Description("设备报警信息")]
        [DisplayName("设备报警信息")]
        [Editor("Zenteto.Plugin.MachineTracer.PropertyEditor.MachineAlarmDetailUITypeEditor,Plugin.MachineTracer", typeof(System.Drawing.Design.UITypeEditor))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Attr.Permission(UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
        [Attr.OrderIndex(8001)]
        public virtual List<MachineAlarmDetail> MachineAlarms
        {
            get
            {
                return mMachineAlarms;
            }
            // The setter never stores the passed list: it clears the existing one, creating it if
            // null, and copies the items in, so assigning null or an empty list just empties the
            // alarms.
            set
            {
                (mMachineAlarms ?? (mMachineAlarms = new List<MachineAlarmDetail>())).Clear();
                if (value != null && value.Count > 0)
                {
                    mMachineAlarms.AddRange(value);
                    // Each copied alarm is given this profile as its parent so it is linked to its
                    // owner.
                    foreach (var alarm in value)
                    {
                        alarm.CheckAndInitialize(this);
                    }
                }
            }
        }

        /// <summary>
        /// Hidden from the property grid but still serialized, both as a data member and as an XML
        /// attribute.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DataMember]
        [XmlAttribute]
        [Attr.Permission(UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
        [Attr.OrderIndex(600)]
        public virtual long UpdateTimeTicks
        {
            get
            {
                return mUpdateTimeTicks;
            }
            set
            {
                if (mUpdateTimeTicks != value)
                {
                    var _oldvalue = mUpdateTimeTicks;
                    mUpdateTimeTicks = value;
                    NotifyPropertyChanged(_oldvalue, value, "UpdateTimeTicks");
                }
            }
        }

        /// <summary>
        /// Starts at 0 and is only changed through the setter or copied in CopyFrom.
        /// </summary>
        private long mUpdateTimeTicks = 0;

        #endregion LineMachineProfile Design properties

        #region Constructor

        /// <summary>
        /// Delegates to the name constructor with an empty name.
        /// </summary>
        public LineMachineProfile()
            : this(string.Empty)
        {
        }

        /// <summary>
        /// Initialized before any constructor body runs, so the name constructor needs no separate
        /// alarm-list setup.
        /// </summary>
        private List<MachineAlarmDetail> mMachineAlarms = new List<MachineAlarmDetail>();
        /// <summary>
        /// Resets the same defaults the field initializers set, and replaces AttachDevices with a
        /// fresh list after the base constructor has run.
        /// </summary>
        public LineMachineProfile(string name)
            : base(name)
        {
            mLoopReadInterval = 500;
            mHeartBeatInterval = 2000;
            mSerialNumber = string.Empty;
            mDepandMachine = string.Empty;
            mCarrierSlotCount = 1;
            mTraySlotCount = 1;
            mTargetUph = ConstMachineDefine.UPH;
            AttachDevices = new List<AbstractCommunicationProfile>();
        }

        /// <summary>
        /// Builds a deep copy; if other is null, CopyFrom returns at once and the new profile keeps
        /// its defaults.
        /// </summary>
        public LineMachineProfile(LineMachineProfile other)
            : this()
        {
            CopyFrom(other, true);
        }

        #endregion Constructor

        #region Clone CopyFrom

        /// <summary>
        /// Always produces a deep copy, because the copy constructor passes true for deepclone.
        /// </summary>
        public override INodeCloneAble Clone()
        {
            return new LineMachineProfile(this);
        }

        public override void CopyFrom(INodeCloneAble obj, bool deepclone)
        {
            // A null source leaves this profile unchanged, without even calling the base copy.
            if (obj == null)
            {
                return;
            }

            // The base copy runs for any source type; the fields below are copied only when the
            // source is a LineMachineProfile.
            base.CopyFrom(obj, deepclone);

            if (obj is LineMachineProfile)
            {
                var _other = obj as LineMachineProfile;

                // Fields are assigned directly rather than through the setters, so copying raises
                // no property-change notifications.
                mLoopReadInterval = _other.LoopReadInterval;
                mHeartBeatInterval = _other.HeartBeatInterval;
                mSerialNumber = _other.SerialNumber;
                mCarrierSlotCount = _other.CarrierSlotCount;
                mTraySlotCount = _other.TraySlotCount;
                mTargetUph = _other.TargetUph;
                mDepandMachine = _other.DepandMachine;
                mUpdateTimeTicks = _other.UpdateTimeTicks;
                mMachineMode = _other.mMachineMode;

                // Both child lists are emptied before refilling, so any devices or alarms this
                // profile held before are dropped rather than merged.
                mMachineAlarms.Clear();
                AttachDevices.Clear();

                if (deepclone)
                {
                    foreach (var item in _other.AttachDevices)
                    {
                        // In deep mode every device and alarm is cloned, so the two profiles share
                        // no child instances, and each clone is re-parented to this profile.
                        var _tmp = item.Clone() as AbstractCommunicationProfile;
                        AttachDevices.Add(_tmp);
                        _tmp.CheckAndInitialize(this);
                    }

                    foreach (var alarm in _other.mMachineAlarms)
                    {
                        var _tmp = alarm.Clone() as MachineAlarmDetail;
                        mMachineAlarms.Add(_tmp);
                        _tmp.CheckAndInitialize(this);
                    }
                }
                else
                {
                    // In shallow mode the same device and alarm instances end up in both profiles'
                    // lists, and each is passed to CheckAndInitialize with this profile as parent.
                    AttachDevices.AddRange(_other.AttachDevices);
                    foreach (var item in AttachDevices)
                    {
                        item.CheckAndInitialize(this);
                    }
                    mMachineAlarms.AddRange(_other.mMachineAlarms);
                    foreach (var alarm in mMachineAlarms)
                    {
                        alarm.CheckAndInitialize(this);
                    }
                }
            }
        }

        #endregion Clone CopyFrom

        #region CheckAndInitialize   Changed Name

        /// <summary>
        /// Runs the base initialization first, then makes sure both child lists exist. DataContract
        /// deserialization does not run constructors or field initializers, so either list can be
        /// null at this point.
        /// </summary>
        public override void CheckAndInitialize(object obj_parent)
        {
            base.CheckAndInitialize(obj_parent);

            if (AttachDevices == null)
            {
                AttachDevices = new List<AbstractCommunicationProfile>();
            }
            else
            {
                // Existing children are re-initialized with this profile as parent; a list that
                // was just created is empty, so it needs no loop.
                foreach (var item in AttachDevices)
                {
                    item.CheckAndInitialize(this);
                }
            }

            if (mMachineAlarms == null)
            {
                mMachineAlarms = new List<MachineAlarmDetail>();
            }
            else
            {
                foreach (var alarm in mMachineAlarms)
                {
                    alarm.CheckAndInitialize(this);
                }
            }
        }

        /// <summary>
        /// Renames this profile through the base class, then asks each attached device, from last
        /// to first, to rename itself. The value each device returns and its new Name are passed to
        /// CheckAndChangeDeviceName, and the result of the base rename is returned.
        /// </summary>
        public override string ChangeCopyObjectName()
        {
            var _name = base.ChangeCopyObjectName();

            for (var index = AttachDevices.Count - 1; index >= 0; index--)
            {
                var _profile = AttachDevices[index];
                var oldName = _profile.ChangeCopyObjectName();
                CheckAndChangeDeviceName(oldName, _profile.Name);
            }

            return _name;
        }

        #endregion CheckAndInitialize   Changed Name

        #region HeartBeat

        /// <summary>
        /// Returns -1 when the profile is disabled, has no device or its main device is disabled.
        /// Otherwise it returns the configured value raised to at least 1000 ms: a setting of 500
        /// gives 1000, and 2000 stays 2000.
        /// </summary>
        public virtual int GetHeartBeatInterval()
        {
            if (!Enable || MainDevice == null || !MainDevice.Enable)
            {
                return -1;
            }

            return Math.Max(1000, HeartBeatInterval);
        }

        #endregion HeartBeat

        #region LoopRead

        /// <summary>
        /// Same enable checks as the heartbeat, but no lower bound is applied, so a setting of 0 is
        /// returned as 0.
        /// </summary>
        public virtual int GetReadDataInterval()
        {
            if (!Enable || MainDevice == null || !MainDevice.Enable)
            {
                return -1;
            }

            return LoopReadInterval;
        }

        #endregion LoopRead

        public virtual bool ContainDeviceByName(string name)
        {
            // A null or empty name never matches; otherwise names compare without case, so
            // "Scanner1" matches "SCANNER1".
            if (string.IsNullOrEmpty(name))
            {
                return false;
            }

            if (AttachDevices == null || AttachDevices.Count == 0)
            {
                return false;
            }

            foreach (var item in AttachDevices)
            {
                if (string.Compare(name, item.Name, true) == 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the first attached device of the given type in list order, or null when none
        /// matches.
        /// </summary>
        public virtual AbstractCommunicationProfile GetDeviceProfile(EnumCommunicationDevice device_type)
        {
            if (AttachDevices == null || AttachDevices.Count == 0)
            {
                return null;
            }

            foreach (var item in AttachDevices)
            {
                if (item.DeviceType == device_type)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// True only if the first attached barcode scanner is enabled.
        /// </summary>
        public bool ContainBarCodeScanner()
        {
            return ContainDevice(EnumCommunicationDevice.BarCodeScanner);
        }

        /// <summary>
        /// Only the first device of the requested type is checked and its Enable flag is returned.
        /// If the first scanner is disabled and a later one is enabled, the result is still false.
        /// </summary>
        public virtual bool ContainDevice(EnumCommunicationDevice device_type)
        {
            if (AttachDevices == null || AttachDevices.Count == 0)
            {
                return false;
            }
            foreach (var device in AttachDevices)
            {
                if (device.DeviceType == device_type)
                {
                    return device.Enable;
                }
            }
            return false;
        }

        /// <summary>
        /// Combines the device types of all attached profiles with bitwise OR, whether or not they
        /// are enabled. For example, device types with values 1 and 4 give 5, and duplicates add
        /// nothing. Each value is cast to ushort first, so bits above 16 are dropped.
        /// </summary>
        public virtual int GetStationSupportDevice()
        {
            int _support = 0;
            if (AttachDevices == null || AttachDevices.Count == 0)
            {
                return _support;
            }

            foreach (var profile in AttachDevices)
            {
                _support |= (ushort)(profile.DeviceType);
            }

            return _support;
        }

        /// <summary>
        /// Returns the name of the first device of the given type, or an empty string when none
        /// matches.
        /// </summary>
        public virtual string GetDeviceName(EnumCommunicationDevice device_type)
        {
            if (AttachDevices != null && AttachDevices.Count > 0)
            {
                foreach (var profile in AttachDevices)
                {
                    if (profile.DeviceType == device_type)
                    {
                        return profile.Name;
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Lists the devices.
        /// </summary>
        /// <param name="list">The list.</param>
        /// <param name="filterdevice">The filterdevice.</param>
        public virtual void ListDevices(List<AbstractCommunicationProfile> list, EnumCommunicationDevice filterdevice = EnumCommunicationDevice.Unkown)
        {
            if (AttachDevices == null || AttachDevices.Count == 0)
            {
                return;
            }

            foreach (AbstractCommunicationProfile profile in AttachDevices)
            {
                // The Unkown filter, which is the default, selects every attached device; any
                // other value selects only devices of that type.
                if (filterdevice == EnumCommunicationDevice.Unkown || filterdevice == profile.DeviceType)
                {
                    // Clones are appended to the caller's list, so marking them disabled below
                    // leaves this profile's own devices untouched.
                    var _temp = profile.Clone() as AbstractCommunicationProfile;

                    // When this profile is disabled, every listed clone is marked disabled too,
                    // whatever its own setting was.
                    if (Enable == false)
                    {
                        _temp.Enable = false;
                    }

                    list.Add(_temp);
                }
            }
        }
    }
}
