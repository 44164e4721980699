/*
 * Holds the settings shared by socket connections: port, read and write buffer sizes, timeouts,
 * retry count, split packet sizes, keep-alive interval, socket type, queue mode and a
 * RouteProfile. Each value property stores into a private field and raises a change notification
 * only on a real change. Route works differently: its setter binds the assigned RouteProfile to
 * this profile through CheckAndInitialize. CopyFrom lets the base copy first, then copies the
 * fields here, then either clones or copies the Route and rebinds it to the new owner.
 * SocketClientProfile builds on this type and overrides ToRemoteIPEndPoint.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Text;
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Utils;
using System.Xml.Serialization;
using Zenteto.CommonModelLibrary.Users;
using DescriptionAttribute = System.ComponentModel.DescriptionAttribute;

namespace Zenteto.CommonModelLibrary.Communication.Profile.Sock
{
    [Serializable]
    [Description("Socket网络通讯配置信息")]
    [ComVisible(true)]
    [DataContract]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class SocketProfile : AbstractCommunicationProfile, IReadBufferSize, IWriteBufferSize, ISplitBufferSize, IKeepAliveInterval
    {
        /// <summary>
        /// The default port, used by the constructors here and by SocketClientProfile when no port
        /// is given.
        /// </summary>
        [NonSerialized]
        [IgnoreDataMember]
        [System.Xml.Serialization.XmlIgnore]
        public const int DEFAULT_LISTEN_PORT = 9966;

        private int mPort = DEFAULT_LISTEN_PORT;



        private int mWriteBufferSize = 8192;

        private int mWriteTimeout = 3000;

        private int mWriteRetryCount = 0;

        private int mReadTimeout = 3000;

        private int mReadBufferSize = 8192;

        private int mSplitPacketSize = 4096;

        private int mSplitWritePacketSize = 0; //0表示用SplitPacketSize值

        private uint mKeepAliveInterval = 3000;

        private EnumCommunicationSocketType mSockType = EnumCommunicationSocketType.Tcp;

        private bool mIsQueueMode = false;

        private RouteProfile mRoute;

        public SocketProfile()
            : this(string.Empty, DEFAULT_LISTEN_PORT)
        {
        }

        /// <summary>
        /// Sets each default again explicitly, except SplitWritePacketSize, which keeps its
        /// initializer. Route is assigned through its setter, so CheckAndInitialize(this) runs on
        /// the new RouteProfile before the constructor returns.
        /// </summary>
        public SocketProfile(string name, int port = DEFAULT_LISTEN_PORT)
            : base(name)
        {
            mPort = port;
            mReadTimeout = 3000;
            mReadBufferSize = 8192;
            mWriteBufferSize = 8192;
            mWriteTimeout = 3000;
            mWriteRetryCount = 0;
            mSockType = EnumCommunicationSocketType.Tcp;
            mSplitPacketSize = 4096;
            mKeepAliveInterval = 3000;
            mIsQueueMode = false;
            Route = new RouteProfile();
        }

        /// <summary>
        /// Starts from the defaults, including a fresh Route, and then deep-copies other. Because
        /// the copy is deep, the Route created by this() is replaced by a clone of other's Route.
        /// </summary>
        public SocketProfile(SocketProfile other)
            : this()
        {
            CopyFrom(other, true);
        }

        public override void CopyFrom(INodeCloneAble obj, bool deepclone)
        {
            if (obj == null)
            {
                return;
            }
            base.CopyFrom(obj, deepclone);
            // The type check comes after the base copy, so a source that is not a SocketProfile
            // still updates the base fields and leaves the socket fields unchanged.
            if (!(obj is SocketProfile))
            {
                return;
            }
            var s = obj as SocketProfile;

            //逐个字段复制
            mPort = s.Port;
            // Every field is written directly instead of through its property, so copying raises
            // no property change notifications.
            mWriteBufferSize = s.WriteBufferSize;
            mWriteTimeout = s.WriteTimeout;
            mWriteRetryCount = s.WriteRetryCount;
            mReadTimeout = s.ReadTimeout;
            mReadBufferSize = s.ReadBufferSize;
            mKeepAliveInterval = s.KeepAliveInterval;
            mSockType = s.SockType;
            mIsQueueMode = s.IsQueueMode;
            mSplitWritePacketSize = s.mSplitWritePacketSize;
            mSplitPacketSize = s.mSplitPacketSize;
            // A deep copy replaces mRoute with a clone of the source route. A shallow copy keeps
            // the current RouteProfile object and copies the source route's contents into it with
            // deepclone set to false.
            if (deepclone)
            {
                mRoute = s.Route.Clone();
            }
            else
            {
                mRoute.CopyFrom(s.Route, false);
            }
            // mRoute was written directly above, which bypasses the Route setter. The route is
            // therefore rebound to this profile here after either branch, the same step the setter
            // and CheckAndInitialize perform.
            if (mRoute != null)
            {
                mRoute.CheckAndInitialize(this);
            }
        }

        public override INodeCloneAble Clone()
        {
            return new SocketProfile(this);
        }

        /// <summary>
        /// SocketClientProfile does not override this, so it also reports Socket.
        /// </summary>
        public override EnumCommunicationMode GetCommunicationMode()
        {
            return EnumCommunicationMode.Socket;
        }

        /// <summary>
        /// 获取远程终结点
        /// </summary>
        /// <returns>远程终结点</returns>
        public virtual IPEndPoint ToRemoteIPEndPoint()
        {
            return new IPEndPoint(IPAddress.Any, Port);
        }

        /// <summary>
        /// 获取显示名称的描述字符串
        /// </summary>
        /// <returns></returns>
        public override string ToShortDescription()
        {
            var builder = new StringBuilder();
            // Wraps the base short text and then appends the protocol model and the port. With the
            // default port, the text ends in ",9966)".
            builder.Append("Socket").Append("(").Append(base.ToShortDescription()).Append(Protocol.Model.ToString()).Append(",").Append(Port).Append(")");
            return builder.ToString();
        }

        /// <summary>
        /// 获取本对象属性的调试字符串
        /// </summary>
        /// <returns>本对象属性的调试字符串</returns>
        public override string ToString()
        {
            var builder = new StringBuilder();
            builder.Append(GetType().Name).Append("(")
            .Append(Name).Append(",").Append(DeviceType.ToString()).Append(",").Append(SockType.ToString()).Append(",")
            .Append(Protocol.Model.ToString()).Append(",")
            .Append(Port)
            .Append(")");
            return builder.ToString();
        }

        /// <summary>
        /// 数据校正
        /// </summary>
        /// <param name="obj_parent"></param>
        public override void CheckAndInitialize(object obj_parent)
        {
            // DataContract deserialization does not run constructors, so Route may be null if no
            // route was stored. In that case a new RouteProfile is created, and the route is
            // rebound to this profile every time this method runs.
            base.CheckAndInitialize(obj_parent);
            if (Route == null)
            {
                Route = new RouteProfile();
            }
            Route.CheckAndInitialize(this);
        }

        /// <summary>
        /// Each setting from here on names Administrator and Engineer, combined as flags, in its
        /// Permission attribute. The setters notify only when the value changes, passing the old
        /// and new values.
        /// </summary>
        [DataMember]
        [XmlAttribute]
        [Description("端口号")]
        [DisplayName("StringResources.Language.Port")]
        [Category("Data"), Permission(UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer), OrderIndex(110)]
        public virtual int Port { get { return mPort; } set { if (mPort != value) { var oldvalue = mPort; mPort = value; NotifyPropertyChanged(oldvalue, value); } } }

        [DataMember]
        [XmlAttribute]
        [Description("设置写缓冲区大小，默认8192")]
        [DisplayName("StringResources.Language.WriteBufferSize")]
        [Category("Data"), Permission(UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer), OrderIndex(111)]
        public virtual int WriteBufferSize { get { return mWriteBufferSize; } set { if (mWriteBufferSize != value) { var oldvalue = mWriteBufferSize; mWriteBufferSize = value; NotifyPropertyChanged(oldvalue, value); } } }

        [DataMember]
        [XmlAttribute]
        [Description("设置写超时时间，单位毫秒，默认 3000")]
        [DisplayName("StringResources.Language.WriteTimeout")]
        [Category("Data"), Permission(UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer), OrderIndex(112)]
        public virtual int WriteTimeout { get { return mWriteTimeout; } set { if (mWriteTimeout != value) { var oldvalue = mWriteTimeout; mWriteTimeout = value; NotifyPropertyChanged(oldvalue, value); } } }

        [DataMember]
        [XmlAttribute]
        [Description("发送失败重试次数")]
        [DisplayName("StringResources.Language.WriteRetryCount")]
        [Category("Data"), Permission(UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer), OrderIndex(113)]
        public virtual int WriteRetryCount { get { return mWriteRetryCount; } set { if (mWriteRetryCount != value) { var oldvalue = mWriteRetryCount; mWriteRetryCount = value; NotifyPropertyChanged(oldvalue, value); } } }

        [DataMember]
        [XmlAttribute]
        [Description("读取超时时间，毫秒， 默认3000")]
        [DisplayName("StringResources.Language.ReadTimeout")]
        [Category("Data"), Permission(UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer), OrderIndex(114)]
        public virtual int ReadTimeout { get { return mReadTimeout; } set { if (mReadTimeout != value) { var oldvalue = mReadTimeout; mReadTimeout = value; NotifyPropertyChanged(oldvalue, value); } } }

        [DataMember]
        [XmlAttribute]
        [Description("读取缓冲区大小，默认8192")]
        [DisplayName("StringResources.Language.ReadBufferSize")]
        [Category("Data"), Permission(UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer), OrderIndex(115)]
        public virtual int ReadBufferSize { get { return mReadBufferSize; } set { if (mReadBufferSize != value) { var oldvalue = mReadBufferSize; mReadBufferSize = value; NotifyPropertyChanged(oldvalue, value); } } }

        [DataMember]
        [XmlAttribute]
        [Description("读数据分包大小，默认4096")]
        [DisplayName("StringResources.Language.SplitPacketSize")]
        [Category("Data"), Permission(UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer), OrderIndex(116)]
        public virtual int SplitPacketSize { get { return mSplitPacketSize; } set { if (mSplitPacketSize != value) { var oldvalue = mSplitPacketSize; mSplitPacketSize = value; NotifyPropertyChanged(oldvalue, value); } } }

        [DataMember]
        [XmlAttribute]
        [Description("写数据分包大小，默认0, 0表示用SplitPacketSize值")]
        [DisplayName("StringResources.Language.SplitWritePacketSize")]
        [Category("Data"), Permission(UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer), OrderIndex(116)]
        public virtual int SplitWritePacketSize { get { return mSplitWritePacketSize; } set { if (mSplitWritePacketSize != value) { var oldvalue = mSplitWritePacketSize; mSplitWritePacketSize = value; NotifyPropertyChanged(oldvalue, value); } } }

        /// <summary>
        /// The type is uint, so a negative interval cannot be stored. The default of 3000 comes
        /// from both the field initializer and the constructor.
        /// </summary>
        [DataMember]
        [XmlAttribute]
        [Description("TCP心跳间隔, 探测时间间隔")]
        [DisplayName("StringResources.Language.KeepAliveInterval")]
        [Category("Data"), Permission(UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer), OrderIndex(116)]
        public virtual uint KeepAliveInterval { get { return mKeepAliveInterval; } set { if (mKeepAliveInterval != value) { var oldvalue = mKeepAliveInterval; mKeepAliveInterval = value; NotifyPropertyChanged(oldvalue, value); } } }

        [DataMember]
        [XmlAttribute]
        [Description("基础通讯协议类型, default : Tcp")]
        [DisplayName("StringResources.Language.SockType")]
        [Category("Data"), Permission(UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer), OrderIndex(120)]
        public virtual EnumCommunicationSocketType SockType { get { return mSockType; } set { if (mSockType != value) { var oldvalue = mSockType; mSockType = value; NotifyPropertyChanged(oldvalue, value); } } }

        [DataMember]
        [XmlAttribute]
        [Description("是否启用一应一答的队列模式")]
        [DisplayName("StringResources.Language.IsQueueMode")]
        [Category("Data"), Permission(UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer), OrderIndex(121)]
        public virtual bool IsQueueMode { get { return mIsQueueMode; } set { if (mIsQueueMode != value) { var oldvalue = mIsQueueMode; mIsQueueMode = value; NotifyPropertyChanged(oldvalue, value); } } }

        /// <summary>
        /// Unlike the other properties, this setter neither compares nor notifies. It stores any
        /// value, null included, and for a non-null route it calls CheckAndInitialize with this
        /// profile as the parent argument.
        /// </summary>
        [DataMember]
        [Description("远程路由支持")]
        [DisplayName("StringResources.Language.Route")]
        [Category("Data"), Permission(UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer), OrderIndex(130)]
        public virtual RouteProfile Route { get { return mRoute; } set { mRoute = value; if (mRoute != null) { mRoute.CheckAndInitialize(this); } } }

        /// <summary>
        /// Only forwards to the base. Because of CallerMemberName, setters that call it with two
        /// arguments get their own property name filled in by the compiler.
        /// </summary>
        protected override void NotifyPropertyChanged(object oldvalue, object newvalue, [CallerMemberName]string propertyName = "")
        {
            base.NotifyPropertyChanged(oldvalue, newvalue, propertyName);
        }
    }
}
