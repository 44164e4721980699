/*
 * Start and stop variants of the stepper motor profile that add no settings of their own: the
 * fields, change notifications and CopyFrom all come from StepperMotorTaskFlowModuleProfile. Each
 * class overrides Clone so that a copy keeps its exact type. Each also overrides
 * GenerateTaskFlowModule so that its fallback names its own default module class. The fallback is
 * used when the custom type name is empty, does not resolve, or fails to construct.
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
    public class StartRunStepperMotorTaskFlowModuleProfile : StepperMotorTaskFlowModuleProfile
    {
        public StartRunStepperMotorTaskFlowModuleProfile()
        { }

        /// <summary>
        /// Creates the copy with this class's own constructor and fills it through the inherited
        /// CopyFrom. The base Clone would return a plain StepperMotorTaskFlowModuleProfile, and
        /// that copy would generate the base stepper motor module instead of the start-run one.
        /// </summary>
        public override INodeCloneAble Clone()
        {
            StartRunStepperMotorTaskFlowModuleProfile obj = new StartRunStepperMotorTaskFlowModuleProfile();
            obj.CopyFrom(this, true);

            return obj;
        }

        public override TaskFlow.AbstractTaskFlowModuleBase GenerateTaskFlowModule()
        {
            if (!string.IsNullOrEmpty(CustomModuleTypeName))//有限使用用户定义
            {
                Type type = Type.GetType(CustomModuleTypeName, false, true);
                if (type != null)
                {
                    try
                    {
                        // If construction throws, the warning below is logged and control falls
                        // through to the default module. A constructed object that is not an
                        // AbstractTaskFlowModuleBase becomes null through the cast and is returned
                        // as null.
                        return Activator.CreateInstance((type), new object[] { this }) as TaskFlow.AbstractTaskFlowModuleBase;
                    }
                    catch (Exception e)
                    {
                        LoggerFactory.GetLogger(GetType()).Warnf("GenerateTaskFlowModule(5), name:'{0}', exception:{1}", CustomModuleTypeName, e.ToString());
                    }
                }
            }

            // Reached when the name is empty, the type is not found or construction threw; the
            // second argument names the start-run module class.
            return GenerateTaskFlowModule(
                "ZentetoCommonDeviceCommunicate",
                "Zenteto.CommonDeviceCommunicate.Machine.TaskFlow.Module.Io.StartRunStepperMotorTaskFlowModule");
        }
    }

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
    public class StopRunStepperMotorTaskFlowModuleProfile : StepperMotorTaskFlowModuleProfile
    {
        #region 构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        public StopRunStepperMotorTaskFlowModuleProfile() { }
        #endregion

        public override INodeCloneAble Clone()
        {
            // The copy must be a StopRunStepperMotorTaskFlowModuleProfile, or it would generate
            // the base module rather than the stop-run one.
            StopRunStepperMotorTaskFlowModuleProfile obj = new StopRunStepperMotorTaskFlowModuleProfile();
            obj.CopyFrom(this, true);

            return obj;
        }

        public override TaskFlow.AbstractTaskFlowModuleBase GenerateTaskFlowModule()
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

            // Only this fallback class name tells the stop-run profile apart from the start-run
            // one.
            return GenerateTaskFlowModule(
                "ZentetoCommonDeviceCommunicate",
                "Zenteto.CommonDeviceCommunicate.Machine.TaskFlow.Module.Io.StopRunStepperMotorTaskFlowModule");
        }
    }
}
