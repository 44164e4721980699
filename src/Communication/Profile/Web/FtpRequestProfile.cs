/*
 * Holds the connection settings of an FTP profile: server address and port, root folder, account
 * name and password, passive-mode and keep-alive flags, and two timeouts. These are exposed as
 * data-contract, XML-attribute and property-grid values. Each setter stores a value and raises
 * NotifyPropertyChanged only when the new value differs from the old one. The copy constructor and
 * Clone both go through CopyFrom, which copies the backing fields directly. The type names a
 * connection class through CustomImplConnection and reports CustomDevice as its communication
 * mode.
 */
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Utils;
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Serialization;
using DescriptionAttribute = System.ComponentModel.DescriptionAttribute;

namespace Zenteto.CommonModelLibrary.Communication.Profile.Web
{
    /// <summary>
    /// [Ftp通讯]配置信息
    /// </summary>
    [DataContract]
    [ComVisible(true)]
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [Description("Ftp网络通讯配置信息")]
    [CustomImplConnection("Zenteto.CommonDeviceCommunicate.Communicate.Stream.Web.FtpRequestConnection",
        "ZentetoCommonDeviceCommunicate")]
    public class FtpRequestProfile : AbstractCommunicationProfile,INetworkIpAddressProfile
    {
        /// <summary>
        /// 服务器ip地址
        /// </summary>
        private string mIpAddress = "";


        /// <summary>
        /// 端口号
        /// </summary>
        private int mPort = 21;


        /// <summary>
        /// 跟目录
        /// </summary>
        private string mRootFolder = "";
        /// <summary>
        /// 账户名称
        /// </summary>
        private string mUserName = string.Empty;

        /// <summary>
        /// 登录密码
        /// </summary>
        private string mPassword = string.Empty;

        /// <summary>
        /// 是否采用被动模式（Passive）
        /// </summary>
        private bool mUsePassive = true;
        /// <summary>
        /// 是否保持在线
        /// </summary>
        private bool mKeepAlive = true;
        /// <summary>
        /// 是超过单位毫秒，默认值是 30000 毫秒 （30秒 ）
        /// </summary>
        private int mReadWriteTimeout = 30000;
        /// <summary>
        /// 连接超时时间，单位毫秒，默认 3000
        /// </summary>
        private int mTimeout = 3000;

        /// <summary>
        /// 服务器ip地址
        /// </summary>
        [DataMember]
        [XmlAttribute]
        [Description("服务器ip地址")]
        [DisplayName("StringResources.Language.IpAddress"), Category("Data")]
        [OrderIndex(100)]
        public virtual string IpAddress
        {
            get => this.mIpAddress;
            set
            {
                // The comparison ignores case, so "Server" replacing "server" is treated as no
                // change: the old spelling stays and nothing is notified.
                if (string.Compare(this.mIpAddress, value, true) != 0)
                {
                    var oldvalue = this.mIpAddress;
                    this.mIpAddress = value;
                    this.NotifyPropertyChanged(oldvalue, value);
                }
            }
        }


        /// <summary>
        /// 端口号
        /// </summary>
        [DataMember]
        [XmlAttribute]
        [Description("端口号")]
        [DisplayName("StringResources.Language.Port"), Category("Data")]
        [OrderIndex(101)]
        public virtual int Port
        {
            get => this.mPort;
            set
            {
                // Defaults to 21 from the field initializer; no constructor here changes it, and
                // any int is accepted.
                if (this.mPort != value)
                {
                    var oldvalue = this.mPort;
                    this.mPort = value;
                    this.NotifyPropertyChanged(oldvalue, value);
                }

            }
        }


        /// <summary>
        /// 跟目录
        /// </summary>
        [DataMember]
        [XmlAttribute]
        [Description("跟目录")]
        [DisplayName("跟目录"), Category("Data")]
        [OrderIndex(102)]
        public virtual string RootFolder
        {
            get => this.mRootFolder;
            set
            {
                // Case-insensitive like IpAddress: a folder name that differs only in case is
                // neither stored nor notified.
                if (string.Compare(this.mRootFolder, value, true) != 0)
                {
                    var oldvalue = this.mRootFolder;
                    this.mRootFolder = value;
                    this.NotifyPropertyChanged(oldvalue, value);
                }
            }
        }

        /// <summary>
        /// 账户名称
        /// </summary>
        [DataMember]
        [XmlAttribute]
        [Description("账户名称")]
        [DisplayName("账户名称"), Category("Data")]
        [OrderIndex(105)]
        public virtual string UserName
        {
            get => this.mUserName;
            set
            {
                // Unlike the address and folder, this comparison is case-sensitive, so "admin" to
                // "Admin" is stored and raises a notification.
                if (string.Compare(this.mUserName, value) != 0)
                {
                    var oldvalue = this.mUserName;
                    this.mUserName = value;
                    this.NotifyPropertyChanged(oldvalue, value);
                }
            }
        }

        /// <summary>
        /// 登录密码
        /// </summary>
        [DataMember]
        [XmlAttribute]
        [Description("登录密码")]
        [DisplayName("登录密码"), Category("Data")]
        [OrderIndex(106)]
        public virtual string Password
        {
            get => this.mPassword;
            set
            {
                // A case-sensitive comparison like UserName; the value is serialized as a data
                // member and XML attribute like the other settings.
                if (string.Compare(this.mPassword, value) != 0)
                {
                    var oldvalue = this.mPassword;
                    this.mPassword = value;
                    this.NotifyPropertyChanged(oldvalue, value);
                }
            }
        }


        /// <summary>
        /// 是否采用被动模式（Passive）
        /// </summary>
        [DataMember]
        [XmlAttribute]
        [Description("是否采用被动模式（Passive）")]
        [DisplayName("被动模式"), Category("Data")]
        [OrderIndex(110)]
        public virtual bool UsePassive
        {
            get => this.mUsePassive;
            set
            {

                // Passive mode starts true and is only changed through this setter or CopyFrom.
                if (this.mUsePassive != value)
                {
                    var oldvalue = this.mUsePassive;
                    this.mUsePassive = value;
                    this.NotifyPropertyChanged(oldvalue, value);
                }
            }
        }

        /// <summary>
        /// 是否保持在线
        /// </summary>
        [DataMember]
        [XmlAttribute]
        [Description("是否保持在线")]
        [DisplayName("StringResources.Language.KeepAliveInterval"), Category("Design")]
        [OrderIndex(111)]
        public virtual bool KeepAlive
        {
            get => this.mKeepAlive;
            set
            {
                if (this.mKeepAlive != value)
                {
                    var oldvalue = this.mKeepAlive;
                    this.mKeepAlive = value;
                    this.NotifyPropertyChanged(oldvalue, value);
                }
            }
        }
        /// <summary>
        /// 读写超时时间，毫秒， 默认30000
        /// </summary>
        [DataMember]
        [XmlAttribute]
        [Description("读取超时时间，毫秒， 默认3000")]
        [DisplayName("StringResources.Language.ReadTimeout"), Category("Design")]
        [OrderIndex(112)]
        public virtual int ReadWriteTimeout
        {
            get => this.mReadWriteTimeout;
            set
            {
                // Default 30000 ms from the initializer, stored unchecked.
                if (this.mReadWriteTimeout != value)
                {
                    var oldvalue = this.mReadWriteTimeout;
                    this.mReadWriteTimeout = value;
                    this.NotifyPropertyChanged(oldvalue, value);
                }
            }
        }



        /// <summary>
        /// 设置连接超时时间，单位毫秒，默认 3000
        /// </summary>
        [DataMember]
        [XmlAttribute]
        [Description("设置连接超时时间，单位毫秒，默认 3000")]
        [DisplayName("StringResources.Language.Timeout"), Category("Design")]
        [OrderIndex(113)]
        public virtual int Timeout
        {
            get => this.mTimeout;
            set
            {
                // Default 3000 ms from the initializer; no range check, so 0 or negatives are kept
                // as given.
                if (this.mTimeout != value)
                {
                    var oldvalue = this.mTimeout;
                    this.mTimeout = value;
                    this.NotifyPropertyChanged(oldvalue, value);
                }
            }
        }

        /// <summary>
        /// 默认构造函数
        /// </summary>
        public FtpRequestProfile() : this(string.Empty, "")
        {

        }

        /// <summary>
        /// 指定名称和 服务器地址
        /// </summary>
        /// <param name="name"></param>
        public FtpRequestProfile(string name, string url = "") : base(name, EnumCommunicationDevice.HTTP)
        {

        }

        /// <summary>
        /// Defaults come first from the parameterless constructor, then every field is overwritten
        /// from other.
        /// </summary>
        public FtpRequestProfile(FtpRequestProfile other) : this()
        {
            this.CopyFrom(other, true);
        }

        /// <summary>
        /// 复制相关数据
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="deepclone"></param>
        public override void CopyFrom(Model.INodeCloneAble obj, bool deepclone)
        {
            // A null source changes nothing, not even the base part.
            if (obj == null) return;
            // The base part is copied before the type check, so a source of another profile type
            // only updates the common settings.
            base.CopyFrom(obj, deepclone);
            if (obj is FtpRequestProfile)
            {
                FtpRequestProfile param = obj as FtpRequestProfile;
                // Fields are copied straight from the source's backing fields, bypassing the
                // setters, so no change notifications fire. The strings are shared references,
                // which is harmless since strings are immutable.
                this.mIpAddress = param.mIpAddress;
                this.mPort = param.mPort;
                this.mUsePassive = param.mUsePassive;
                this.mUserName = param.mUserName;
                this.mPassword = param.mPassword;
                this.mTimeout = param.mTimeout;
                this.mKeepAlive = param.mKeepAlive;
                this.mReadWriteTimeout = param.mReadWriteTimeout;
                this.mRootFolder = param.mRootFolder;

            }
        }
        public override Model.INodeCloneAble Clone()
        {
            // A clone is built through the copy constructor, with deep cloning of the base part
            // requested.
            return new FtpRequestProfile(this);
        }

        public override EnumCommunicationMode GetCommunicationMode()
        {
            // Reports CustomDevice, not a dedicated FTP mode, for every instance.
            return EnumCommunicationMode.CustomDevice;
        }

        public override string ToShortDescription()
        {
            StringBuilder sb = new StringBuilder();
            // Includes only the base short description and the protocol model, not address or
            // port, e.g. base text B and model M give "Ftp(BM,)".
            sb.Append("Ftp")
                .Append("(")
                .Append(base.ToShortDescription())
                .Append(this.Protocol.Model.ToString()).Append(",")
                .Append(")");
            return sb.ToString();
        }
        public override string ToString()
        {
            StringBuilder s = new StringBuilder();
            // Uses the runtime type name followed by name, device type and protocol model, e.g.
            // "FtpRequestProfile(Site,<device type>,<model>,)".
            s.Append(this.GetType().Name)
                .Append("(").Append(this.Name)
                .Append(",").Append(this.DeviceType.ToString())
                .Append(",").Append(this.Protocol.Model.ToString())
                .Append(",")
                .Append(")");
            return s.ToString();
        }
    }
}
