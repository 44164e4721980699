/*
 * Serializable, designer-editable profile for a task-flow controller. It holds the I/O index of a
 * machine stop signal and a list of module profiles. Copying, initialization and renaming cascade
 * from the controller to each module, passing this profile to the modules' CheckAndInitialize.
 * GenerateTaskFlowController builds a controller from the profile by resolving its type by name at
 * runtime.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Xml.Serialization;

using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Machine.Profile;
using Zenteto.CommonModelLibrary.Machine.TaskFlow.Profile.Module;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.Logging;

namespace Zenteto.CommonModelLibrary.Machine.TaskFlow.Profile.Controller
{
    /// <summary>
    /// 任务流程控制器配置
    /// </summary>
    [DataContract]
    [ComVisible(true)]
    [System.ComponentModel.Description("任务流程控制器配置")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [Serializable]
    public class TaskFlowControllerProfile : AbstractTaskFlowProfile
    {
        #region const
        #endregion

        #region member fields
        /// <summary>
        /// -1 is the default stop-signal index.
        /// </summary>
        private int mMachineStopIoIndex = -1;
        #endregion

        #region properties
        /// <summary>
        /// 机台暂停信号的io索引，当前信号如果为高电平，机台停止运行,为低电平，才能继续运行
        /// </summary>
        [XmlAttribute]
        [Category("Design")]
        [DataMember]
        [DisplayName("机台暂停信号的io索引")]
        [Zenteto.CommonModelLibrary.Attr.Description("机台暂停信号的io索引，当前信号如果为高电平，机台停止运行,为低电平，才能继续运行")]
        [TypeConverter(typeof(Int32Converter))]
        [OrderIndex(122)]
        public virtual int MachineStopIoIndex
        {
            get { return this.mMachineStopIoIndex; }
            set
            {
                // Change notification fires only when the value actually differs. For example,
                // setting 5 over the default raises a notification with old -1 and new 5, while
                // setting 5 again raises nothing.
                if (this.mMachineStopIoIndex != value)
                {
                    var oldvalue = this.mMachineStopIoIndex;
                    this.mMachineStopIoIndex = value;
                    this.NotifyPropertyChanged(oldvalue, value, "MachineStopIoIndex");
                }
            }
        }

        /// <summary>
        /// 工作流程模块
        /// </summary>
        [DataMember(Order = 9000)]
        [Zenteto.CommonModelLibrary.Attr.Description("工作流程模块")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [OrderIndex(9000)]
        public List<TaskFlowModuleProfile> TaskModules { get; set; }
        #endregion

        #region constructors/ distructors
        public TaskFlowControllerProfile()
            : this(string.Empty)
        {
        }

        public TaskFlowControllerProfile(string name)
            : base(name, -1, 100)
        {         
            // Starting with an empty list lets the module loops below iterate without a null check
            // on a freshly built profile.
            TaskModules = new List<TaskFlowModuleProfile>();
        }
        #endregion

        #region Methods
        /// <summary>
        /// A null source is ignored. Base properties are copied for any source, but the stop index
        /// and modules are copied only when the source is also a TaskFlowControllerProfile.
        /// </summary>
        public override void CopyFrom(Model.INodeCloneAble obj, bool deepclone)
        {
            if (obj == null)
                return;

            base.CopyFrom(obj, deepclone);
 
            if (obj is TaskFlowControllerProfile)
            {
                #region reset properties
                var item = obj as TaskFlowControllerProfile;
                this.mMachineStopIoIndex = item.mMachineStopIoIndex;

                // The list is cleared first, so after the copy this profile holds only the
                // source's modules, and none when the source list is null.
                this.TaskModules.Clear();
                if (item.TaskModules != null)
                {
                    // A deep copy clones each module and initializes the clone against this
                    // profile. A shallow copy shares the source's module instances and also calls
                    // CheckAndInitialize(this) on them, so the source's own modules get
                    // initialized with this profile as the argument.
                    if (deepclone)
                    {
                        foreach (var item2 in item.TaskModules)
                        {
                            var newitem = item2.Clone() as TaskFlowModuleProfile;
                            this.TaskModules.Add(newitem);

                            newitem.CheckAndInitialize(this);
                        }                       
                    }
                    else
                    {
                        this.TaskModules.AddRange(item.TaskModules);

                        foreach (var item2 in item.TaskModules)
                        {
                            item2.CheckAndInitialize(this);
                        }
                    }
                }


                #endregion
            }
        }

        /// <summary>
        /// A clone is a new default-named profile filled by a deep CopyFrom, so its modules are
        /// independent copies.
        /// </summary>
        public override Model.INodeCloneAble Clone()
        {
            var newitem = new TaskFlowControllerProfile();
            newitem.CopyFrom(this, true);
            return newitem;
        }

        public override void CheckAndInitialize(object obj_parent)
        {
            base.CheckAndInitialize(obj_parent);

            #region TaskModules
            // A null module list is replaced with an empty one. Otherwise each module is
            // initialized with this profile as its parent argument.
            if (this.TaskModules == null)
                this.TaskModules = new List<TaskFlowModuleProfile>();
            else
            {
                foreach (var item in this.TaskModules)
                {
                    item.CheckAndInitialize(this);
                }
            }
            #endregion
        }

        /// <summary>
        /// 检查和修改设备名称
        /// </summary>
        /// <param name="old_name"></param>
        /// <param name="new_name"></param>
        public virtual void CheckAndChangeDeviceName(string old_name, string new_name)
        {
            foreach (var item in this.TaskModules)
            {
                item.CheckAndChangeDeviceName(old_name, new_name);
            }
        }

        /// <summary>
        /// 改变拷贝后的对象名称为 name_x, 其中x为[1-100]之间没有重复的整数
        /// </summary>
        /// <returns></returns>
        public override string ChangeCopyObjectName()
        {
            // The base rename runs first, then each module is renamed; only the base's returned
            // name is passed on.
            var ret = base.ChangeCopyObjectName();

            #region 工作模组
            foreach (var item in this.TaskModules)
            {
                item.ChangeCopyObjectName();
            }
            #endregion

            return ret;
        }

        /// <summary>
        /// 生成关联的机台任务流程控制配置对象并与之关联
        /// </summary>
        /// <returns></returns>
        public virtual AbstractTaskFlowControllerBase GenerateTaskFlowController()
        {
            try
            {
                // The type lookup passes throwOnError false and ignoreCase true, so an unresolved
                // type name yields null rather than an exception. The found type is constructed
                // with this profile as its single argument, and any exception is logged as a
                // warning with null returned.
                var ctype = System.Type.GetType("Zenteto.CommonDeviceCommunicate.Machine.TaskFlow.Controller.TaskFlowController,ZentetoCommonDeviceCommunicate", false, true);
                if (ctype != null)
                {
                    return Activator.CreateInstance(ctype, this) as AbstractTaskFlowControllerBase;
                }
            }
            catch (Exception ex)
            {
                LoggerFactory.GetLogger(this.GetType()).Warnf("GenerateTaskFlowController(6), name:TaskFlowController, exception:{0}", ex.ToString());
            }

            return null;
        }

        #endregion
    }
}
