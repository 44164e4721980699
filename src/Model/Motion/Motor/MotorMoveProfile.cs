/*
 * Holds the common speed and timing settings of a move: start, run and stop speeds plus
 * acceleration and deceleration times, on top of the axis number passed to the base class. Each
 * setter stores a value only when it changes and reports the old and new values. CopyFrom is the
 * shared copy chain: each derived profile calls it first and then copies its own fields, and each
 * Clone builds a default instance of its own type and copies itself into it. Copying between
 * different profile types therefore transfers only the levels both types share.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Model.Motion.IO;

namespace Zenteto.CommonModelLibrary.Model.Motion.Motor
{
    /// <summary>
    /// 马达运动基本参数
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    [DataContract]
    [TypeConverter(typeof(MotorMoveProfileTypeConverter))]
    [System.ComponentModel.Description("马达运动基本参数")]
    public class MotorMoveProfile : AbstractMotorMoveProfile
    {
        /// <summary>
        /// The speeds have no initializer and are set by the constructors; they are 0 after the
        /// parameterless one.
        /// </summary>
        private double mStartSpeed;
        private double mRunSpeed;
        private double mStopSpeed;

        /// <summary>
        /// Initialized to 0 and then set again by the six-argument constructor.
        /// </summary>
        private int mTimeAcc = 0;
        private int mTimeDec = 0;

        /// <summary>
        /// 启始速度
        /// </summary>
        [DataMember]
        [XmlAttribute]
        [Attr.Description("起始速度, mm/秒")]
        [Category("Motor")]
        [OrderIndex(20)]
        public virtual double StartSpeed
        {
            get { return mStartSpeed; }
            set
            {
                // The comparison is exact for doubles, so any difference, however small, counts as
                // a change and raises a notice.
                if (mStartSpeed != value)
                {
                    double oldvalue = mStartSpeed;
                    mStartSpeed = value;
                    NotifyPropertyChanged(oldvalue, value);
                }
            }
        }

        /// <summary>
        /// 最高速度
        /// </summary>
        [DataMember]
        [XmlAttribute]
        [Attr.Description("最高速度, mm/秒")]
        [Category("Motor")]
        [OrderIndex(21)]
        public virtual double RunSpeed
        {
            get { return mRunSpeed; }
            set
            {
                if (mRunSpeed != value)
                {
                    double oldvalue = mRunSpeed;
                    mRunSpeed = value;
                    NotifyPropertyChanged(oldvalue, value);
                }
            }
        }

        /// <summary>
        /// 停止速度
        /// </summary>
        [DataMember]
        [XmlAttribute]
        [Attr.Description("停止速度, mm/秒")]
        [Category("Motor")]
        [OrderIndex(22)]
        public virtual double StopSpeed
        {
            get { return mStopSpeed; }
            set
            {
                if (mStopSpeed != value)
                {
                    double oldvalue = mStopSpeed;
                    mStopSpeed = value;
                    NotifyPropertyChanged(oldvalue, value);
                }
            }
        }

        /// <summary>
        /// 加速时间
        /// </summary>
        [DataMember]
        [XmlAttribute]
        [Attr.Description("加速时间, 毫秒")]
        [Category("Motor")]
        [OrderIndex(23)]
        public virtual int TimeAcc
        {
            get { return mTimeAcc; }
            set
            {
                if (mTimeAcc != value)
                {
                    int oldvalue = mTimeAcc;
                    mTimeAcc = value;
                    NotifyPropertyChanged(oldvalue, value);
                }
            }
        }

        /// <summary>
        /// 减速时间
        /// </summary>
        [DataMember]
        [XmlAttribute]
        [Attr.Description("减速时间, 毫秒")]
        [Category("Motor")]
        [OrderIndex(24)]
        public virtual int TimeDec
        {
            get { return mTimeDec; }
            set
            {
                if (mTimeDec != value)
                {
                    int oldvalue = mTimeDec;
                    mTimeDec = value;
                    NotifyPropertyChanged(oldvalue, value);
                }
            }
        }

        /// <summary>
        /// 构造
        /// </summary>
        public MotorMoveProfile() : this(0, 0, 0, 0, 0, 0)
        {
        }

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="axis">马达轴序号</param>
        public MotorMoveProfile(ushort axis) : this(axis, 0, 0, 0, 0, 0)
        {
        }

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="axis">马达轴序号</param>
        /// <param name="startSpeed">启始速度</param>
        /// <param name="runSpeed">最高速度</param>
        /// <param name="stopSpeed">停止速度</param>
        /// <param name="timeAcc">加速时间</param>
        /// <param name="timeDec">减速时间</param>
        public MotorMoveProfile(ushort axis, double startSpeed, double runSpeed, double stopSpeed, int timeAcc, int timeDec) 
            : base(axis)
        {
            // Stored straight into the fields, so constructing a profile raises no change notices.
            this.mStartSpeed = startSpeed;
            this.mRunSpeed = runSpeed;
            this.mStopSpeed = stopSpeed;
            this.mTimeAcc = timeAcc;
            this.mTimeDec = timeDec;
        }

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="other">对象</param>
        public MotorMoveProfile(AbstractMotorMoveProfile other) : this() { CopyFrom(other); }

        #region AbstractMotorMoveProfile继承

        /// <summary>
        /// 拷贝副本
        /// </summary>
        /// <param name="obj">AbstractMotorMoveProfile对象</param>
        public override void CopyFrom(AbstractMotorMoveProfile obj)
        {
            if (obj == null)
                return;

            // The base fields are copied first, even when obj is another profile type, so the
            // shared level always transfers.
            base.CopyFrom(obj);

            // Any profile derived from this class matches here. So copying a point profile into a
            // direction profile copies these five values, while each class's own fields stay as
            // they were.
            if (obj is MotorMoveProfile)
            {
                var other = obj as MotorMoveProfile;
                // Written to the fields directly, so a copy raises no change notice.
                mStartSpeed = other.StartSpeed;
                mRunSpeed = other.RunSpeed;
                mStopSpeed = other.StopSpeed;
                mTimeAcc = other.TimeAcc;
                mTimeDec = other.TimeDec;
            }
        }

        /// <summary>
        /// 克隆
        /// </summary>
        /// <returns></returns>
        public override AbstractMotorMoveProfile Clone()
        {
            // Creates an instance with all values 0 and then copies this one into it; the derived
            // classes repeat the same pattern with their own type.
            MotorMoveProfile obj = new MotorMoveProfile();

            obj.CopyFrom(this);

            return obj;
        }

        #endregion AbstractMotorMoveProfile继承
    }
}
