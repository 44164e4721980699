/*
 * Extends the IO card configuration with two timing settings, one for polling motor information
 * and one for waiting on synchronous motion, and looks up axis configuration among the card's
 * extension modules. Copying, cloning and initialization reuse the IO card logic and add only the
 * two intervals. Axis lookup searches the modules in list order and considers only motion modules.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Serialization;

using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Base;
using Zenteto.CommonModelLibrary.Communication.Events;
using DescriptionAttribute = System.ComponentModel.DescriptionAttribute;

namespace Zenteto.CommonModelLibrary.Communication.Profile.MotionCard
{
    /// <summary>
    /// 运动控制卡-派生IO卡，增加循环读取间隔，马达设定等
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    [DataContract]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class MotionCardProfile : IoCardProfile
    {
        /// <summary>
        /// Defaults are assigned again in the constructor; CopyFrom writes these fields directly
        /// without notification.
        /// </summary>
        private int mLoopReadMotorInterval = 200;//循环读取马达信息间隔时间，单位：毫秒
        private int mSyncWaitingInterval = 50;//同步运动，等待完成间隔时间，单位：毫秒

        /// <summary>
        /// 循环读取马达信息间隔时间，默认：200，单位：毫秒
        /// </summary>
        [DataMember]
        [Category("Design")]
        [Description("循环读取马达信息间隔时间，默认200毫秒")]
        [DisplayName("循环读取马达信息间隔时间")]
        [XmlAttribute]
        [OrderIndex(302)]
        public virtual int LoopReadMotorInterval
        {
            get
            {
                return mLoopReadMotorInterval;
            }
            set
            {
                // A notification is raised only when the value actually changes; no range check is
                // applied.
                if (mLoopReadMotorInterval != value)
                {
                    int oldvalue = mLoopReadMotorInterval;
                    mLoopReadMotorInterval = value;
                    NotifyPropertyChanged(oldvalue, value);
                }
            }
        }

        /// <summary>
        /// 同步运动，等待完成间隔时间，默认：50，单位：毫秒
        /// </summary>
        [DataMember]
        [Category("Design")]
        [Description("同步运动，间隔时间，毫秒，默认50毫秒")]
        [DisplayName("同步运动")]
        [XmlAttribute]
        [OrderIndex(303)]
        public virtual int SyncWaitingInterval
        {
            get
            {
                return mSyncWaitingInterval;
            }
            set
            {
                // Same change-only notification as LoopReadMotorInterval.
                if (mSyncWaitingInterval != value)
                {
                    int oldvalue = mSyncWaitingInterval;
                    mSyncWaitingInterval = value;
                    NotifyPropertyChanged(oldvalue, value);
                }
            }
        }

        /// <summary>
        /// Delegates with an empty name, so ToString prints only the port counts.
        /// </summary>
        public MotionCardProfile() : this("")
        {
        }

        public MotionCardProfile(string name) : base(name)
        {
            mSyncWaitingInterval = 50;
            mLoopReadMotorInterval = 200;
        }

        /// <summary>
        /// CopyFrom resolves to this class's override, so both the IO card part and the two
        /// intervals are copied.
        /// </summary>
        public MotionCardProfile(Model.AbstractNodeBase other) : this()
        {
            CopyFrom(other, true);
        }

        public override EnumCommunicationMode GetCommunicationMode()
        {
            return EnumCommunicationMode.MotionCard;
        }

        public override void CopyFrom(Model.INodeCloneAble obj, bool deepclone)
        {
            if (obj == null)
            {
                return;
            }

            base.CopyFrom(obj, deepclone);
            // The intervals are copied only from another MotionCardProfile; copying from a plain
            // IoCardProfile leaves them at their current values.
            if (obj is MotionCardProfile)
            {
                var profile = obj as MotionCardProfile;
                mSyncWaitingInterval = profile.SyncWaitingInterval;
                mLoopReadMotorInterval = profile.LoopReadMotorInterval;
            }
        }

        /// <summary>
        /// Cloning through the copy constructor keeps the MotionCardProfile type and clones the
        /// modules through the base CopyFrom.
        /// </summary>
        public override Model.INodeCloneAble Clone()
        {
            return new MotionCardProfile(this);
        }

        public override void CheckAndInitialize(object obj_parent)
        {
            // Adds nothing to the IO card initialization.
            base.CheckAndInitialize(obj_parent);
        }

        /// <summary>
        /// 获取指定轴的马达配置
        /// </summary>
        /// <param name="axis"></param>
        /// <returns></returns>
        public MotorAxisProfile GetAxisProfile(int axis)
        {
            // The axis number goes unchanged to each motion module, unlike IO indexes, which are
            // reduced per module; IO-only modules are skipped, the first non-null result wins, and
            // null means no module knows the axis.
            foreach (var item in ExtendModules)
            {
                if (item is ExtendMotionModuleProfile)
                {
                    var motorprofile = (item as ExtendMotionModuleProfile).GetAxisProfile(axis);
                    if (motorprofile != null)
                    {
                        return motorprofile;
                    }
                }
            }
            return null;
        }
    }
}
