/*
 * A homing motion profile that also carries the coordinate to assign to the origin after homing,
 * which the attribute text gives in pulses. The Position setter raises a change notification only
 * when the value actually changes. Constructors and CopyFrom write the backing field directly, so
 * they raise no notification. Clone creates a default instance and fills it through CopyFrom,
 * which copies the base fields first and then Position.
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
    /// 带坐标位置的回原轨迹
    /// </summary>
    [Serializable, DataContract]
    [System.ComponentModel.Description("回原运动")]
    [TypeConverter(typeof(MotorMoveProfileTypeConverter))]
    [ComVisible(true)]
    public class MotorBackHomeWithPositionProfile:MotorBackHomeProfile
    {
		/// <summary>
		/// Backing field for Position; it stays 0 unless a constructor or CopyFrom sets it.
		/// </summary>
		private int mPosition;
        /// <summary>
        /// 指定重新设置后的原点的坐标值
        /// </summary>
        [DataMember, Attr.Description("重置原点坐标值, 单位是脉冲数"), XmlAttribute]
        [Category("Motor"), OrderIndex(22)]
        public virtual int Position
        {
            get
            {
                return this.mPosition;
            }

            set
            {
                // Assigning the current value again returns here without notifying listeners.
                if (this.mPosition != value)
                {
                    // The old value is kept so the notification can report both the old and the
                    // new value.
                    int oldValue = this.mPosition;
                    this.mPosition = value;
                    NotifyPropertyChanged(oldValue, value, "Position");
                }
            }
        }

		#region constructor

		///////////////////////////////////////////////////////////////
        // constructor

        /// <summary>
        /// 构造方法
        /// </summary>
        public MotorBackHomeWithPositionProfile()
            : this(0)
        {
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        public MotorBackHomeWithPositionProfile(UInt16 axis)
            : base(axis)
        {

        }

        /// <summary>
        /// 构造方法
        /// </summary>
        public MotorBackHomeWithPositionProfile(UInt16 axis, Int32 position)
            : base(axis)
        {
            this.mPosition = position;
        }
        /// <summary>
        /// 构造方法
        /// </summary>
        public MotorBackHomeWithPositionProfile(UInt16 mode, MotorMoveProfile info)
            :base(mode,info)
        {
        }
		
        /// <summary>
        /// 拷贝构造方法
        /// </summary>
        public MotorBackHomeWithPositionProfile(AbstractMotorMoveProfile other)
            : this()
        {
            // this() starts from axis 0 with default values, and CopyFrom then overwrites them; a
            // null source leaves those defaults.
            this.CopyFrom(other);
        }           

        #endregion
		
		#region override methods

        /// <summary>
        /// 拷贝对象
        /// </summary>
        public override void CopyFrom(AbstractMotorMoveProfile obj)
        {
            if (obj == null) return;

            base.CopyFrom(obj);

            // A source of any other profile type supplies only the base fields, and Position keeps
            // its current value.
            if (obj is MotorBackHomeWithPositionProfile)
            {
                MotorBackHomeWithPositionProfile other = obj as MotorBackHomeWithPositionProfile;
                this.mPosition = other.Position;
            }
        }

        /// <summary>
        /// 拷贝对象
        /// </summary>
        public override AbstractMotorMoveProfile Clone()
        {
            // A subclass that does not override Clone still gets an instance of this class.
            var item = new MotorBackHomeWithPositionProfile();
            item.CopyFrom(this);
            return item;
        }

		#endregion
    }
}
