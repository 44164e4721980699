using System;
using System.Text;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Xml;
using Zenteto.CommonModelLibrary.Model;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using Zenteto.CommonModelLibrary.Users;
using System.Drawing.Design;
using Zenteto.CommonModelLibrary.Attr;
using DescriptionAttribute = System.ComponentModel.DescriptionAttribute;

namespace Zenteto.CommonModelLibrary.Communication.Profile.Ipc
{
    [Serializable]
    [DataContract]
    [Description("IPC网络通讯配置信息")]
    [ComVisible(true)]
    // 2、运行期资讯中属性面板收集
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [CustomImplConnection("Zenteto.CommonDeviceCommunicate.Communicate.Stream.Ipc.IpcServerConnection", "ZentetoCommonDeviceCommunicate")]
    public class IpcServerCommunicateProfile : IpcCommunicateProfile, IUserDefineCustomClzzTypeName
    {
        #region 业务属性
        private string mCustomClzzTypeName = string.Empty;
        [DataMember]
        [Attr.Description("选择自定义实现的处理类，方便客制化。")]
        [Category("Default")]
        [DisplayName("StringResources.Language.CustomClzzTypeName")]
        [Editor("Zenteto.CommonControlLibrary.PropertyEditor.ListIpcServerDeviceConnectionUITypeEditor,ZentetoCommonControlLibrary", typeof(UITypeEditor))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Permission(UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
        [OrderIndex(310)]
        public virtual string CustomClzzTypeName
        {
            get
            {
                return mCustomClzzTypeName;
            }
            set
            {
                // Notifies only on a real change and passes the old and new value. Assigning the
                // same string raises nothing.
                if (mCustomClzzTypeName != value)
                {
                    string tmpOldValue = mCustomClzzTypeName;
                    mCustomClzzTypeName = value;
                    NotifyPropertyChanged(tmpOldValue, value);
                }
            }
        }

        //***************** 业务属性 **************************/
        //********** 设计，配置数据 属性 begin **********/
        private int mHeartbeatInterval = 1000;
        /// <summary>
        /// The value is in milliseconds and is written as an XML attribute. The setter does no
        /// range check.
        /// </summary>
        [DataMember]
        [Category("Data")]
        [Description("心跳间隔时间，默认1000毫秒")]
        [DisplayName("StringResources.Language.LoopReadInterval")]
        [XmlAttribute]
        [Permission(UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
        [OrderIndex(317)]
        public virtual int HeartbeatInterval
        {
            get
            {
                return mHeartbeatInterval;
            }
            set
            {
                if (mHeartbeatInterval != value)
                {
                    int tmpOldValue = mHeartbeatInterval;
                    mHeartbeatInterval = value;
                    NotifyPropertyChanged(tmpOldValue, value);
                }
            }
        }
        #endregion

        #region 构造函数
        /// <summary>
        /// Default profile with an empty name and DEFAULT_LISTEN_PORT.
        /// </summary>
        public IpcServerCommunicateProfile()
            : this(string.Empty, DEFAULT_LISTEN_PORT)
        {

        }

        public IpcServerCommunicateProfile(string name, int port = DEFAULT_LISTEN_PORT)
            : base(name, port)
        {

        }

        /// <summary>
        /// this() sets the defaults first, then CopyFrom overwrites them with a deep copy.
        /// </summary>
        public IpcServerCommunicateProfile(IpcServerCommunicateProfile other)
            : this()
        {
            CopyFrom(other, true);
        }
        #endregion

        #region INodeCloneAble接口实现
        public override void CopyFrom(INodeCloneAble obj, bool deepclone)
        {
            if (obj == null)
                return;

            // Base fields are copied before the type check, so a source of another profile type
            // still passes on its base settings.
            base.CopyFrom(obj, deepclone);

            if (!(obj is IpcServerCommunicateProfile))
                return;

            IpcServerCommunicateProfile sta = obj as IpcServerCommunicateProfile;
            // Fields are set directly rather than through the setters, so copying raises no
            // property-change notifications.
            this.mCustomClzzTypeName = sta.mCustomClzzTypeName;
            this.mHeartbeatInterval = sta.mHeartbeatInterval;
        }

        public override INodeCloneAble Clone()
        {
            // Deep copy made through the copy constructor.
            return new IpcServerCommunicateProfile(this);
        }
        #endregion

        #region 显示信息

        public override string ToShortDescription()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("IpcServer").Append("(").Append(base.ToShortDescription()).Append(this.Protocol.Model.ToString()).Append(",").AppendFormat("{0}", this.Port).Append(",").Append(")");
            return sb.ToString();
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // GetType() gives the runtime type, so a subclass prints its own name, e.g.
            // "SubProfile(name,DeviceType,Model,Port)".
            sb.Append(GetType().Name).Append("(").Append(this.Name).Append(",").Append(this.DeviceType.ToString()).Append(",")
                .Append(this.Protocol.Model.ToString()).Append(",").AppendFormat("{0}", this.Port).Append(")");
            return sb.ToString();
        }
        #endregion
    }
}
