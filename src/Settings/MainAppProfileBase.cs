/*
 * Holds the main application's settings: window and form style, last exit time, upgrade checking,
 * log categories and retention, the plugin profile suffix, network discovery parameters, station
 * name and the roles allowed to use the machine start, stop and reset buttons. Every setter
 * compares the incoming value with the stored one and, only when they differ, stores it and passes
 * the old and new values to NotifyPropertyChanged. CopyFrom first lets the base class copy its own
 * state, then copies this class's fields; the copy constructor and Clone both route through it.
 * The attributes on each property set its data contract order and its property grid text,
 * category, editor, ordering and required permission.
 */
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Plugin;
using Zenteto.CommonModelLibrary.Users;
using Zenteto.Logging;
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;

namespace Zenteto.CommonModelLibrary.Settings
{
    /// <summary>
    /// 主程序的设置信息
    /// 属性类型的默认值可以不用初始化
    /// </summary>
    [Serializable]
    [System.Runtime.InteropServices.ComVisible(true)]
    [DataContract]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [DisplayName("AppProfile")]
    public class MainAppProfileBase : AbstractProfileSettings
    {
        /// <summary>
        /// Leaves every field at its initializer value, so a fresh profile starts with the defaults
        /// declared beside each field.
        /// </summary>
        public MainAppProfileBase()
        {
           
        }

        /// <summary>
        /// Runs the default constructor first, so every field holds its default before CopyFrom
        /// overwrites it from the source with deep cloning requested.
        /// </summary>
        public MainAppProfileBase(MainAppProfileBase other):this()
        {
            CopyFrom(other, true);
        }

        /// <summary>
        /// Fields are written directly rather than through the setters, so no change notification
        /// is raised for them and the Math.Max floor in the log setters is not re-applied to copied
        /// values.
        /// </summary>
        public override void CopyFrom(INodeCloneAble obj, bool deepclone)
        {
            // A null source leaves the profile unchanged, and even the base state is not touched.
            if (obj == null) return;
            // Base state is copied before the type check, so a source of another profile type
            // still transfers whatever the base class copies, while this class's fields keep their
            // current values.
            base.CopyFrom(obj, deepclone);
            if (obj is MainAppProfileBase)
            {
                MainAppProfileBase other = (obj as MainAppProfileBase);
                mContainerMaximized = other.ContainerMaximized;
                mLastExitTimeTicks = other.LastExitTimeTicks;
                mMainFormStyle = other.MainFormStyle;
                mLogLevel = other.LogLevel;
                mLogHoldingDays = other.LogHoldingDays;
                mLogSingleFileSize = other.LogSingleFileSize;
                // Private fields of the other instance are readable here because it is the same
                // class; the first group of assignments reads the public getters, which return the
                // same fields.
                mPluginProfileSuffix = other.mPluginProfileSuffix;
                mNetworkDiscoveryListenPort = other.mNetworkDiscoveryListenPort;
                mNetworkDiscoveryInterval = other.mNetworkDiscoveryInterval;
                mNetworkDiscoveryServerUrl = other.mNetworkDiscoveryServerUrl;
                mStationName = other.mStationName;
                mEnableAutoCheckUpgrade = other.mEnableAutoCheckUpgrade;

                // Button rights are copied in start, reset, stop order, which differs from their
                // declaration order; the order has no effect because each assignment is
                // independent.
                mMachineStartButtonRight = other.mMachineStartButtonRight;
                mMachineResetButtonRight = other.mMachineResetButtonRight;
                mMachineStopButtonRight = other.mMachineStopButtonRight;
            }
        }

        /// <summary>
        /// Builds the copy through the copy constructor, so the clone gets exactly what CopyFrom
        /// with deep cloning transfers, base state included.
        /// </summary>
        public override INodeCloneAble Clone()
        {
            return new MainAppProfileBase(this);
        }

        /// <summary>
        /// Adds no migration step of its own and only forwards the stored version to the base
        /// class.
        /// </summary>
        protected override void OnVersionUpgrade(int currentVersion)
        {
            base.OnVersionUpgrade(currentVersion);
        }

        /// <summary>
        /// Reports 1 as the latest version code for this profile type.
        /// </summary>
        public override int GetLastVersionCode()
        {
            return 1;
        }

        private bool mContainerMaximized = false;
        /// <summary>
        /// 主容器是否 最大化
        /// </summary>
        [DataMember(Order = 1000), Zenteto.CommonModelLibrary.Attr.Description("软件启动的时候，窗口是否最大化"), System.ComponentModel.Category("Design"),
            DisplayName("StringResources.Language.ContainerMaximized"), OrderIndex(1000)]
        [Permission(UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
        public virtual bool ContainerMaximized
        {
            get { return mContainerMaximized; }          
            // Setter pattern used by every property here: arguments are evaluated left to right,
            // so the first argument captures the old value before the embedded assignment stores
            // the new one, which becomes the second argument. For example, going from false to
            // true passes (false, true).
            set {
                if (mContainerMaximized != value)
                    NotifyPropertyChanged(mContainerMaximized, mContainerMaximized = value);
            }
        }


        /// <summary>
        /// New profiles start in the machine-buttons form style; only the Engineer role is listed
        /// in this property's permission.
        /// </summary>
        private EnumMainFormStyle mMainFormStyle = EnumMainFormStyle.MachineButtonsStyle;
        [DataMember(Order = 1010), Zenteto.CommonModelLibrary.Attr.Description("窗体风格"), System.ComponentModel.Category("Design"), 
            DisplayName("StringResources.Language.MainFormStyle"), OrderIndex(1010)]
        [Permission(UserRoleTypeEnum.Engineer)]
        public virtual EnumMainFormStyle MainFormStyle
        {
            get { return mMainFormStyle; }
            
            set {if (mMainFormStyle != value)
                NotifyPropertyChanged(mMainFormStyle, mMainFormStyle = value); }
        }


        /// <summary>
        /// Stored as a raw tick count, with 0 meaning none recorded yet. It is hidden from the
        /// property grid by Browsable(false), the read-only attribute and Invisible, but it still
        /// takes part in the data contract at order 1001.
        /// </summary>
        private long mLastExitTimeTicks = 0;
        /// <summary>
        /// 最后一次成功退出的时间
        /// </summary>
        [DataMember(Order = 1001), Zenteto.CommonModelLibrary.Attr.Description("程序最后一次退出时间"), System.ComponentModel.Category("Design"),
            Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DisplayName("StringResources.Language.LastExitTime")]
        [Permission(UserRoleTypeEnum.Engineer), Zenteto.CommonModelLibrary.Attr.OrderIndex(1001), Zenteto.CommonModelLibrary.Attr.ReadOnly(true, true), Invisible]
        public virtual long LastExitTimeTicks
        {
            get { return mLastExitTimeTicks; }

            set {
                if (mLastExitTimeTicks != value)
                    NotifyPropertyChanged(mLastExitTimeTicks, mLastExitTimeTicks = value);
            }
        }



        private bool mEnableAutoCheckUpgrade = true;
        /// <summary>
        /// 是否开启自动检测升级功能
        /// </summary>
        [DataMember(Order = 1002), Zenteto.CommonModelLibrary.Attr.Description("是否开启自动升级功能"), Category("Default"),
            DisplayName("StringResources.Language.AutoCheckUpgrade"), OrderIndex(1002)]
        [Permission(UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
        public virtual bool EnableAutoCheckUpgrade
        {
            get { return mEnableAutoCheckUpgrade; }

            set
            {
                if (mEnableAutoCheckUpgrade != value)
                    NotifyPropertyChanged(mEnableAutoCheckUpgrade, mEnableAutoCheckUpgrade = value);
            }
        }


        /// <summary>
        /// Flag combination edited with a flag enum editor; the default enables Error, Info, Warn,
        /// Exception and Fatal together, so any category not in this set is left out unless added.
        /// </summary>
        private Category mLogLevel = Category.Error | Category.Info | Category.Warn | Category.Exception |Category.Fatal;
        /// <summary>
        /// 记录事件的最小级别
        /// </summary>
        [DataMember(Order = 1011), Zenteto.CommonModelLibrary.Attr.Description("日志类型"), DisplayName("StringResources.Language.SupportLogLevel"), System.ComponentModel.Category("Design"), 
        System.ComponentModel.Editor("Zenteto.CommonControlLibrary.PropertyEditor.FlagEnumUITypeEditor,ZentetoCommonControlLibrary", typeof(System.Drawing.Design.UITypeEditor))]
        [OrderIndex(1011)]
        [Permission(UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
        public virtual Category LogLevel
        {
            get { return mLogLevel; }          
            set {
                if (mLogLevel != value)
                    NotifyPropertyChanged(mLogLevel, mLogLevel = value);
            }
        }

        private int mLogHoldingDays = 45;
        /// <summary>
        /// 日志保存有效期,默认45天
        /// </summary>
        [DataMember(Order = 1012), Zenteto.CommonModelLibrary.Attr.Description("日志保存天数"), DisplayName("StringResources.Language.LogHoldingDays"), System.ComponentModel.Category("Design")]
        [Permission(UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
        [OrderIndex(1012)]
        public virtual int LogHoldingDays
        {
            get { return this.mLogHoldingDays; }
            set {
                // The raw value is compared first and then clamped when stored, so the stored
                // number is never below 1. For example, setting 0 or -5 stores 1, while setting 30
                // stores 30.
                if (mLogHoldingDays != value)
                    NotifyPropertyChanged(mLogHoldingDays, mLogHoldingDays = Math.Max(1,value));
            }
        }

        /// <summary>
        /// Size of a single log file in megabytes, 100 by default.
        /// </summary>
        private int mLogSingleFileSize = 100;
        [DataMember(Order = 1013), DisplayName("StringResources.Language.LogSingleFileSize"), Zenteto.CommonModelLibrary.Attr.Description("单个日志文件大小，单位MB, 默认100MB"), System.ComponentModel.Category("Design")]
        [Permission(UserRoleTypeEnum.Engineer)]
        [OrderIndex(1013)]
        public virtual int LogSingleFileSize
        {
            get { return mLogSingleFileSize; }
            set {
                // Clamped the same way as LogHoldingDays, so a size of 0 or less is stored as 1.
                if (mLogSingleFileSize != value)
                    NotifyPropertyChanged(mLogSingleFileSize, mLogSingleFileSize = Math.Max(1, value));
            }
        }

        /// <summary>
        /// Hidden from the grid and serialized as an XML attribute; it shares its backing field
        /// with PluginProfileSuffixValue, so either property reads and writes the same suffix.
        /// </summary>
        [DataMember]
        [System.Xml.Serialization.XmlAttribute]
        [System.ComponentModel.Category("Default")]
        [System.ComponentModel.Description("默认插件配置文件后缀, 配置该后缀之后,系统会默认加载带该后缀的配置文件")]
        [DisplayName("StringResources.Language.PluginProfileSuffix"), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Permission(UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
        [OrderIndex(1022)]
        public virtual string PluginProfileSuffix
        {
            get
            {
                return mPluginProfileSuffix;
            }
            set
            {
                // The comparison ignores case, so changing only the letter case, for example from
                // "abc" to "ABC", counts as no change and the stored text keeps its original case.
                if (String.Compare(mPluginProfileSuffix, value, true) != 0)
                    NotifyPropertyChanged(mPluginProfileSuffix, mPluginProfileSuffix = value);
            }
        }

        /// <summary>
        /// Visible counterpart of PluginProfileSuffix that offers a list editor for picking a
        /// suffix; it uses the same case-insensitive comparison and the same backing field.
        /// </summary>
        [DataMember]
        [System.ComponentModel.Category("Default")]
        [System.ComponentModel.Description("默认插件配置文件后缀, 配置该后缀之后,系统会默认加载带该后缀的配置文件")]
        [DisplayName("StringResources.Language.PluginProfileSuffix")]
        [System.ComponentModel.Editor("Zenteto.CommonControlLibrary.PropertyEditor.ListPluginProfileSuffixUITypeEditor,ZentetoCommonControlLibrary", typeof(System.Drawing.Design.UITypeEditor))]
        [Permission(UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
        [OrderIndex(1023)]
        public virtual string PluginProfileSuffixValue
        {
            get
            {
                return mPluginProfileSuffix;
            }
            set
            {
                if (String.Compare(mPluginProfileSuffix, value, true) != 0)
                    NotifyPropertyChanged(mPluginProfileSuffix, mPluginProfileSuffix = value);
            }
        }


        /// <summary>
        /// Shared backing field of both suffix properties, declared after them and empty by
        /// default, which means no suffix is set.
        /// </summary>
        private string mPluginProfileSuffix = String.Empty;
        /// <summary>
        /// Listening port for network discovery, 20185 by default (see the field below); any int is
        /// accepted without a range check.
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("网络发现监听端口号, 默认20185")]
        [DisplayName("StringResources.Language.Port"), Category("StringResources.Language.NetworkDiscovery")]
        [Permission(UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
        [OrderIndex(1025)]
        public virtual int NetworkDiscoveryListenPort
        {
            get { return mNetworkDiscoveryListenPort; }
            set
            {
                if (mNetworkDiscoveryListenPort != value)
                    NotifyPropertyChanged(mNetworkDiscoveryListenPort, mNetworkDiscoveryListenPort = value); 
            }
        }

        private int mNetworkDiscoveryListenPort = 20185;

        /// <summary>
        /// Loop interval for network discovery, initialized to 30000 and stored as given with no
        /// lower bound.
        /// </summary>
        private int mNetworkDiscoveryInterval = 30000;
        [DataMember]
        [System.ComponentModel.Description("网络发现 循环间隔时间，默认2秒")]
        [DisplayName("StringResources.Language.LoopReadInterval")]
        [Permission(UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
        [Category("StringResources.Language.NetworkDiscovery")]
        [OrderIndex(1026)]
        public virtual int NetworkDiscoveryInterval
        {
            get { return mNetworkDiscoveryInterval; }
            set 
            { 
                if (mNetworkDiscoveryInterval != value)
                    NotifyPropertyChanged(mNetworkDiscoveryInterval, mNetworkDiscoveryInterval = value); 
            }
        }



        private string mNetworkDiscoveryServerUrl = String.Empty;
        [DataMember]
        [System.ComponentModel.Description("网络发现 服务器地址")]
        [DisplayName("StringResources.Language.Url")]
        [Category("StringResources.Language.NetworkDiscovery")]
        [Permission(UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
        [OrderIndex(1027)]
        public virtual string NetworkDiscoveryServerUrl
        {
            get { return mNetworkDiscoveryServerUrl; }
            set
            {
                // Uses ordinary string inequality, so unlike the plugin suffix a change of letter
                // case alone is treated as a change and stored.
                if (mNetworkDiscoveryServerUrl != value)
                    NotifyPropertyChanged(mNetworkDiscoveryServerUrl, mNetworkDiscoveryServerUrl = value);
            }
        }

        /// <summary>
        /// Station name, empty by default; the setter stores any text, including null, whenever it
        /// differs from the current value.
        /// </summary>
        private String mStationName = String.Empty;
        /// <summary>
        /// 站点名称
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute]
        [System.ComponentModel.DisplayName("StringResources.Language.StationName")]
        [System.ComponentModel.Category("Design")]
        [Permission(UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
        [OrderIndex(1028)]
        public virtual String StationName
        {
            get { return mStationName; }
            set
            {
                if (mStationName != value)
                    NotifyPropertyChanged(mStationName, mStationName = value);
            }
        }



        #region ButtonRight
        /// <summary>
        /// Role flags allowed to use the start button. The default Guest and the flag editor let
        /// several roles be combined. This property, the stop and reset rights and LogLevel all use
        /// DataMember Order 1011, and members with equal order are serialized in alphabetical
        /// order.
        /// </summary>
        private UserRoleTypeEnum mMachineStartButtonRight = UserRoleTypeEnum.Guest;
        /// <summary>
        /// 主容器启动按钮权限
        /// </summary>
        [DataMember(Order = 1011), Zenteto.CommonModelLibrary.Attr.Description("启动按钮权限"),
         DisplayName("StringResources.Language.MachineStartButtonRight"), Category("StringResources.Language.ButtonRight"),
        System.ComponentModel.Editor("Zenteto.CommonControlLibrary.PropertyEditor.FlagEnumUITypeEditor,ZentetoCommonControlLibrary", typeof(System.Drawing.Design.UITypeEditor))]
        [OrderIndex(1051)]
        [Permission(UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
        public virtual UserRoleTypeEnum MachineStartButtonRight
        {
            get { return mMachineStartButtonRight; }
            set
            {
                if (mMachineStartButtonRight != value)
                    NotifyPropertyChanged(mMachineStartButtonRight, mMachineStartButtonRight = value);
            }
        }
        /// <summary>
        /// Same scheme as the start button right, applied to the stop button, with Guest as the
        /// default.
        /// </summary>
        private UserRoleTypeEnum mMachineStopButtonRight = UserRoleTypeEnum.Guest;
        /// <summary>
        /// 主容器停止按钮权限
        /// </summary>
        [DataMember(Order = 1011), Zenteto.CommonModelLibrary.Attr.Description("停止按钮权限"),
         DisplayName("StringResources.Language.MachineStopButtonRight"), Category("StringResources.Language.ButtonRight"),
         System.ComponentModel.Editor("Zenteto.CommonControlLibrary.PropertyEditor.FlagEnumUITypeEditor,ZentetoCommonControlLibrary", typeof(System.Drawing.Design.UITypeEditor))]
        [OrderIndex(1051)]
        [Permission(UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
        public virtual UserRoleTypeEnum MachineStopButtonRight
        {
            get { return mMachineStopButtonRight; }
            set
            {
                if (mMachineStopButtonRight != value)
                    NotifyPropertyChanged(mMachineStopButtonRight, mMachineStopButtonRight = value);
            }
        }

        /// <summary>
        /// Same scheme again for the reset button. All three button rights share OrderIndex 1051,
        /// so that attribute alone sets no order among them.
        /// </summary>
        private UserRoleTypeEnum mMachineResetButtonRight = UserRoleTypeEnum.Guest;
        /// <summary>
        /// 主容器重置按钮权限
        /// </summary>
        [DataMember(Order = 1011), Zenteto.CommonModelLibrary.Attr.Description("重置按钮权限"),
         DisplayName("StringResources.Language.MachineResetButtonRight"), Category("StringResources.Language.ButtonRight"),
         System.ComponentModel.Editor("Zenteto.CommonControlLibrary.PropertyEditor.FlagEnumUITypeEditor,ZentetoCommonControlLibrary", typeof(System.Drawing.Design.UITypeEditor))]
        [OrderIndex(1051)]
        [Permission(UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
        public virtual UserRoleTypeEnum MachineResetButtonRight
        {
            get { return mMachineResetButtonRight; }
            set
            {
                if (mMachineResetButtonRight != value)
                    NotifyPropertyChanged(mMachineResetButtonRight, mMachineResetButtonRight = value);
            }
        }
        #endregion
    }
}
