/*
 * Defines a concrete profile for the ICT agent tester. On top of the inherited link and station
 * settings it adds a single AutoReconnect flag that defaults to true. Every constructor path ends
 * at the name constructor, which passes the MacMini device and a newly created
 * StreamProtocolForIctAgent to the base class. CopyFrom first lets the base chain copy the shared
 * fields, then copies AutoReconnect only when the source is also an ICT agent profile. Clone uses
 * the copy constructor for a deep copy.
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
using System.Xml.Serialization;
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
    [Description("HTTP网络通讯配置信息")]
    [CustomImplConnection("Zenteto.CommonDeviceCommunicate.Communicate.MacTester.MacTesterIctAgentV2Connection", "ZentetoCommonDeviceCommunicate")]
    public class MacTesterIctAgentProfile : MacTesterAgentBaseProfile
    {
        /// <summary>
        /// 设置自动重连
        /// </summary>
        private bool mAutoReconnect = true;
        /// <summary>
        /// On by default. The setter stores and notifies only when the flag actually changes.
        /// </summary>
        [DataMember()]
        [XmlAttribute()]
        [Category("Data")]
        [OrderIndex(120)]
        [DisplayName("StringResources.Language.AutoReconnect")]
        [Description("是否自动重连")]
        public virtual bool AutoReconnect
        {
            get
            {
                return this.mAutoReconnect;
            }
            set
            {
                if (this.mAutoReconnect != value)
                {
                    bool temp = this.mAutoReconnect;
                    this.mAutoReconnect = value;
                    this.NotifyPropertyChanged(temp, value, "AutoReconnect");
                }
            }
        }

        #region 构造函数

        public MacTesterIctAgentProfile()
            : this(string.Empty)
        { }

        /// <summary>
        /// Each instance gets its own new StreamProtocolForIctAgent. The copy constructor builds
        /// one through this() before copying.
        /// </summary>
        public MacTesterIctAgentProfile(string name)
            : base(name, EnumCommunicationDevice.MacMini, new StreamProtocolForIctAgent())
        {
           
        }
   
        public MacTesterIctAgentProfile(MacTesterIctAgentProfile other)
            : this()
        {
            this.CopyFrom(other,true);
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

            base.CopyFrom(obj, deepclone);

            // A source of another MacTester agent type still passes on the shared fields, but
            // AutoReconnect keeps its current value.
            if (!(obj is MacTesterIctAgentProfile))
            {
                return;
            }

            MacTesterIctAgentProfile temp = obj as MacTesterIctAgentProfile;

            // Direct field assignment, so copying raises no AutoReconnect change notification.
            this.mAutoReconnect = temp.mAutoReconnect;
        }

        /// <summary>
        /// 克隆数据
        /// </summary>
        /// <returns></returns>
        public override INodeCloneAble Clone()
        {
            return new MacTesterIctAgentProfile(this);
        }
        #endregion
    }
}
