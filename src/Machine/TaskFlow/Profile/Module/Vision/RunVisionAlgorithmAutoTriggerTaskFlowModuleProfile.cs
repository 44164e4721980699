/*
 * Holds the settings for a vision-algorithm task flow module that runs on a hardware camera
 * trigger, and adds a limit on cached images to the base vision profile. The setter raises change
 * notifications. CopyFrom and Clone carry the limit along with the inherited settings.
 * GenerateTaskFlowModule builds the runtime module from an optional custom type name, or else from
 * a fixed default type in another assembly.
 */
using Zenteto.CommonModelLibrary.Attr;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Zenteto.CommonModelLibrary.Machine.TaskFlow.Profile.Module.Vision
{
    [Serializable]
    [System.ComponentModel.Description("相机硬触发视觉算法流程配置")]
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.Serialization.DataContractAttribute]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [DisplayName("相机硬触发视觉算法流程配置")]
    public class RunVisionAlgorithmAutoTriggerTaskFlowModuleProfile :
        RunVisionAlgorithmTaskFlowModuleBaseProfile
    {
        /// <summary>
        /// Starts at 5, and the property setter accepts any int without a range check.
        /// </summary>
        private int mMaxCacheImageCount = 5;

        /// <summary>
        /// 最大缓存数量
        /// </summary>
        [DataMember]
        [Attr.Description("最大缓存图片数量")]
        [DisplayName("最大缓存图片数量")]
        [Category("Data")]
        [OrderIndex(400)]
        [Permission(Users.UserRoleTypeEnum.Repairer | Users.UserRoleTypeEnum.Administrator
            | Users.UserRoleTypeEnum.Engineer)]
        public virtual int MaxCacheImageCount
        {
            get
            {
                return mMaxCacheImageCount;
            }
            set
            {
                // Setting the same value does nothing, so listeners hear only real changes and
                // receive both the old and the new value.
                if (mMaxCacheImageCount != value)
                {
                    var _old = mMaxCacheImageCount;
                    mMaxCacheImageCount = value;
                    NotifyPropertyChanged(_old, value, "MaxCacheImageCount");
                }
            }
        }

        public RunVisionAlgorithmAutoTriggerTaskFlowModuleProfile()
            : base()
        {
        }

        protected RunVisionAlgorithmAutoTriggerTaskFlowModuleProfile(int maxtask_count)
            : base(maxtask_count)
        {
        }

        public RunVisionAlgorithmAutoTriggerTaskFlowModuleProfile(System.Type type)
            : base(type)
        { }


        public override void CopyFrom(Model.INodeCloneAble obj, bool deepclone)
        {
            if (obj == null)
            {
                return;
            }
            // Inherited settings are copied first. The limit is copied only when the source is
            // this type or a subclass, and is otherwise left unchanged.
            base.CopyFrom(obj, deepclone);

            if (obj is RunVisionAlgorithmAutoTriggerTaskFlowModuleProfile)
            {
                var _nobj = obj as RunVisionAlgorithmAutoTriggerTaskFlowModuleProfile;
                // Writes the field directly, so copying raises no change notification.
                mMaxCacheImageCount = _nobj.mMaxCacheImageCount;
            }
        }

        public override Model.INodeCloneAble Clone()
        {
            var _obj = new RunVisionAlgorithmAutoTriggerTaskFlowModuleProfile();
            _obj.CopyFrom(this, true);
            return _obj;
        }

        public override AbstractTaskFlowModuleBase GenerateTaskFlowModule()
        {
            if (!string.IsNullOrEmpty(CustomModuleTypeName))
            {
                // Lookup ignores case and returns null instead of throwing, so an unknown name
                // falls through to the default module.
                System.Type _o_type = System.Type.GetType(CustomModuleTypeName, false, true);
                if(_o_type != null )
                {
                    try
                    {
                        // The custom type needs a constructor taking this profile. If the created
                        // object is not an AbstractTaskFlowModuleBase, the cast yields null and
                        // that null is returned.
                        return Activator.CreateInstance(_o_type, new object[] { this }) as AbstractTaskFlowModuleBase;
                    }
                    catch (Exception e)
                    {
                        // A failed construction is only logged as a warning, and the default
                        // module is built instead.
                        Zenteto.Logging.LoggerFactory.GetLogger(GetType()).Warnf("GenerateTaskFlowModule(5), name:'{0}', exception:{1}", CustomModuleTypeName, e.ToString());
                    }
                }
            }
            return GenerateTaskFlowModule("ZentetoCommonDeviceCommunicate",
                "Zenteto.CommonDeviceCommunicate.Machine.TaskFlow.Module.Vision.RunVisionAlgorithmAutoTriggerTaskFlowModule");
        }
    }
}
