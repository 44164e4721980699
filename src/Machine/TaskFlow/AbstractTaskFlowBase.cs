/*
 * Defines the abstract base for a task flow: a named node whose design properties (Name, Remark,
 * Enable, repeat count, repeat interval, priority) read and write straight through to an
 * AbstractTaskFlowProfile, plus two manager classes typed over the module and controller bases.
 * Each flow holds an ordered list of child modules, a flag-based Status guarded by a lock on the
 * profile, and a key/value store that the constructor loads from a binary cache file and Dispose
 * writes back under the same file-name pattern. Status changes go through SetTaskState,
 * AddTaskState or RemoveTaskState. Each of these calls OnTaskFlowStateChanged, which, when notify
 * is set, queues a thread-pool callback that reduces the flags to a single state and raises
 * OnStateChanged. Property changes raise PropertyChanged and are then passed on to the parent
 * descriptor, so they travel up the tree.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Threading;
using System.Xml.Serialization;
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Base;
using Zenteto.CommonModelLibrary.Common;
using Zenteto.CommonModelLibrary.Communication;
using Zenteto.CommonModelLibrary.Communication.Transfer;
using Zenteto.CommonModelLibrary.Components;
using Zenteto.CommonModelLibrary.Machine.LogicTrace;
using Zenteto.CommonModelLibrary.Machine.TaskFlow.Profile;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Model.Args;
using Zenteto.CommonModelLibrary.Utils;
using Zenteto.Logging;
using XmlIgnoreAttribute = System.Xml.Serialization.XmlIgnoreAttribute;

namespace Zenteto.CommonModelLibrary.Machine.TaskFlow
{
    /// <summary>
    /// Closes UserClazzTypeManager over itself and AbstractTaskFlowModuleBase; it adds no members
    /// of its own.
    /// </summary>
    public class TaskFlowModuleTypeConverterManager : UserClazzTypeManager<TaskFlowModuleTypeConverterManager, AbstractTaskFlowModuleBase>
    {
        /// <summary>
        /// Private, so no other code can create an instance with new.
        /// </summary>
        private TaskFlowModuleTypeConverterManager()
        {
        }
    }

    #region 任务流程 --顶级节点对象

    /// <summary>
    /// 流程管理中用到的流程的基类
    /// </summary>
    /// 由于此对象会被External脚本 和 微软IronPython引擎传递...
    /// 故需要可以被序列化/反序列化
    [Serializable]
    [System.ComponentModel.Description("任务流基本属性")]
    [ComVisible(true)]
    [DataContract]
    [TypeConverter(typeof (ExpandableObjectConverter))]
    public abstract class AbstractTaskFlowBase : ZentetoFieldToPropertyTypeDescriptor, 
                                                 ITaskFlowBase
    {
        
        //是否dispose
        [NonSerialized]
        [Ignore]
        private volatile bool mIsDisposed;

        /// <summary>
        /// 保存配置的对象 
        /// </summary>
        protected internal readonly AbstractTaskFlowProfile mProfile;


        /// <summary>
        /// 默认构造函数
        /// </summary>
        /// <param name="profile"></param>
        public AbstractTaskFlowBase(AbstractTaskFlowProfile profile)
        {
            // The profile must be set before anything else, because every design property,
            // including the Name read a few lines below, delegates to it.
            if (profile == null)
                throw new ArgumentNullException("AbstractTaskFlowProfile object can't be null...");
            mProfile = profile;
            //初始化
            this.OnStateChanged = null;
            // The cache file name is built from the runtime type name and the profile's Name, e.g.
            // type LoadTask with name A gives "TaskModule_LoadTask_A.dat". Dispose writes to the
            // same pattern, so values stored with AddSerializedObject survive a restart as long as
            // the name is unchanged.
            var LDict =
                SerializerHelper.LoadBinaryCacheData<Dictionary<string, object>>(string.Format("TaskModule_{0}_{1}.dat",
                                                                                                GetType().Name,
                                                                                                this.Name), false);
            // The empty dictionary from the field initializer is kept when the load returns null.
            if (LDict != null) this.mAutoSerializedObject = LDict;
        }

        /// <summary>
        /// 序列化时必须初始化
        /// 子节点
        /// </summary>
        /// <param name="c"></param>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext c)
        {
            //此属性并未序列化 也无法使用子类的构造函数,创建时的实例对象...
            if (this.mChildNodes == null)
            {
                // Deserialization does not run field initializers or constructors, so the readonly
                // child list can be null here; it is assigned through reflection because a
                // readonly field cannot be set outside a constructor.
                FieldInfo fi = GetType().GetField("mChildNodes", BindingFlags.NonPublic | BindingFlags.Instance);
                fi.SetValue(this, new LinkedList<AbstractTaskFlowModuleBase>());
            }
            if (this.mAutoSerializedObject == null)
            {
                // Looked up on AbstractTaskFlowBase itself, because the field is private and
                // GetType() on a subclass would not find it.
                FieldInfo fi = typeof(AbstractTaskFlowBase).GetField("mAutoSerializedObject", BindingFlags.NonPublic | BindingFlags.Instance);
                fi.SetValue(this, new Dictionary<string, object>());
            }
        }

        /// <summary>
        /// 名称
        /// </summary>
        [DataMember, XmlAttribute]
        [DisplayName("名称"), Category("Design")]
        [OrderIndex(10)]
        [Required]
        public virtual string Name
        {
            // Name lives in the profile, so renaming the flow renames the profile and also changes
            // the cache file name that Dispose writes.
            get { return mProfile.Name; }
            set { mProfile.Name = value; }
        }

        /// <summary>
        /// 备注
        /// </summary>
        [DataMember, XmlAttribute]
        [DisplayName("备注"), Category("Design")]
        [OrderIndex(11)]
        public virtual string Remark
        {
            get { return mProfile.Remark; }
            set { mProfile.Remark = value; }
        }

        /// <summary>
        /// 启动
        /// </summary>
        [DataMember, XmlAttribute]
        [DisplayName("启用"), Category("Design")]
        [OrderIndex(12)]
        public virtual bool Enable
        {
            // A disabled flow reports itself finished through IsFinished, whatever its Status is.
            get { return mProfile.Enable; }
            set { mProfile.Enable = value; }
        }

        /// <summary>
        /// 标记 用于类似于Winform控件 Tag所表示的内容一样
        /// 可用于任何
        /// </summary>
        [IgnoreDataMember, XmlIgnore]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [OrderIndex(13)]
        public virtual object Tag { get; set; }

        /// <summary>
        /// 整个任务队列自动重复运行次数
        /// </summary>
        [DataMember]
        [Zenteto.CommonModelLibrary.Attr.Description("整个任务队列自动重复运行次数")]
        [DisplayName("重复运行次数")]
        [TypeConverter(typeof (Int32Converter))]
        [Category("Design")]
        [OrderIndex(20)]
        [XmlAttribute]
        public virtual int AutoRepeatCount
        {
            get { return mProfile.AutoRepeatCount; }
            set { mProfile.AutoRepeatCount = value; }
        }

        /// <summary>
        /// 重复运行的间隔时间，毫秒
        /// </summary>
        [DataMember]
        [Zenteto.CommonModelLibrary.Attr.Description("重复运行的间隔时间，毫秒")]
        [DisplayName("运行的间隔时间")]
        [Category("Design")]
        [OrderIndex(23)]
        [XmlAttribute]
        public virtual int RepeatIntervalMillisecond
        {
            get { return mProfile.RepeatIntervalMillisecond; }
            set { mProfile.RepeatIntervalMillisecond = value; }
        }

        /// <summary>
        /// 优先级
        /// </summary>
        [DataMember]
        [DisplayName("优先级"), Category("Design")]
        [OrderIndex(24)]
        [XmlAttribute]
        public virtual ThreadPriority Priority
        {
            get { return mProfile.Priority; }
            set { mProfile.Priority = value; }
        }

        /// <summary>
        /// 状态
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("Design")]
        [XmlIgnore]
        [IgnoreDataMember]
        [OrderIndex(25)]
        public virtual EnumTaskStatus Status { get; protected set; }

        /// <summary>
        /// 运行模式
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("Design")]
        [XmlIgnore]
        [IgnoreDataMember]
        [OrderIndex(26)]
        public virtual EnumMachineMode RunMode
        {
            get { return mRunMode; }
            set
            {
                // Setting the same mode again does nothing, so listeners only hear about real
                // changes.
                if (mRunMode != value)
                {
                    var oldmode = mRunMode;
                    mRunMode = value;
                    // The subclass hook runs before the property notification, so child modules
                    // can be adjusted before observers react; CallerMemberName passes "RunMode" as
                    // the property name.
                    OnRunModeChanged(oldmode, value);
                    NotifyPropertyChanged(oldmode, value);
                }
            }
        }

        //运行模式
        private EnumMachineMode mRunMode = EnumMachineMode.Normal;

        /// <summary>
        /// 同步使用的脚本集合
        /// </summary>
        [NonSerialized]
        [XmlIgnore]
        [IgnoreDataMember]
        [Ignore]
        protected internal readonly LinkedList<AbstractTaskFlowModuleBase> mChildNodes = new LinkedList<AbstractTaskFlowModuleBase>();

        /// <summary>
        /// 属性集合
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [OrderIndex(50)]
        public virtual ITaskFlowModule[] Modules
        {
            get
            {
                // Returns a snapshot array; later changes to the list do not show up in an array
                // already returned.
                return mChildNodes.ToArray();
            }
            set
            {
                // Assigning replaces the whole list: null or an empty array leaves the flow with
                // no children.
                this.mChildNodes.Clear();
                if (value != null && value.Length > 0)
                {
                    // The foreach casts each element to AbstractTaskFlowModuleBase, so any other
                    // ITaskFlowModule implementation throws InvalidCastException partway through,
                    // leaving only the children added before it.
                    foreach (AbstractTaskFlowModuleBase child in value)
                    {
                        this.mChildNodes.AddLast(child);
                        // Each child gets this flow as its parent as it is added.
                        child.CheckAndInitialize(this);
                    }
                }
            }
        }

        /// <summary>
        /// 是否dispose
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("Design")]
        [XmlIgnore]
        [IgnoreDataMember]
        public virtual bool IsDisposed
        {
            get { return mIsDisposed; }
        }

        /// <summary>
        /// 序列化该类中的对象到磁盘,使示例具有优先转储的效果
        /// dump自动的序列化对象,使其可以存活多次的程序重启...
        /// 提供统一的序列化接口...
        /// 例如:外部SOH脚本实例存储一些配置到 AbstractTaskFlowBase对象实例中,实现对象运行环境的恢复...
        /// 需要注意的是: 并非所有对象都会被序列化入磁盘...
        /// 否则,很可能会出现: System.Runtime.Serialization.SerializationException: Type 'Zenteto.CommonModelLibrary.Common.FresnelMetaData' in Assembly 'ZentetoCommMonModelLibrary, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null',
        /// The FieldInfo is not in the right format."}error...
        /// 其中的含义指的是: 当前存储序列化的类对象中,不允许出现直接引用不可序列化的类型对象出现...
        /// 必须保证: extend(继承)/impletment(实现)[System.Runtime.Serialization.ISerializable] interface Or add direct/indirect
        /// custom attribute(属性): [System.SerializableAttribute] 为当前坐标类,一层一层的所有引用类型都应满足此要求,否则将会出现以上所述错误...
        /// but,此序列化 存在一定的限制,例如, 定义的对象不能引用其他外部程序中的对象, 序列化的对象必须也是可序列化的对象,否则
        /// 将会出现序列化对象异常，程序无法得到序列化的对象实例...
        /// </summary>
        private readonly Dictionary<string, object> mAutoSerializedObject = new Dictionary<string, object>();

        /// <summary>
        /// AutoSerializedObject
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        protected void AddSerializedObject(string key, object value)
        {
            // A null or empty key, or a null value, is silently ignored rather than stored.
            if (string.IsNullOrEmpty(key) || value == null) return;
            var type = value.GetType();
            // Only reference types are checked for [Serializable]; value types pass unchecked. The
            // check happens before the lock, so a rejected value never touches the store.
            if (type.IsClass && !value.GetType().IsSerializable)
                throw new InvalidCastException(type.FullName + " Lost Serializable attr");
            // The lock makes the check-then-add atomic, so an existing key is overwritten instead
            // of Add throwing on a duplicate.
            lock (mAutoSerializedObject)
            {
                if (mAutoSerializedObject.ContainsKey(key))
                {
                    mAutoSerializedObject[key] = value;
                    return;
                }
                mAutoSerializedObject.Add(key, value);
            }
        }

        /// <summary>
        /// Removes the entry and hands back its value through the out parameter; returns false,
        /// with value null, for an empty key or a missing entry.
        /// </summary>
        protected bool RemoveSerializedObject(string key, out object value)
        {
            value = null;
            if (string.IsNullOrEmpty(key)) return false;
            lock (mAutoSerializedObject)
            {
                if (mAutoSerializedObject.TryGetValue(key, out value)) return mAutoSerializedObject.Remove(key);
            }
            return false;
        }

        /// <summary>
        /// Returns false and null when the key is empty or absent; the lookup runs under the same
        /// lock as add and remove.
        /// </summary>
        protected bool GetSerializedObject(string key, out object value)
        {
            value = null;
            if (string.IsNullOrEmpty(key)) return false;
            lock (mAutoSerializedObject)
            {
                return mAutoSerializedObject.TryGetValue(key, out value);
            }
        }

        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // A string compares against Name ignoring case, so "Feed" equals "FEED".
            if (obj == null) return false;
            if (obj is string)
            {
                if (string.Compare(Name, obj.ToString(), true) == 0)
                    return true;
            }
            else if (obj is AbstractTaskFlowBase)
            {
                // Two flows are equal when their names match ignoring case and their runtime types
                // have the same full name; anything else falls back to reference identity.
                if ((string.Compare(Name, (obj as AbstractTaskFlowBase).Name, true) == 0)
                    && GetType().FullName == obj.GetType().FullName) return true;
            }
            return ReferenceEquals(this, obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

       
        /// <summary>
        /// 实现接口方法
        /// Dispose  正常走释放内部对象  是  unloadDomain() 的前置条件... 
        /// </summary>
        public void Dispose()
        {
            // The flag is set before any work, so a second or re-entrant call returns at once.
            if (mIsDisposed)
                return;
            mIsDisposed = true;

            //子节点
            lock (this.mChildNodes)
            {
                // Each child is disposed in its own try, so one child that throws does not stop
                // the rest; the error is only written to the console.
                var sp = this.mChildNodes.First;
                while (sp != null)
                {
                    try
                    {
                        sp.Value.Dispose();
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("Dispose child task exception;{0}", e);
                    }
                    sp = sp.Next;
                }
            }
            try
            {
                // The finally makes sure Status is set to Disposed even when a subclass's
                // OnDisposed throws; the cache is not written in that case, because the exception
                // leaves the method.
                this.OnDisposed();
            }
            finally
            {
                // This runs after mIsDisposed is set, so NotifyPropertyChanged is already
                // suppressed, but the state listeners are still notified through the thread pool.
                this.SetTaskState(EnumTaskStatus.Disposed);
            }

            lock (mAutoSerializedObject)
            {
                // The file name uses the current Name, so a flow renamed after construction writes
                // to a different file than the one it loaded.
                var file = string.Format("TaskModule_{0}_{1}.dat", GetType().Name, Name);
                // An empty store passes null to StoreBinaryCacheData instead of the empty
                // dictionary.
                if (mAutoSerializedObject.Count > 0)
                    SerializerHelper.StoreBinaryCacheData(mAutoSerializedObject, file);
                else
                    SerializerHelper.StoreBinaryCacheData(null, file);
            }
        }

        /// <summary>
        /// Hook for subclasses; it runs after the children are disposed and before the state
        /// becomes Disposed.
        /// </summary>
        protected virtual void OnDisposed()
        {
        }

        public override void CheckAndInitialize(object obj_parent)
        {
            base.CheckAndInitialize(obj_parent);
        }

        /// <summary>
        /// 返回名称相关的属性
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // With a remark the result is "Name(Remark)", e.g. "Feed(left)"; without one it is
            // just the name.
            if (!string.IsNullOrEmpty(Remark))
                return string.Format("{0}({1})", Name, this.Remark);
            return Name;
        }

        /// <summary>
        /// 判断状态是否为当前指定的状态
        /// </summary>
        /// <param name="states">传入由 &运算的 多个状态值的特征码..</param>
        /// <returns>如果 包含这个状态则为:ture 否则为false</returns>
        public bool IsContainState(params EnumTaskStatus[] states)
        {
            // A null or empty argument list matches nothing.
            if (states == null || states.Length == 0)
                return false;
            // Locks on the profile, the same lock the state setters use, so a check never sees a
            // half-applied update.
            lock (mProfile)
            {
                //从其中一个状态开始枚举...
                foreach (var si in states)
                {
                    // Returns true if all bits of any one requested state are set; a state whose
                    // value is zero would match every Status.
                    if ((Status & si) == si)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 判断当前的任务模块是否处于重置状态
        /// </summary>
        public virtual bool IsReseting()
        {
            return IsContainState(EnumTaskStatus.RequestReset);
        }

        /// <summary>
        /// 判断当前的任务模块是否处于运行状态     or 请求运行ing
        /// </summary>
        public virtual bool IsRunning()
        {
            // Counts a pending execute request as running.
            return IsContainState(EnumTaskStatus.Running, EnumTaskStatus.RequestExecute);
        }

        /// <summary>
        /// 判断当前的任务模块是否运行完毕 or 请求停止ing...
        /// </summary>
        /// <returns></returns>
        public virtual bool IsFinished()
        {
            bool res = false;
            //禁用修改为运行完毕状态...
            if (!Enable) res = true;
            res = !res ? IsContainState(EnumTaskStatus.Finished, EnumTaskStatus.RequestStop) : res;
            return res;
        }

        /// <summary>
        /// 判断当前的任务模块是否暂停执行 or 请求暂停ing...
        /// </summary>
        public virtual bool IsPaused()
        {
            return IsContainState(EnumTaskStatus.Paused, EnumTaskStatus.RequestPause);
        }

        /// <summary>
        /// 通知状态发生改变
        /// </summary>
        public void NotifyStateChanged()
        {
            // Mode and state are captured now, so the queued callback reports the values at call
            // time even if they change before it runs.
            var mode = this.RunMode;
            var state = this.Status;
            // Runs on the thread pool, so state setters never block on listeners and listeners run
            // on a different thread than the caller.
            ThreadPool.QueueUserWorkItem((_) =>
                                             {
                                                 try
                                                 {
                                                     doNotifyStateChanged(this, mode, state);
                                                 }
                                                 catch (Exception e)
                                                 {
                                                     LoggerFactory.GetLogger(GetType())
                                                                  .Warn("notify task:" + this.Name + " state changed exeception:" + e.ToString());
                                                     // Thread abort and interrupt exceptions are rethrown
                                                     // after logging; any other exception is only logged.
                                                     if (e is ThreadAbortException || e is ThreadInterruptedException)
                                                         throw e;
                                                     //这些异常不能抓取?不用继续执行;
                                                 }
                                                 return;
                                             }
                );
        }

        /// <summary>
        /// 实际的执行notify state操作...
        /// 允许重载此处来处理状态改变
        /// 在机台运行过程中...
        /// </summary>
        protected virtual void doNotifyStateChanged(ITaskFlowBase task, EnumMachineMode mode, EnumTaskStatus state)
        {
            ; //不建议使用：this.Status
            // Copying the event to a local means an unsubscribe on another thread cannot make it
            // null between the check and the call.
            TaskFlowStateChangedEvent lis = OnStateChanged;
            if (lis != null)
            {
                // Reduces the flags to one state by priority: Disposed, Aborted, Finished, Paused,
                // Running, Prepared, otherwise Idle. E.g. Running together with Paused is reported
                // as Paused.
                if ((state & EnumTaskStatus.Disposed) == EnumTaskStatus.Disposed) lis(task, mode, EnumTaskStatus.Disposed);
                else if ((state & EnumTaskStatus.Aborted) == EnumTaskStatus.Aborted)
                    lis(task, mode, EnumTaskStatus.Aborted);
                else if ((state & EnumTaskStatus.Finished) == EnumTaskStatus.Finished)
                    lis(task, mode, EnumTaskStatus.Finished);
                else if ((state & EnumTaskStatus.Paused) == EnumTaskStatus.Paused) lis(task, mode, EnumTaskStatus.Paused);
                else if ((state & EnumTaskStatus.Running) == EnumTaskStatus.Running) lis(task, mode, EnumTaskStatus.Running);
                else if ((state & EnumTaskStatus.Prepared) == EnumTaskStatus.Prepared)
                    lis(task, mode, EnumTaskStatus.Prepared);
                else lis(task, mode, EnumTaskStatus.Idle);
            }
        }

        /// <summary>
        /// 任务流程状态发生改变 通知任务程序服务..
        /// 允许重写以处理任何的状态改变事件...
        /// </summary>
        [Zenteto.CommonModelLibrary.Attr.Description("任务流程状态发生改变")]
        [field: NonSerialized]
        [Ignore]
        public event TaskFlowStateChangedEvent OnStateChanged;

        /// <summary>
        /// Single point that all three state setters pass through; with notify false the change is
        /// recorded but OnStateChanged is not raised.
        /// </summary>
        protected virtual void OnTaskFlowStateChanged(ITaskFlowBase task, EnumMachineMode mode, EnumTaskStatus state, bool notify)
        {
            //通知发送信号量
            if (notify)
            {
                NotifyStateChanged();
            }
        }

        /// <summary>
        /// 更新...
        /// 仅当设置成功时,并且状态发生改变时,通知...
        /// </summary>
        /// <returns>如过状态成功设置则返回:true,否则:false</returns>
        public virtual bool SetTaskState(EnumTaskStatus state, bool notify = true)
        {
            bool changed = false;
            lock (mProfile)
            {
                // The comparison is against the requested value alone, not the combined result, so
                // a call with the same state can still count as a change when low bits are being
                // kept.
                if (Status != state)
                {
                    EnumTaskStatus orgi = EnumTaskStatus.Idle;
                    // Enum.GetValues returns members in unsigned value order, so the loop visits
                    // every member below 0x0100 and stops at the first one at or above it.
                    foreach (EnumTaskStatus ssi in Enum.GetValues(typeof (EnumTaskStatus)))
                    {
                        if ((uint)ssi >= 0x0100) break;
                        // Every member below 0x0100 whose bits are all set in the current Status
                        // is carried over. E.g. if members 0x0001 and 0x0002 are set and the new
                        // state is 0x0200, Status becomes 0x0203, and any old flags at 0x0100 or
                        // above are dropped.
                        if ((Status & ssi) == ssi) orgi |= ssi;
                    }
                    this.Status = state | orgi;//
                    changed = true;
                }
            }
            // The hook is called outside the lock, so listeners and overrides run without holding
            // the profile lock.
            if (changed) OnTaskFlowStateChanged(this, RunMode, Status, notify);
            return changed;
        }

        protected virtual bool AddTaskState(EnumTaskStatus state, bool notify = true)
        {
            bool changed = false;
            lock (mProfile)
            {
                // No change is recorded when all bits of state are already set; a partly set state
                // is completed and counts as a change.
                if ((Status & state) != state)
                {
                   
                    this.Status |= state;
                    changed = true;
                }
            }
            if (changed)
            {
                OnTaskFlowStateChanged(this, RunMode, this.Status, notify);
            }
            return changed;
        }

        protected virtual bool RemoveTaskState(EnumTaskStatus state, bool notify = true)
        {
            bool changed = false;
            lock (mProfile)
            {
                // Clears only when every bit of state is set; a state whose bits are only partly
                // present is left alone and returns false.
                if ((this.Status & state) == state)
                {
                    this.Status &= ~state;
                    changed = true;
                }
            }
            if (changed) OnTaskFlowStateChanged(this, RunMode, this.Status, notify);
            return changed;
        }

        /// <summary>
        /// 运行模式变更时的时间通知...
        /// 可以 对其内部的模块对象 节点进行设置...
        /// </summary>
        protected virtual void OnRunModeChanged(EnumMachineMode from, EnumMachineMode to)
        {
            // Empty by default; the RunMode setter calls it before raising the property
            // notification.
            ; //可以使用...
        }

        /// <summary>
        /// 重命名
        /// </summary>
        /// <param name="value">重命名后的名称</param>
        public ITaskFlowBase ReName(string value)
        {
            // An empty value leaves the name unchanged and only logs a warning; returns this so
            // calls can be chained.
            if (!string.IsNullOrEmpty(value)) Name = value;
            else LoggerFactory.GetLogger(this.GetType()).Warn("invalid new name string...");
            return this;
        }

        /// <summary>
        /// 前缀重命名
        /// </summary>
        /// <param name="value">需要添加到其名称前面的名称格式</param>
        public ITaskFlowBase ApendPrefix(string value)
        {
            // E.g. prefix "L_" on name "Feed" gives "L_Feed"; like any rename, this also changes
            // the cache file Dispose writes.
            if (!string.IsNullOrEmpty(value)) Name = value + Name;
            else LoggerFactory.GetLogger(GetType().Name).Warn("invalid prefix string...");
            return this;
        }

        /// <summary>
        /// 后缀重命名
        /// </summary>
        /// <param name="value">需要添加到其名称后面的名称格式</param>
        public ITaskFlowBase ApendSuffix(string value)
        {
            // Appends to the end, e.g. "Feed" with "_2" gives "Feed_2"; an empty suffix leaves the
            // name unchanged and logs a warning.
            if (!string.IsNullOrEmpty(value)) Name = Name + value;
            else LoggerFactory.GetLogger(GetType()).Warn("invalid Suffix string...");
            return this;
        }

        /// <summary>
        /// 根据名称获取网络设备通讯连接对象
        /// </summary>
        public abstract IConnection GetConnection(string name);

        /// <summary>
        /// 根据设备类型获取网络设备通讯连接对象
        /// </summary>
        public abstract IConnection GetConnection(EnumCommunicationDevice device_type);

        /// <summary>
        /// 根据名称获取跟踪数据对象接口
        /// </summary>
        public abstract IMachineDeviceTrace GetMachineDeviceTrace(string name);

        /// <summary>
        /// 根据设备类型获取跟踪数据对象接口
        /// </summary>
        public abstract IMachineDeviceTrace GetMachineDeviceTrace(EnumCommunicationDevice device_type);

        /// <summary>
        /// 获取网络设备通讯连接对象
        /// </summary>
        /// <returns>存在返回桌对象,否则 null对象</returns>
        public virtual IConnection GetConnection()
        {
            // Delegates to the abstract name overload with an empty name; what that returns is up
            // to the subclass.
            return GetConnection(string.Empty);
        }

        /// <summary>
        /// 获取跟踪数据对象接口...
        /// </summary>
        /// <returns>指定时返回相应的对象,否则:null对象/or 根据机器网络环境来 伪造一个/修改config file and restart soh.exe...</returns>
        public virtual IMachineDeviceTrace GetMachineDeviceTrace()
        {
            // Delegates to the abstract name overload with an empty name, just as GetConnection()
            // does.
            return GetMachineDeviceTrace(string.Empty);
        }

        /// <summary>
        /// 遍历子节点,返回第一个满足条件的子节点
        /// </summary>
        /// <param name="match"></param>
        /// <returns></returns>
        public ITaskFlowModule ForeachCurrentChild(Predicate<ITaskFlowModule> match)
        {
            // The lock on the child list is held while match runs, so match should not wait on
            // another thread that needs the same lock.
            if (match == null)
                throw new ArgumentNullException("match can't be null...");
            lock (this.mChildNodes)
            {
                var sp = this.mChildNodes.First;
                while (sp != null)
                {
                    // Stops at the first match in list order and returns null if no child matches.
                    if (match(sp.Value)) return sp.Value;
                    sp = sp.Next;
                }
            }
            return null;
        }

        #region IUserEditorComponentObject 属性值改变:

        /// <summary>
        /// Backing delegate for PropertyChanged; it is not serialized, so handlers must be attached
        /// again after deserialization.
        /// </summary>
        [NonSerialized]
        [IgnoreDataMember, XmlIgnore]
        private PropertyChangedEventHandler _propertyChanged;
        /// <summary>
        /// 实现接口 INotifyPropertyChanged 通知属性值改变
        /// 可实现外部监听属性值改变
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { this._propertyChanged += value; }
            remove { this._propertyChanged -= value; }
        }

        /// <summary>
        /// 通知属性发生改变 对于 TreeView PropertyGrid的数据显示改变...
        /// </summary>
        /// <param name="propertyName"></param>
        protected virtual void NotifyPropertyChanged(Object oldvalue, Object newvalue, [CallerMemberName] string propertyName = "")
        {
            // No property notifications are raised once Dispose has started.
            if (this.IsDisposed)
                return;
            this.NotifyPropertyValueChangedEventHandler(this, new ZentetoPropertyValueChangedEventArgs(propertyName, oldvalue, newvalue));
        }

        public virtual void NotifyPropertyValueChangedEventHandler(Object sender, PropertyChangedEventArgs e)
        {
            // Local subscribers are called first, then the same event arguments go to the parent
            // descriptor, so a change travels up the tree to the PropertyGrid or TreeView.
            if (this._propertyChanged != null)
            {
                this._propertyChanged(sender, e);
            }
            var ParentTypeDescriptor = this.GetParentPropertyTypeDescriptor();
            // Forwarding happens only when the descriptor returned by
            // GetParentPropertyTypeDescriptor implements IZentetoNotifyPropertyValueChanged;
            // otherwise the event stops here.
            if (ParentTypeDescriptor is IZentetoNotifyPropertyValueChanged)
            {
                (ParentTypeDescriptor as IZentetoNotifyPropertyValueChanged).NotifyPropertyValueChangedEventHandler(sender, e);
            }
        }

        /// <summary>
        /// Empty by default; subclasses override it to apply a value pushed from an editor.
        /// </summary>
        public virtual void ApplyComponentPropertyValueChanged(Object sender, string propertyName, Object value)
        {
        }

        #endregion

    }

    #endregion

    /// <summary>
    /// 任务流程控制器...
    /// 控制器应该也是一个 执行对象实例对象...
    /// 返回此类型对象 应在执行 线程中进行类型对象的创建...
    /// 为了博得效率的提高，所以,尽量减轻 每次运行 执行对象/任务流程对象对象状态时的计算...
    /// 并在  static/type 静态缓存中,为配置环境 起到显著作用...
    /// </summary>
    public class TaskFlowControllerTypeConverterManager : UserClazzTypeManager<TaskFlowControllerTypeConverterManager, AbstractTaskFlowControllerBase>
    {
        /// <summary>
        /// Private, so no other code can create an instance of this manager with new.
        /// </summary>
        private TaskFlowControllerTypeConverterManager()
        {
        }
    }
}
