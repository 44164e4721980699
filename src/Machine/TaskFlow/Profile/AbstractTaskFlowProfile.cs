/*
 * Holds the settings shared by task-flow profiles: how often the whole task queue repeats, the
 * pause between runs, a thread priority, and a list of string key/value custom settings. Each
 * property setter raises a change notification only when the value actually changes. CopyFrom
 * replaces this profile's settings with clones of another profile's settings, and
 * CheckAndInitialize makes sure every custom pair has this profile as its parent. The
 * custom-property helpers lock on the instance, create the list if it is missing, and use the
 * first entry whose key matches under string.Compare. A sealed manager class with a private
 * constructor sits alongside the profile.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Threading;
using System.Xml.Serialization;
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Common;
using Zenteto.CommonModelLibrary.Machine.TaskFlow.Profile.Module;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Model.Data;
using Zenteto.CommonModelLibrary.Utils;


namespace Zenteto.CommonModelLibrary.Machine.TaskFlow.Profile
{
    /// <summary>
    /// 任务流程配置...
    /// </summary>
    [Serializable]
    [System.ComponentModel.Description("任务流程配置")]
    [ComVisible(true)]
    [DataContract]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public abstract class AbstractTaskFlowProfile : AbstractNodeBase
    {

        #region property
        /// <summary>
        /// 整个任务队列自动重复运行次数
        /// </summary>
        [DataMember]
        [Zenteto.CommonModelLibrary.Attr.Description("整个任务队列自动重复运行次数, -1 : 表示一直重复运行整个任务队列，直到退出, 0  : 表示整个任务队列只运行一次")]
        [DisplayName("重复运行次数")]
        [TypeConverter(typeof(Int32Converter))]
        [Category("Design")]
        [OrderIndex(110)]
        [XmlAttribute]
        public virtual int AutoRepeatCount
        {
            get { return mAutoRepeatCount; }
            set
            {
                // Assigning the current value does nothing, so listeners only hear about real
                // changes. The old value is captured before the field is overwritten so both
                // values can be passed on.
                if (mAutoRepeatCount != value)
                {
                    var oldvalue = mAutoRepeatCount;
                    mAutoRepeatCount = value;
                    this.NotifyPropertyChanged(oldvalue, value);
                }
            }
        }
        //总的重复数
        private int mAutoRepeatCount = 0;

        /// <summary>
        /// 重复运行的间隔时间，毫秒
        /// </summary>
        [DataMember]
        [Zenteto.CommonModelLibrary.Attr.Description("重复运行的间隔时间，毫秒")]
        [DisplayName("运行间隔时间")]
        [Category("Design")]
        [OrderIndex(115)]
        [XmlAttribute]
        public virtual int RepeatIntervalMillisecond
        {
            get { return mRepeatIntervalMillisecond; }
            set
            {
                if (mRepeatIntervalMillisecond != value)
                {
                    int oldvalue = mRepeatIntervalMillisecond;
                    mRepeatIntervalMillisecond = value;
                    this.NotifyPropertyChanged(oldvalue, value);
                }
            }
        }
        //重复间隔时间
        private int mRepeatIntervalMillisecond = 0;

        /// <summary>
        /// 优先级
        /// </summary>
        [DataMember]
        [DisplayName("优先级"), Category("Design")]
        [OrderIndex(120)]
        [XmlAttribute]
        public virtual ThreadPriority Priority
        {
            get { return mPriority; }
            set
            {
                if (mPriority != value)
                {
                    var oldvalue = mPriority;
                    mPriority = value;
                    this.NotifyPropertyChanged(oldvalue,value);
                }
            }
        }
        /// <summary>
        /// New profiles run at normal priority until this is set.
        /// </summary>
        private ThreadPriority mPriority = ThreadPriority.Normal;

        /// <summary>
        /// 属性集合
        /// </summary>
        [DataMember(Order = 5000)]
        [Category("Design")]
        [DisplayName("自定义配置")]
        [OrderIndex(1000)]
        public List<StringKeyValuePair> CustomValues { get; set; } = new List<StringKeyValuePair>();

        #endregion

        #region 构造
        /// <summary>
        /// 默认构造函数
        /// </summary>
        public AbstractTaskFlowProfile()
            : this(string.Empty)
        {
        }

        /// <summary>
        /// Guarantees a non-null, empty custom list after construction, even when the base
        /// constructor has run first.
        /// </summary>
        public AbstractTaskFlowProfile(string name)
            : base(name)
        {
            CustomValues = new List<StringKeyValuePair>();
        }

        /// <summary>
        /// Writes the backing fields directly, so no change notifications fire during construction.
        /// Priority keeps its Normal default.
        /// </summary>
        public AbstractTaskFlowProfile(string name, int autorepeatcount, int repeatinterval)
            : base(name)
        {
            CustomValues = new List<StringKeyValuePair>();
            this.mAutoRepeatCount = autorepeatcount;
            this.mRepeatIntervalMillisecond = repeatinterval;
        }


        /// <summary>
        /// Copy构造函数
        /// </summary>
        public AbstractTaskFlowProfile(AbstractTaskFlowProfile other)
            : this(string.Empty)
        {
            // Starts from an empty name and then does a deep copy of everything that CopyFrom
            // handles, including the base part.
            CopyFrom(other, true);
        }

        /// <summary>
        /// 实现了  ICloneAble的方法
        /// 继承了 IClone的方法
        /// 对于基类部分都统一的进行了克隆
        /// </summary>
        /// <param name="obj"></param>
        public override void CopyFrom(INodeCloneAble obj, bool deepclone)
        {
            // The base part is always copied. If obj is not an AbstractTaskFlowProfile, only the
            // base part is copied and the fields below keep their values.
            base.CopyFrom(obj, deepclone);
            if (obj is AbstractTaskFlowProfile)
            {
                var lother = obj as AbstractTaskFlowProfile;
                // Fields are assigned directly rather than through the setters, so copying raises
                // no property-change notifications.
                mAutoRepeatCount = lother.mAutoRepeatCount;
                mRepeatIntervalMillisecond = lother.mRepeatIntervalMillisecond;
                mPriority = lother.mPriority;
                // The existing list object is kept and emptied rather than replaced, so the copy
                // ends up with exactly the source's entries.
                if (CustomValues == null) CustomValues = new List<StringKeyValuePair>();
                else CustomValues.Clear();
                if (lother.CustomValues != null)
                {
                    StringKeyValuePair nwi;
                    foreach (var sp in lother.CustomValues)
                    {
                        // Each pair is cloned whatever deepclone is, so the two profiles never
                        // share pair objects. Each clone is then given this profile as its parent.
                        nwi = sp.Clone();
                        CustomValues.Add(nwi); nwi.CheckAndInitialize(this);
                    }
                };
            }
        }
        #endregion

        /// <summary>
        /// 检查并初始化自定义配置集合...
        /// </summary>
        public override void CheckAndInitialize(object obj_parent)
        {
            base.CheckAndInitialize(obj_parent);
            // A null list, as can happen after deserialization, becomes an empty list. Otherwise
            // every existing pair is re-parented to this profile.
            if (CustomValues == null) CustomValues = new List<StringKeyValuePair>();
            else
            {
                foreach (var sp in CustomValues)
                {
                    sp.CheckAndInitialize(this);
                }
            }
        }

        public StringKeyValuePair AddCustomProperty(string key, string value)
        {
            // All the custom-property helpers lock on the same instance, so they do not interleave
            // with each other.
            lock (this)
            {
                if (CustomValues == null) CustomValues = new List<StringKeyValuePair>();
                StringKeyValuePair pair;
                foreach (var sp in CustomValues)
                {
                    // When the key already exists, its value is overwritten in place and that same
                    // pair is returned. No duplicate key is added.
                    if (string.Compare(sp.Key, key) == 0)
                    {
                        sp.Value = value; return sp;
                    }
                }
                pair = new StringKeyValuePair(key, value);
                CustomValues.Add(pair);
                return pair;
            }
        }

        public StringKeyValuePair RemoveCustomProperty(string key)
        {
            lock (this)
            {
                if (CustomValues == null) CustomValues = new List<StringKeyValuePair>();
                foreach (var sp in CustomValues)
                {
                    if (string.Compare(sp.Key, key) == 0)
                    {
                        // Returns right after the removal, so the foreach never advances over a
                        // list that has just been changed.
                        CustomValues.Remove(sp);
                        return sp;
                    }
                }
            }
            // Returns null when no entry has the key.
            return null;
        }

        public string GetCustomPropertyValue(string key)
        {
            lock (this)
            {
                if (CustomValues == null) CustomValues = new List<StringKeyValuePair>()
                ;
                foreach (var sp in CustomValues)
                {
                    if (string.Compare(sp.Key, key) == 0)
                    {
                        return sp.Value;
                    }
                }
            }
            // A missing key and a key whose value is empty both return an empty string.
            return string.Empty;
        }
        public int GetCustomPropertyInteger(string key, int default_value)
        {
            lock (this)
            {
                if (CustomValues == null) CustomValues = new List<StringKeyValuePair>()
                ;
                foreach (var sp in CustomValues)
                {
                    if (string.Compare(sp.Key, key) == 0)
                    {
                        try
                        {
                            // For example, a value of "3" returns 3. A value of "x", a null value
                            // or an out-of-range value throws, the exception is swallowed, and
                            // default_value is returned.
                            return int.Parse(sp.Value);
                        }
                        catch { }
                        return default_value;
                    }
                }
            }
            return default_value;
        }

        public void EnumCustomProperty(Action<string, string> action)
        {
            // A null callback returns at once without taking the lock or creating the list.
            if (action == null) return;
            lock (this)
            {
                if (CustomValues == null) CustomValues = new List<StringKeyValuePair>();
                foreach (var sp in CustomValues)
                {
                    // The callback runs while the lock is held. Because the lock is re-entrant, a
                    // callback on the same thread can call Add or RemoveCustomProperty, but
                    // changing the list this way makes the enumeration throw
                    // InvalidOperationException.
                    action(sp.Key, sp.Value);
                }
            }
        }
    }

    /// <summary>
    /// 模块配置...
    /// </summary>
    public sealed class TaskFlowProfileTypeConverterManager : UserClazzTypeManager<TaskFlowProfileTypeConverterManager, TaskFlowModuleProfile>
    {
        /// <summary>
        /// The private constructor means that only code inside this class can create instances.
        /// </summary>
        private TaskFlowProfileTypeConverterManager()
        {
        }
    }
}
