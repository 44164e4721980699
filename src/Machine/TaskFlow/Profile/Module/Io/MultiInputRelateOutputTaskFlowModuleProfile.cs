/*
 * Configures an IO task flow that maps several inputs to outputs. It holds a re-read interval and
 * a list of IoInputRelateOutputAction entries. CopyFrom replaces the list with clones of the
 * source's entries. Each clone is then bound to this profile through its CheckAndInitialize, as
 * CheckAndInitialize here does for existing entries. GenerateTaskFlowModule always names one fixed
 * module type, with no custom-class option.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Model.Motion.IO;
using DescriptionAttribute = Zenteto.CommonModelLibrary.Attr.DescriptionAttribute;
using XmlIgnoreAttribute = System.Xml.Serialization.XmlIgnoreAttribute;


namespace Zenteto.CommonModelLibrary.Machine.TaskFlow.Profile.Module.Io
{
    /// <summary>
    /// 根据输入点位信息修改对应输出点位结果
    /// </summary>
    [Serializable]
    [System.ComponentModel.Description("根据输入点位信息修改对应输出点位结果")]
    [System.Runtime.InteropServices.ComVisible(true)]
    [DataContract]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class MultiInputRelateOutputTaskFlowModuleProfile : TaskFlowModuleProfile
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
        /// Defaults to 0 when never set; the description gives the unit as milliseconds between
        /// repeated reads.
        /// </summary>
        int mRepeatSleepMillisecond;
        /// <summary>
        /// 重复间隔时间
        /// </summary>
        [DataMember(Order = 4 * 100 + 30)]
        [Description("重复读取间隔时间，毫秒")]
        [DisplayName("重复间隔时间")]
        [Category("Data")]
        [OrderIndex(4 * 100 + 30)]
        public virtual int RepeatSleepMillisecond
        {
            get
            {
                return mRepeatSleepMillisecond;
            }
            set
            {
                if (mRepeatSleepMillisecond != value)
                {
                    var oldVal = mRepeatSleepMillisecond;
                    mRepeatSleepMillisecond = value;

                    NotifyPropertyChanged(oldVal, value, "RepeatSleepMillisecond");
                }
            }
        }

        /// <summary>
        /// 输入输出对应关系
        /// </summary>
        [Description("输入输出对应关系")]
        [DataMember]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("Data")]
        public List<IoInputRelateOutputAction> IoMapList { get; set; } = new List<IoInputRelateOutputAction>();

        /// <summary>
        /// Used by Clone; the list starts as an empty list from its property initializer.
        /// </summary>
        public MultiInputRelateOutputTaskFlowModuleProfile() { }


        /// <summary>
        /// 复制
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="deepclone"></param>
        public override void CopyFrom(INodeCloneAble obj, bool deepclone)
        {
            if (obj == null) return;
            base.CopyFrom(obj, deepclone);


                if (obj is MultiInputRelateOutputTaskFlowModuleProfile)
                {
                    var target = obj as MultiInputRelateOutputTaskFlowModuleProfile;
                    // The interval is copied into the backing field, so no change notification is
                    // raised.
                    this.mRepeatSleepMillisecond = target.RepeatSleepMillisecond;


                    // An existing list instance is kept and cleared rather than replaced, so
                    // anything holding a reference to it sees the new contents. Entries present
                    // before the copy are dropped.
                    if (this.IoMapList == null)
                        this.IoMapList = new List<IoInputRelateOutputAction>();
                    else
                        this.IoMapList.Clear();
                    if (target.IoMapList != null)
                    {
                        // Every entry is cloned whether or not deepclone is set, so the two
                        // profiles never share entry objects. Example: a source with two entries
                        // leaves this list with two new clones.
                        foreach (var item in target.IoMapList)
                        {
                            var clonetarget = item.Clone();
                            this.IoMapList.Add(clonetarget);
                            // Each clone is added first, then initialized with this profile as
                            // parent, so it is bound to the copy and not to the source profile.
                            clonetarget.CheckAndInitialize(this);
                    
                        }
                    }
                }

            
        }

        /// <summary>
        /// 克隆
        /// </summary>
        /// <returns></returns>
        public override INodeCloneAble Clone()
        {
            var newObj = new MultiInputRelateOutputTaskFlowModuleProfile();
            newObj.CopyFrom(this, true);
            return newObj;
        }

        /// <summary>
        /// 检查
        /// </summary>
        /// <param name="obj_parent"></param>
        public override void CheckAndInitialize(object obj_parent)
        {
            // The base check runs first. A null list is replaced with an empty one; otherwise each
            // entry is re-initialized with this profile as its parent.
            base.CheckAndInitialize(obj_parent);
            if (this.IoMapList == null)
                this.IoMapList = new List<IoInputRelateOutputAction>();
            else
            {
                foreach (var item in this.IoMapList)
                {
                    item.CheckAndInitialize(this);
                }
            }
        }

        /// <summary>
        /// 生成任务流程
        /// </summary>
        /// <returns></returns>
        public override AbstractTaskFlowModuleBase GenerateTaskFlowModule()
        {
            // Unlike the other IO profiles, there is no custom-type lookup here: it always passes
            // this assembly name and full module type name to the base overload.
            return GenerateTaskFlowModule("ZentetoCommonDeviceCommunicate", "Zenteto.CommonDeviceCommunicate.Machine.TaskFlow.Module.Io.MultiInputRelateOutputTaskFlowModule");
        }
    }
}
