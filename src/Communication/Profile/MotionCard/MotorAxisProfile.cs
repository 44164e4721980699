/*
 * Holds the configuration of one motion-card motor axis: axis number, remark, pulses per
 * millimetre, negative and positive limit distances, homing mode, servo-on delay, a flag set of
 * motor properties and a list of IO bit definitions. Each scalar setter stores and reports a value
 * only when it differs from the current one, going through NotifyPropertyChanged into
 * NotifyPropertyValueChangedEventHandler. That handler raises PropertyChanged and then forwards
 * the same event to the parent descriptor when the parent also implements
 * IZentetoNotifyPropertyValueChanged. CheckAndInitialize should run after construction or loading
 * so the IO list exists and each entry is initialized with this axis. Helper methods look up, set,
 * add and remove IO entries, and combine or test the property flags.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Serialization;

using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Base;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Model.Args;
using Zenteto.CommonModelLibrary.Model.Motion;
using Zenteto.CommonModelLibrary.Components;
using DescriptionAttribute = System.ComponentModel.DescriptionAttribute;
using XmlIgnoreAttribute = System.Xml.Serialization.XmlIgnoreAttribute;

namespace Zenteto.CommonModelLibrary.Communication.Profile.MotionCard
{
    /// <summary>
    /// 运动控制卡马达配置
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    [DataContract]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class MotorAxisProfile : ZentetoFieldToPropertyTypeDescriptor, ICheckAndInitialize, IZentetoNotifyPropertyValueChanged, INotifyPropertyChanged
    {
        /// <summary>
        /// Axis number, -1 until assigned; ToString formats -1 as "-01".
        /// </summary>
        private int mAxis = -1;
        private string mRemark = string.Empty;
        /// <summary>
        /// Pulses per millimetre, default 1000, so at the default 2.5 mm equals 2500 pulses.
        /// </summary>
        private int mPulseEquiv = 1000;
        /// <summary>
        /// Defaults to 0, which the Description marks as a disabled limit; mPoLimitDistance follows
        /// the same rule.
        /// </summary>
        private double mNeLimitDistance = 0;
        private double mPoLimitDistance = 0;
        private int mBackHomeMode = 0;
        private int mSevonDelay = 0;
        /// <summary>
        /// Flag set of motor properties, combined and tested bitwise by the helpers at the end of
        /// the class.
        /// </summary>
        private EnumMotorProperty mProperties;

        #region 配置属性

        [DataMember]
        [XmlAttribute]
        [Category("Design")]
        [DisplayName("马达轴序号")]
        [OrderIndex(10)]
        [Attr.ReadOnly(true, true)]
        public virtual int Axis
        {
            get
            {
                return mAxis;
            }
            set
            {
                // Store and notify only on a real change, so assigning the current value raises no
                // event.
                if (mAxis != value)
                {
                    int oldvalue = mAxis;
                    mAxis = value;
                    // CallerMemberName supplies "Axis" as the property name in the change event.
                    NotifyPropertyChanged(oldvalue, value);
                }
            }
        }

        /// <summary>
        /// 马达备注
        /// </summary>
        [DataMember]
        [Category("Design")]
        [DisplayName("备注")]
        [OrderIndex(12)]
        public virtual string Remark
        {
            get
            {
                return mRemark;
            }
            set
            {
                // Comparison ignores case, so changing "abc" to "ABC" counts as equal: the old
                // text is kept and no event is raised.
                if (string.Compare(mRemark, value, true) != 0)
                {
                    string oldvalue = mRemark;
                    mRemark = value;
                    NotifyPropertyChanged(oldvalue, value);
                }
            }
        }

        /// <summary>
        /// 马达脉冲当量，每毫米脉冲数
        /// </summary>
        [DataMember]
        [XmlAttribute]
        [Category("Design")]
        [Description("脉冲当量, 每毫米脉冲数 pluse / mm")]
        [DisplayName("脉冲当量")]
        [OrderIndex(13)]
        public virtual int PulseEquiv
        {
            get
            {
                return mPulseEquiv;
            }
            set
            {
                if (mPulseEquiv != value)
                {
                    int oldvalue = mPulseEquiv;
                    mPulseEquiv = value;
                    NotifyPropertyChanged(oldvalue, value);
                }
            }
        }

        /// <summary>
        /// 负限位
        /// </summary>
        [DataMember]
        [XmlAttribute]
        [Description("负限位， 单位：mm， 0表示不启用")]
        [DisplayName("负限位")]
        [Category("Design")]
        [OrderIndex(14)]
        public virtual double NeLimitDistance
        {
            get
            {
                return mNeLimitDistance;
            }
            set
            {
                // Exact double comparison, so any difference in the value, however small, is
                // stored and reported.
                if (mNeLimitDistance != value)
                {
                    double oldvalue = mNeLimitDistance;
                    mNeLimitDistance = value;
                    NotifyPropertyChanged(oldvalue, value);
                }
            }
        }

        /// <summary>
        /// 正限位
        /// </summary>
        [DataMember]
        [XmlAttribute]
        [Description("正限位， 单位：mm， 0表示不启用")]
        [DisplayName("正限位")]
        [Category("Design")]
        [OrderIndex(15)]
        public virtual double PoLimitDistance
        {
            get
            {
                return mPoLimitDistance;
            }
            set
            {
                if (mPoLimitDistance != value)
                {
                    double oldvalue = mPoLimitDistance;
                    mPoLimitDistance = value;
                    NotifyPropertyChanged(oldvalue, value);
                }
            }
        }

        /// <summary>
        /// 回原模式
        /// </summary>
        [DataMember]
        [XmlAttribute]
        [Description("回原模式")]
        [DisplayName("回原模式")]
        [Category("Design")]
        [OrderIndex(16)]
        public virtual int BackHomeMode
        {
            get
            {
                return mBackHomeMode;
            }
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
        /// 激磁延时，单位： 毫秒
        /// </summary>
        [DataMember]
        [XmlAttribute]
        [Description("激磁延时时间，毫秒")]
        [DisplayName("激磁延时时间")]
        [Category("Design")]
        [OrderIndex(17)]
        public virtual int SevonDelay
        {
            get
            {
                return mSevonDelay;
            }
            set
            {
                if (mSevonDelay != value)
                {
                    int oldvalue = mSevonDelay;
                    mSevonDelay = value;
                    NotifyPropertyChanged(oldvalue, value);
                }
            }
        }

        /// <summary>
        /// 马达属性集 
        /// </summary>
        [DataMember]
        [Category("Design")]
        [DisplayName("自定义属性")]
        [Description("自定义属性")]
        [Editor("Zenteto.CommonControlLibrary.PropertyEditor.FlagEnumUITypeEditor,ZentetoCommonControlLibrary", typeof(System.Drawing.Design.UITypeEditor))]
        [OrderIndex(18)]
        public virtual EnumMotorProperty Properties
        {
            get
            {
                return mProperties;
            }
            set
            {
                // Flag values compare as a whole; adding or removing a single bit counts as a
                // change.
                if (mProperties != value)
                {
                    var oldvalue = mProperties;
                    mProperties = value;
                    NotifyPropertyChanged(oldvalue, value);
                }
            }
        }

        /// <summary>
        /// 马达IO属性集
        /// </summary>
        [DataMember]
        [OrderIndex(20)]
        public List<IoBitProfile> IoDefile { get; set; }
        #endregion 配置属性

        /// <summary>
        /// Sets the same defaults as the field initializers; IoDefile is left null until
        /// CheckAndInitialize or one of the IO helpers creates it.
        /// </summary>
        public MotorAxisProfile()
        {
            mProperties = EnumMotorProperty.None;
            mBackHomeMode = 0;
            mAxis = -1;
            mPulseEquiv = 1000;
            mNeLimitDistance = 0;
            mPoLimitDistance = 0;
            mRemark = string.Empty;
            mSevonDelay = 0;
        }

        /// <summary>
        /// Copies fields directly rather than through the setters, so building a copy raises no
        /// change events.
        /// </summary>
        public MotorAxisProfile(MotorAxisProfile other)
        {
            // A null source leaves every default in place and IoDefile null.
            if (other == null)
            {
                return;
            }

            mProperties = other.Properties;
            mAxis = other.Axis;
            mPulseEquiv = other.PulseEquiv;
            mRemark = other.Remark;
            mNeLimitDistance = other.NeLimitDistance;
            mPoLimitDistance = other.PoLimitDistance;
            mBackHomeMode = other.BackHomeMode;
            mSevonDelay = other.SevonDelay;
            if (IoDefile == null)
            {
                IoDefile = new List<IoBitProfile>();
            }
            else
            {
                IoDefile.Clear();
            }

            if (other.IoDefile != null)
            {
                foreach (var item in other.IoDefile)
                {
                    // Each entry is cloned and then initialized with the new axis, so the copy's
                    // entries are passed this object instead of the source axis.
                    var clone = item.Clone();
                    IoDefile.Add(clone);
                    clone.CheckAndInitialize(this);
                }
            }
        }

        /// <summary>
        /// 复制克隆
        /// </summary>
        /// <returns></returns>
        public virtual MotorAxisProfile Clone()
        {
            // Produces a copy through the copy constructor, including clones of the IO entries.
            return new MotorAxisProfile(this);
        }

        public override string ToString()
        {
            // Axis 3 with remark "X" gives "03(X)".
            return string.Format("{0:D02}({1})", Axis, Remark);
        }

        /// <summary>
        /// Runs the base initialization first, then makes sure the IO list exists and passes this
        /// axis to each entry; a freshly created list has no entries to initialize.
        /// </summary>
        public override void CheckAndInitialize(object obj_parent)
        {
            base.CheckAndInitialize(obj_parent);
            if (IoDefile == null)
            {
                IoDefile = new List<IoBitProfile>();
            }
            else
            {
                foreach (var item in IoDefile)
                {
                    item.CheckAndInitialize(this);
                }
            }
        }

        /// <summary>
        /// 获取端口输出定义描述
        /// </summary>
        /// <param name="iotype"></param>
        /// <returns></returns>
        public string GetIoDefineRemark(EnumFunctionCode iotype)
        {
            // Index 5 active-low gives "R(05)", active-high gives "05", and no entry for the
            // function code gives "None".
            var iodefine = GetIoDefine(iotype);
            if (iodefine != null)
            {
                if (iodefine.LowValid)
                {
                    return string.Format("R({0:D02})", iodefine.Index);
                }
                else
                {
                    return string.Format("{0:D02}", iodefine.Index);
                }
            }
            return "None";
        }


        /// <summary>
        /// 获取IO定义
        /// </summary>
        /// <param name="iotype"></param>
        /// <returns>-1表示无，或异常</returns>
        public int GetIoIndex(EnumFunctionCode iotype)
        {
            // -1 when no entry carries this function code.
            var profile = GetIoDefine(iotype);
            if (profile != null)
            {
                return profile.Index;
            }
            return -1;
        }

        /// <summary>
        /// 获取IO定义信息
        /// </summary>
        /// <param name="iotype"></param>
        /// <returns></returns>
        public IoBitProfile GetIoDefine(EnumFunctionCode iotype)
        {
            // Returns the first entry whose function code matches, in list order; later entries
            // with the same code are never reached.
            if (IoDefile != null && IoDefile.Count > 0)
            {
                foreach (var item in IoDefile)
                {
                    if (item.FunCode == iotype)
                    {
                        return item;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 设置IO定义信息
        /// </summary>
        /// <param name="iotype">IO请求类型</param>
        /// <param name="index">IO端口，基于0,-1表示移除IO定义</param>
        /// <param name="lowvalid">true: 低电平有效</param>
        /// <returns></returns>
        public bool SetIoDefile(EnumFunctionCode iotype, int index, bool lowvalid)
        {
            // None is rejected and the list is left untouched, returning false.
            if (iotype == EnumFunctionCode.None)
            {
                return false;
            }

            if (IoDefile == null)
            {
                IoDefile = new List<IoBitProfile>();
            }

            // Entries are matched by function code here, unlike AddIoDefile and RemoveIoDefine,
            // which match by port index.
            foreach (var item in IoDefile)
            {
                if (item.FunCode == iotype)
                {
                    if (index < 0)
                    {
                        // Returning right after Remove keeps the foreach enumerator from advancing
                        // over a list that was just changed, which would throw
                        // InvalidOperationException.
                        IoDefile.Remove(item);
                        return true;
                    }
                    else
                    {
                        // True only if the port or the level actually changed: an entry at port 3
                        // active-high set to port 3 active-low returns true, and repeating the
                        // same call returns false.
                        bool update = false;
                        if (item.Index != index)
                        {
                            item.Index = index;
                            update = true;
                        }
                        if (item.LowValid != lowvalid)
                        {
                            item.LowValid = lowvalid;
                            update = true;
                        }
                        return update;
                    }
                }
            }

            // No entry for the code and a negative index means there is nothing to remove, so the
            // result is false.
            if (index >= 0)
            {
                IoDefile.Add(new IoBitProfile { Index = index, FunCode = iotype, LowValid = lowvalid });
                return true;
            }
            return false;
        }


        /// <summary>
        /// 添加IO定义
        /// </summary>
        /// <param name="index">基于0的IO索引</param>
        /// <param name="iotype">IO功能请求</param>
        /// <param name="lowvalid">低电平有效</param>
        public void AddIoDefile(int index, EnumFunctionCode iotype, bool lowvalid)
        {
            if (IoDefile == null)
            {
                IoDefile = new List<IoBitProfile>();
            }

            // Matches by port index, so an existing port takes the new function code and level;
            // this can leave two entries with the same function code, in which case only the first
            // is found by GetIoDefine.
            foreach (var item in IoDefile)
            {
                if (item.Index == index)
                {
                    item.FunCode = iotype;
                    item.LowValid = lowvalid;
                    return;
                }
            }
            IoDefile.Add(new IoBitProfile { Index = index, FunCode = iotype, LowValid = lowvalid });
        }

        /// <summary>
        /// 移除IO定义
        /// </summary>
        /// <param name="index">基于0的IO索引</param>
        /// <returns>被移除的IO定义</returns>
        public IoBitProfile RemoveIoDefine(int index)
        {
            if (IoDefile == null)
            {
                IoDefile = new List<IoBitProfile>();
            }

            // Removes only the first entry at this port and returns it, or null when none matches.
            foreach (var item in IoDefile)
            {
                if (item.Index == index)
                {
                    // Returns straight after Remove so the enumerator is not advanced on the
                    // changed list.
                    IoDefile.Remove(item);
                    return item;
                }
            }
            return null;
        }


        #region INotifyPropertyChanged 成员
        /// <summary>
        /// Marked to be skipped by the serializers, so subscriptions are not stored with the
        /// profile and a loaded profile starts with no handlers.
        /// </summary>
        [NonSerialized]
        [XmlIgnore]
        [IgnoreDataMember]
        private PropertyChangedEventHandler _propertyChanged;
        /// <summary>
        /// Explicit accessors route subscriptions to the serializer-ignored delegate field above.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                this._propertyChanged += value;
            }
            remove
            {
                this._propertyChanged -= value;
            }
        }

        /// <summary>
        /// The caller's property name, for example "PulseEquiv", travels with the boxed old and new
        /// values in the event arguments.
        /// </summary>
        protected virtual void NotifyPropertyChanged(object oldvalue, object newvalue, [CallerMemberName]string propertyName = "")
        {
            this.NotifyPropertyValueChangedEventHandler(this, new ZentetoPropertyValueChangedEventArgs(propertyName, oldvalue, newvalue));
        }
        #endregion   


        #region IZentetoNotifyPropertyValueChanged   成员
        /// <summary>
        /// 属性改变，触发事件处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public virtual void NotifyPropertyValueChangedEventHandler(object sender, PropertyChangedEventArgs e)
        {
            // Local subscribers are raised first; the parent then receives the same sender and
            // arguments, so listeners on the parent still see this axis as the source.
            _propertyChanged?.Invoke(sender, e);

            // The parent is queried twice, once for the type test and once for the call.
            if (this.GetParentPropertyTypeDescriptor() is IZentetoNotifyPropertyValueChanged)
            {
                (this.GetParentPropertyTypeDescriptor() as IZentetoNotifyPropertyValueChanged).NotifyPropertyValueChangedEventHandler(sender, e);
            }
        }
        #endregion IZentetoNotifyPropertyValueChanged 成员


        /// <summary>
        /// 添加具有的马达属性
        /// </summary>
        /// <param name="values"></param>
        public void AddMotorProperty(params EnumMotorProperty[] values)
        {
            // Each OR goes through the Properties setter, so every flag that actually adds a bit
            // raises its own change event, while flags already set raise none.
            foreach (var item in values)
            {
                Properties |= item;
            }
        }


        /// <summary>
        /// 移除具有的马达属性
        /// </summary>
        /// <param name="values"></param>
        public void RemoveMotorProperty(params EnumMotorProperty[] values)
        {
            // Clears each flag's bits through the setter; flags that are not set leave the value
            // unchanged and raise no event.
            foreach (var item in values)
            {
                Properties &= ~item;
            }
        }

        /// <summary>
        /// 是否支持指定的马达属性
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool IsSupportMotorProperty(EnumMotorProperty value)
        {
            // Every bit of the argument must be present: with Properties = A|B, asking for A|B is
            // true and asking for A|C is false.
            if ((Properties & value) == value)
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// 支持任意指定马达属性
        /// </summary>
        /// <param name="values"></param>
        /// <returns></returns>
        public bool IsSupportAnyMotorProperty(params EnumMotorProperty[] values)
        {
            EnumMotorProperty prop = EnumMotorProperty.None;

            // The arguments are merged into one mask, so a single overlapping bit is enough: with
            // Properties = A, asking for (B, A) is true.
            foreach (EnumMotorProperty item in values)
                prop |= item;

            if ((Properties & prop) != 0) return true;

            return false;
        }
    }
}
