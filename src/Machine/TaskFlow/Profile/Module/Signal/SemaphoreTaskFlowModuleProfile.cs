/*
 * A signal task flow profile holding an initial and a maximum signal count for a semaphore-style
 * module, plus an optional custom module type name. Each setter raises a change notification only
 * when the value actually changes. GenerateTaskFlowModule prefers a module built from the custom
 * type and otherwise builds a default class named by string. CopyFrom and Clone carry all three
 * settings across copies.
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
    public class SemaphoreTaskFlowModuleProfile : TaskFlowModuleProfile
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
                // A fixed value that is not serialized, and the same value the manual reset event
                // profile reports.
                return EnumTaskFlowType.Signal;
            }
        }

        /// <summary>
        /// Empty by default, which makes GenerateTaskFlowModule go straight to the default module
        /// class.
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

        /// <summary>
        /// 一个用于初始化信号量的初始请求数
        /// </summary>
        private int mInitialSignalCount;
        /// <summary>
        /// Starts at 0 because the backing field has no initializer. XmlAttribute writes it as an
        /// XML attribute.
        /// </summary>
        [Zenteto.CommonModelLibrary.Attr.Description("可以同时授予的信号量的初始请求数")]
        [DataMember]
        [XmlAttribute]
        [DisplayName("信号量的初始请求数")]
        [OrderIndex(213)]
        [Category("Design")]
        public virtual int InitialSignalCount
        {
            set
            {
                if (mInitialSignalCount != value)
                {
                    var oldvalue = mInitialSignalCount;
                    mInitialSignalCount = value;

                    // Reached only when the value really changes; the old value was captured
                    // before the write.
                    NotifyPropertyChanged(oldvalue, value, "InitialSignalCount");
                }
            }
            get
            {
                return mInitialSignalCount;
            }
        }

        /// <summary>
        /// Starts at 65535. The setter stores any int and compares only against the current value.
        /// </summary>
        private int mMaxSignalCount = 65535;
        /// <summary>
        /// 可以同时授予的信号量的最大请求数
        /// </summary>
        [Zenteto.CommonModelLibrary.Attr.Description("可以同时授予的信号量的最大请求数")]
        [DataMember]
        [XmlAttribute]
        [DisplayName("信号量的最大请求数")]
        [OrderIndex(213)]
        [Category("Design")]
        public virtual int MaxSignalCount
        {
            set
            {
                if (mMaxSignalCount != value)
                {
                    var oldvalue = mMaxSignalCount;
                    mMaxSignalCount = value;

                    NotifyPropertyChanged(oldvalue, value, "MaxSignalCount");
                }
            }
            get
            {
                return mMaxSignalCount;
            }
        }
        #endregion

        #region 构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        public SemaphoreTaskFlowModuleProfile() { }
        #endregion

        public override TaskFlow.AbstractTaskFlowModuleBase GenerateTaskFlowModule()
        {
            if (!string.IsNullOrEmpty(CustomModuleTypeName))//有限使用用户定义
            {
                // The lookup is case-insensitive and does not throw; an unknown name gives null
                // and skips to the default module.
                Type type = Type.GetType(CustomModuleTypeName, false, true);
                if (type != null)
                {
                    try
                    {
                        // The custom type must have a constructor taking this profile. An
                        // exception is logged as a warning and leads to the default module, while
                        // a result of the wrong type is returned as null.
                        return Activator.CreateInstance((type), new object[] { this }) as TaskFlow.AbstractTaskFlowModuleBase;
                    }
                    catch (Exception e)
                    {
                        LoggerFactory.GetLogger(GetType()).Warnf("GenerateTaskFlowModule(5), name:'{0}', exception:{1}", CustomModuleTypeName, e.ToString());
                    }
                }
            }

            // Default path for an empty name, an unresolved type or a failed construction.
            return base.GenerateTaskFlowModule(
                "ZentetoCommonDeviceCommunicate",
                "Zenteto.CommonDeviceCommunicate.Machine.TaskFlow.Module.Signal.SemaphoreTaskFlowModule");
        }
        /// <summary>
        /// A null source is ignored and the base state is copied first. All three fields are copied
        /// only when the source is a SemaphoreTaskFlowModuleProfile or a subclass, and they are
        /// written directly without change notifications.
        /// </summary>
        public override void CopyFrom(INodeCloneAble obj, bool deepclone)
        {
            if (obj == null)
            {
                return;
            }

            base.CopyFrom(obj, deepclone);
            if (obj is SemaphoreTaskFlowModuleProfile)
            {
                SemaphoreTaskFlowModuleProfile profile = obj as SemaphoreTaskFlowModuleProfile;

                mCustomModuleTypeName = profile.mCustomModuleTypeName;

                mInitialSignalCount = profile.mInitialSignalCount;
                mMaxSignalCount = profile.mMaxSignalCount;
            }
        }
        public override INodeCloneAble Clone()
        {
            // Creates the copy with this class's own constructor and fills it through CopyFrom, so
            // the copy keeps both counts and the custom type name.
            SemaphoreTaskFlowModuleProfile obj = new SemaphoreTaskFlowModuleProfile();
            obj.CopyFrom(this, true);

            return obj;
        }
    }
}
