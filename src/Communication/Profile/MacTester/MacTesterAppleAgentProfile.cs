/*
 * Gives a concrete profile for the Apple agent tester that adds no settings of its own. Its
 * constructors chain to MacTesterAgentBaseProfile(name), so the device is MacMini and the protocol
 * comes from the base constructors. Clone goes through the copy constructor, which applies
 * defaults and then deep-copies the inherited fields.
 */
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Communication.Protocol;
using Zenteto.CommonModelLibrary.Communication.Protocol.Stream;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Utils;
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using DescriptionAttribute = System.ComponentModel.DescriptionAttribute;

namespace Zenteto.CommonModelLibrary.Communication.Profile.MacTester
{
    /// <summary>
    ///  Http通讯配置信息
    /// </summary>
    [ComVisible(true)]
    [ExpandableObject]
    [DataContract(Namespace = "http://tempuri.org/DataContractSamples")]
    [Serializable]
    [Description("苹果测试机，苹果官方代理器")]
    [CustomImplConnection("Zenteto.CommonDeviceCommunicate.Communicate.MacTester.MacTesterAppleAgentConnection", "ZentetoCommonDeviceCommunicate")]
    public class MacTesterAppleAgentProfile : MacTesterAgentBaseProfile
    {
        #region 构造函数

        public MacTesterAppleAgentProfile()
            : this(string.Empty)
        { }

        public MacTesterAppleAgentProfile(string name)
            : base(name)
        {
           
        }
   
        public MacTesterAppleAgentProfile(MacTesterAppleAgentProfile other)
            : this()
        {
            // this() has already set the MacMini defaults. A null other makes CopyFrom return at
            // once, leaving those defaults in place.
            this.CopyFrom(other, true);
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
            if (null == obj)
            {
                return;
            }

            // Everything is copied by MacTesterAgentBaseProfile.CopyFrom, since this class holds
            // no fields of its own.
            base.CopyFrom(obj, deepclone);
        }

        /// <summary>
        /// 克隆数据
        /// </summary>
        /// <returns></returns>
        public override INodeCloneAble Clone()
        {
            return new MacTesterAppleAgentProfile(this);
        }
        #endregion
    }
}
