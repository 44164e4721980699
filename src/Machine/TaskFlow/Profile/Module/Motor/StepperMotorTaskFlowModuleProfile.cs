/*
 * A serializable stepper motor task flow profile. It holds the IO indexes that start and stop the
 * motor, switch its speed and sense its stop, plus a high-speed flag, a stop-check timeout and an
 * optional custom module type name. Each setter writes its backing field and calls
 * NotifyPropertyChanged with the old and new values, but only when the value actually changes.
 * CopyFrom moves these settings from another stepper motor profile, and Clone builds a fresh copy
 * through CopyFrom. GenerateTaskFlowModule turns the profile into a runtime module, preferring the
 * custom type and otherwise falling back to a default class named by string.
 */
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.Logging;
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using XmlIgnoreAttribute = System.Xml.Serialization.XmlIgnoreAttribute;

namespace Zenteto.CommonModelLibrary.Machine.TaskFlow.Profile.Module.Motor
{
    /// <summary>
    /// 马达任务配置
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    [DataContract]
    [System.ComponentModel.Description("步进电机配置")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [DisplayName("步进电机配置")]
    [Category("Data")]
    public class StepperMotorTaskFlowModuleProfile : TaskFlowModuleProfile
    {
        #region 基本属性

        /// <summary>
        /// 任务流程类型
        /// </summary>
        [Zenteto.CommonModelLibrary.Attr.Description("任务流程类型")]
        [IgnoreDataMember]
        [XmlIgnore]
        [Category("Design")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [OrderIndex(101)]
        public override EnumTaskFlowType TaskFlowType
        {
            // The value is computed, not stored, which is why it is excluded from data contract
            // and XML serialization. Every instance, including the start and stop subclasses,
            // reports Motor.
            get
            {
                return EnumTaskFlowType.Motor;
            }
        }

        /// <summary>
        /// Empty by default, which makes GenerateTaskFlowModule skip the custom lookup. The name is
        /// resolved with Type.GetType, so a type outside the calling assembly needs an
        /// assembly-qualified name.
        /// </summary>
        string mCustomModuleTypeName = string.Empty;
        /// <summary>
        /// 自定义任务流程
        /// </summary>
        [Zenteto.CommonModelLibrary.Attr.Description("自定义任务流程类名")]
        [DataMember]
        [Category("Default")]
        [DisplayName("自定义任务流程")]
        [Editor("Zenteto.CommonControlLibrary.PropertyEditor.ListStepperMotorTaskFlowModuleUITypeEditor,ZentetoCommonControlLibrary",
            typeof(UITypeEditor))]
        [OrderIndex(400)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public virtual string CustomModuleTypeName
        {
            set
            {
                // Assigning an equal value returns early, so no notification is raised. The old
                // value is captured before the write so the notification carries both values.
                if (mCustomModuleTypeName != value)
                {
                    var oldname = mCustomModuleTypeName;
                    mCustomModuleTypeName = value;

                    NotifyPropertyChanged(oldname, value, "CustomModuleTypeName");
                }
            }
            get
            {
                return mCustomModuleTypeName;
            }
        }
        #endregion

        #region 马达配置参数
        /// <summary>
        /// 起走和停止继电器Index
        /// </summary>
        private int mRunIoIndex = -1;
        /// <summary>
        /// -1 is the not-defined marker given in the description, and a new profile starts with
        /// this IO unassigned.
        /// </summary>
        [Zenteto.CommonModelLibrary.Attr.Description("启动和停止Io序号, -1为未定义")]
        [DataMember]
        [Category("步进电机")]
        [OrderIndex(410)]
        public virtual int RunIoIndex
        {
            set
            {
                if (mRunIoIndex != value)
                {
                    var oldvalue = mRunIoIndex;
                    mRunIoIndex = value;

                    // The property name is passed as a literal, so renaming the property means
                    // changing this string too.
                    NotifyPropertyChanged(oldvalue, value, "RunIoIndex");
                }
            }
            get
            {
                return mRunIoIndex;
            }
        }

        /// <summary>
        /// 起走高低速切换继电器Index
        /// </summary>
        private int mSpeedIoIndex = -1;
        /// <summary>
        /// Starts at -1, the same not-defined marker as RunIoIndex.
        /// </summary>
        [Zenteto.CommonModelLibrary.Attr.Description("高速低速切换Io序号, -1为未定义")]
        [DataMember]
        [Category("步进电机")]
        [OrderIndex(420)]
        public virtual int SpeedIoIndex
        {
            set
            {
                if (mSpeedIoIndex != value)
                {
                    var oldvalue = mSpeedIoIndex;
                    mSpeedIoIndex = value;

                    NotifyPropertyChanged(oldvalue, value, "SpeedIoIndex");
                }
            }
            get
            {
                return mSpeedIoIndex;
            }
        }

        /// <summary>
        /// 高速运行还是低速运行
        /// </summary>
        private bool mHighSpeed = false;
        [Zenteto.CommonModelLibrary.Attr.Description("是否高速移动")]
        [DataMember]
        [Category("步进电机")]
        [OrderIndex(430)]
        public virtual bool HighSpeed
        {
            set
            {
                if (mHighSpeed != value)
                {
                    var oldvalue = mHighSpeed;
                    mHighSpeed = value;

                    NotifyPropertyChanged(oldvalue, value, "HighSpeed");
                }
            }
            get
            {
                return mHighSpeed;
            }
        }

        /// <summary>
        /// 运行充分信号的Index(-1表示不检查)
        /// </summary>
        private int mStopSensorIoIndex = -1;
        /// <summary>
        /// Starts at -1; per the original field comment, -1 means the stop signal is not checked.
        /// </summary>
        [Zenteto.CommonModelLibrary.Attr.Description("停止感应器信号Io序号, -1为未定义")]
        [DataMember]
        [Category("步进电机")]
        [OrderIndex(440)]
        public virtual int StopSensorIoIndex
        {
            set
            {
                if (mStopSensorIoIndex != value)
                {
                    var oldvalue = mStopSensorIoIndex;
                    mStopSensorIoIndex = value;

                    NotifyPropertyChanged(oldvalue, value, "StopSensorIoIndex");
                }
            }
            get
            {
                return mStopSensorIoIndex;
            }
        }

        private int mCheckStopTimeout = 2000;
        /// <summary>
        /// Starts at 2000. The setter stores any int and compares only against the current value.
        /// </summary>
        [Zenteto.CommonModelLibrary.Attr.Description("检查停止感应器超时时间, -1为未定义")]
        [DataMember]
        [Category("步进电机")]
        [OrderIndex(440)]
        public virtual int CheckStopTimeout
        {
            set
            {
                if (mCheckStopTimeout != value)
                {
                    var oldvalue = mCheckStopTimeout;
                    mCheckStopTimeout = value;

                    NotifyPropertyChanged(oldvalue, value, "CheckStopTimeout");
                }
            }
            get
            {
                return mCheckStopTimeout;
            }
        }
        #endregion

        #region 构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        public StepperMotorTaskFlowModuleProfile() { }
        #endregion

        /// <summary>
        /// A null source is ignored. The base state is copied first. The motor fields are copied
        /// only when the source is a StepperMotorTaskFlowModuleProfile or a subclass, so copying
        /// from another profile kind leaves them unchanged. The fields are written directly, so a
        /// copy raises no change notifications.
        /// </summary>
        public override void CopyFrom(INodeCloneAble obj, bool deepclone)
        {
            if (obj == null)
            {
                return;
            }
            base.CopyFrom(obj, deepclone);
            if (obj is StepperMotorTaskFlowModuleProfile)
            {
                StepperMotorTaskFlowModuleProfile profile = obj as StepperMotorTaskFlowModuleProfile;

                // These three values are read through the virtual properties, so a subclass
                // override of their getters decides what is copied; the remaining values are read
                // straight from the source's fields.
                mRunIoIndex = profile.RunIoIndex;
                mSpeedIoIndex = profile.SpeedIoIndex;

                mHighSpeed = profile.HighSpeed;

                mStopSensorIoIndex = profile.mStopSensorIoIndex;
                mCheckStopTimeout = profile.mCheckStopTimeout;

                // The custom type name is copied too, so a clone generates the same custom module
                // as its source.
                mCustomModuleTypeName = profile.mCustomModuleTypeName;
            }
        }
        public override INodeCloneAble Clone()
        {
            // Uses this class's own constructor; the start and stop subclasses override Clone so
            // that their copies keep the subclass type.
            StepperMotorTaskFlowModuleProfile obj = new StepperMotorTaskFlowModuleProfile();
            obj.CopyFrom(this, true);

            return obj;
        }

        public override TaskFlow.AbstractTaskFlowModuleBase GenerateTaskFlowModule()
        {
            if (!string.IsNullOrEmpty(CustomModuleTypeName))//有限使用用户定义
            {
                // Passing false and true makes the lookup case-insensitive and non-throwing: an
                // unknown name gives null and goes straight to the default module.
                Type type = Type.GetType(CustomModuleTypeName, false, true);
                if (type != null)
                {
                    try
                    {
                        // The custom type needs a constructor that takes this profile. If
                        // construction throws, the warning is logged and the default module is
                        // built instead. A result that is not an AbstractTaskFlowModuleBase is
                        // returned as null.
                        return Activator.CreateInstance((type), new object[] { this }) as TaskFlow.AbstractTaskFlowModuleBase;
                    }
                    catch (Exception e)
                    {
                        LoggerFactory.GetLogger(GetType()).Warnf("GenerateTaskFlowModule(5), name:'{0}', exception:{1}", CustomModuleTypeName, e.ToString());
                    }
                }
            }

            // Default path, taken when the name is empty, the type is not found or construction
            // threw.
            return GenerateTaskFlowModule(
                "ZentetoCommonDeviceCommunicate",
                "Zenteto.CommonDeviceCommunicate.Machine.TaskFlow.Module.Io.StepperMotorTaskFlowModule");
        }
    }
}
