/*
 * These profiles describe task-flow modules and turn themselves into runtime module objects. Each
 * one resolves a module type by name and builds it through reflection, passing the profile as the
 * only constructor argument. TaskFlowModuleProfile holds a delay, a device name, a script file and
 * a tree of child profiles, and CopyFrom and Clone copy that tree and hand each child to
 * CheckAndInitialize with the new owner as parent. The container profile always targets one fixed
 * container type, while the custom profile targets a type name stored in a property. Property
 * setters raise change notifications only when the value actually changes.
 */
using Zenteto.CommonModelLibrary.Attr;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Zenteto.CommonModelLibrary.Machine.TaskFlow.Profile.Module
{
    [Serializable]
    [System.ComponentModel.Description("自定义流程配置")]
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.Serialization.DataContractAttribute]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [DisplayName("自定义流程配置")]
    [Category("Data")]
    public class CustomTaskFlowModuleProfile : TaskFlowModuleProfile
    {
        /// <summary>
        /// An empty value means no custom type is set, so GenerateTaskFlowModule falls back to the
        /// base general module instead of doing a lookup.
        /// </summary>
        private string mCustomModuleTypeName = string.Empty;

        /// <summary>
        /// 自定义模组类名
        /// </summary>
        [DataMember]
        [Attr.Description("自定义任务流程类名 建议继承自 Zenteto.CommonDeviceCommunicate.Machine.TaskFlow.Module.GeneralTaskFlowModule")]
        [DisplayName("自定义任务流程")]
        [Editor("Zenteto.CommonControlLibrary.PropertyEditor.ListTaskFlowModuleUITypeEditor,ZentetoCommonControlLibrary", typeof(System.Drawing.Design.UITypeEditor))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("Default")]
        [OrderIndex(310)]
        public virtual string CustomModuleTypeName
        {
            get
            {
                return mCustomModuleTypeName;
            }
            set
            {
                // The value is compared before assigning so NotifyPropertyChanged fires only on a
                // real change, and the old value is captured first so listeners receive both
                // values.
                if (mCustomModuleTypeName != value)
                {
                    string _old = mCustomModuleTypeName;
                    mCustomModuleTypeName = value;
                    NotifyPropertyChanged(_old, value, "CustomModuleTypeName");
                }
            }
        }

        public CustomTaskFlowModuleProfile()
            : base()
        {
        }

        /// <summary>
        /// Builds the stored name as "FullName,AssemblySimpleName", the form Type.GetType resolves
        /// later; for example, type Foo.Bar in assembly Foo.Lib gives "Foo.Bar,Foo.Lib". The field
        /// is written directly, so no change notification is raised here.
        /// </summary>
        public CustomTaskFlowModuleProfile(Type type)
            : this()
        {
            System.Reflection.Assembly _assembly = System.Reflection.Assembly.GetAssembly(type);
            if (_assembly == null)
            {
                throw new ArgumentNullException("can't found the type:" + type.FullName + " assembly");
            }
            System.Reflection.AssemblyName _assemblyName = _assembly.GetName();
            mCustomModuleTypeName = string.Format("{0},{1}", type.FullName, _assemblyName.Name);
        }

        public override void CopyFrom(Model.INodeCloneAble obj, bool deepclone)
        {
            if (obj == null)
            {
                return;
            }
            // The base call copies the delay, device, script and child list before the custom type
            // name is taken over.
            base.CopyFrom(obj, deepclone);

            // If the source is only a plain TaskFlowModuleProfile, this object's custom type name
            // is left unchanged.
            if (obj is CustomTaskFlowModuleProfile)
            {
                CustomTaskFlowModuleProfile _newobj = obj as CustomTaskFlowModuleProfile;
                this.mCustomModuleTypeName = _newobj.CustomModuleTypeName;
            }
        }

        public override Model.INodeCloneAble Clone()
        {
            // Creating this class first and then copying with deepclone true keeps the custom
            // type, and it gives the clone its own cloned children.
            CustomTaskFlowModuleProfile _obj = new CustomTaskFlowModuleProfile();
            _obj.CopyFrom(this, true);
            return _obj;
        }

        /// <summary>
        /// An empty name gives the general module. Any other name is resolved case-insensitively
        /// without throwing, and if it does not resolve or construction fails, the result is null
        /// and there is no fallback.
        /// </summary>
        public override AbstractTaskFlowModuleBase GenerateTaskFlowModule()
        {
            if (string.IsNullOrEmpty(this.CustomModuleTypeName))
            {
                return base.GenerateTaskFlowModule();
            }

            Type _o_type = Type.GetType(this.CustomModuleTypeName, false, true);
            if (_o_type != null)
            {
                try
                {
                    // The target type needs a public constructor that accepts this profile. If the
                    // created object is not an AbstractTaskFlowModuleBase, the `as` cast returns
                    // null.
                    return Activator.CreateInstance(_o_type, new object[] { this }) as AbstractTaskFlowModuleBase;
                }
                catch (Exception e)
                {
                    // Construction failures are logged as warnings with the type name and the
                    // exception text, and then the method falls through to return null.
                    Zenteto.Logging.LoggerFactory.GetLogger(GetType()).Warnf("GenerateTaskFlowModule(5), name:'{0}', exception:{1}", CustomModuleTypeName, e.ToString());
                }
            }

            return null;
        }

        /// <summary>
        /// Works like GenerateTaskFlowModule, except an empty name returns null instead of the
        /// general module.
        /// </summary>
        public virtual AbstractTaskFlowModuleBase GenerateTaskFlowModuleByCustomModule()
        {
            if (string.IsNullOrEmpty(this.CustomModuleTypeName))
            {
                return null;
            }

            Type _o_type = Type.GetType(this.CustomModuleTypeName, false, true);
            if (_o_type != null)
            {
                try
                {
                    return Activator.CreateInstance(_o_type, new object[] { this }) as AbstractTaskFlowModuleBase;
                }
                catch (Exception e)
                {
                    Zenteto.Logging.LoggerFactory.GetLogger(GetType()).Warnf("GenerateTaskFlowModule(5), name:'{0}', exception:{1}", CustomModuleTypeName, e.ToString());
                }
            }

            return null;
        }
    }



    [Serializable]
    [System.ComponentModel.Description("容器型流程配置")]
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.Serialization.DataContractAttribute]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [DisplayName("容器型流程配置")]
    [Category("Data")]
    public class TaskFlowModuleContainerProfile : TaskFlowModuleProfile
    {
        public TaskFlowModuleContainerProfile()
            : base()
        {
        }

        /// <summary>
        /// Clone is overridden so the copy keeps the container runtime type; the inherited CopyFrom
        /// does all the copying.
        /// </summary>
        public override Model.INodeCloneAble Clone()
        {
            TaskFlowModuleContainerProfile _obj = new TaskFlowModuleContainerProfile();
            _obj.CopyFrom(this, true);
            return _obj;
        }

        /// <summary>
        /// Always resolves the fixed container module type from the named assembly, whatever
        /// properties are set.
        /// </summary>
        public override AbstractTaskFlowModuleBase GenerateTaskFlowModule()
        {
            return GenerateTaskFlowModule("ZentetoCommonDeviceCommunicate", "Zenteto.CommonDeviceCommunicate.Machine.TaskFlow.Module.TaskFlowModuleContainer");
        }
    }




    [Serializable]
    [System.ComponentModel.Description("任务流程配置")]
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.Serialization.DataContractAttribute]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class TaskFlowModuleProfile : AbstractTaskFlowProfile
    {
        /// <summary>
        /// Backing fields for the serialized properties. The setters below write through them with
        /// change notification, while CopyFrom writes them directly without it.
        /// </summary>
        private int mDelayMillisecond = 0;
        private string mDeviceName = string.Empty;
        private string mScriptFileName = string.Empty;

        /// <summary>
        /// Nested profiles form a tree. Order 9000 places them after the other serialized members,
        /// and they are hidden from the property grid. Only this class can replace the list.
        /// </summary>
        [Browsable(false)]
        [DataMember(Order = 9000)]
        [Attr.Description("子任务集")]
        [DisplayName("子任务集")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [OrderIndex(9000)]
        public List<TaskFlowModuleProfile> Childs { get; private set; } = new List<TaskFlowModuleProfile>();

        /// <summary>
        /// 作用类型
        /// </summary>
        [IgnoreDataMember]
        [Attr.Description("任务流程类型")]
        [DisplayName("流程类型")]
        [System.Xml.Serialization.XmlIgnore]
        [Category("Design")]
        [Attr.ReadOnly(true, true)]
        [OrderIndex(210)]
        public virtual EnumTaskFlowType TaskFlowType
        {
            // Reports General for this class. The property is not serialized, and because it is
            // virtual, derived profiles can report another type.
            get
            {
                return EnumTaskFlowType.General;
            }
        }

        [DataMember]
        [Attr.Description("延时执行, 毫秒")]
        [DisplayName("延时执行")]
        [System.Xml.Serialization.XmlAttribute]
        [Category("Design")]
        [OrderIndex(213)]
        public virtual int DelayMillisecond
        {
            // No range check is applied, so any int is accepted, including negative values.
            get
            {
                return mDelayMillisecond;
            }
            set
            {
                if (mDelayMillisecond != value)
                {
                    int nv_old = mDelayMillisecond;
                    mDelayMillisecond = value;
                    NotifyPropertyChanged(nv_old, value, "DelayMillisecond");
                }
            }
        }

        /// <summary>
        /// 要求运行的设备名称, 这个在相机系统中可能没有什么特别用处
        /// </summary>
        [DataMember]
        [Attr.Description("关联设备名称")]
        [DisplayName("关联设备")]
        [Editor("Zenteto.CommonControlLibrary.PropertyEditor.ListMachineDeviceUITypeEditor,ZentetoCommonControlLibrary", typeof(System.Drawing.Design.UITypeEditor))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("Default")]
        [OrderIndex(220)]
        public virtual string DeviceName
        {
            get
            {
                return this.mDeviceName;
            }
            set
            {
                if (this.mDeviceName != value)
                {
                    string _old = this.mDeviceName;
                    this.mDeviceName = value;
                    this.NotifyPropertyChanged(_old, value, "DeviceName");
                }
            }
        }

        [DataMember]
        [Attr.Description("运行脚本文件")]
        [DisplayName("脚本文件")]
        [Editor("Zenteto.CommonControlLibrary.PropertyEditor.ListScriptFolderFilesUITypeEditor,ZentetoCommonControlLibrary", typeof(System.Drawing.Design.UITypeEditor))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("Default")]
        [OrderIndex(225)]
        public virtual string ScriptFileName
        {
            get
            {
                return this.mScriptFileName;
            }
            set
            {
                if (this.mScriptFileName != value)
                {
                    string _old = this.mScriptFileName;
                    this.mScriptFileName = value;
                    this.NotifyPropertyChanged(_old, value, "ScriptFileName");
                }
            }
        }

        public TaskFlowModuleProfile()
            : base()
        {
            // The property initializer has already created a list; this assignment replaces it
            // with another empty one.
            this.Childs = new List<TaskFlowModuleProfile>();
        }

        public override void CopyFrom(Model.INodeCloneAble obj, bool deepclone)
        {
            if(obj == null)
            {
                return;
            }
            base.CopyFrom(obj, deepclone);

            if (obj is TaskFlowModuleProfile)
            {
                TaskFlowModuleProfile _newobj = obj as TaskFlowModuleProfile;
                // Fields are copied directly, so copying raises no property-change notifications.
                this.mDelayMillisecond = _newobj.mDelayMillisecond;
                this.mDeviceName = _newobj.mDeviceName;
                this.mScriptFileName = _newobj.mScriptFileName;

                //全克隆
                if (this.Childs == null)
                {
                    this.Childs = new List<TaskFlowModuleProfile>();
                }
                else
                {
                    this.Childs.Clear();
                }

                if (_newobj.Childs != null)
                {
                    // On a deep copy, each child is copied through its own virtual Clone, so
                    // derived profile types are kept. The copy is then given this object as
                    // parent.
                    if (deepclone)
                    {
                        foreach (var item in _newobj.Childs)
                        {
                            var _nitem = item.Clone() as TaskFlowModuleProfile;
                            this.Childs.Add(_nitem);
                            _nitem.CheckAndInitialize(this);
                        }
                    }
                    else
                    {
                        // On a shallow copy, the same child objects are shared with the source,
                        // and each is passed to CheckAndInitialize with this object as parent.
                        this.Childs.AddRange(_newobj.Childs);
                        foreach (var item in _newobj.Childs)
                        {
                            item.CheckAndInitialize(this);
                        }
                    }
                }
            }
        }

        public override Model.INodeCloneAble Clone()
        {
            // Each class shown overrides Clone to construct its own type before copying, so
            // cloning never turns a derived profile into a plain one.
            TaskFlowModuleProfile _obj = new TaskFlowModuleProfile();
            _obj.CopyFrom(this, true);
            return _obj;
        }

        /// <summary>
        /// Walks the whole tree depth-first, passing each node its owner as parent. A null child
        /// list, which can occur after data-contract deserialization because constructors do not
        /// run, is replaced with an empty list.
        /// </summary>
        public override void CheckAndInitialize(object obj_parent)
        {
            base.CheckAndInitialize(obj_parent);

            if (this.Childs == null)
            {
                this.Childs = new List<TaskFlowModuleProfile>();
            }
            else
            {
                foreach (TaskFlowModuleProfile item in this.Childs)
                {
                    item.CheckAndInitialize(this);
                }
            }
        }

        /// <summary>
        /// Renames the device through the whole tree using a case-insensitive match; for example,
        /// DeviceName "Axis1" with old_name "AXIS1" becomes new_name. The property setter is used
        /// here, so notifications are raised.
        /// </summary>
        public virtual void CheckAndChangeDeviceName(string old_name,string new_name)
        {
            if(string.Compare(DeviceName,old_name ,true) == 0)
            {
                DeviceName = new_name;
            }
            foreach (TaskFlowModuleProfile item in Childs)
            {
                item.CheckAndChangeDeviceName(old_name, new_name);
            }
        }

        /// <summary>
        /// 通过配置信息创建一个实体类.
        /// 这里实际上有一个转换, 通过配置类的信息转换成系统需要的功能辅助类.
        /// 一般情况下为了区分系统需要与配置信息意义不一致, 分别使用不同的类来完成
        /// </summary>
        /// <returns></returns>
        public virtual AbstractTaskFlowModuleBase GenerateTaskFlowModule()
        {
             // The default for a plain profile is the general module type, resolved from the named
             // assembly.
             return GenerateTaskFlowModule("ZentetoCommonDeviceCommunicate", "Zenteto.CommonDeviceCommunicate.Machine.TaskFlow.Module.GeneralTaskFlowModule");
        }

        /// <summary>
        /// A null type throws, but any failure during construction, such as a missing constructor
        /// taking this profile, is logged as a warning and gives null.
        /// </summary>
        public virtual AbstractTaskFlowModuleBase GenerateTaskFlowModule(Type clz_type)
        {
            if(clz_type == null)
            {
                throw new ArgumentNullException("class type can't be empty...");
            }
            try
            {
                return Activator.CreateInstance(clz_type, new object[] { this }) as AbstractTaskFlowModuleBase;
            }
            catch (Exception e)
            {
                Zenteto.Logging.LoggerFactory.GetLogger(GetType()).Warnf("GenerateTaskFlowModule(6), name:'{0}', exception:{1}", clz_type.FullName , e.ToString());
            }
            return null;
        }

        public virtual AbstractTaskFlowModuleBase GenerateTaskFlowModule(string assemblyName, string clzname)
        {
            if(string.IsNullOrEmpty(assemblyName) || string.IsNullOrEmpty(clzname))
            {
                throw new ArgumentNullException("assemblyName and clzname can't be empty...");
            }
            try
            {
                // Combines the names into an assembly-qualified lookup, for example "Ns.Cls,Asm".
                // The lookup ignores case and returns null instead of throwing when the type is
                // not found.
                Type _o_type = Type.GetType(string.Format("{0},{1}", clzname, assemblyName), false, true);
                if(_o_type != null)
                {
                    return GenerateTaskFlowModule(_o_type);
                }
            }
            catch (Exception e)
            {
                Zenteto.Logging.LoggerFactory.GetLogger(GetType()).Warnf("GenerateTaskFlowModule(6), name:'{0}/{1}', exception:{2}", assemblyName,clzname, e.ToString());
            }
            return null;
        }

        /// <summary>
        /// 通过配置信息创建一个实体类.
        /// </summary>
        /// <returns></returns>
        public virtual AbstractTaskFlowModuleBase GenerateInstance()
        {
            // Builds the same general module as GenerateTaskFlowModule, but the subclasses shown
            // override only GenerateTaskFlowModule. Called on them, this method still builds the
            // general module.
            return GenerateInstance("ZentetoCommonDeviceCommunicate", "Zenteto.CommonDeviceCommunicate.Machine.TaskFlow.Module.GeneralTaskFlowModule");
        }

        public virtual AbstractTaskFlowModuleBase GenerateInstance(Type clz_type)
        {
            if (clz_type == null)
            {
                throw new ArgumentNullException("class type can't be empty...");
            }
            try
            {
                return Activator.CreateInstance(clz_type, new object[] { this }) as AbstractTaskFlowModuleBase;
            }
            catch (Exception e)
            {
                // Construction failures are logged under the GenerateInstance tag with the type
                // name and exception text, and then null is returned.
                Zenteto.Logging.LoggerFactory.GetLogger(GetType()).Warnf("GenerateInstance(6), name:'{0}', exception:{1}", clz_type.FullName, e.ToString());
            }
            return null;
        }

        public virtual AbstractTaskFlowModuleBase GenerateInstance(string assemblyName, string clzname)
        {
            if (string.IsNullOrEmpty(assemblyName) || string.IsNullOrEmpty(clzname))
            {
                throw new ArgumentNullException("assemblyName and clzname can't be empty...");
            }
            // Unlike GenerateTaskFlowModule(string, string), this lookup sits outside any
            // try/catch, so anything Type.GetType throws reaches the caller. An unresolved name
            // still returns null.
            Type _o_type = Type.GetType(string.Format("{0},{1}", clzname, assemblyName), false, true);
            if (_o_type != null)
            {
                return GenerateInstance(_o_type);
            }
            return null;
        }
    }
}
