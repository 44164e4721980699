/*
 * Defines the shared settings for agent profiles of Mac-based testers. These are HTTP-style link
 * settings (address, port, method, content type, encoding, timeout, polling interval) and station
 * settings (slot count, test time, cache count, station name, version code). Each setter stores
 * and reports a value only when it differs from the current one, passing the old and new values to
 * NotifyPropertyChanged. CopyFrom chains to the base first, then copies every field here when the
 * source is a MacTesterAgentBaseProfile; derived profiles call it and add their own fields. Public
 * constructors default the device to MacMini, while protected ones let subclasses choose the
 * device and supply a protocol.
 */
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Communication.Protocol;
using Zenteto.CommonModelLibrary.Communication.Protocol.Stream;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Utils;
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Serialization;
using DescriptionAttribute = System.ComponentModel.DescriptionAttribute;

namespace Zenteto.CommonModelLibrary.Communication.Profile.MacTester
{
    /// <summary>
    ///  Http通讯服务器配置Profile基类
    /// </summary>
    [ComVisible(true)]
    [ExpandableObject]
    [DataContract(Namespace = "http://tempuri.org/DataContractSamples")]
    [Serializable]
    public abstract class MacTesterAgentBaseProfile : AbstractCommunicationProfile, IUserDefineCustomClzzTypeName, INetworkIpAddressProfile
    {
        #region 构造函数

        /// <summary>
        /// Chains to an empty name, and through the next constructor to the MacMini device.
        /// </summary>
        public MacTesterAgentBaseProfile()
            : this(string.Empty)
        { }

        public MacTesterAgentBaseProfile(string name)
            : this(name, EnumCommunicationDevice.MacMini)
        {

        }

        /// <summary>
        /// Lets a subclass pick the device; the protocol is left to the two-argument
        /// AbstractCommunicationProfile constructor.
        /// </summary>
        protected MacTesterAgentBaseProfile(string name, EnumCommunicationDevice device)
            : base(name, device)
        {

        }

        /// <summary>
        /// For subclasses that build their own protocol object, as MacTesterIctAgentProfile does
        /// with StreamProtocolForIctAgent.
        /// </summary>
        protected MacTesterAgentBaseProfile(string name, EnumCommunicationDevice device, AbstractProtocolBase protocol)
            : base(name, device, protocol)
        {

        }

        #endregion

        #region 公共属性成员
        /// <summary>
        /// 自定义类名称
        /// </summary>
        private string mCustomClzzTypeName = string.Empty;
        /// <summary>
        /// Type name of a custom connection class picked through the listed editor. The comparison
        /// is ordinal, so a case-only change still counts as a change.
        /// </summary>
        [DataMember()]
        [Category("Default")]
        [OrderIndex(312)]
        [Zenteto.CommonModelLibrary.Attr.Description("选择自定义实现的处理类，方便客制化。")]
        [DisplayName("StringResources.Language.CustomClzzTypeName")]
        [Editor("Zenteto.CommonControlLibrary.PropertyEditor.ListMacTesterDeviceConnectionUITypeEditor,ZentetoCommonControlLibrary", typeof(UITypeEditor))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public virtual string CustomClzzTypeName
        {
            get
            {
                return this.mCustomClzzTypeName;
            }
            set
            {
                if (this.mCustomClzzTypeName != value)
                {
                    string temp = this.mCustomClzzTypeName;
                    this.mCustomClzzTypeName = value;
                    NotifyPropertyChanged(temp, value, "CustomClzzTypeName");
                }
            }
        }

        /// <summary>
        /// 测试机的版本号
        /// </summary>
        private string mVersionCode = string.Empty;
        /// <summary>
        /// Has XmlAttribute but no DataMember, so DataContractSerializer leaves it out of a
        /// DataContract type while XmlSerializer still writes it. CopyFrom copies it either way.
        /// </summary>
        [XmlAttribute()]
        [Category("Default")]
        [OrderIndex(310)]
        [DisplayName("StringResources.Language.VersionCode")]
        public virtual string VersionCode
        {
            get
            {
                return this.mVersionCode;
            }
            set
            {
                if (this.mVersionCode != value)
                {
                    string temp = this.mVersionCode;
                    this.mVersionCode = value;
                    NotifyPropertyChanged(temp, value, "VersionCode");
                }
            }
        }
        /// <summary>
        /// 服务器ip地址
        /// </summary>
        private string mIpAddress = "127.0.0.1";
        [DataMember()]
        [XmlAttribute()]        
        [Category("Data")]
        [OrderIndex(100)]
        [DisplayName("StringResources.Language.IpAddress")]
        [Description("服务器ip地址")]
        public virtual string IpAddress
        {
            get
            {
                return this.mIpAddress;
            }
            set
            {
                // The comparison ignores case, so a case-only edit is not stored and not reported.
                // Null is accepted, so assigning null over a set address stores null.
                if (String.Compare(this.mIpAddress, value, true) != 0)
                {
                    string temp = this.mIpAddress;
                    this.mIpAddress = value;
                    NotifyPropertyChanged(temp, value, "IpAddress");
                }
            }
        }
        /// <summary>
        /// 端口号
        /// </summary>
        private int mPort = 80;
        /// <summary>
        /// Default is 80, with no range check. The property is virtual, but ToShortDescription and
        /// ToString read mPort and mIpAddress directly, so an override of these getters does not
        /// change those strings.
        /// </summary>
        [DataMember()]
        [XmlAttribute()]
        [Category("Data")]
        [OrderIndex(110)]
        [DisplayName("StringResources.Language.Port")]
        [Description("端口号")]
        public virtual int Port
        {
            get
            {
                return this.mPort;
            }
            set
            {
                if (this.mPort != value)
                {
                    int temp = this.mPort;
                    this.mPort = value;
                    NotifyPropertyChanged(temp, value, "Port");
                }
            }
        }

        /// <summary>
        /// Polling interval in milliseconds, default 100. Its backing field mLoopReadInterval is
        /// declared just below the property.
        /// </summary>
        [DataMember()]
        [XmlAttribute()]
        [Category("Data")]
        [OrderIndex(210)]
        [DisplayName("StringResources.Language.LoopReadInterval")]
        [Description("循环读取间隔时间，默认100毫秒")]
        public virtual int LoopReadInterval
        {
            get
            {
                return this.mLoopReadInterval;
            }
            set
            {
                if (this.mLoopReadInterval != value)
                {
                    int temp = this.mLoopReadInterval;
                    this.mLoopReadInterval = value;
                    NotifyPropertyChanged(temp, value, "LoopReadInterval");
                }
            }
        }
        private int mLoopReadInterval = 100;
        /// <summary>
        /// 设置超时时间，单位毫秒，默认 3000
        /// </summary>
        private int mTimeout = 3000;
        /// <summary>
        /// Default is 3000 ms, and no range check is made.
        /// </summary>
        [DataMember()]
        [XmlAttribute()]
        [Category("Data")]
        [OrderIndex(212)]
        [DisplayName("StringResources.Language.Timeout")]
        [Description("设置超时时间，单位毫秒，默认 3000")]
        public virtual int Timeout
        {
            get
            {
                return this.mTimeout;
            }
            set
            {
                if (this.mTimeout != value)
                {
                    int temp = this.mTimeout;
                    this.mTimeout = value;
                    this.NotifyPropertyChanged(temp, value, "Timeout");
                }
            }
        }

        /// <summary>
        /// http请求方式GET POST
        /// </summary>
        private EnumHttpMethod mHttpMethod;
        /// <summary>
        /// mHttpMethod has no initialiser, so a new profile starts at the enum's zero value until
        /// set or copied.
        /// </summary>
        [DataMember()]
        [XmlAttribute()]
        [Category("Data")]
        [OrderIndex(210)]
        [DisplayName("StringResources.Language.HttpMethod")]
        [Description("请求方式")]
        public virtual EnumHttpMethod HttpMethod
        {
            get
            {
                return this.mHttpMethod;
            }
            set
            {
                if (this.mHttpMethod != value)
                {
                    EnumHttpMethod temp = this.mHttpMethod;
                    this.mHttpMethod = value;
                    this.NotifyPropertyChanged(temp, value, "HttpMethod");
                }
            }
        }

        /// <summary>
        /// 请求数据的格式，表单form，json
        /// </summary>
        private EnumHttpContentType mContentType = EnumHttpContentType.Form;
        /// <summary>
        /// Unlike method and encoding, the content type is initialised explicitly, to Form.
        /// </summary>
        [DataMember()]
        [XmlAttribute()]
        [Category("Data")]
        [OrderIndex(210)]
        [DisplayName("StringResources.Language.ContentType")]
        [Description("内容格式")]
        public virtual EnumHttpContentType ContentType
        {
            get
            {
                return this.mContentType;
            }
            set
            {
                if (this.mContentType != value)
                {
                    EnumHttpContentType temp = this.mContentType;
                    this.mContentType = value;
                    this.NotifyPropertyChanged(temp, value, "ContentType");
                }
            }
        }

        /// <summary>
        /// 请求编码，utf-8, gbk, gb2312
        /// </summary>
        private EnumHttpEncoding mEncoding;
        /// <summary>
        /// mEncoding is also uninitialised, so it starts at the enum's zero value.
        /// </summary>
        [DataMember()]
        [XmlAttribute()]
        [Category("Data")]
        [OrderIndex(210)]
        [DisplayName("StringResources.Language.Encoding")]
        [Description("编码")]
        public virtual EnumHttpEncoding Encoding
        {
            get
            {
                return this.mEncoding;
            }
            set
            {
                if (this.mEncoding != value)
                {
                    EnumHttpEncoding temp = this.mEncoding;
                    this.mEncoding = value;
                    this.NotifyPropertyChanged(temp, value, "Encoding");
                }
            }
        }

        /// <summary>
        /// 最大穴位，机台的支持最大穴位数
        /// </summary>
        private int mMaxSlotCount = 1;
        /// <summary>
        /// Default is 1, and no lower bound is enforced, so zero or negative counts are stored as
        /// given.
        /// </summary>
        [DataMember()]
        [XmlAttribute()]
        [Category("Design")]
        [OrderIndex(312)]
        [DisplayName("StringResources.Language.MaxSlotCount")]
        [Description("穴位数，默认 1")]
        public virtual int MaxSlotCount
        {
            get
            {
                return this.mMaxSlotCount;
            }
            set
            {
                if (this.mMaxSlotCount != value)
                {
                    int temp = this.mMaxSlotCount;
                    this.mMaxSlotCount = value;
                    this.NotifyPropertyChanged(temp, value, "MaxSlotCount");
                }
            }
        }
        /// <summary>
        /// 机台继电器测试时长，单位毫秒
        /// </summary>
        private int mTestTimeMillisecond;
        /// <summary>
        /// mTestTimeMillisecond has no initialiser, so it reads 0 until set or copied.
        /// </summary>
        [DataMember()]
        [XmlAttribute()]
        [Category("Design")]
        [OrderIndex(313)]
        [DisplayName("StringResources.Language.TestTimeMillisecond")]
        [Description("标准测试时长，单位毫秒")]
        public virtual int TestTimeMillisecond
        {
            get
            {
                return this.mTestTimeMillisecond;
            }
            set
            {
                if (this.mTestTimeMillisecond != value)
                {
                    int temp = this.mTestTimeMillisecond;
                    this.mTestTimeMillisecond = value;
                    this.NotifyPropertyChanged(temp, value, "TestTimeMillisecond");
                }
            }
        }

        /// <summary>
        /// 缓存最大数量
        /// </summary>
        private int mMaxCacheCount;
        /// <summary>
        /// Starts at 0. This class only stores the value and does nothing with it beyond reporting
        /// changes and copying.
        /// </summary>
        [DataMember()]
        [XmlAttribute()]
        [Category("Design")]
        [OrderIndex(313)]
        [DisplayName("StringResources.Language.MaxCacheCount")]
        [Description("最大缓存数量，作为调度参考值")]
        public virtual int MaxCacheCount
        {
            get
            {
                return this.mMaxCacheCount;
            }
            set
            {
                if (this.mMaxCacheCount != value)
                {
                    int temp = this.mMaxCacheCount;
                    this.mMaxCacheCount = value;
                    this.NotifyPropertyChanged(temp, value, "MaxCacheCount");
                }
            }
        }

        /// <summary>
        /// Like VersionCode, StationName has XmlAttribute but no DataMember, so
        /// DataContractSerializer omits it while CopyFrom still copies it.
        /// </summary>
        private string mStationName = string.Empty;
        [XmlAttribute()]
        [Category("Default")]
        [OrderIndex(330)]
        [DisplayName("StringResources.Language.StationName")]
        public virtual string StationName
        {
            get
            {
                return this.mStationName;
            }
            set
            {
                if (this.mStationName != value)
                {
                    string temp = this.mStationName;
                    this.mStationName = value;
                    this.NotifyPropertyChanged(temp, value, "StationName");
                }
            }
        }
        #endregion

        #region INodeCloneAble 接口实现

        /// <summary>
        /// 拷贝ConfigProfile数据
        /// </summary>
        /// <param name="obj">源数据</param>
        /// <param name="deepclone">是否深拷贝</param>
        public override void CopyFrom(INodeCloneAble obj, bool deepclone)
        {
            // A null source leaves this profile untouched.
            if (null == obj)
            {
                return;
            }

            // Base state is copied first, so a source of another INodeCloneAble type still passes
            // on the fields the base class handles.
            base.CopyFrom(obj, deepclone);

            // Any other source type stops after the base copy, and these fields keep their current
            // values.
            if (!(obj is MacTesterAgentBaseProfile))
            {
                return;
            }

            MacTesterAgentBaseProfile temp = obj as MacTesterAgentBaseProfile;
            // Fields are assigned directly, so no change notifications are raised during a copy.
            // All are value types or strings, so deepclone makes no difference to these
            // assignments.
            mIpAddress = temp.mIpAddress;
            mPort = temp.mPort;
            mHttpMethod = temp.mHttpMethod;
            mEncoding = temp.mEncoding;
            mContentType = temp.mContentType;
            mTimeout = temp.mTimeout;
            mCustomClzzTypeName = temp.mCustomClzzTypeName;
            mMaxSlotCount = temp.mMaxSlotCount;
            mTestTimeMillisecond = temp.mTestTimeMillisecond;
            mVersionCode = temp.mVersionCode;
            mMaxCacheCount = temp.mMaxCacheCount;
            mStationName = temp.mStationName;
            mLoopReadInterval = temp.mLoopReadInterval;
        }
        #endregion

        #region 方法
        /// <summary>
        /// 获取通讯方式
        /// </summary>
        /// <returns></returns>
        public override EnumCommunicationMode GetCommunicationMode()
        {
            // Neither MacTesterAppleAgentProfile nor MacTesterIctAgentProfile overrides this, so
            // both report MacTester.
            return EnumCommunicationMode.MacTester;
        }

        /// <summary>
        /// 返回简要描述
        /// </summary>
        /// <returns></returns>
        public override string ToShortDescription()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("Http")
                .Append("(").Append(base.ToShortDescription())
                .Append(this.Protocol.Model.ToString()).Append(",")
                .AppendFormat("{0}:{1}", mIpAddress, mPort)
                .Append(")");
            return builder.ToString();
        }
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(this.GetType().Name)
                .Append("(").Append(Name)
                .Append(",").Append(DeviceType.ToString())
                .Append(",").Append(this.Protocol.Model.ToString())
                .Append(",").AppendFormat("{0}:{1}", mIpAddress, mPort)
                .Append(")");
            return builder.ToString();
        }
        #endregion
    }
}
