/*
 * Adds a list of start and stop sensor entries, each an IntegerBoolKeyValuePair, to the stepper
 * motor profile. The constructor creates the list empty. CopyFrom copies it either entry by entry
 * or by sharing the same entries, and CheckAndInitialize recreates it if it is null. After each
 * copy and in each CheckAndInitialize pass, every entry is handed this profile through its own
 * CheckAndInitialize.
 */
namespace Zenteto.CommonModelLibrary.Machine.TaskFlow.Profile.Module.Motor
{
    using System.Collections.Generic;
    using Zenteto.CommonModelLibrary.Attr;
    using Zenteto.CommonModelLibrary.Model;
    using Zenteto.CommonModelLibrary.Model.Data;
    using System;
    using System.Runtime.InteropServices;
    using System.ComponentModel;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;

    /// <summary>
    /// 描述 : 步进电机模块
    /// </summary>
    [Serializable]
    [System.ComponentModel.Description("步进电机配置,带多个启停感应器")]
    [DisplayName("步进电机配置")]
    [Category("Data")]
    [ComVisible(true)]
    [DataContract]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class StepperMotorWithStartStopSensorTaskFlowModuleProfile
        : StepperMotorTaskFlowModuleProfile
    {
        [Attr.Description("启动和停止感应器信号")]
        [DataMember]
        [OrderIndex(490)]
        [Category("步进电机")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public virtual List<IntegerBoolKeyValuePair> StartStopSensorList { get; set; }

        public StepperMotorWithStartStopSensorTaskFlowModuleProfile()
        {
            this.StartStopSensorList = new List<IntegerBoolKeyValuePair>();
        }

        public override void CopyFrom(INodeCloneAble obj, bool deepclone)
        {
            if (null == obj)
            {
                return;
            }

            base.CopyFrom(obj, deepclone);

            if (obj is StepperMotorWithStartStopSensorTaskFlowModuleProfile)
            {
                StepperMotorWithStartStopSensorTaskFlowModuleProfile obj2 = obj as StepperMotorWithStartStopSensorTaskFlowModuleProfile;

                // Clearing first makes a repeated copy replace the list instead of appending to
                // it. A null source list leaves this list empty.
                this.StartStopSensorList.Clear();
                if (null != obj2.StartStopSensorList)
                {
                    // For a deep copy, each entry is cloned before it is added, so the two
                    // profiles share no entries.
                    if (deepclone)
                    {
                        foreach (var sensor in obj2.StartStopSensorList)
                        {
                            var sensor2 = sensor.Clone() as IntegerBoolKeyValuePair;
                            this.StartStopSensorList.Add(sensor2);
                            sensor2.CheckAndInitialize(this);
                        }
                    }
                    else
                    {
                        // For a shallow copy, both lists hold the same entry objects, and each
                        // shared entry is passed this profile, not the source.
                        this.StartStopSensorList.AddRange(obj2.StartStopSensorList);
                        foreach (var sensor in StartStopSensorList)
                        {
                            sensor.CheckAndInitialize(this);
                        }
                    }
                }
            }
        }

        public override INodeCloneAble Clone()
        {
            var result = new StepperMotorWithStartStopSensorTaskFlowModuleProfile();
            result.CopyFrom(this, true);
            return result;
        }

        #region -- CheckAndInitialize --

        /// <summary>
        /// Runs the base initialization first. The list can be null here because the data contract
        /// serializer creates objects without running the constructor and leaves a missing list
        /// element unset, so the list is recreated empty. Otherwise each entry is initialized with
        /// this profile.
        /// </summary>
        public override void CheckAndInitialize(object obj_parent)
        {
            base.CheckAndInitialize(obj_parent);

            if (null == this.StartStopSensorList)
            {
                this.StartStopSensorList = new List<IntegerBoolKeyValuePair>();
            }
            else
            {
                foreach (var sensor in StartStopSensorList)
                {
                    sensor.CheckAndInitialize(this);
                }
            }
        }

        #endregion -- CheckAndInitialize --
    }
}
