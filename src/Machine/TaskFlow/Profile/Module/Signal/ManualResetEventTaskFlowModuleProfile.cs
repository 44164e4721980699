/*
 * A signal task flow profile whose own setting is a boolean initial signal state, plus an optional
 * custom module type name. Both setters raise change notifications only when the value really
 * changes. GenerateTaskFlowModule builds the runtime module from the custom type when it resolves
 * and constructs, and otherwise from a default class named by string.
 * GenerateTaskFlowModuleByCustomModule tries only the custom type and returns null otherwise.
 * CopyFrom and Clone carry both settings across copies.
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

namespace Zenteto.CommonModelLibrary.Machine.TaskFlow.Profile.Module.Signal
{
    /// <summary>
    /// 信号量任务流程配置信息
    /// 
    /// 配置投影重构 2017-03-18
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    [DataContract]
    [System.ComponentModel.Description("信号量任务流程配置")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ManualResetEventTaskFlowModuleProfile : TaskFlowModuleProfile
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
                // A fixed value that is not serialized. SemaphoreTaskFlowModuleProfile reports
                // Signal as well, so this property alone does not tell the two signal profiles
                // apart.
                return EnumTaskFlowType.Signal;
            }
        }

        /// <summary>
        /// Empty by default, which makes both generate methods skip the custom lookup. The name is
        /// resolved case-insensitively with Type.GetType.
        /// </summary>
        string mCustomModuleTypeName = string.Empty;
        /// <summary>
        /// 自定义任务流程
        /// </summary>
        [Zenteto.CommonModelLibrary.Attr.Description("自定义任务流程类名")]
        [DataMember]
        [Category("Default")]
        [DisplayName("自定义任务流程")]
        [Editor("Zenteto.CommonControlLibrary.PropertyEditor.ListSignalEventTaskFlowModuleUITypeEditor,ZentetoCommonControlLibrary",
            typeof(UITypeEditor))]
        [OrderIndex(480)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public virtual string CustomModuleTypeName
        {
            set
            {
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

        #region 信号量配置属性

        /// <summary>InitialSignalState
        /// 用一个指示是否将初始状态设置为终止的布尔值初始化 
        /// </summary>
        private bool mInitialSignalState;
        /// <summary>
        /// Defaults to false. XmlAttribute makes XML serialization write it as an attribute rather
        /// than an element.
        /// </summary>
        [Zenteto.CommonModelLibrary.Attr.Description("用一个指示是否将初始状态设置为终止的布尔值初始化 ")]
        [DataMember]
        [XmlAttribute]
        [DisplayName("信号量初始状态")]
        [OrderIndex(213)]
        [Category("Design")]
        public virtual bool InitialSignalState
        {
            set
            {
                // Equal values return early without a notification. The old value is captured
                // first so the notification carries both values.
                if (mInitialSignalState != value)
                {
                    var oldvalue = mInitialSignalState;
                    mInitialSignalState = value;

                    NotifyPropertyChanged(oldvalue, value, "InitialSignalState");
                }
            }
            get
            {
                return mInitialSignalState;
            }
        }
        #endregion
        #region 构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        public ManualResetEventTaskFlowModuleProfile() { }
        #endregion

        public override TaskFlow.AbstractTaskFlowModuleBase GenerateTaskFlowModule()
        {
            if (!string.IsNullOrEmpty(CustomModuleTypeName))//有限使用用户定义
            {
                Type type = Type.GetType(CustomModuleTypeName, false, true);
                if (type != null)
                {
                    try
                    {
                        // Needs a constructor on the custom type that accepts this profile. A
                        // thrown exception is logged as a warning and falls through to the default
                        // module, while a result of the wrong type comes back as null.
                        return Activator.CreateInstance((type), new object[] { this }) as TaskFlow.AbstractTaskFlowModuleBase;
                    }
                    catch (Exception e)
                    {
                        LoggerFactory.GetLogger(GetType()).Warnf("GenerateTaskFlowModule(5), name:'{0}', exception:{1}", CustomModuleTypeName, e.ToString());
                    }
                }
            }

            // Fallback for an empty name, an unresolved type or a failed construction; the second
            // argument names the default manual reset event module class.
            return base.GenerateTaskFlowModule(
                "ZentetoCommonDeviceCommunicate",
                "Zenteto.CommonDeviceCommunicate.Machine.TaskFlow.Module.Signal.ManualResetEventTaskFlowModule");
        }

        /// <summary>
        /// Runs the same custom lookup as GenerateTaskFlowModule but has no default. An empty name,
        /// an unresolved type or a construction exception all give null, so a caller can tell that
        /// no custom module was produced.
        /// </summary>
        public virtual TaskFlow.AbstractTaskFlowModuleBase GenerateTaskFlowModuleByCustomModule()
        {
            if (!string.IsNullOrEmpty(CustomModuleTypeName))//有限使用用户定义
            {
                Type type = Type.GetType(CustomModuleTypeName, false, true);
                if (type != null)
                {
                    try
                    {
                        return Activator.CreateInstance((type), new object[] { this }) as TaskFlow.AbstractTaskFlowModuleBase;
                    }
                    catch (Exception e)
                    {
                        LoggerFactory.GetLogger(GetType()).Warnf("GenerateTaskFlowModule(5), name:'{0}', exception:{1}", CustomModuleTypeName, e.ToString());
                    }
                }
            }

            return null;
        }
        /// <summary>
        /// A null source is ignored and the base state is copied first. Both fields here are copied
        /// only when the source is this type or a subclass, and they are written directly, so no
        /// change notifications fire.
        /// </summary>
        public override void CopyFrom(INodeCloneAble obj, bool deepclone)
        {
            if (obj == null)
            {
                return;
            }

            base.CopyFrom(obj, deepclone);
            if (obj is ManualResetEventTaskFlowModuleProfile)
            {
                ManualResetEventTaskFlowModuleProfile profile = obj as ManualResetEventTaskFlowModuleProfile;

                mCustomModuleTypeName = profile.mCustomModuleTypeName;

                mInitialSignalState = profile.mInitialSignalState;
            }
        }
        public override INodeCloneAble Clone()
        {
            // Uses this class's own constructor, then copies every setting through CopyFrom with
            // deepclone set to true.
            ManualResetEventTaskFlowModuleProfile obj = new ManualResetEventTaskFlowModuleProfile();
            obj.CopyFrom(this, true);

            return obj;
        }
    }
}
