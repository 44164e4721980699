/*
 * Holds the serializable configuration of a motor-move task flow step: a custom module type name,
 * a back-home mode and a nested motor move profile that defaults to a position profile. Whenever
 * the nested profile is assigned, copied or checked, it is initialized with this object as its
 * parent. Clone builds a new instance and fills it through CopyFrom with a deep copy.
 * GenerateTaskFlowModule turns the configuration into a runtime module, trying the custom type
 * first and otherwise falling back to a fixed motor module type.
 */
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Model.Motion.Motor;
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
    /// 马达运动任务流程配置信息
    /// 
    /// 配置投影重构 2017-03-18
    /// </summary>
    /// <remarks>
    /// 记录电机参数配置信息
    /// </remarks>
    [Serializable]
    [ComVisible(true)]
    [DataContract]
    [System.ComponentModel.Description("马达运动任务配置")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class MotorMoveTaskFlowModuleProfile : TaskFlowModuleProfile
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
            get
            {
                // The type is fixed by this class and has no setter, so it is excluded from both
                // data-contract and XML serialization.
                return EnumTaskFlowType.Motor;
            }
        }

        /// <summary>
        /// Empty by default, which makes GenerateTaskFlowModule go straight to the built-in motor
        /// module type.
        /// </summary>
        string mCustomModuleTypeName = string.Empty;
        /// <summary>
        /// 自定义任务流程
        /// </summary>
        [Zenteto.CommonModelLibrary.Attr.Description("自定义任务流程类名")]
        [DataMember]
        [Category("Default")]
        [DisplayName("自定义任务流程")]
        [Editor("Zenteto.CommonControlLibrary.PropertyEditor.ListMotorTaskFlowModuleUITypeEditor,ZentetoCommonControlLibrary",
            typeof(UITypeEditor))]
        [OrderIndex(480)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public virtual string CustomModuleTypeName
        {
            set
            {
                // Notification is raised only on a real change and carries both the old and the
                // new name.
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

        #region 马达运动规划属性
        /// <summary>
        /// 马达运动规划
        /// </summary>
        private MotorMoveProfile mMoveProfile = new MotorMovePositionProfile();
        /// <summary>
        /// The field starts as a position profile, so a freshly constructed object always has a
        /// profile to edit.
        /// </summary>
        [Zenteto.CommonModelLibrary.Attr.Description("马达运动参数")]
        [DataMember]
        [Category("马达")]
        [OrderIndex(490)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public virtual MotorMoveProfile MoveProfile
        {
            set
            {
                // A non-null new profile is initialized with this object as its parent. A null is
                // stored as is, and a later CheckAndInitialize replaces it with a default position
                // profile.
                if (mMoveProfile != value)
                {
                    var oldvalue = mMoveProfile;
                    mMoveProfile = value;

                    if (value != null)
                    {
                        mMoveProfile.CheckAndInitialize(this);
                    }
                }
            }
            get
            {
                return mMoveProfile;
            }
        }

        /// <summary>
        /// 回原模式，-1：表示该任务在重置的时候忽略找原动作
        /// </summary>
        private int mBackHomeMode = -1;
        /// <summary>
        /// The default of -1 means a new task skips homing during reset until a mode is chosen.
        /// </summary>
        [Zenteto.CommonModelLibrary.Attr.Description("回原模式, -1：表示该任务在重置的时候忽略找原动作")]
        [DataMember]
        [Category("马达")]
        [DisplayName("回原模式")]
        [OrderIndex(410)]
        public virtual int BackHomeMode
        {
            set
            {
                if (mBackHomeMode != value)
                {
                    var oldvalue = mBackHomeMode;
                    mBackHomeMode = value;

                    NotifyPropertyChanged(oldvalue, value, "BackHomeMode");
                }
            }
            get
            {
                return mBackHomeMode;
            }
        }
        #endregion

        #region 构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        public MotorMoveTaskFlowModuleProfile()
        {
            // Field initializers run before this body, so the default profile is never null here
            // and gets parented to the new instance.
            if (mMoveProfile != null)
            { mMoveProfile.CheckAndInitialize(this); }
        }
        #endregion

        public override void CopyFrom(INodeCloneAble obj, bool deepclone)
        {
            if (obj == null)
            {
                return;
            }
            // Shared base fields are copied first. A source of another type stops after that step.
            base.CopyFrom(obj, deepclone);
            if (obj is MotorMoveTaskFlowModuleProfile)
            {
                MotorMoveTaskFlowModuleProfile profile = obj as MotorMoveTaskFlowModuleProfile;

                // The fields are written directly rather than through the setters, so copying
                // raises no change notifications.
                mCustomModuleTypeName = profile.mCustomModuleTypeName;

                mBackHomeMode = profile.BackHomeMode;
                if (profile.MoveProfile != null)
                {
                    // A deep clone, or a target without a profile, gets a fresh copy. Otherwise
                    // the source values go into the existing profile object, so any holder of that
                    // reference sees the new values.
                    if (deepclone || mMoveProfile == null)
                    {
                        mMoveProfile = profile.MoveProfile.Clone() as MotorMoveProfile;
                    }
                    else
                    {
                        mMoveProfile.CopyFrom(profile.MoveProfile);
                    }
                }
                else if (mMoveProfile == null)
                {
                    mMoveProfile = new MotorMovePositionProfile();
                }

                if (mMoveProfile != null)
                {
                    // The profile is reattached after every copy path, so its parent is this
                    // object and not the source.
                    mMoveProfile.CheckAndInitialize(this);
                }
            }
        }
        public override INodeCloneAble Clone()
        {
            MotorMoveTaskFlowModuleProfile obj = new MotorMoveTaskFlowModuleProfile();
            // The new instance's default profile is replaced by a clone of this one's, because
            // deepclone is true.
            obj.CopyFrom(this, true);

            return obj;
        }

        public override void CheckAndInitialize(object obj_parent)
        {
            base.CheckAndInitialize(obj_parent);
            // Guarantees a profile exists, even after deserialization or the setter left it null.
            if (mMoveProfile == null)
            {
                mMoveProfile = new MotorMovePositionProfile();
            }
            mMoveProfile.CheckAndInitialize(this);
        }

        public override TaskFlow.AbstractTaskFlowModuleBase GenerateTaskFlowModule()
        {
            if (!string.IsNullOrEmpty(CustomModuleTypeName))//有限使用用户定义
            {
                // With throwOnError false and ignoreCase true, an unknown name yields null instead
                // of an exception, and the letter case of the name does not matter.
                Type type = Type.GetType(CustomModuleTypeName, false, true);
                if (type != null)
                {
                    try
                    {
                        // The custom type needs a constructor taking this profile. Failures are
                        // logged as warnings and fall through to the default. An instance of an
                        // unrelated type comes back as null from the cast.
                        return Activator.CreateInstance((type), new object[] { this }) as TaskFlow.AbstractTaskFlowModuleBase;
                    }
                    catch (Exception e)
                    {
                        LoggerFactory.GetLogger(GetType()).Warnf("GenerateTaskFlowModule(5), name:'{0}', exception:{1}", CustomModuleTypeName, e.ToString());
                    }
                }                
            }

            // Falls back to the base overload with the assembly name and the full type name of the
            // built-in motor move module.
            return GenerateTaskFlowModule(
                "ZentetoCommonDeviceCommunicate",
                "Zenteto.CommonDeviceCommunicate.Machine.TaskFlow.Module.Motor.MotorMoveTaskFlowModule");
        }
    }
}
