/*
 * Extends the basic move profile with a target position and an absolute-coordinate flag, on top of
 * the speeds and times. CopyFrom copies the base settings first and then both of these values, but
 * only from another point profile. Clone applies that copy to a default instance, and the two-axis
 * profile builds on this chain.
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
    /// 点位运动
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    [DataContract]
    [TypeConverter(typeof(MotorMoveProfileTypeConverter))]
    [System.ComponentModel.Description("点位运动")]
    public class MotorMovePositionProfile : MotorMoveProfile
    {
        /// <summary>
        /// Starts at 0 and is read together with AbsolutePosi, which starts true.
        /// </summary>
        private int mPosition = 0;

        /// <summary>
        /// 目标点位置
        /// </summary>
        [DataMember]
        [Attr.Description("目标位置点, 单位是脉冲数")]
        [XmlAttribute]
        [Category("Motor")]
        [OrderIndex(55)]
        public virtual int Position
        {
            get { return mPosition; }
            set
            {
                // Assigning the same pulse count again raises nothing.
                if (mPosition != value)
                {
                    int oldvalue = mPosition;
                    mPosition = value;
                    NotifyPropertyChanged(oldvalue, value);
                }
            }
        }

        /// <summary>
        /// Defaults to true unless a copy or the setter changes it.
        /// </summary>
        private bool mAbsolutePosi = true;

        /// <summary>
        /// 绝对坐标
        /// </summary>
        [DataMember]
        [Attr.Description("是否为绝对坐标")]
        [XmlAttribute]
        [Category("Motor")]
        [OrderIndex(56)]
        public virtual bool AbsolutePosi
        {
            get { return mAbsolutePosi; }
            set
            {
                if (mAbsolutePosi != value)
                {
                    bool oldvalue = mAbsolutePosi;
                    mAbsolutePosi = value;
                    NotifyPropertyChanged(oldvalue, value);
                }
            }
        }

        /// <summary>
        /// 构造
        /// </summary>
        public MotorMovePositionProfile() : this(0) { }

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="axis">马达轴序号</param>
        public MotorMovePositionProfile(ushort axis): base(axis) {}

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="other">对象</param>
        public MotorMovePositionProfile(AbstractMotorMoveProfile other) : this() { CopyFrom(other); }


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

            // Both values are copied together. Copying from a direction profile leaves, for
            // example, Position at 0 and AbsolutePosi at true from the default constructor.
            if (obj is MotorMovePositionProfile)
            {
                var other = obj as MotorMovePositionProfile;
                // The fields are assigned directly, so the copy raises no change notices.
                mPosition = other.Position;
                mAbsolutePosi = other.AbsolutePosi;
            }
        }

        /// <summary>
        /// 克隆
        /// </summary>
        /// <returns></returns>
        public override AbstractMotorMoveProfile Clone()
        {
            // This always produces the exact point profile type, which is why the two-axis profile
            // overrides Clone with its own type.
            MotorMovePositionProfile obj = new MotorMovePositionProfile();

            obj.CopyFrom(this);

            return obj;
        }

        #endregion AbstractMotorMoveProfile继承
    }
}
