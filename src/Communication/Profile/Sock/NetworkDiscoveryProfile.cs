/*
 * Holds the settings for a network discovery connection on top of the user-custom communication
 * profile: a port (20185 by default), a loop read interval (5000 by default), a discovery server
 * address and a station name. Each setter stores the new value and raises a change notification
 * only when it differs from the stored one. CopyFrom first lets the base copy its part and then
 * copies this type's four fields. Clone and the AbstractNodeBase constructor both reach CopyFrom
 * with a deep copy, so every copy takes the same path.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Utils;
using System.Xml.Serialization;
using Zenteto.CommonModelLibrary.Communication.Protocol;
using Zenteto.CommonModelLibrary.Communication.Profile.UserCustom;
using IEnumerable = System.Collections.IEnumerable;
using DescriptionAttribute = System.ComponentModel.DescriptionAttribute;

namespace Zenteto.CommonModelLibrary.Communication.Profile.Sock
{
    /// <summary>
    /// The CustomImplConnection attribute ties this profile to a connection class named by its type
    /// name and assembly name, both given as strings.
    /// </summary>
    [Serializable]
    [Description("网络发现通讯配置信息")]
    [ComVisible(true)]
    [DataContract]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [CustomImplConnection("Zenteto.CommonDeviceCommunicate.Communicate.Other.NetworkDiscoveryConnection", "ZentetoCommonDeviceCommunicate")]
    public class NetworkDiscoveryProfile : UserCustomCommunicationProfile
    {
        private int mPort = 20185;


        private int mLoopReadInterval = 5000;

        private string mNetworkDiscoveryServerUrl = string.Empty;
        private string mStationName = string.Empty;

        public NetworkDiscoveryProfile()
            : this(string.Empty)
        {
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="name">通讯名称</param>
        public NetworkDiscoveryProfile(string name)
            : base(name)
        {
        }

        /// <summary>
        /// Starts from the empty-name defaults and then deep-copies from other. If other is not a
        /// NetworkDiscoveryProfile, only the base fields are taken and the four fields here keep
        /// their defaults.
        /// </summary>
        public NetworkDiscoveryProfile(AbstractNodeBase other)
            : this()
        {
            CopyFrom(other, true);
        }

        public NetworkDiscoveryProfile(string name, EnumCommunicationDevice device)
            : base(name, device)
        {
        }

        public NetworkDiscoveryProfile(string name, EnumCommunicationDevice device, AbstractProtocolBase protocol)
            : base(name, device, protocol)
        {
        }

        public override void CopyFrom(INodeCloneAble obj, bool deepclone)
        {
            if (obj == null)
            {
                return;
            }
            base.CopyFrom(obj, deepclone);
            // This check comes after the base copy, so a source of another profile type still
            // updates the base fields; only the fields declared here are skipped.
            if (!(obj is NetworkDiscoveryProfile))
            {
                return;
            }
            var s = obj as NetworkDiscoveryProfile;
            //逐个字段复制
            mPort = s.mPort;
            // The fields are written directly instead of through the properties, so copying raises
            // no property change notifications.
            mLoopReadInterval = s.mLoopReadInterval;
            mStationName = s.mStationName;
            mNetworkDiscoveryServerUrl = s.mNetworkDiscoveryServerUrl;
        }

        public override INodeCloneAble Clone()
        {
            return new NetworkDiscoveryProfile(this);
        }

        /// <summary>
        /// Each setter in this class compares with the stored value first, so assigning the same
        /// port twice raises one notification, carrying the old and new values.
        /// </summary>
        [DataMember]
        [XmlAttribute]
        [Description("端口号, 默认20185")]
        [DisplayName("StringResources.Language.Port")]
        [Category("Data"), OrderIndex(110)]
        public virtual int Port { get { return mPort; } set { if (mPort != value) { var oldvalue = mPort; mPort = value; NotifyPropertyChanged(oldvalue, value); } } }

        [DataMember, Description("循环读取间隔时间，默认2秒")]
        [DisplayName("StringResources.Language.LoopReadInterval")]
        [XmlAttribute]
        [Category("Data"), OrderIndex(135)]
        public virtual int LoopReadInterval { get { return mLoopReadInterval; } set { if (mLoopReadInterval != value) { var oldvalue = mLoopReadInterval; mLoopReadInterval = value; NotifyPropertyChanged(oldvalue, value); } } }



        [DataMember, Description("网络发现 服务器地址")]
        [DisplayName("StringResources.Language.Url")]
        [Category("Data")]
        [System.Xml.Serialization.XmlAttribute]
        [OrderIndex(136)]
        public virtual string NetworkDiscoveryServerUrl { get { return mNetworkDiscoveryServerUrl; } set { if (mNetworkDiscoveryServerUrl != value) { var oldvalue = mNetworkDiscoveryServerUrl; mNetworkDiscoveryServerUrl = value; NotifyPropertyChanged(oldvalue, value); } } }

        /// <summary>
        /// Unlike the other properties, StationName has no DataMember, so DataContract
        /// serialization leaves it out while XML serialization still writes it as an attribute.
        /// </summary>
        [XmlAttribute]
        [Category("Default")]
        [DisplayName("StringResources.Language.StationName")]
        [OrderIndex(330)]
        public virtual string StationName { get { return mStationName; } set { if (mStationName != value) { var oldvalue = mStationName; mStationName = value; NotifyPropertyChanged(oldvalue, value); } } }
    }
}
