//*************************************************************************  
//    描 述：Ipc通讯配置信息
//*************************************************************************
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Communication.Protocol;
using Zenteto.CommonModelLibrary.Communication.Protocol.Stream;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Users;
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Net;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using DescriptionAttribute = System.ComponentModel.DescriptionAttribute;

namespace Zenteto.CommonModelLibrary.Communication.Profile.Ipc
{
    /// <summary>
    /// Ipc通讯配置信息，主要针对监测，json，xml，json等交互格式
    /// </summary>
    [DataContract(Namespace = "http://tempuri.org/DataContractSamples")]
    [Serializable]
    [ComVisible(true)]
    [ExpandableObject()]
    [Description("IPC网络通讯配置信息")]
    [CustomImplConnection("Zenteto.CommonDeviceCommunicate.Communicate.Stream.Ipc.IpcClientConnection", "ZentetoCommonDeviceCommunicate")]
    public class IpcClientCommunicateProfile : IpcCommunicateProfile, IUserDefineCustomClzzTypeName, INetworkIpAddressProfile
    {
        #region 公共属性成员
        /// <summary>
        /// 自定义类名称
        /// </summary>
        private string mCustomClzzTypeName = string.Empty;
        /// <summary>
        /// Holds the type name of a custom connection class chosen through the listed editor, and
        /// is empty by default. Unlike the other settings here it has no XmlAttribute, so
        /// XmlSerializer writes it as an element rather than an attribute.
        /// </summary>
        [DataMember()]
        [Category("Default")]
        [OrderIndex(310)]
        [Zenteto.CommonModelLibrary.Attr.Description("选择自定义实现的处理类，方便客制化。")]
        [DisplayName("StringResources.Language.CustomClzzTypeName")]
        [Editor("Zenteto.CommonControlLibrary.PropertyEditor.ListIpcClientDeviceConnectionUITypeEditor,ZentetoCommonControlLibrary", typeof(UITypeEditor))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Permission(UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
        public virtual string CustomClzzTypeName
        {
            get
            {
                return this.mCustomClzzTypeName;
            }
            set
            {
                // Ordinal, case-sensitive comparison: a change only in letter case counts as a
                // change and is reported with the old and new values.
                if (this.mCustomClzzTypeName != value)
                {
                    string temp = this.mCustomClzzTypeName;
                    this.mCustomClzzTypeName = value;
                    NotifyPropertyChanged(temp, value, "CustomClzzTypeName");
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
        [OrderIndex(310)]
        [DisplayName("StringResources.Language.IpAddress")]
        [Description("服务器ip地址")]
        [Permission(UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
        public virtual string IpAddress
        {
            get
            {
                return this.mIpAddress;
            }
            set
            {
                if (String.Compare(this.mIpAddress, value, true) != 0)
                {
                    string temp = this.mIpAddress;
                    this.mIpAddress = value;
                    NotifyPropertyChanged(temp, value, "IpAddress");
                }
            }
        }

        /// <summary>
        /// 设置超时时间，单位毫秒，默认 8000
        /// </summary>
        private int mTimeout = 8000;
        /// <summary>
        /// Value is in milliseconds and is stored as given. No range check is made, so zero or
        /// negative values are accepted here.
        /// </summary>
        [DataMember()]
        [XmlAttribute()]
        [Category("Data")]
        [OrderIndex(311)]
        [DisplayName("StringResources.Language.Timeout")]
        [Description("设置超时时间，单位毫秒，默认 8000")]
        [Permission(UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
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
        /// 重试次数
        /// </summary>
        private int mRetryCount = 1;
        /// <summary>
        /// Default is 1, and no bound is enforced on the value. Unlike IpAddress and Timeout, this
        /// property and the next two carry no Permission attribute.
        /// </summary>
        [DataMember()]
        [XmlAttribute()]
        [Category("Data")]
        [OrderIndex(312)]
        [DisplayName("重试次数")]
        [Description("重试次数，默认 1")]
        public virtual int RetryCount
        {
            get
            {
                return this.mRetryCount;
            }
            set
            {
                if (this.mRetryCount != value)
                {
                    int temp = this.mRetryCount;
                    this.mRetryCount = value;
                    this.NotifyPropertyChanged(temp, value, "RetryCount");
                }
            }
        }

        /// <summary>
        /// 最大连接数
        /// </summary>
        private int mMaxConnectionCount = 10;
        [DataMember()]
        [XmlAttribute()]
        [Category("Data")]
        [OrderIndex(315)]
        [DisplayName("StringResources.Language.MaxConnCount")]
        [Description("最大连接数 10")]
        public virtual int MaxConnectionCount
        {
            get
            {
                return this.mMaxConnectionCount;
            }
            set
            {
                if (this.mMaxConnectionCount != value)
                {
                    int temp = this.mMaxConnectionCount;
                    this.mMaxConnectionCount = value;
                    this.NotifyPropertyChanged(temp, value, "MaxConnectionCount");
                }
            }
        }        
        /// <summary>
        /// 启用双通道模式
        /// </summary>
        private bool mEnableDualChannelModel = false;
        /// <summary>
        /// Off by default. The setter, like the others, notifies only when the flag actually flips.
        /// </summary>
        [DataMember()]
        [XmlAttribute()]
        [Category("Data")]
        [OrderIndex(316)]
        [DisplayName("启用双向模式")]
        [Description("双向模式，同时支持服务器模式，可以接受服务器回调事件")]
        [Permission(UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
        public virtual bool EnableDualChannelModel
        {
            get
            {
                return this.mEnableDualChannelModel;
            }
            set
            {
                if (this.mEnableDualChannelModel != value)
                {
                    bool temp = this.mEnableDualChannelModel;
                    this.mEnableDualChannelModel = value;
                    this.NotifyPropertyChanged(temp, value, "EnableDualChannelModel");
                }
            }
        }

        /// <summary>
        /// 心跳间隔，单位毫秒，默认2000毫秒
        /// </summary>
        private int mHeartbeatInterval = 2000;
        /// <summary>
        /// Milliseconds between heartbeats, default 2000. As with Timeout, no lower bound is
        /// checked.
        /// </summary>
        [DataMember()]
        [XmlAttribute()]
        [Category("Data")]
        [OrderIndex(317)]
        [DisplayName("StringResources.Language.LoopReadInterval")]
        [Description("心跳间隔时间，默认2000毫秒")]
        public virtual int HeartbeatInterval
        {
            get
            {
                return this.mHeartbeatInterval;
            }
            set
            {
                if (this.mHeartbeatInterval != value)
                {
                    int temp = this.mHeartbeatInterval;
                    this.mHeartbeatInterval = value;
                    NotifyPropertyChanged(temp, value, "HeartbeatInterval");
                }
            }
        }


        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public IpcClientCommunicateProfile()
            : this(string.Empty, DEFAULT_LISTEN_PORT)
        { }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="name">监听名字</param>
        /// <param name="port">监听的端口</param>
        public IpcClientCommunicateProfile(string name, int port = DEFAULT_LISTEN_PORT)
            : this(name,"127.0.0.1",port)
        {
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="name"></param>
        /// <param name="ip"></param>
        /// <param name="port"></param>
        public IpcClientCommunicateProfile(string name, string ip, int port)
            : base(name, port)
        {
            // Written to the field rather than through IpAddress, so construction raises no change
            // notification. Any ip passed in, including null or empty, is kept as is.
            this.mIpAddress = ip;
        }
        /// <summary>构造函数</summary>
        public IpcClientCommunicateProfile(IpcClientCommunicateProfile other)
            : this()
        {
            CopyFrom(other, true);
        }
        #endregion
        #region INodeCloneAble 成员
        /// <summary>
        /// 拷贝ConfigProfile数据
        /// </summary>
        /// <param name="obj">源数据</param>
        /// <param name="deepclone">是否深拷贝</param>
        public override void CopyFrom(INodeCloneAble obj, bool deepclone)
        {
            // A null source copies nothing, not even the base state.
            if (null == obj)
            {
                return;
            }

            // Base state is copied before the type check, so a source of another INodeCloneAble
            // type still passes on whatever the base class takes from it.
            base.CopyFrom(obj, deepclone);

            // A source that is not an IpcClientCommunicateProfile stops here, with only the base
            // state copied.
            if (!(obj is IpcClientCommunicateProfile))
            {
                return;
            }

            IpcClientCommunicateProfile temp = obj as IpcClientCommunicateProfile;
            // Fields are assigned directly, so copying raises no property-change notifications.
            // Every field copied here is an int, bool or string, so the same assignments serve
            // both deep and shallow copies.
            this.mIpAddress = temp.mIpAddress;

            this.mCustomClzzTypeName = temp.mCustomClzzTypeName;
            this.mTimeout = temp.mTimeout;
            this.mMaxConnectionCount = temp.mMaxConnectionCount;
            this.mRetryCount = temp.mRetryCount;
            this.mEnableDualChannelModel = temp.mEnableDualChannelModel;
            this.mHeartbeatInterval = temp.mHeartbeatInterval;
        }


        /// <summary>
        /// 克隆数据
        /// </summary>
        /// <returns></returns>
        public override INodeCloneAble Clone()
        {
            // Goes through the copy constructor: the defaults are applied first, then CopyFrom
            // runs with deepclone true.
            return new IpcClientCommunicateProfile(this);
        }
        #endregion

        #region 公共方法



        /// <summary>
        /// 转换成用于监听的对象
        /// </summary>
        /// <returns>监听的对象</returns>
        public override System.Net.IPEndPoint ToRemoteIPEndPoint()
        {
            if (string.IsNullOrEmpty(this.IpAddress))
            {
                return new System.Net.IPEndPoint(System.Net.IPAddress.Any, Port);
            }

            return new System.Net.IPEndPoint(System.Net.IPAddress.Parse(this.IpAddress), Port);
        }
        public override string ToShortDescription()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("IPC")
                .Append("(").Append(base.ToShortDescription())
                .Append(this.Protocol.Model.ToString()).Append(",")
                .AppendFormat("{0}:{1}", this.IpAddress, this.Port)
                .Append(",").Append(")");
            return builder.ToString();
        }
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(this.GetType().Name)
                .Append("(").Append(this.Name)
                .Append(",").Append(this.DeviceType.ToString())
                .Append(",").Append(this.Protocol.Model.ToString())
                .Append(",").AppendFormat("{0}:{1}", this.IpAddress, this.Port)
                .Append(")");
            return builder.ToString();
        }
        #endregion

    }
}
