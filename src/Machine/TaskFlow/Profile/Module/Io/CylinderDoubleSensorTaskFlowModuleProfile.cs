/*
 * Extends the cylinder profile with a second begin sensor index and a second finish sensor index,
 * both defaulting to -1. The two values go through data contract serialization and through
 * CopyFrom, which Clone uses for a deep copy. Module creation is inherited, so unless a subclass
 * overrides it this profile still falls back to the single-sensor CylinderTaskFlowModule type.
 */
namespace Zenteto.CommonModelLibrary.Machine.TaskFlow.Profile.Module.Io
{
    using System;
    using System.ComponentModel;
    using System.Drawing.Design;
    using System.Runtime.InteropServices;
    using System.Runtime.Serialization;
    using Zenteto.CommonModelLibrary.Attr;
    using Zenteto.CommonModelLibrary.Model;

    /// <summary>
    /// 描述 : 气缸模块
    /// </summary>
    [Serializable]
    [System.ComponentModel.Description("两组感应器气缸组件")]
    [ComVisible(true)]
    [DataContract]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class CylinderDoubleSensorTaskFlowModuleProfile
        : CylinderTaskFlowModuleProfile
    {
        private int mSecondBeginSensorIoIndex = -1;
        private int mSecondFinishSensorIoIndex = -1;

        [Attr.Description("第二个起点感应器Io序号, -1为未定义")]
        [DataMember]
        [OrderIndex(510)]
        [Category("气缸")]
        public virtual int SecondBeginSensorIoIndex
        {
            get { return this.mSecondBeginSensorIoIndex; }
            set
            {
                // Only a real change updates the field and raises the notification with the old
                // and new values. Assigning the same value does nothing.
                if (this.mSecondBeginSensorIoIndex != value)
                {
                    int old = this.mSecondBeginSensorIoIndex;
                    this.mSecondBeginSensorIoIndex = value;
                    this.NotifyPropertyChanged(old, value);
                }
            }
        }

        [Attr.Description("第二个终点感应器Io序号, -1为未定义")]
        [DataMember]
        [OrderIndex(520)]
        [Category("气缸")]
        public virtual int SecondFinishSensorIoIndex
        {
            get { return this.mSecondFinishSensorIoIndex; }
            set
            {
                if (this.mSecondFinishSensorIoIndex != value)
                {
                    int old = this.mSecondFinishSensorIoIndex;
                    this.mSecondFinishSensorIoIndex = value;
                    this.NotifyPropertyChanged(old, value);
                }
            }
        }

        public CylinderDoubleSensorTaskFlowModuleProfile()
        {
        }

        /// <summary>
        /// A null source is ignored. Base settings are copied first, then the two second-sensor
        /// indices, but only when the source is this type or a subclass; a plain cylinder profile
        /// leaves them unchanged. Fields are written directly, so no change notifications fire.
        /// </summary>
        public override void CopyFrom(INodeCloneAble obj, bool deepclone)
        {
            if (null == obj)
            {
                return;
            }

            base.CopyFrom(obj, deepclone);

            if (obj is CylinderDoubleSensorTaskFlowModuleProfile)
            {
                var obj2 = obj as CylinderDoubleSensorTaskFlowModuleProfile;
                this.mSecondBeginSensorIoIndex = obj2.SecondBeginSensorIoIndex;
                this.mSecondFinishSensorIoIndex = obj2.SecondFinishSensorIoIndex;
            }
        }

        public override INodeCloneAble Clone()
        {
            var result = new CylinderDoubleSensorTaskFlowModuleProfile();
            result.CopyFrom(this, true);
            return result;
        }
    }
}
