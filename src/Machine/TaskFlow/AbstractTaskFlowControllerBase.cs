/*
 * Provides the shared base for task-flow controllers. It holds an inherited linked list of child
 * task modules, mChildNodes, and offers name or predicate lookup, traversal and ordered insertion
 * over it, always while holding a lock on that list. Inserted modules are initialized against this
 * controller before they join the list, and CheckAndInitialize repeats that for every child after
 * the base check. Action changes, run-mode changes and machine resets are published through three
 * non-serialized events; the run-mode event is raised from the property-change hook when this
 * object's RunMode changes. Subclasses supply CreateTaskModule, SetTaskAction and the
 * CheckExecuteAble/WaitExecuteAble checks.
 */
using System;
using System.Linq;
using System.ComponentModel;
using Zenteto.CommonModelLibrary.Machine.TaskFlow.Profile.Controller;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Zenteto.CommonModelLibrary.Machine.TaskFlow.Profile.Module;
using System.Runtime.InteropServices;
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.Logging;
using XmlIgnoreAttribute = System.Xml.Serialization.XmlIgnoreAttribute;

namespace Zenteto.CommonModelLibrary.Machine.TaskFlow
{
    [Serializable]
    [System.ComponentModel.Description("任务流程控制器")]
    [ComVisible(true)]
    [DataContract]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public abstract class AbstractTaskFlowControllerBase : AbstractTaskFlowBase, ITaskFlowController
    {
        #region Events & Handlers

        /// <summary>
        /// [field: NonSerialized] keeps the delegate backing fields out of binary serialization, so
        /// a deserialized controller starts with no subscribers on any of the three events and each
        /// handler must be attached again.
        /// </summary>
        [field: NonSerialized]
        public event DelegateTaskFlowActionChanged OnActionChangedHandler;

        [field: NonSerialized]
        public event DelegateMachineRunModeChanged OnRunModeChangedHandler;

        [field: NonSerialized]
        public event DelegateMachineResetProcess OnMachineResetHandler;

        #endregion

        /// <summary>
        /// 配置信息
        /// </summary>
        [IgnoreDataMember]
        [Attr.Description("配置信息")]
        [XmlIgnore]
        [Category("Design")]
        [OrderIndex(180)]
        public TaskFlowControllerProfile Profile
        {
            // Returns null rather than throwing when the inherited profile is not a
            // TaskFlowControllerProfile, so callers should check the result before use.
            get { return this.mProfile as TaskFlowControllerProfile; }
        }

        /// <summary>
        /// 当前动作
        /// </summary>
        [IgnoreDataMember]
        [XmlIgnore]
        [Attr.Description("当前动作")]
        [Category("Design")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [OrderIndex(120)]
        public virtual EnumTaskFlowAction Action { get; protected set; }

        #region Constructor & distructor

        /// <summary>
        /// The profile is handed straight to the base; this constructor adds no modules itself.
        /// </summary>
        public AbstractTaskFlowControllerBase(TaskFlowControllerProfile profile)
            : base(profile)
        {
        }

        #endregion Constructor & distructor

        #region Functions

        /// <summary>
        /// 根据profile创建任务模块
        /// </summary>
        /// <returns></returns>
        protected abstract AbstractTaskFlowModuleBase CreateTaskModule(TaskFlowModuleProfile profile);

        /// <summary>
        /// 校验节点及子节点关系的正确性, 并初始化
        /// </summary>
        /// <param name="obj_parent"></param>
        public override void CheckAndInitialize(Object obj_parent)
        {
            // The base check runs first, and only then is each child initialized with this
            // controller as its parent argument; the list lock is held while the children are
            // walked, so an insertion cannot change the list mid-walk.
            base.CheckAndInitialize(obj_parent);

            //重新初始化每个子节点的根目录
            lock (this.mChildNodes)
            {
                var node = this.mChildNodes.First;
                while (node != null)
                {
                    node.Value.CheckAndInitialize(this);
                    node = node.Next;
                }
            }
        }

        /// <summary>
        /// 加载初始化
        /// </summary>
        /// <param name="prompt_action"></param>
        protected virtual void OnInitialized(Action<Object, string> prompt_action)
        {
            // With a null callback nothing happens; otherwise the callback receives this
            // controller and a start message containing its Name.
            if (prompt_action != null)
            {
                prompt_action(this, "start initialize machine:" + this.Name);
            }
        }

        /// <summary>
        /// 延后释放
        /// </summary>
        protected override void OnDisposed()
        {
            base.OnDisposed();
        }

        /// <summary>
        /// 根据名称获取某个任务
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public ITaskFlowModule GetTaskFlowModule(String name)
        {
            if (String.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("task name can't be null...");
            }

            lock (this.mChildNodes)
            {
                var node = this.mChildNodes.First;
                while (node != null)
                {
                    // Each top-level child searches its own subtree. Children are asked in list
                    // order and the first non-null result wins, so if two modules share a name,
                    // the one found under the earlier child is returned; null means no child
                    // matched. The lock is held during the whole search.
                    ITaskFlowModule found = node.Value.GetChildTaskFlowModule(name);
                    if (found != null)
                    {
                        return found;
                    }

                    node = node.Next;
                }
            }

            return null;
        }

        /// <summary>
        /// 获取指定的task module
        /// </summary>
        /// <param name="match"></param>
        /// <returns></returns>
        public ITaskFlowModule GetTaskFlowModule(Predicate<ITaskFlowModule> match)
        {
            if (match == null)
            {
                throw new ArgumentNullException("match can't be null...");
            }

            lock (this.mChildNodes)
            {
                var node = this.mChildNodes.First;
                while (node != null)
                {
                    // Same order and first-match rule as the name lookup, with the predicate
                    // applied by each child to its own subtree.
                    ITaskFlowModule found = node.Value.GetChildTaskFlowModule(match);
                    if (found != null)
                    {
                        return found;
                    }

                    node = node.Next;
                }
            }

            return null;
        }

        /// <summary>
        /// 遍历整个树
        /// </summary>
        /// <param name="match"></param>
        /// <returns></returns>
        public bool ForeachTaskFlowModule(Predicate<ITaskFlowModule> match)
        {
            if (match == null)
            {
                throw new ArgumentNullException("match can't be null...");
            }

            lock (this.mChildNodes)
            {
                var node = this.mChildNodes.First;
                while (node != null)
                {
                    // Stops at the first child whose traversal returns true, so true means some
                    // child reported a hit and later children were skipped; false means every
                    // top-level child's traversal ran and none returned true.
                    if (node.Value.ForeachChildTaskFlowModule(match))
                    {
                        return true;
                    }

                    node = node.Next;
                }
            }

            return false;
        }

        /// <summary>
        /// 添加任务模块
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public virtual ITaskFlowController AppendModule(ITaskFlowModule value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("task object can't be null...");
            }

            // The list stores AbstractTaskFlowModuleBase, so any other ITaskFlowModule
            // implementation is rejected here with InvalidCastException before anything is
            // initialized or inserted.
            if (value is AbstractTaskFlowModuleBase == false)
            {
                throw new InvalidCastException("task object:" + value.GetType().FullName + " can't Assignable From  AbstractTaskFlowModuleBase");
            }

            (value as AbstractTaskFlowBase).CheckAndInitialize(this);

            //添加到末尾
            lock (this.mChildNodes)
            {
                // Initialization ran before the lock was taken, so an exception from it leaves the
                // list unchanged. Returning this allows chaining: AppendModule(a).AppendModule(b)
                // yields [a, b].
                this.mChildNodes.AddLast(value as AbstractTaskFlowModuleBase);
            }
            return this;
        }

        /// <summary>
        /// 添加到某个节点后面
        /// </summary>
        /// <param name="ref_obj"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public virtual ITaskFlowController AppendAfterModule(ITaskFlowModule ref_obj, ITaskFlowModule value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("task object can't be null...");
            }

            if (value is AbstractTaskFlowModuleBase == false)
            {
                throw new InvalidCastException("task object:" + value.GetType().FullName + " can't Assignable From  AbstractTaskFlowModuleBase");
            }

            (value as AbstractTaskFlowBase).CheckAndInitialize(this);

            lock (this.mChildNodes)
            {
                // A null reference, or one not present in the list, falls back to appending at the
                // end. Example: with [A, B, C], AppendAfterModule(B, X) gives [A, B, X, C], while
                // an absent Z gives [A, B, C, X].
                if (ref_obj != null)
                {
                    // The reference type is checked only after value was initialized, so a wrongly
                    // typed ref_obj throws with value already initialized against this controller
                    // but not inserted.
                    if (ref_obj is AbstractTaskFlowModuleBase == false)
                    {
                        throw new InvalidCastException("ref task object:" + ref_obj.GetType().FullName + " can't Assignable From  AbstractTaskFlowModuleBase");
                    }

                    // Find scans from the head and returns the first equal element, so if a module
                    // appears twice the new one goes after its first occurrence.
                    var node = this.mChildNodes.Find(ref_obj as AbstractTaskFlowModuleBase);
                    if (node != null)
                    {
                        this.mChildNodes.AddAfter(node, value as AbstractTaskFlowModuleBase);
                    }
                    else
                    {
                        this.mChildNodes.AddLast(value as AbstractTaskFlowModuleBase);
                    }
                }
                else
                {
                    this.mChildNodes.AddLast(value as AbstractTaskFlowModuleBase);
                }
            }
            return this;
        }

        /// <summary>
        /// 添加到某个节点前面
        /// </summary>
        /// <param name="ref_obj"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public virtual ITaskFlowController AppendBeforeModule(ITaskFlowModule ref_obj, ITaskFlowModule value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("task object can't be null...");
            }

            if (value is AbstractTaskFlowModuleBase == false)
            {
                throw new InvalidCastException("task object:" + value.GetType().FullName + " can't Assignable From  AbstractTaskFlowModuleBase");
            }

            (value as AbstractTaskFlowBase).CheckAndInitialize(this);

            lock (this.mChildNodes)
            {
                if (ref_obj != null)
                {
                    if (ref_obj is AbstractTaskFlowModuleBase == false)
                    {
                        throw new InvalidCastException("ref task object:" + ref_obj.GetType().FullName + " can't Assignable From  AbstractTaskFlowModuleBase");
                    }

                    var node = this.mChildNodes.Find(ref_obj as AbstractTaskFlowModuleBase);
                    if (node != null)
                    {
                        // Same fallback rules as AppendAfterModule: with [A, B, C],
                        // AppendBeforeModule(B, X) gives [A, X, B, C], and a null or missing
                        // reference still appends at the end, not at the front.
                        this.mChildNodes.AddBefore(node, value as AbstractTaskFlowModuleBase);
                    }
                    else
                    {
                        this.mChildNodes.AddLast(value as AbstractTaskFlowModuleBase);
                    }
                }
                else
                {
                    this.mChildNodes.AddLast(value as AbstractTaskFlowModuleBase);
                }
            }
            return this;
        }

        #region NotifyMethods

        /// <summary>
        /// Subscribers run synchronously on the caller's thread; an exception from one propagates
        /// to the caller and skips any remaining subscribers in the invocation list.
        /// </summary>
        protected virtual void NotifyActionStatusChangedHandler(EnumTaskFlowAction from, EnumTaskFlowAction to, EnumFunctionCode keycode)
        {
            if (this.OnActionChangedHandler != null)
            {
                this.OnActionChangedHandler.Invoke(this, from, to, keycode);
            }
        }

        protected virtual void NotifyMachineRunModeChangedHandler(EnumMachineMode from, EnumMachineMode to)
        {
            if (this.OnRunModeChangedHandler != null)
            {
                this.OnRunModeChangedHandler.Invoke(this, from, to);
            }
        }

        protected virtual void NotifyMachineResetHandler(bool flag)
        {
            if (this.OnMachineResetHandler != null)
            {
                // Unlike the other two notifications, exceptions from reset subscribers are caught
                // and written to the console, so they never reach the caller; later subscribers in
                // the same invocation list are still skipped once one throws.
                try
                {
                    this.OnMachineResetHandler.Invoke(this, flag);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("NotifyMachineResetHandler exception;{0}", ex.ToString());
                }
            }
        }

        #endregion NotifyMethods

        #endregion Functions

        #region 实现过载方法

        public override void NotifyPropertyValueChangedEventHandler(object sender, PropertyChangedEventArgs e)
        {
            base.NotifyPropertyValueChangedEventHandler(sender, e);

            // The property name is matched ignoring case, so "runmode" also triggers the run-mode
            // event.
            if (String.Compare(e.PropertyName, "RunMode", true) == 0)
            {
                // Only changes reported with this controller as sender are forwarded; the same
                // property name from any other sender is ignored.
                if (sender.Equals(this))
                {
                    // Plain PropertyChangedEventArgs carry no old value, so the event is raised
                    // only for the extended args type. OldValue is cast to EnumMachineMode, and
                    // the new value is read from the current RunMode rather than from the args.
                    Model.Args.ZentetoPropertyValueChangedEventArgs temp = e as Model.Args.ZentetoPropertyValueChangedEventArgs;
                    if (temp != null)
                    {
                        this.NotifyMachineRunModeChangedHandler((EnumMachineMode)temp.OldValue, this.RunMode);
                    }
                }
            }
        }

        /// <summary>
        /// 设置动作
        /// </summary>
        /// <param name="act"></param>
        public abstract bool SetTaskAction(EnumTaskFlowAction act);

        /// <summary>
        /// 是否允许执行设备
        /// </summary>
        /// <returns></returns>
        public abstract bool CheckExecuteAble();

        /// <summary>
        /// 等待允许设备执行
        /// </summary>
        /// <returns></returns>
        public abstract bool WaitExecuteAble();

        /// <summary>
        /// 等待允许设备执行 <0 : 代表无限等待 , >0 : 等待milliseconds时间
        /// </summary>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public abstract bool WaitExecuteAble(int timeout);

        #endregion 实现过载方法
    }
}
