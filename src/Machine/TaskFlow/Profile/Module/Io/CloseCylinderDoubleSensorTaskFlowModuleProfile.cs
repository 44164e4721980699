/*
 * Configures a double-sensor cylinder step that falls back to
 * CylinderDoubleSensorCloseTaskFlowModule, instead of the CylinderTaskFlowModule that the
 * inherited GenerateTaskFlowModule uses. All sensor and trigger settings come from the base
 * profiles. Clone and GenerateTaskFlowModule are overridden so that copies keep this type and
 * module creation uses the close default.
 */
namespace Zenteto.CommonModelLibrary.Machine.TaskFlow.Profile.Module.Io
{
    using System;
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using System.Runtime.Serialization;
    using Zenteto.CommonModelLibrary.Attr;
    using Zenteto.CommonModelLibrary.Model;
    using Zenteto.Logging;
    using System.Drawing.Design;

    /// <summary>
    /// 描述 : 气缸模块
    /// </summary>
    [Serializable]
    [System.ComponentModel.Description("气缸组件配置")]
    [DisplayName("气缸配置")]
    [ComVisible(true)]
    [DataContract]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class CloseCylinderDoubleSensorTaskFlowModuleProfile
        : CylinderDoubleSensorTaskFlowModuleProfile
    {
        public CloseCylinderDoubleSensorTaskFlowModuleProfile()
        {
        }

        /// <summary>
        /// This override keeps a clone of this type, because the inherited Clone would construct a
        /// plain CylinderDoubleSensorTaskFlowModuleProfile. CopyFrom then copies the inherited
        /// settings deeply.
        /// </summary>
        public override INodeCloneAble Clone()
        {
            var result = new CloseCylinderDoubleSensorTaskFlowModuleProfile();
            result.CopyFrom(this, true);
            return result;
        }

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

            // This is reached when no custom name is set, the type cannot be found, or its
            // construction throws. Only the fallback type name differs from the base class
            // version.
            return GenerateTaskFlowModule(
                "ZentetoCommonDeviceCommunicate",
                "Zenteto.CommonDeviceCommunicate.Machine.TaskFlow.Module.Io.Cylinder.CylinderDoubleSensorCloseTaskFlowModule");
        }
    }
}
