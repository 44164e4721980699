using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using Zenteto.CommonModelLibrary.Communication.Protocol;
using Zenteto.CommonModelLibrary.Model;

namespace Zenteto.CommonModelLibrary.Communication.Profile.UserCustom
{
    /// <summary>
    /// 用户自定义设备的通讯配置基类, 通讯方式为 CustomDevice
    /// </summary>
    [Serializable]
    [ComVisible(true), DataContract()]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public abstract class UserCustomCommunicationProfile : AbstractCommunicationProfile
    {
        protected UserCustomCommunicationProfile()
            : base()
        {
        }

        protected UserCustomCommunicationProfile(string name)
            : base(name)
        {
        }

        protected UserCustomCommunicationProfile(string name, EnumCommunicationDevice device)
            : base(name, device)
        {
        }

        protected UserCustomCommunicationProfile(string name, EnumCommunicationDevice device, AbstractProtocolBase protocol)
            : base(name, device, protocol)
        {
        }

        public override EnumCommunicationMode GetCommunicationMode()
        {
            return EnumCommunicationMode.CustomDevice;
        }
    }
}
