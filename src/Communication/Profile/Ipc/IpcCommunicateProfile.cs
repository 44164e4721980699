//*************************************************************************  
//    描 述：Ipc通讯客户端配置信息
//*************************************************************************
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Communication.Protocol;
using Zenteto.CommonModelLibrary.Communication.Protocol.Stream;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Users;
using System;
using System.ComponentModel;
using System.Net;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Serialization;
using DescriptionAttribute = System.ComponentModel.DescriptionAttribute;
using XmlIgnoreAttribute = System.Xml.Serialization.XmlIgnoreAttribute;

namespace Zenteto.CommonModelLibrary.Communication.Profile.Ipc
{
    /// <summary>
    /// Ipc通讯配置信息，主要针对监测，json，xml，json等交互格式
    /// </summary>
    [DataContract(Namespace = "http://tempuri.org/DataContractSamples")]
    [Serializable]
    [ComVisible(true)]
    [ExpandableObject]
    [Description("IPC网络通讯配置信息")]
    public abstract class IpcCommunicateProfile : AbstractCommunicationProfile
    {
        #region 公有成员
        /// <summary>
        /// 默认监听端口
        /// </summary>
        [NonSerialized()]
        [XmlIgnore()]
        [IgnoreDataMember]
        public const int DEFAULT_LISTEN_PORT = 9865;
        #region 公共属性成员
        /// <summary>
        /// 端口
        /// </summary>
        private int mPort = DEFAULT_LISTEN_PORT;
        /// <summary>
        /// Port is saved both as a data-contract member and as an XML attribute. It starts at
        /// DEFAULT_LISTEN_PORT (9865) and is tagged with the Administrator and Engineer roles.
        /// </summary>
        [DataMember()]
        [XmlAttribute()]
        [Category("Data")]
        [OrderIndex(110)]
        [DisplayName("StringResources.Language.Port")]
        [Description("端口号")]
        [Permission(UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
        public virtual int Port
        {
            get
            {
                return this.mPort;
            }
            set
            {
                // Notification is raised only on a real change, so assigning the current value
                // again sends no event to listeners.
                if (this.mPort != value)
                {
                    // The previous value is kept before the field is overwritten so
                    // NotifyPropertyChanged receives both sides. For example, changing 9865 to
                    // 10000 reports old 9865 and new 10000.
                    int temp = this.mPort;
                    this.mPort = value;
                    NotifyPropertyChanged(temp, value, "Port");
                }
            }
        }

        #endregion
        #endregion
        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public IpcCommunicateProfile()
            : this(string.Empty, DEFAULT_LISTEN_PORT)
        { }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="name">监听名字</param>
        /// <param name="port">监听的端口</param>
        public IpcCommunicateProfile(string name, int port = DEFAULT_LISTEN_PORT)
            : base(name, EnumCommunicationDevice.IPC)
        {
            // The field is written directly, so setting the port during construction raises no
            // property-change notification.
            this.mPort =port;
        }
        /// <summary>构造函数</summary>
        public IpcCommunicateProfile(IpcCommunicateProfile other)
            : this()
        {
            // The parameterless constructor runs first, leaving an empty name, the IPC device and
            // port 9865. A deep CopyFrom of the source then overwrites those defaults.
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
            // A null source leaves this profile unchanged, and the base copy is skipped too.
            if (null == obj)
            {
                return;
            }

            // Shared settings are copied before the type check. A source of another profile type
            // still transfers its common fields, and only the port is left as it was.
            base.CopyFrom(obj, deepclone);

            if (!(obj is IpcCommunicateProfile))
            {
                return;
            }

            IpcCommunicateProfile temp = obj as IpcCommunicateProfile;

            // The port is copied through the field rather than the setter, so no change
            // notification fires here.
            this.mPort = temp.Port;
        }


        #endregion

        #region 公共方法
        /// <summary>
        /// 获取IPC通讯配置
        /// </summary>
        /// <returns></returns>
        public override EnumCommunicationMode GetCommunicationMode()
        {
            // Every IPC profile reports Ipc mode, whatever its port or protocol, unless a subclass
            // overrides this again.
            return EnumCommunicationMode.Ipc;
        }

        /// <summary>
        /// 转换成用于监听的对象
        /// </summary>
        /// <returns>监听的对象</returns>
        public virtual IPEndPoint ToRemoteIPEndPoint()
        {
            // IPAddress.Any matches every local interface, so the endpoint pairs all interfaces
            // with the configured port for listening.
            return new IPEndPoint(IPAddress.Any, Port);
        }

        public override string ToShortDescription()
        {
            StringBuilder builder = new StringBuilder();
            // The result is "IPC(" followed by the base description, the protocol model, a comma,
            // the port and ")". With port 9865 the text ends in ",9865)".
            builder.Append("IPC")
                .Append("(").Append(base.ToShortDescription())
                .Append(this.Protocol.Model.ToString()).Append(",")
                .Append(Port)
                .Append(")");
            return builder.ToString();
        }


        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            // GetType().Name gives the runtime class, so subclasses print their own name in the
            // form Name(name,device type,protocol model,port).
            builder.Append(this.GetType().Name)
                .Append("(").Append(this.Name)
                .Append(",").Append(this.DeviceType.ToString())
                .Append(",").Append(this.Protocol.Model.ToString())
                .Append(",").Append(Port)
                .Append(")");
            return builder.ToString();
        }
        #endregion

    }
}
