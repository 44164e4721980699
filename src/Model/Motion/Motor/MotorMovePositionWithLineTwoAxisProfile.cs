/*
 * Adds a slave axis to the point move profile, so one profile can describe a linked straight-line
 * move of two axes. Copying walks the chain from the base upward: first the base settings, then
 * the position values, then the slave axis, which is taken only from another two-axis profile.
 * Clone applies that copy to a default instance.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Xml.Serialization;

using Zenteto.CommonModelLibrary.Attr;

namespace Zenteto.CommonModelLibrary.Model.Motion.Motor
{
    /// <summary>
    /// 两轴线性运动
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    [DataContract]
    [TypeConverter(typeof(MotorMoveProfileTypeConverter))]
    [System.ComponentModel.Description("两轴线性同步运动")]
    public class MotorMovePositionWithLineTwoAxisProfile : MotorMovePositionProfile
    {
        /// <summary>
        /// Defaults to 0, the same as the main axis from this(0, 0), so both axes are 0 until they
        /// are set.
        /// </summary>
        private ushort mSlaveAxis = 0;

        /// <summary>
        /// 线性运动从轴
        /// </summary>
        [DataMember]
        [Attr.Description("跟随轴")]
        [XmlAttribute]
        [Category("Motor")]
        [OrderIndex(12)]
        public virtual ushort SlaveAxis
        {
            get { return mSlaveAxis; }
            set
            {
                if (mSlaveAxis != value)
                {
                    ushort oldvalue = mSlaveAxis;
                    mSlaveAxis = value;
                    NotifyPropertyChanged(oldvalue, value);
                }
            }
        }

        /// <summary>
        /// 构造
        /// </summary>
        public MotorMovePositionWithLineTwoAxisProfile() : this(0, 0) { }

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="axis">马达轴序号</param>
        /// <param name="slaveaxis">跟随轴马达轴序号</param>
        public MotorMovePositionWithLineTwoAxisProfile(ushort axis, ushort slaveaxis = 0)  : base(axis)
        {
            // The axis goes to the point profile constructor, which passes it further down the
            // chain; only the slave axis is stored at this level.
            mSlaveAxis = slaveaxis;
        }

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="other">对象</param>
        public MotorMovePositionWithLineTwoAxisProfile(AbstractMotorMoveProfile other) : this() { CopyFrom(other); }


        #region AbstractMotorMoveProfile继承

        /// <summary>
        /// 拷贝副本
        /// </summary>
        /// <param name="obj">AbstractMotorMoveProfile对象</param>
        public override void CopyFrom(AbstractMotorMoveProfile obj)
        {
            if (obj == null)
                return;

            // 基类赋值
            base.CopyFrom(obj);

            // Copying from a plain point profile copies the position and the speeds and keeps the
            // current slave axis.
            if(obj is MotorMovePositionWithLineTwoAxisProfile)
            {
                MotorMovePositionWithLineTwoAxisProfile profile = obj as MotorMovePositionWithLineTwoAxisProfile;
                this.mSlaveAxis = profile.SlaveAxis;
            }
        }

        /// <summary>
        /// 克隆
        /// </summary>
        /// <returns></returns>
        public override AbstractMotorMoveProfile Clone()
        {
            // The new object starts as this(0, 0), and CopyFrom then overwrites every level.
            MotorMovePositionWithLineTwoAxisProfile obj = new MotorMovePositionWithLineTwoAxisProfile();

            obj.CopyFrom(this);

            return obj;
        }


        #endregion AbstractMotorMoveProfile继承
    }
}
