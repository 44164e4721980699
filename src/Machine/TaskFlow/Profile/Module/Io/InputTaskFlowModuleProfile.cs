/*
 * Configures a step on one digital input, holding an IO index, an action value, a repeat interval
 * in milliseconds and an optional custom module type name. Setters notify only on real changes.
 * CopyFrom copies these fields after the base copy, and Clone returns a deep copy of this type.
 * GenerateTaskFlowModule resolves the custom type first and otherwise hands a fixed
 * InputTaskFlowModule type name to the inherited overload.
 */
namespace Zenteto.CommonModelLibrary.Machine.TaskFlow.Profile.Module.Io
{
    using System;
    using System.ComponentModel;
    using System.Drawing.Design;
    using System.Runtime.InteropServices;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;
    using Zenteto.CommonModelLibrary.Attr;
    using Zenteto.CommonModelLibrary.Model;
    using Zenteto.CommonModelLibrary.Model.Motion;
    using Zenteto.Logging;
    using XmlIgnoreAttribute = System.Xml.Serialization.XmlIgnoreAttribute;

    [Serializable]
    [System.ComponentModel.Description("IO输入点位")]
    [DisplayName("IO输入点位")]
    [ComVisible(true)]
    [DataContract]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class InputTaskFlowModuleProfile
        : TaskFlowModuleProfile
    {
        /// <summary>
        /// When this is empty, GenerateTaskFlowModule skips the lookup and uses the default
        /// InputTaskFlowModule.
        /// </summary>
        private string mCustomModuleTypeName = string.Empty;
        private int mIoIndex = -1;
        /// <summary>
        /// Neither field has an initializer, so the action starts at the enum's zero value and the
        /// repeat interval at 0.
        /// </summary>
        private EnumInputIoAction mAction;
        private int mRepeatSleepMillisecond;

        /// <summary>
        /// The value is constant for this class, so it is left out of serialization and hidden in
        /// the designer.
        /// </summary>
        [IgnoreDataMember]
        [Attr.Description("任务流程类型")]
        [XmlIgnore]
        [Browsable(false)]
        [Category("Design")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [OrderIndex(101)]
        public override EnumTaskFlowType TaskFlowType => EnumTaskFlowType.IO;

        [DataMember]
        [Attr.Description("自定义任务流程类名")]
        [DisplayName("自定义任务流程")]
        [Category("Default")]
        [OrderIndex(400)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Editor("Zenteto.CommonControlLibrary.PropertyEditor.ListIoInputTaskFlowModuleUITypeEditor,ZentetoCommonControlLibrary", typeof(UITypeEditor))]
        public virtual string CustomModuleTypeName
        {
            get { return this.mCustomModuleTypeName; }
            set
            {
                if (mCustomModuleTypeName != value)
                {
                    string old = mCustomModuleTypeName;
                    mCustomModuleTypeName = value;
                    NotifyPropertyChanged(old, value, "CustomModuleTypeName");
                }
            }
        }

        /// <summary>
        /// The explicit DataMember orders 410 to 430 fix the order in which the data contract
        /// serializer writes these members, and they match the OrderIndex values. -1 means not set,
        /// and no range check is done.
        /// </summary>
        [Attr.Description("IO输出点位序号, -1为未定义")]
        [DataMember(Order = 410)]
        [Category("Data")]
        [DisplayName("IO点位序号")]
        [OrderIndex(410)]
        public virtual int IoIndex
        {
            get { return this.mIoIndex; }
            set
            {
                if (this.mIoIndex != value)
                {
                    int old = this.mIoIndex;
                    this.mIoIndex = value;
                    this.NotifyPropertyChanged(old, value);
                }
            }
        }

        [Attr.Description("动作事件")]
        [DisplayName("动作事件")]
        [DataMember(Order = 420)]
        [Category("Data")]
        [OrderIndex(420)]
        public virtual EnumInputIoAction Action
        {
            get { return this.mAction; }
            set
            {
                if (mAction != value)
                {
                    var old = this.mAction;
                    this.mAction = value;
                    this.NotifyPropertyChanged(old, value);
                }
            }
        }

        [DataMember(Order = 430)]
        [Attr.Description("重复读取间隔时间，毫秒")]
        [DisplayName("重复间隔时间")]
        [Category("Data")]
        [OrderIndex(430)]
        public virtual int RepeatSleepMillisecond
        {
            get { return this.mRepeatSleepMillisecond; }
            set
            {
                if (this.mRepeatSleepMillisecond != value)
                {
                    int old = this.mRepeatSleepMillisecond;
                    this.mRepeatSleepMillisecond = value;
                    this.NotifyPropertyChanged(old, value);
                }
            }
        }

        public InputTaskFlowModuleProfile()
        {
        }

        /// <summary>
        /// A null source is ignored. Base fields are copied before the input fields, which are
        /// copied only from another input profile or a subclass. Assignment goes straight to the
        /// fields, so this copy raises no notifications.
        /// </summary>
        public override void CopyFrom(INodeCloneAble obj, bool deepclone)
        {
            if (null == obj)
            {
                return;
            }
            base.CopyFrom(obj, deepclone);

            if (obj is InputTaskFlowModuleProfile)
            {
                var profile = obj as InputTaskFlowModuleProfile;
                this.mIoIndex = profile.IoIndex;
                this.mAction = profile.Action;
                this.mRepeatSleepMillisecond = profile.RepeatSleepMillisecond;
                this.mCustomModuleTypeName = profile.mCustomModuleTypeName;
            }
        }

        /// <summary>
        /// Returns a deep copy of this concrete type, built by CopyFrom.
        /// </summary>
        public override INodeCloneAble Clone()
        {
            var result = new InputTaskFlowModuleProfile();
            result.CopyFrom(this, true);
            return result;
        }

        /// <summary>
        /// Resolution works as in the cylinder profile. Type.GetType looks the name up
        /// case-insensitively without throwing. A public constructor must accept this profile. If
        /// construction throws, a warning is logged and the default is used. A created object that
        /// is not an AbstractTaskFlowModuleBase gives a null result.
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

            // This is reached when the name is empty, cannot be resolved, or its construction
            // failed.
            return GenerateTaskFlowModule(
                "ZentetoCommonDeviceCommunicate",
                "Zenteto.CommonDeviceCommunicate.Machine.TaskFlow.Module.Io.InputTaskFlowModule");
        }
    }
}
