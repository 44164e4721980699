/*
 * Extends the basic move profile with a direction for continuous motion, which defaults to Front.
 * Its CopyFrom copies the base settings first and then takes the direction only from another
 * direction profile. Clone reuses that copy on a new instance.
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
    /// 连续运动
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    [DataContract]
    [TypeConverter(typeof(MotorMoveProfileTypeConverter))]
    [System.ComponentModel.Description("连续运动")]
    public class MotorMoveDirectionProfile : MotorMoveProfile
    {

        /// <summary>
        /// Set by the initializer, which runs before the base constructor, so even the copy
        /// constructor starts from Front when the source has no direction.
        /// </summary>
        private EnumMotorMoveDirection mDirection = EnumMotorMoveDirection.Front;

        /// <summary>
        /// 移动方向
        /// </summary>
        [DataMember]
        [Attr.Description("移动方向")]
        [Category("Motor")]
        [XmlAttribute]
        [OrderIndex(55)]
        public virtual EnumMotorMoveDirection Direction
        {
            get { return mDirection; }
            set
            {
                // Setting the direction it already has raises no notice.
                if (mDirection != value)
                {
                    var oldvalue = mDirection;
                    mDirection = value;
                    NotifyPropertyChanged(oldvalue, value);
                }
            }
        }

        /// <summary>
        /// 构造
        /// </summary>
        public MotorMoveDirectionProfile() : this((ushort)0) { }

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="axis">马达轴序号</param>
        public MotorMoveDirectionProfile(ushort axis) : base(axis) { }

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="other">对象</param>
        public MotorMoveDirectionProfile(AbstractMotorMoveProfile other) : this() { CopyFrom(other); }


        #region AbstractMotorMoveProfile继承

        /// <summary>
        /// 拷贝副本
        /// </summary>
        /// <param name="obj">AbstractMotorMoveProfile对象</param>
        public override void CopyFrom(AbstractMotorMoveProfile obj)
        {
            if (obj == null)
                return;

            // 调用基类
            base.CopyFrom(obj);

            // Copying from a point profile here transfers the speeds and times but leaves
            // Direction at its current value.
            if (obj is MotorMoveDirectionProfile)
            {
                var other = obj as MotorMoveDirectionProfile;
                // The value is written to the field, so the copy raises no change notice for the
                // direction.
                this.mDirection = other.Direction;
            }
        }

        /// <summary>
        /// 克隆
        /// </summary>
        /// <returns></returns>
        public override AbstractMotorMoveProfile Clone()
        {
            // A default instance is filled in through CopyFrom, which copies every level in order.
            MotorMoveDirectionProfile obj = new MotorMoveDirectionProfile();

            obj.CopyFrom(this);

            return obj;
        }

        #endregion AbstractMotorMoveProfile继承
    }
}
