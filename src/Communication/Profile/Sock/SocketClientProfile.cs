using System;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Text;
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Utils;
using System.Xml.Serialization;
using DescriptionAttribute = System.ComponentModel.DescriptionAttribute;

namespace Zenteto.CommonModelLibrary.Communication.Profile.Sock
{
    [Serializable]
    [Description("Socket网络客户端配置信息")]
    [ComVisible(true)]
    [DataContract]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class SocketClientProfile : SocketProfile, IAutoLoopReadInterval, INetworkIpAddressProfile
    {
        private string mIpAddress = "127.0.0.1";

        private bool mAutoReconnect = true;

        private int mLoopReadInterval = 200;

        public SocketClientProfile()
            : this("")
        {
        }

        public SocketClientProfile(string name)
            : this(name, DEFAULT_LISTEN_PORT)
        {
        }

        public SocketClientProfile(string name, int port)
            : this(name, "127.0.0.1", port)
        {
        }

        public SocketClientProfile(string name, string ip, int port)
            : base(name, port)
        {
            mIpAddress = ip;
            mAutoReconnect = true;
        }

        /// <summary>
        /// Builds a default client and then deep-copies every field from other, including a cloned
        /// Route from the base copy.
        /// </summary>
        public SocketClientProfile(SocketClientProfile other)
            : this(string.Empty)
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
            // The base has already copied the socket fields from any SocketProfile source. Only a
            // client source supplies the address, the reconnect flag and the interval. The fields
            // are written directly, so no change notifications fire during the copy.
            if (!(obj is SocketClientProfile))
            {
                return;
            }
            var s = obj as SocketClientProfile;

            //逐个字段复制
            mAutoReconnect = s.AutoReconnect;
            mIpAddress = s.IpAddress;
            mLoopReadInterval = s.LoopReadInterval;
        }

        public override void CheckAndInitialize(object obj_parent)
        {
            base.CheckAndInitialize(obj_parent);
        }

        public override INodeCloneAble Clone()
        {
            return new SocketClientProfile(this);
        }

        public override IPEndPoint ToRemoteIPEndPoint()
        {
            if (string.IsNullOrEmpty(IpAddress))
            {
                return new IPEndPoint(IPAddress.Any, Port);
            }
            return new IPEndPoint(IPAddress.Parse(IpAddress), Port);
        }

        public override string ToString()
        {
            var builder = new StringBuilder();
            builder.Append(GetType().Name).Append("(")
                .Append(Name).Append(",").Append(DeviceType.ToString()).Append(",").Append(SockType.ToString()).Append(",")
            .Append(Protocol.Model.ToString()).Append(",")
            .AppendFormat("{0}:{1}", IpAddress, Port)
            .Append(")");
            return builder.ToString();
        }

        public override string ToShortDescription()
        {
            var builder = new StringBuilder();
            builder.Append("SockClient").Append("(").Append(base.ToShortDescription()).Append(IpAddress).Append(":").Append(Port).Append(")");
            return builder.ToString();
        }

        public override string ToConnectionDescription()
        {
            var builder = new StringBuilder();
            // Unlike ToString, this adds the Enable/Disable state and Remark, and it appends
            // Protocol.ToString() instead of Protocol.Model.
            builder.Append("SockClient").Append("(").Append(Name).Append(",").Append(Enable ? "Enable" : "Disable").Append(",")
                .AppendFormat("{0}:{1}", IpAddress, Port).Append(",")
            .Append(DeviceType.ToString()).Append(",").Append(Protocol.ToString()).Append(",").Append(Remark).Append(")");
            return builder.ToString();
        }

        [DataMember]
        [XmlAttribute]
        [Description("服务器ip地址")]
        [DisplayName("StringResources.Language.IpAddress")]
        [Category("Data"), OrderIndex(100)]
        public virtual string IpAddress { get { return mIpAddress; } set { if (string.Compare(mIpAddress, value, true) != 0) { var oldvalue = mIpAddress; mIpAddress = value; NotifyPropertyChanged(oldvalue, value); } } }

        [Description("是否自动重连")]
        [DisplayName("StringResources.Language.AutoReconnect")]
        [DataMember]
        [XmlAttribute]
        [Category("Data"), OrderIndex(120)]
        public virtual bool AutoReconnect { get { return mAutoReconnect; } set { if (mAutoReconnect != value) { var oldvalue = mAutoReconnect; mAutoReconnect = value; NotifyPropertyChanged(oldvalue, value); } } }

        [DataMember]
        [XmlAttribute]
        [Description("循环读取间隔时间，默认200毫秒")]
        [DisplayName("StringResources.Language.LoopReadInterval")]
        [Category("Data"), OrderIndex(135)]
        public virtual int LoopReadInterval { get { return mLoopReadInterval; } set { if (mLoopReadInterval != value) { var oldvalue = mLoopReadInterval; mLoopReadInterval = value; NotifyPropertyChanged(oldvalue, value); } } }
    }
}
