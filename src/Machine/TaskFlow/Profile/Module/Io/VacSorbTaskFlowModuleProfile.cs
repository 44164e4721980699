/*
 * Configures vacuum-suction task flow modules: IO indexes for inhale, blow and a pressure sensor,
 * a blow/inhale interval, and a sensor-check timeout and confirmation count. The base profile's
 * GenerateTaskFlowModule creates a custom class by reflection when a name is set, and otherwise
 * defers to the parameterless base implementation. The inhale and blow subclasses each add one
 * delayed valve turn-off time. When no custom class is produced, each resolves to its own default
 * module class by a fixed assembly name and type name. Each class copies its own fields in
 * CopyFrom after its parent's, so Clone on any of them reproduces the whole chain of settings.
 */
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.Logging;
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Zenteto.CommonModelLibrary.Machine.TaskFlow.Profile.Module.Io
{
    /// <summary>
    /// 真空吸组件配置基类
    /// 2017-04-26
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    [DataContract]
    [System.ComponentModel.Description("真空吸组件配置")]
    [DisplayName("真空吸配置")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class VacSorbTaskFlowModuleProfile : TaskFlowModuleProfile
    {
        /// <summary>
        /// Assembly-qualified name of a custom module class; empty means GenerateTaskFlowModule
        /// uses the default.
        /// </summary>
        private string mCustomModuleTypeName = string.Empty;

        /// <summary>
        /// All three IO indexes start at -1, which their descriptions define as not configured.
        /// </summary>
        private int mInhaleIoIndex = -1;
        private int mBlowIoIndex = -1;
        private int mPressureSensorIoIndex = -1;

        /// <summary>
        /// Sensor-check timeout in milliseconds, 2000 by default; its description defines -1 as
        /// waiting without limit.
        /// </summary>
        private int mCheckSensorTimeout = 2000;

        /// <summary>
        /// Gap between blowing and inhaling, in milliseconds; 0 by default.
        /// </summary>
        private int mBlowAndInhaleInterval = 0;

        /// <summary>
        /// Number of confirmations for the sensor-check timeout; 0 by default.
        /// </summary>
        private int mCheckSensorConfirmCount = 0;

        /// <summary>
        /// Fixed to VacSorb and kept out of the property grid and serialization; the inhale and
        /// blow subclasses inherit this value.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("Design")]
        [System.Xml.Serialization.XmlIgnore]
        [IgnoreDataMember]
        [Attr.Description("任务流程类型")]
        [OrderIndex(101)]
        public override EnumTaskFlowType TaskFlowType { get { return EnumTaskFlowType.VacSorb; } }

        /// <summary>
        /// 自定义任务流程类名
        /// </summary>
        [DataMember]
        [Editor("Zenteto.CommonControlLibrary.PropertyEditor.ListVacSorbTaskFlowModuleUITypeEditor,ZentetoCommonControlLibrary", typeof(UITypeEditor))]
        [Category("Default")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [DisplayName("自定义任务流程")]
        [Attr.Description("自定义任务流程类名")]
        [OrderIndex(400)]
        public virtual string CustomModuleTypeName
        {
            get { return mCustomModuleTypeName; }
            set
            {
                // The comparison is case-sensitive. Every setter in these classes follows the same
                // pattern: it stores the value and raises NotifyPropertyChanged with the old and
                // new values only when the value actually differs.
                if (mCustomModuleTypeName != value)
                {
                    string oldvalue = mCustomModuleTypeName;
                    mCustomModuleTypeName = value;
                    NotifyPropertyChanged(oldvalue, value, "CustomModuleTypeName");
                }
            }
        }

        [DataMember]
        [Attr.Description("吸气Io序号, -1为未定义")]
        [Category("真空吸")]
        [OrderIndex(410)]
        [DisplayName("吸气Io序号")]
        public virtual int InhaleIoIndex
        {
            get { return mInhaleIoIndex; }
            set
            {
                if (mInhaleIoIndex != value)
                {
                    int oldvalue = mInhaleIoIndex;
                    mInhaleIoIndex = value;
                    NotifyPropertyChanged(oldvalue, value, "InhaleIoIndex");
                }
            }
        }

        [DataMember]
        [Attr.Description("吹气Io序号, -1为未定义")]
        [Category("真空吸")]
        [OrderIndex(420)]
        [DisplayName("吹气Io序号")]
        public virtual int BlowIoIndex
        {
            get { return mBlowIoIndex; }
            set
            {
                if (mBlowIoIndex != value)
                {
                    int oldvalue = mBlowIoIndex;
                    mBlowIoIndex = value;
                    NotifyPropertyChanged(oldvalue, value, "BlowIoIndex");
                }
            }
        }

        [DataMember]
        [Attr.Description("压力感应器Io序号, -1为未定义")]
        [Category("真空吸")]
        [OrderIndex(430)]
        [DisplayName("压力感应器Io序号")]
        public virtual int PressureSensorIoIndex
        {
            get { return mPressureSensorIoIndex; }
            set
            {
                if (mPressureSensorIoIndex != value)
                {
                    int oldvalue = mPressureSensorIoIndex;
                    mPressureSensorIoIndex = value;
                    NotifyPropertyChanged(oldvalue, value, "PressureSensorIoIndex");
                }
            }
        }

        [DataMember]
        [Attr.Description("吹气，吸气间隔时间,单位毫秒")]
        [Category("真空吸")]
        [OrderIndex(440)]
        [DisplayName("吹气，吸气间隔时间")]
        public virtual int BlowAndInhaleInterval
        {
            get { return mBlowAndInhaleInterval; }
            set
            {
                if (mBlowAndInhaleInterval != value)
                {
                    int oldvalue = mBlowAndInhaleInterval;
                    mBlowAndInhaleInterval = value;
                    NotifyPropertyChanged(oldvalue, value, "BlowAndInhaleInterval");
                }
            }
        }

        /// <summary>
        /// Per its description, a positive value is a timeout in milliseconds and -1 means wait
        /// indefinitely.
        /// </summary>
        [DataMember]
        [Attr.Description("检测感应器超时报警时间, -1为一直等待")]
        [Category("气缸")]
        [OrderIndex(470)]
        [DisplayName("检测感应器超时报警")]
        public virtual int CheckSensorTimeout
        {
            get { return mCheckSensorTimeout; }
            set
            {
                if (mCheckSensorTimeout != value)
                {
                    int oldvalue = mCheckSensorTimeout;
                    mCheckSensorTimeout = value;
                    NotifyPropertyChanged(oldvalue, value, "CheckSensorTimeout");
                }
            }
        }

        [DataMember]
        [Attr.Description("检测感应器超时确认次数")]
        [Category("气缸")]
        [OrderIndex(470)]
        [DisplayName("检测感应器超时确认次数")]
        public virtual int CheckSensorConfirmCount
        {
            get { return mCheckSensorConfirmCount; }
            set
            {
                if (mCheckSensorConfirmCount != value)
                {
                    int oldvalue = mCheckSensorConfirmCount;
                    mCheckSensorConfirmCount = value;
                    NotifyPropertyChanged(oldvalue, value, "CheckSensorConfirmCount");
                }
            }
        }

        public VacSorbTaskFlowModuleProfile()
            : base()
        {
        }

        /// <summary>
        /// 复制
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="deepclone">是否深拷贝，已知不适合深拷贝的情况：继承自UIElement的对象</param> 
        public override void CopyFrom(INodeCloneAble obj, bool deepclone)
        {
            if (obj == null)
                return;
            // Base state is copied first. The seven fields here are copied only when the source is
            // a VacSorb profile or a subclass, and they are written directly, so no change
            // notifications fire.
            base.CopyFrom(obj, deepclone);
            if (obj is VacSorbTaskFlowModuleProfile)
            {
                var profile = obj as VacSorbTaskFlowModuleProfile;
                mCustomModuleTypeName = profile.mCustomModuleTypeName;
                mInhaleIoIndex = profile.InhaleIoIndex;
                mBlowIoIndex = profile.BlowIoIndex;
                mPressureSensorIoIndex = profile.PressureSensorIoIndex;
                mBlowAndInhaleInterval = profile.BlowAndInhaleInterval;
                mCheckSensorTimeout = profile.mCheckSensorTimeout;
                mCheckSensorConfirmCount = profile.mCheckSensorConfirmCount;
            }
        }

        /// <summary>
        /// 克隆
        /// </summary>
        /// <returns></returns>
        public override INodeCloneAble Clone()
        {
            // Creates this exact class; the inhale and blow subclasses override Clone so their
            // extra delay field survives cloning.
            var newobject = new VacSorbTaskFlowModuleProfile();
            newobject.CopyFrom(this, true);
            return newobject;
        }

        /// <summary>
        /// 生成任务流程组件
        /// </summary>
        /// <returns></returns>
        public override AbstractTaskFlowModuleBase GenerateTaskFlowModule()
        {
            //如果自定义任务流程不空，产生自定义任务流程实例
            if (!string.IsNullOrEmpty(CustomModuleTypeName))
            {
                // The lookup ignores case and returns null on failure. An unresolved name, or a
                // constructor that throws, falls through to the parameterless base implementation
                // after this block.
                var type = Type.GetType(CustomModuleTypeName, false, true);
                if (type != null)
                {
                    try
                    {
                        // The custom class needs a public constructor that takes this profile. A
                        // created object that is not an AbstractTaskFlowModuleBase becomes null
                        // through the cast and is returned as null.
                        return Activator.CreateInstance(type, new object[] { this }) as AbstractTaskFlowModuleBase;
                    }
                    catch (Exception ex)
                    {
                        // The exception is logged and swallowed, so generation can go on with the
                        // base implementation.
                        var logger = LoggerFactory.GetLogger(GetType());
                        logger.Warnf("GenerateTaskFlowModule(5), name:'{0}', exception:{1}", CustomModuleTypeName, ex.ToString());
                    }
                }
            }

            ///说明：
            ///1、建议在设备内创建设备特有的私有子TaskFlowModuleProfile对象
            ///2、且在TaskFlowCenterProfile对象外部由设备的ApplyNeedCreateComponent方法创建私有子对象和其生成的流程组件对象

            return base.GenerateTaskFlowModule();
        }
    }


    /// <summary>
    /// 真空吸组件配置基类
    /// 2017-04-26
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    [DataContract]
    [System.ComponentModel.Description("真空吸组件配置")]
    [DisplayName("真空吸配置")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class InhaleVacSorbTaskFlowModuleProfile : VacSorbTaskFlowModuleProfile
    {
        /// <summary>
        /// Delay before the inhale valve is turned off, in milliseconds; 0 by default.
        /// </summary>
        private int mDelayTurnOffInhaleMillisecond = 0;

        [DataMember]
        [Attr.Description("延时关闭吸气阀时间，毫秒")]
        [Category("真空吸")]
        [OrderIndex(460)]
        [DisplayName("延时关闭吸气阀")]
        public virtual int DelayTurnOffInhaleMillisecond
        {
            get { return mDelayTurnOffInhaleMillisecond; }
            set
            {
                if (mDelayTurnOffInhaleMillisecond != value)
                {
                    int oldvalue = mDelayTurnOffInhaleMillisecond;
                    mDelayTurnOffInhaleMillisecond = value;
                    NotifyPropertyChanged(oldvalue, value, "DelayTurnOffInhaleMillisecond");
                }
            }
        }

        public InhaleVacSorbTaskFlowModuleProfile()
            : base()
        {
        }

        /// <summary>
        /// 复制
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="deepclone">是否深拷贝，已知不适合深拷贝的情况：继承自UIElement的对象</param> 
        public override void CopyFrom(INodeCloneAble obj, bool deepclone)
        {
            // No null check is needed here: the VacSorb CopyFrom returns on null, and 'null is T'
            // is false. The shared vacuum fields are copied from any VacSorb profile, but the
            // delay only from another inhale profile, so copying from a blow profile keeps this
            // object's current delay.
            base.CopyFrom(obj, deepclone);
            if (obj is InhaleVacSorbTaskFlowModuleProfile)
            {
                var profile = obj as InhaleVacSorbTaskFlowModuleProfile;
                mDelayTurnOffInhaleMillisecond = profile.mDelayTurnOffInhaleMillisecond;
            }
        }

        /// <summary>
        /// 克隆
        /// </summary>
        /// <returns></returns>
        public override INodeCloneAble Clone()
        {
            // Overridden so that the clone is an inhale profile and carries the delay field.
            var newobject = new InhaleVacSorbTaskFlowModuleProfile();
            newobject.CopyFrom(this, true);
            return newobject;
        }
        /// <summary>
        /// 生成任务流程组件
        /// </summary>
        /// <returns></returns>
        public override AbstractTaskFlowModuleBase GenerateTaskFlowModule()
        {
            //如果自定义任务流程不空，产生自定义任务流程实例
            if (!string.IsNullOrEmpty(CustomModuleTypeName))
            {
                // Repeats the custom-name resolution instead of calling the VacSorb override,
                // whose fallback is the parameterless base method. Here an unresolved or failing
                // name falls through to the inhale default at the end.
                var type = Type.GetType(CustomModuleTypeName, false, true);
                if (type != null)
                {
                    try
                    {
                        // Same contract as the parent: a constructor taking this profile is
                        // required, and a result that is not a module becomes null with no
                        // fallback.
                        return Activator.CreateInstance(type, new object[] { this }) as AbstractTaskFlowModuleBase;
                    }
                    catch (Exception ex)
                    {
                        var logger = LoggerFactory.GetLogger(GetType());
                        logger.Warnf("GenerateTaskFlowModule(5), name:'{0}', exception:{1}", CustomModuleTypeName, ex.ToString());
                    }
                }
            }

            // The default, used when no custom class is produced, passes the fixed assembly name
            // and the inhale module's full type name to the two-argument base overload.
            return base.GenerateTaskFlowModule("ZentetoCommonDeviceCommunicate", "Zenteto.CommonDeviceCommunicate.Machine.TaskFlow.Module.Io.VacSorb.InhaleVacSorbTaskFlowModule");
        }
    }


    /// <summary>
    /// 真空吸组件配置基类
    /// 2017-04-26
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    [DataContract]
    [System.ComponentModel.Description("真空吸组件配置")]
    [DisplayName("真空吸配置")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class BlowVacSorbTaskFlowModuleProfile : VacSorbTaskFlowModuleProfile
    {
        /// <summary>
        /// Delay before the blow valve is turned off, in milliseconds; 0 by default.
        /// </summary>
        private int mDelayTurnOffBlowMillisecond = 0;

        [DataMember]
        [Attr.Description("延时关闭吹气阀时间，毫秒")]
        [Category("真空吸")]
        [OrderIndex(450)]
        [DisplayName("延时关闭吹气阀")]
        public virtual int DelayTurnOffBlowMillisecond
        {
            get { return mDelayTurnOffBlowMillisecond; }
            set
            {
                if (mDelayTurnOffBlowMillisecond != value)
                {
                    int oldvalue = mDelayTurnOffBlowMillisecond;
                    mDelayTurnOffBlowMillisecond = value;
                    NotifyPropertyChanged(oldvalue, value, "DelayTurnOffBlowMillisecond");
                }
            }
        }

        public BlowVacSorbTaskFlowModuleProfile()
            : base()
        {
        }

        /// <summary>
        /// 复制
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="deepclone">是否深拷贝，已知不适合深拷贝的情况：继承自UIElement的对象</param> 
        public override void CopyFrom(INodeCloneAble obj, bool deepclone)
        {
            // Same pattern as the inhale profile: the parent handles null, copies the shared
            // vacuum fields, and this delay is copied only from another blow profile.
            base.CopyFrom(obj, deepclone);
            if (obj is BlowVacSorbTaskFlowModuleProfile)
            {
                var profile = obj as BlowVacSorbTaskFlowModuleProfile;
                mDelayTurnOffBlowMillisecond = profile.mDelayTurnOffBlowMillisecond;
            }
        }

        /// <summary>
        /// 克隆
        /// </summary>
        /// <returns></returns>
        public override INodeCloneAble Clone()
        {
            // Overridden so that the clone stays a blow profile and keeps its delay.
            var newobject = new BlowVacSorbTaskFlowModuleProfile();
            newobject.CopyFrom(this, true);
            return newobject;
        }
        /// <summary>
        /// 生成任务流程组件
        /// </summary>
        /// <returns></returns>
        public override AbstractTaskFlowModuleBase GenerateTaskFlowModule()
        {
            //如果自定义任务流程不空，产生自定义任务流程实例
            if (!string.IsNullOrEmpty(CustomModuleTypeName))
            {
                // The custom-name resolution is repeated here so that failures fall through to the
                // blow default rather than to the parent's parameterless fallback.
                var type = Type.GetType(CustomModuleTypeName, false, true);
                if (type != null)
                {
                    try
                    {
                        return Activator.CreateInstance(type, new object[] { this }) as AbstractTaskFlowModuleBase;
                    }
                    catch (Exception ex)
                    {
                        var logger = LoggerFactory.GetLogger(GetType());
                        logger.Warnf("GenerateTaskFlowModule(5), name:'{0}', exception:{1}", CustomModuleTypeName, ex.ToString());
                    }
                }
            }

            // The fallback passes the fixed assembly name and the blow module's full type name to
            // the two-argument base overload.
            return base.GenerateTaskFlowModule("ZentetoCommonDeviceCommunicate", "Zenteto.CommonDeviceCommunicate.Machine.TaskFlow.Module.Io.VacSorb.BlowVacSorbTaskFlowModule");
        }
    }

}
