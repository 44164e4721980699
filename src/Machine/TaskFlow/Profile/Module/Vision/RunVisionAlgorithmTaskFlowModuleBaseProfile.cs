/*
 * Holds the serializable settings for a vision-algorithm task flow step: an async task limit, a
 * parallel-run flag, a stop-on-NG flag and an ordered list of algorithm profiles. The property
 * setters raise a change notification with the old and new values, and only when the value really
 * differs. CopyFrom writes the backing fields directly and then either clones the source's
 * algorithm entries or shares them. In both cases it hands each entry this object through
 * CheckAndInitialize. GenerateTaskFlowModule turns the settings into a runtime module, trying the
 * configured custom type first and then a fixed default type name.
 */
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Machine.Vision.Profile;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using XmlIgnoreAttribute = System.Xml.Serialization.XmlIgnoreAttribute;

namespace Zenteto.CommonModelLibrary.Machine.TaskFlow.Profile.Module.Vision
{
    /// <summary>
    /// 视觉算法流程配置
    /// </summary>
    [Serializable]
    [DataContract]
    [ComVisible(true)]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [System.ComponentModel.Description("视觉算法流程配置")]
    [DisplayName("视觉算法流程配置")]
    public class RunVisionAlgorithmTaskFlowModuleBaseProfile : CustomTaskFlowModuleProfile
    {
        public RunVisionAlgorithmTaskFlowModuleBaseProfile()
        {

        }

        /// <summary>
        /// Negative limits are clamped to zero here, so -3 becomes 0 (synchronous) and 4 stays 4.
        /// </summary>
        protected RunVisionAlgorithmTaskFlowModuleBaseProfile(int maxtask_count)
        {
            mAsyncRunAlgorithmTaskCount = Math.Max(0, maxtask_count);
        }

        /// <summary>
        /// Forwards the type to the base constructor; the local settings keep their field defaults.
        /// </summary>
        public RunVisionAlgorithmTaskFlowModuleBaseProfile(Type type) : base(type)
        {
        }

        /// <summary>
        /// 任务流程类型
        /// </summary>
        [IgnoreDataMember]
        [XmlIgnore]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Attr.Description("任务流程类型")]
        [Category("Design")]
        [OrderIndex(101)]
        public override EnumTaskFlowType TaskFlowType
        {
            // Fixed for this class whatever the custom type is, so it is marked to be skipped by
            // both serializers.
            get => EnumTaskFlowType.Vision;
        }

        /// <summary>
        /// 自定义逻辑程序集名称
        /// </summary>
        [DataMember]
        [DisplayName("自定义任务流程")]
        [Attr.Description("自定义任务流程类名 建议继承自 Zenteto.CommonDeviceCommunicate.Machine.TaskFlow.Module.Vision.RunVisionAlgorithmTaskFlowModuleBase")]
        [Category("Default")]
        [OrderIndex(310)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Editor(@"Zenteto.CommonControlLibrary.PropertyEditor.ListVisionTaskFlowModuleUITypeEditor,ZentetoCommonControlLibrary", typeof(System.Drawing.Design.UITypeEditor))]
        public override string CustomModuleTypeName
        {
            // Only delegates to the base property; the override exists to attach the designer
            // attributes above, and storage stays in the base.
            get => base.CustomModuleTypeName;
            set => base.CustomModuleTypeName = value;
        }

        /// <summary>
        /// 算法异步异步执行的任务个数限制，不等待算法执行结果就直接返回，> 0 : 异步执行， 0 : 同步执行
        /// </summary>
        [DataMember]
        [DisplayName("异步执行算法上限")]
        [System.ComponentModel.Description("算法异步异步执行的任务个数限制，不等待算法执行结果就直接返回，> 0 : 异步执行， 0 : 同步执行")]
        [Category("算法")]
        [OrderIndex(211)]
        public virtual int AsyncRunAlgorithmTaskCount
        {
            get => mAsyncRunAlgorithmTaskCount;
            set
            {
                // Equality guard, so assigning the current value raises no notification.
                if (mAsyncRunAlgorithmTaskCount != value)
                {
                    var old = mAsyncRunAlgorithmTaskCount;
                    mAsyncRunAlgorithmTaskCount = value;
                    NotifyPropertyChanged(old, value);
                }
            }
        }

        /// <summary>
        /// 并行执行算法
        /// </summary>
        [DataMember]
        [DisplayName("并行执行所以的算法")]
        [System.ComponentModel.Description("并行执行所以的算法模型")]
        [Category("算法")]
        [OrderIndex(212)]
        public virtual bool ParallelModeRunAlgorithm
        {
            get => mParallelModeRunAlgorithm;
            set
            {
                // Same pattern as the other setters: notify only on a real change, passing the
                // previous value first.
                if (mParallelModeRunAlgorithm != value)
                {
                    var old = mParallelModeRunAlgorithm;
                    mParallelModeRunAlgorithm = value;
                    NotifyPropertyChanged(old, value);
                }
            }
        }

        /// <summary>
        /// 遇到NG就停止
        /// </summary>
        [DataMember]
        [DisplayName("遇到NG就停止继续运行")]
        [System.ComponentModel.Description("算法列表中，一旦遇到NG就停止继续运行其他算法")]
        [Category("算法")]
        [OrderIndex(213)]
        public virtual bool BreakRunAlgorithmByNG
        {
            get => mBreakRunAlgorithmByNG;
            set
            {
                // A repeated assignment of the same flag is a no-op.
                if (mBreakRunAlgorithmByNG != value)
                {
                    var old = mBreakRunAlgorithmByNG;
                    mBreakRunAlgorithmByNG = value;
                    NotifyPropertyChanged(old, value);
                }
            }
        }

        /// <summary>
        /// 支持的算法
        /// </summary>
        [DataMember]
        [DisplayName("支持的算法")]
        [Attr.Description("支持的算法")]
        [Category("算法")]
        [OrderIndex(220)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Editor(@"Zenteto.CommonControlLibrary.PropertyEditor.ListVisionAlgorithmCollectionUITypeEditor,ZentetoCommonControlLibrary", typeof(System.Drawing.Design.UITypeEditor))]
        [Permission(Zenteto.CommonModelLibrary.Users.UserRoleTypeEnum.Administrator | Zenteto.CommonModelLibrary.Users.UserRoleTypeEnum.Engineer)]
        public virtual List<VisionAlgorithmModuleProfile> SupportAlgorithm
        {
            get => mSupportAlgorithm;
            set
            {
                // The getter may return this list, so it is created on demand before any Clear or
                // AddRange below.
                if (mSupportAlgorithm == null)
                {
                    mSupportAlgorithm = new List<VisionAlgorithmModuleProfile>();
                }

                // Null does not replace the field; it empties the existing list, so the getter
                // keeps returning a list, not null. The notification fires only if there was
                // something to clear.
                if (value == null)
                {
                    if (mSupportAlgorithm.Count > 0)
                    {
                        // A snapshot is needed because the list is then cleared in place; without
                        // the copy, listeners would see an empty "old" list.
                        var old = new List<VisionAlgorithmModuleProfile>(mSupportAlgorithm);
                        mSupportAlgorithm.Clear();
                        NotifyPropertyChanged(old, value);
                    }
                }
                else
                {
                    // Different count means a change: the items are copied into the existing list
                    // instance, and the caller's list object itself is never stored.
                    if (value.Count != mSupportAlgorithm.Count)
                    {
                        var old = new List<VisionAlgorithmModuleProfile>(mSupportAlgorithm);
                        mSupportAlgorithm.Clear();
                        mSupportAlgorithm.AddRange(value);
                        NotifyPropertyChanged(old, value);
                    }
                    else
                    {
                        // With equal counts the lists are compared pairwise on Name, Enable,
                        // VersionCode and Remark only. For example, current [A,B] and new [A,C]
                        // with C.Name differing at index 1 cause one replacement and one
                        // notification. Entries that differ only in other members leave the list
                        // untouched.
                        for (int i = 0; i < value.Count; i++)
                        {
                            if (String.Compare(value[i].Name, mSupportAlgorithm[i].Name) != 0
                                || value[i].Enable != mSupportAlgorithm[i].Enable
                                || String.Compare(value[i].VersionCode, mSupportAlgorithm[i].VersionCode) != 0
                                || String.Compare(value[i].Remark, mSupportAlgorithm[i].Remark) != 0
                                )
                            {
                                var old = new List<VisionAlgorithmModuleProfile>(mSupportAlgorithm);
                                mSupportAlgorithm.Clear();
                                mSupportAlgorithm.AddRange(value);
                                NotifyPropertyChanged(old, value);
                                // One mismatch is enough, since the whole content has already been
                                // replaced.
                                break;
                            }
                        }
                    }
                }
            }
        }

        public override void CopyFrom(Model.INodeCloneAble obj, bool deepclone)
        {
            // A null source leaves this object unchanged.
            if (obj is null)
            {
                return;
            }

            // Base state is copied before the vision-specific fields.
            base.CopyFrom(obj, deepclone);

            if (obj is RunVisionAlgorithmTaskFlowModuleBaseProfile)
            {
                var profile = obj as RunVisionAlgorithmTaskFlowModuleBaseProfile;
                // Writing the fields instead of the properties means no change notifications are
                // raised during a copy.
                this.mAsyncRunAlgorithmTaskCount = profile.mAsyncRunAlgorithmTaskCount;
                this.mParallelModeRunAlgorithm = profile.mParallelModeRunAlgorithm;
                this.mBreakRunAlgorithmByNG = profile.mBreakRunAlgorithmByNG;

                // Existing contents are discarded, so after the copy the list mirrors the source
                // exactly, or is empty if the source list is null.
                if (this.mSupportAlgorithm == null)
                {
                    this.mSupportAlgorithm = new List<VisionAlgorithmModuleProfile>();
                }
                else
                {
                    mSupportAlgorithm.Clear();
                }

                if (profile.mSupportAlgorithm != null)
                {
                    // A deep copy gives each entry its own clone; a shallow copy shares the
                    // source's entry objects, and those shared objects are also passed this object
                    // through CheckAndInitialize.
                    if (deepclone)
                    {
                        foreach (var obj1 in profile.mSupportAlgorithm)
                        {
                            // The clone is cast with as, so it is added and initialized as
                            // returned.
                            var new_obj = obj1.Clone() as VisionAlgorithmModuleProfile;
                            mSupportAlgorithm.Add(new_obj);
                            new_obj.CheckAndInitialize(this);
                        }
                    }
                    else
                    {
                        mSupportAlgorithm.AddRange(profile.mSupportAlgorithm);
                        foreach (var obj1 in profile.mSupportAlgorithm)
                        {
                            obj1.CheckAndInitialize(this);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Makes sure the list exists after loading, then passes this object to every algorithm
        /// entry.
        /// </summary>
        public override void CheckAndInitialize(object obj_parent)
        {
            base.CheckAndInitialize(obj_parent);

            if (mSupportAlgorithm == null)
            {
                mSupportAlgorithm = new List<VisionAlgorithmModuleProfile>();
            }
            else
            {
                foreach (var obj in mSupportAlgorithm)
                {
                    obj.CheckAndInitialize(this);
                }
            }
        }

        /// <summary>
        /// Creates a new instance of this class and deep-copies into it, so the algorithm entries
        /// are cloned rather than shared with the original.
        /// </summary>
        public override Model.INodeCloneAble Clone()
        {
            RunVisionAlgorithmTaskFlowModuleBaseProfile profile = new RunVisionAlgorithmTaskFlowModuleBaseProfile();
            profile.CopyFrom(this, true);
            return profile;
        }

        public override AbstractTaskFlowModuleBase GenerateTaskFlowModule()
        {
            if (!String.IsNullOrEmpty(CustomModuleTypeName))
            {
                // No exception if the type is not found, and the name is matched
                // case-insensitively; a null result falls through to the default module.
                var type = Type.GetType(CustomModuleTypeName, false, true);
                if (type != null)
                {
                    try
                    {
                        // Needs a constructor that accepts this profile. If the created object is
                        // not an AbstractTaskFlowModuleBase, the as cast yields null and that null
                        // is returned without falling back.
                        return Activator.CreateInstance(type, this) as AbstractTaskFlowModuleBase;
                    }
                    catch (Exception ex)
                    {
                        // A constructor failure is only logged as a warning, and control continues
                        // to the default module below.
                        Logging.LoggerFactory.GetLogger(GetType()).Warnf("GenerateTaskFlowModule(5), name:'{0}', exception:{1}", CustomModuleTypeName, ex.ToString());
                    }
                }
            }

            // Fallback path: builds the default vision module from a fixed assembly name and full
            // type name through the base overload.
            return GenerateTaskFlowModule("ZentetoCommonDeviceCommunicate", "Zenteto.CommonDeviceCommunicate.Machine.TaskFlow.Module.Vision.RunVisionAlgorithmTaskFlowModuleBase");
        }


        /// <summary>
        /// 算法异步异步执行的任务个数限制，不等待算法执行结果就直接返回，> 0 : 异步执行， 0 : 同步执行
        /// </summary>
        private int mAsyncRunAlgorithmTaskCount;

        /// <summary>
        /// 支持的算法
        /// </summary>
        private List<VisionAlgorithmModuleProfile> mSupportAlgorithm = new List<VisionAlgorithmModuleProfile>();


        /// <summary>
        /// Both flags default to false, and the count field defaults to 0, which its doc describes
        /// as synchronous execution.
        /// </summary>
        private bool mParallelModeRunAlgorithm;
        private bool mBreakRunAlgorithmByNG;
    }
}
