/*
 * Holds the settings for a cylinder step, which turn into a runtime module through
 * GenerateTaskFlowModule. That method first tries an optional custom type name, handing this
 * profile to the type's constructor, and otherwise uses a fixed default type. Setters store a
 * value and notify only when it differs. CopyFrom copies every cylinder field after the base copy.
 * Clone builds a new profile and deep-copies into it, so each subclass overrides Clone to keep its
 * own type.
 */
namespace Zenteto.CommonModelLibrary.Machine.TaskFlow.Profile.Module.Io
{
    using System;
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using System.Runtime.Serialization;
    using Zenteto.CommonModelLibrary.Attr;
    using Zenteto.CommonModelLibrary.Model;
    using Zenteto.Logging;
    using System.Xml.Serialization;
    using System.Drawing.Design;
    using XmlIgnoreAttribute = System.Xml.Serialization.XmlIgnoreAttribute;

    /// <summary>
    /// 描述 : 气缸模块
    /// </summary>
    [Serializable]
    [System.ComponentModel.Description("气缸组件配置")]
    [DisplayName("气缸配置")]
    [ComVisible(true)]
    [DataContract]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class CylinderTaskFlowModuleProfile
        : TaskFlowModuleProfile
    {
        /// <summary>
        /// When this is empty, GenerateTaskFlowModule goes straight to the default type.
        /// </summary>
        private string mCustomModuleTypeName = string.Empty;
        /// <summary>
        /// Each IO index starts at -1, which the property descriptions mark as undefined. No setter
        /// checks the range.
        /// </summary>
        private int mTriggerIoIndex = -1;
        private int mSlaveTriggerIoIndex = -1;
        private int mBeginSensorIoIndex = -1;
        private int mFinishSensorIoIndex = -1;
        /// <summary>
        /// This is the default timeout. Per its description, -1 means waiting without limit.
        /// </summary>
        private int mCheckSensorTimeout = 5000;
        private int mCheckSensorConfirmCount = 0;

        /// <summary>
        /// The value is fixed for this class, so it is excluded from data contract and XML
        /// serialization and hidden from the property grid; nothing needs storing to restore it.
        /// </summary>
        [IgnoreDataMember]
        [Attr.Description("任务流程类型")]
        [XmlIgnore]
        [Attr.ReadOnly(true, true)]
        [Browsable(false)]
        [Category("Design")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [OrderIndex(101)]
        public override EnumTaskFlowType TaskFlowType => EnumTaskFlowType.Cylinder;

        /// <summary>
        /// The editor is named by an assembly-qualified string, so this library needs no
        /// compile-time reference to it. The stored name is later resolved with Type.GetType, which
        /// only finds types outside this assembly and mscorlib when the name is assembly-qualified.
        /// </summary>
        [DataMember]
        [Attr.Description("自定义任务流程类名")]
        [DisplayName("自定义任务流程")]
        [Category("Default")]
        [OrderIndex(400)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Editor("Zenteto.CommonControlLibrary.PropertyEditor.ListCylinderTaskFlowModuleUITypeEditor,ZentetoCommonControlLibrary", typeof(UITypeEditor))]
        public virtual string CustomModuleTypeName
        {
            get { return mCustomModuleTypeName; }
            set
            {
                // Strings compare by value, so reassigning equal text raises no notification.
                // Unlike the integer setters, this one passes the property name explicitly.
                if (mCustomModuleTypeName != value)
                {
                    string old = mCustomModuleTypeName;
                    mCustomModuleTypeName = value;
                    NotifyPropertyChanged(old, value, "CustomModuleTypeName");
                }
            }
        }

        [Attr.Description("气缸开关Io序号, -1为未定义")]
        [DisplayName("开关点位")]
        [DataMember]
        [OrderIndex(410)]
        [Category("气缸")]
        public virtual int TriggerIoIndex
        {
            get { return this.mTriggerIoIndex; }
            set
            {
                if (this.mTriggerIoIndex != value)
                {
                    int old = this.mTriggerIoIndex;
                    this.mTriggerIoIndex = value;
                    this.NotifyPropertyChanged(old, value);
                }
            }
        }

        [Attr.Description("气缸开关Io序号, -1为未定义")]
        [DisplayName("从开关点位")]
        [DataMember]
        [OrderIndex(420)]
        [Category("气缸")]
        public virtual int SlaveTriggerIoIndex
        {
            get { return this.mSlaveTriggerIoIndex; }
            set
            {
                if (mSlaveTriggerIoIndex != value)
                {
                    int old = this.mSlaveTriggerIoIndex;
                    this.mSlaveTriggerIoIndex = value;
                    this.NotifyPropertyChanged(old, value);
                }
            }
        }

        [Attr.Description("起点感应器Io序号, -1为未定义")]
        [DisplayName("起点感应器")]
        [DataMember]
        [OrderIndex(430)]
        [Category("气缸")]
        public virtual int BeginSensorIoIndex
        {
            get { return this.mBeginSensorIoIndex; }
            set
            {
                if (this.mBeginSensorIoIndex != value)
                {
                    int old = this.mBeginSensorIoIndex;
                    this.mBeginSensorIoIndex = value;
                    this.NotifyPropertyChanged(old, value);
                }
            }
        }

        [Attr.Description("终点感应器Io序号, -1为未定义")]
        [DisplayName("终点感应器")]
        [DataMember]
        [OrderIndex(440)]
        [Category("气缸")]
        public virtual int FinishSensorIoIndex
        {
            get { return this.mFinishSensorIoIndex; }
            set
            {
                if (this.mFinishSensorIoIndex != value)
                {
                    int old = this.mFinishSensorIoIndex;
                    this.mFinishSensorIoIndex = value;
                    this.NotifyPropertyChanged(old, value);
                }
            }
        }

        [Attr.Description("检测感应器超时报警时间, -1为一直等待")]
        [DisplayName("检测感应器超时报警")]
        [DataMember]
        [OrderIndex(450)]
        [Category("气缸")]
        public virtual int CheckSensorTimeout
        {
            get { return this.mCheckSensorTimeout; }
            set
            {
                if (this.mCheckSensorTimeout != value)
                {
                    int old = this.mCheckSensorTimeout;
                    this.mCheckSensorTimeout = value;
                    this.NotifyPropertyChanged(old, value);
                }
            }
        }

        [Attr.Description("检测感应器超时确认次数")]
        [DisplayName("检测感应器超时确认次数")]
        [DataMember]
        [OrderIndex(470)]
        [Category("气缸")]
        public virtual int CheckSensorConfirmCount
        {
            get { return this.mCheckSensorConfirmCount; }
            set
            {
                if (this.mCheckSensorConfirmCount != value)
                {
                    int old = this.mCheckSensorConfirmCount;
                    this.mCheckSensorConfirmCount = value;
                    this.NotifyPropertyChanged(old, value);
                }
            }
        }

        public CylinderTaskFlowModuleProfile()
        {
        }

        /// <summary>
        /// A null source leaves this object untouched. Base state is copied first, then the
        /// cylinder fields, but only when the source is a cylinder profile or a subclass. Fields
        /// are assigned directly, bypassing the setters, so copying raises no change notifications.
        /// The source's private fields are readable because it is the same class.
        /// </summary>
        public override void CopyFrom(INodeCloneAble obj, bool deepclone)
        {
            if (null == obj)
            {
                return;
            }
            base.CopyFrom(obj, deepclone);

            if (obj is CylinderTaskFlowModuleProfile)
            {
                var profile = obj as CylinderTaskFlowModuleProfile;
                this.mTriggerIoIndex = profile.TriggerIoIndex;
                this.mSlaveTriggerIoIndex = profile.SlaveTriggerIoIndex;
                this.mBeginSensorIoIndex = profile.BeginSensorIoIndex;
                this.mFinishSensorIoIndex = profile.FinishSensorIoIndex;
                this.mCheckSensorTimeout = profile.mCheckSensorTimeout;
                this.mCustomModuleTypeName = profile.mCustomModuleTypeName;
                this.mCheckSensorConfirmCount = profile.mCheckSensorConfirmCount;
            }
        }

        public override INodeCloneAble Clone()
        {
            var result = new CylinderTaskFlowModuleProfile();
            result.CopyFrom(this, true);
            return result;
        }

        /// <summary>
        /// For a custom name, Type.GetType looks the type up case-insensitively and returns null
        /// instead of throwing when it is missing. The type needs a public constructor that accepts
        /// this profile. If construction throws, a warning is logged and the default is used. A
        /// created object that is not an AbstractTaskFlowModuleBase becomes null and is returned
        /// without falling back.
        /// </summary>
        public override AbstractTaskFlowModuleBase GenerateTaskFlowModule()
        {
            // 按自定义类名构建，如果有的话
            if (!string.IsNullOrEmpty(this.CustomModuleTypeName))
            {
                var type = Type.GetType(this.CustomModuleTypeName, false, true);
                if (null != type)
                {
                    try
                    {
                        return Activator.CreateInstance(type, this) as AbstractTaskFlowModuleBase;
                    }
                    catch (Exception ex)
                    {
                        LoggerFactory.GetLogger(GetType()).Warnf("GenerateTaskFlowModule(5), name:'{0}', exception:{1}", this.CustomModuleTypeName, ex.ToString());
                    }
                }
            }

            // This is the default path. The two strings go to the inherited overload, and the
            // second is the full name of the CylinderTaskFlowModule type.
            return GenerateTaskFlowModule(
                "ZentetoCommonDeviceCommunicate",
                "Zenteto.CommonDeviceCommunicate.Machine.TaskFlow.Module.Io.Cylinder.CylinderTaskFlowModule");
        }
    }
}
