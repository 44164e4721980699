/*
 * Extends the basic move profile with a homing mode number, adding one field to the copy chain
 * that all move profiles share. Copying runs the base level first, and this level then copies the
 * mode only when the source is also a homing profile. Clone builds a default instance and copies
 * itself into it.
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
    /// 马达回原点运动配置文件
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    [DataContract]
    [TypeConverter(typeof(MotorMoveProfileTypeConverter))]
    [System.ComponentModel.Description("回原运动")]
    public class MotorBackHomeProfile : MotorMoveProfile
    {
        /// <summary>
        /// Has no initializer; the constructors set it either to 0 or to the given mode.
        /// </summary>
        private int mBackHomeMode;

        /// <summary>
        /// 总线模式，回原模式
        /// </summary>
        [DataMember]
        [Attr.Description("总线模式，回原模式")]
        [XmlAttribute]
        [Category("Motor")]
        [OrderIndex(12)]
        public virtual int BackHomeMode
        {
            get { return mBackHomeMode; }
            set
            {
                if (mBackHomeMode != value)
                {
                    int oldvalue = mBackHomeMode;
                    mBackHomeMode = value;
                    NotifyPropertyChanged(oldvalue, value);
                }
            }
        }

        /// <summary>
        /// 构造
        /// </summary>
        public MotorBackHomeProfile() : this(0) { }

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="axis">马达轴序号</param>
        public MotorBackHomeProfile(ushort axis) : base(axis)
        {
            mBackHomeMode = 0;
        }

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="mode">总线模式的回原驱动模式 </param>
        /// <param name="info">基础的运动参数对象 </param>
        public MotorBackHomeProfile(ushort mode, MotorMoveProfile info) : base(info)
        {
            // Runs after base(info), whose copy has already dispatched to this class's CopyFrom.
            // For example, if info is itself a homing profile with mode 2 and mode is 5, the 2 is
            // copied first and then replaced by 5.
            mBackHomeMode = mode;
        }

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="other">对象</param>
        public MotorBackHomeProfile(AbstractMotorMoveProfile other) : this() { CopyFrom(other); }

        #region AbstractMotorMoveProfile继承

        /// <summary>
        /// 拷贝副本
        /// </summary>
        /// <param name="obj">用于拷贝的原对象</param>
        public override void CopyFrom(AbstractMotorMoveProfile obj)
        {
            if (obj == null)
                return;

            // 调用基类
            base.CopyFrom(obj);

            // 本类
            if(obj is MotorBackHomeProfile)
            {
                var other = obj as MotorBackHomeProfile;
                this.mBackHomeMode = other.BackHomeMode;
            }                        
        }

        /// <summary>
        /// 克隆
        /// </summary>
        /// <returns></returns>
        public override AbstractMotorMoveProfile Clone()
        {
            MotorBackHomeProfile obj = new MotorBackHomeProfile();

            // CopyFrom is virtual, so every level of the chain is copied into the new object.
            obj.CopyFrom(this);

            return obj;
        }
        #endregion AbstractMotorMoveProfile继承
    }
}
