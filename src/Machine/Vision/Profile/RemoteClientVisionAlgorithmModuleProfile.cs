/*
 * Holds the settings for a step that hands its work to one or more remote server devices. These
 * cover how calls are balanced between the devices, which algorithm group to run on the server,
 * and the device names held as one string. Each setter stores only a changed value and reports it,
 * with the old one, through the base NotifyPropertyChanged. CopyFrom takes these three fields from
 * another instance after the base copy. Clone deep-copies into a profile made with the
 * parameterless constructor.
 */
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Users;
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using DescriptionAttribute = System.ComponentModel.DescriptionAttribute;

namespace Zenteto.CommonModelLibrary.Machine.Vision.Profile
{
    /// <summary>
    /// 调用远程服务器端视觉算法模块
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    [DataContract]
    [Description("调用远程服务器端视觉算法模块配置信息")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [CustomImplClz("Zenteto.CommonDeviceCommunicate.Machine.Vision.RemoteClientVisionAlgorithmModule", "ZentetoCommonDeviceCommunicate")]
    public class RemoteClientVisionAlgorithmModuleProfile : VisionAlgorithmModuleProfile
    {

        /// <summary>
        /// Defaults to master-slave balancing. The property summary names master-slave or polling
        /// as the modes.
        /// </summary>
        private EnumBalanceMode mBalanceMode = EnumBalanceMode.MasterSlave;

        /// <summary>
        /// 调用远程服务器端视觉算法模块选择模式-主从模式或者轮询模式
        /// </summary>
        [DataMember]
        [Attr.Description("负载均衡模式，指定调用远程服务器的规则")]
        [DisplayName("负载均衡模式")]
        [Category("Data")]
        [Permission(UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
        [OrderIndex(480)]
        public virtual EnumBalanceMode BalanceMode
        {
            get { return mBalanceMode; }
            set
            {
                if (mBalanceMode != value)
                {
                    var old = mBalanceMode;
                    mBalanceMode = value;
                    NotifyPropertyChanged(old, value);
                }
            }
        }
        /// <summary>
        /// Name of the algorithm group on the remote server. It is empty until set and is not
        /// checked against any server here.
        /// </summary>
        private string mRemoteVisionTaskName = string.Empty;
        /// <summary>
        /// 远程算法组合名称
        /// </summary>
        [DataMember]
        [Attr.Description("远程算法组合名称，远程服务器上的算法组合名称")]
        [DisplayName("远程算法组合名称")]
        [Category("Data")]
        [Permission(UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
        [OrderIndex(482)]
        public virtual string RemoteVisionTaskName
        {
            get { return mRemoteVisionTaskName; }
            set
            {
                if (mRemoteVisionTaskName != value)
                {
                    var old = mRemoteVisionTaskName;
                    mRemoteVisionTaskName = value;
                    NotifyPropertyChanged(old, value);
                }
            }
        }
        /// <summary>
        /// 远程服务器设备名称
        /// </summary>
        private string mRemoteServerDeviceName = string.Empty;
        /// <summary>
        /// 远程服务器设备名称 多个为 , 分隔
        /// </summary>
        [DataMember]
        [Editor("Zenteto.CommonControlLibrary.PropertyEditor.MultiSelectMachineDeviceUITypeEditor,ZentetoCommonControlLibrary", typeof(UITypeEditor))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Attr.Description("远程客户端设备名称列表, 可以将数据发送给多个设备处理")]
        [DisplayName("远程客户端设备列表")]
        [Category("Data")]
        [Permission(UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
        [OrderIndex(490)]
        public virtual string RemoteServerDeviceName
        {
            // Several device names are kept in this one string, separated by commas, for example
            // "A,B". No splitting or trimming happens in this class, so "A, B" is stored with its
            // space.
            get { return mRemoteServerDeviceName; }
            set
            {
                if (mRemoteServerDeviceName != value)
                {
                    var old = mRemoteServerDeviceName;
                    mRemoteServerDeviceName = value;
                    NotifyPropertyChanged(old, value);
                }
            }
        }

       

        public RemoteClientVisionAlgorithmModuleProfile()
        { }
        public RemoteClientVisionAlgorithmModuleProfile(string name)
            : base(name)
        {
        }
        /// <summary>
        /// The other node goes to the base constructor. Nothing of this class's own fields is read
        /// from it, so the three fields keep their defaults.
        /// </summary>
        public RemoteClientVisionAlgorithmModuleProfile(AbstractNodeBase other)
            : base(other)
        {
        }

        public override void CopyFrom(INodeCloneAble obj, bool deepclone)
        {
            base.CopyFrom(obj, deepclone);
            // A source of another type leaves the balance mode, task name and device list
            // unchanged.
            if (obj is RemoteClientVisionAlgorithmModuleProfile)
            {
                var algorithmModule = obj as RemoteClientVisionAlgorithmModuleProfile;
                // Fields are set directly, bypassing the setters, so copying raises no change
                // notifications.
                mRemoteServerDeviceName = algorithmModule.mRemoteServerDeviceName;
                mBalanceMode = algorithmModule.mBalanceMode;
                mRemoteVisionTaskName = algorithmModule.mRemoteVisionTaskName;
            }
        }


        public override INodeCloneAble Clone()
        {
            // This uses the parameterless constructor, not the copy constructor, so all values
            // come from CopyFrom with deepclone true.
            var node = new RemoteClientVisionAlgorithmModuleProfile();
            node.CopyFrom(this, true);
            return node;
        }
    }
}
