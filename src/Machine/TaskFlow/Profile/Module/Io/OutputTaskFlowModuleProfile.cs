/*
 * Configures a task flow that drives one IO output point: its index, an on/off style action and a
 * switch interval. An optional custom class name can replace the built-in module. Setters raise
 * NotifyPropertyChanged only on an actual change. CopyFrom copies backing fields without
 * notifications, and Clone uses it. GenerateTaskFlowModule tries the custom class with this
 * profile as constructor argument, then falls back to the built-in output module.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Model.Motion;
using Zenteto.Logging;
using DescriptionAttribute = Zenteto.CommonModelLibrary.Attr.DescriptionAttribute;
using XmlIgnoreAttribute = System.Xml.Serialization.XmlIgnoreAttribute;


namespace Zenteto.CommonModelLibrary.Machine.TaskFlow.Profile.Module.Io
{
    /// <summary>
    /// io输出点位
    /// </summary>
    [Serializable]
    [System.ComponentModel.Description("IO输出点位")]
    [System.Runtime.InteropServices.ComVisible(true)]
    [DataContract]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [DisplayName("IO输出点位")]
    public class OutputTaskFlowModuleProfile : TaskFlowModuleProfile
    {
        /// <summary>
        /// 任务流程类型
        /// </summary>
        [IgnoreDataMember]
        [Description("任务流程类型")]
        [XmlIgnore]
        [Category("Design"), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [OrderIndex(1 * 100 + 1)]
        public override EnumTaskFlowType TaskFlowType { get { return EnumTaskFlowType.IO; } }

        /// <summary>
        /// Empty by default, which makes GenerateTaskFlowModule use the built-in output module. Its
        /// property editor is named as a type string.
        /// </summary>
        private string mCustomModuleTypeName = string.Empty;
        /// <summary>
        ///  自定义模块类型名称
        /// </summary>
        [DataMember]
        [Description("自定义任务流程类名")]
        [Category("Default")]
        [DisplayName("自定义任务流程")]
        [Editor("Zenteto.CommonControlLibrary.PropertyEditor.ListIoOutputTaskFlowModuleUITypeEditor,ZentetoCommonControlLibrary", typeof(UITypeEditor))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [OrderIndex(4 * 100 + 0)]
        public virtual string CustomModuleTypeName
        {
            get { return mCustomModuleTypeName; }
            set
            {
                if (mCustomModuleTypeName != value)
                {
                    var oldVal = mCustomModuleTypeName;
                    mCustomModuleTypeName = value;

                    NotifyPropertyChanged(oldVal, value, "CustomModuleTypeName");
                }
            }
        }


        /// <summary>
        /// The index starts at -1, which the description marks as an undefined output point.
        /// </summary>
        int mIoIndex = -1;
        /// <summary>
        /// IO索引
        /// </summary>
        [Description("IO输出点位序号, -1为未定义")]
        [DataMember]
        [Category("Data")]
        [DisplayName("IO点位序号")]
        [OrderIndex(4 * 100 + 10)]
        public virtual int IoIndex
        {
            get { return mIoIndex; }
            set
            {
                if (mIoIndex != value)
                {
                    var oldVal = mIoIndex;
                    mIoIndex = value;

                    NotifyPropertyChanged(oldVal, value, "IoIndex");
                }
            }
        }

        /// <summary>
        /// A new profile's action starts as TurnOff until another EnumOutputIoAction value is
        /// chosen.
        /// </summary>
        EnumOutputIoAction mAction = EnumOutputIoAction.TurnOff;
        /// <summary>
        /// 动作
        /// </summary>
        [Description("动作事件")]
        [DisplayName("动作事件")]
        [DataMember]
        [OrderIndex(4 * 100 + 20)]
        public virtual EnumOutputIoAction Action
        {
            get { return mAction; }
            set
            {
                if (mAction != value)
                {
                    var oldVal = mAction;
                    mAction = value;

                    NotifyPropertyChanged(oldVal, value, "Action");
                }
            }
        }

        /// <summary>
        /// Starts at 1000; the value has no range check, so zero or negative values are stored as
        /// given.
        /// </summary>
        int mSwitchIntervalMillisecond = 1000;
        /// <summary>
        /// 切换间隔
        /// </summary>
        [Description("切换间隔时间")]
        [DisplayName("切换间隔")]
        [DataMember]
        [OrderIndex(4 * 100 + 30)]
        public virtual int SwitchIntervalMillisecond
        {
            get { return mSwitchIntervalMillisecond; }
            set
            {
                if (mSwitchIntervalMillisecond != value)
                {
                    var oldVal = mSwitchIntervalMillisecond;
                    mSwitchIntervalMillisecond = value;

                    NotifyPropertyChanged(oldVal, value, "SwitchIntervalMillisecond");
                }
            }
        }


        /// <summary>
        /// Needed by Clone and by XmlSerializer; the fields begin at -1, TurnOff, 1000 and an empty
        /// name.
        /// </summary>
        public OutputTaskFlowModuleProfile() { }


        /// <summary>
        /// 复制
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="deepclone"></param>
        public override void CopyFrom(INodeCloneAble obj, bool deepclone)
        {
            // A null source returns before the base copy, leaving this profile unchanged.
            if (obj == null) return;
            base.CopyFrom(obj, deepclone);

            // A source of another profile type only supplies the base state copied above.
            if (obj is OutputTaskFlowModuleProfile)
            {
                OutputTaskFlowModuleProfile target = obj as OutputTaskFlowModuleProfile;

                // Writing the fields directly bypasses the setters, so none of these copied values
                // raise NotifyPropertyChanged.
                this.mIoIndex = target.IoIndex;
                this.mAction = target.Action;
                this.mSwitchIntervalMillisecond = target.SwitchIntervalMillisecond;

                this.mCustomModuleTypeName = target.mCustomModuleTypeName;
            }

        }

        /// <summary>
        /// 克隆
        /// </summary>
        /// <returns></returns>
        public override INodeCloneAble Clone()
        {
            var newObj = new OutputTaskFlowModuleProfile();
            newObj.CopyFrom(this, true);
            return newObj;
        }

        /// <summary>
        /// 生成任务流程
        /// </summary>
        /// <returns></returns>
        public override AbstractTaskFlowModuleBase GenerateTaskFlowModule()
        {
            // Same lookup as the machine controller profile: a non-empty name is tried first, and
            // any failure ends at the default module below.
            if (!string.IsNullOrEmpty(CustomModuleTypeName))
            {
                var type = Type.GetType(this.CustomModuleTypeName, false, true);
                if (type != null)
                {
                    try
                    {
                        // This requires a constructor on the custom type that takes this profile.
                        // A non-module result of the as cast comes back as null rather than
                        // reaching the fallback.
                        return Activator.CreateInstance(type, this) as AbstractTaskFlowModuleBase;
                    }
                    catch (Exception ex)
                    {
                        // Construction errors are logged as warnings with the type name and
                        // exception text and are not rethrown.
                        LoggerFactory.GetLogger(GetType()).Warnf("GenerateTaskFlowModule(5), name:'{0}', exception:{1}", CustomModuleTypeName, ex.ToString());
                    }
                }
            }

            // The fallback asks the base overload for the built-in output module by assembly name
            // and full type name.
            return GenerateTaskFlowModule("ZentetoCommonDeviceCommunicate", "Zenteto.CommonDeviceCommunicate.Machine.TaskFlow.Module.Io.OutputTaskFlowModule");
        }

    }
}
