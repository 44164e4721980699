/*
 * Defines the abstract base for nodes in a task-flow tree, where each module keeps an ordered
 * linked list of child modules and may itself be a child of another module or of a controller.
 * Parent, sibling and machine lookups all go through GetParentPropertyTypeDescriptor, so a module
 * answers Machine, Previous, Next and RunMode only once it is attached. Children are inserted
 * under a Monitor lock on the child list after being checked and initialized against the new
 * parent, and tree searches walk the lists depth-first in insertion order. Connection and
 * device-trace lookups use the profile's device name when set and otherwise fall back to the base
 * class.
 */
using Zenteto.CommonModelLibrary.Base;
using Zenteto.CommonModelLibrary.Communication;
using Zenteto.CommonModelLibrary.Communication.Transfer;
using Zenteto.CommonModelLibrary.Components;
using Zenteto.CommonModelLibrary.Machine.LogicTrace;
using Zenteto.CommonModelLibrary.Machine.TaskFlow.Profile.Module;
using Zenteto.CommonModelLibrary.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Threading;
using System.Xml.Serialization;

namespace Zenteto.CommonModelLibrary.Machine.TaskFlow
{
    /// <summary>
    /// 任务流程基类
    /// </summary>
    [Serializable]
    [Description("任务流基本属性")]
    [ComVisible(true)]
    [DataContract]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public abstract class AbstractTaskFlowModuleBase : AbstractTaskFlowBase, ITaskFlowModule
    {
        #region create and init

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="profile">配置器</param>
        public AbstractTaskFlowModuleBase(TaskFlowModuleProfile profile) :
            base(profile)
        {
         
        }

        /// <summary>
        /// Runs the base check first, then passes this module as the parent argument to each child
        /// in list order, so initialization spreads down the whole subtree depth-first.
        /// </summary>
        public override void CheckAndInitialize(object obj_parent)
        {
            base.CheckAndInitialize(obj_parent);
            LinkedListNode<AbstractTaskFlowModuleBase> p_node = mChildNodes.First;
            while (p_node != null)
            {
                p_node.Value.CheckAndInitialize(this);
                p_node = p_node.Next;
            }
        }

        /// <summary>
        /// The base disposal runs before the children are disposed; the child list is locked so no
        /// insertion can change it while each child's Dispose runs.
        /// </summary>
        protected override void OnDisposed()
        {
            base.OnDisposed();
            Monitor.Enter(mChildNodes);
            try
            {
                LinkedListNode<AbstractTaskFlowModuleBase> p_node = mChildNodes.First;
                while (p_node != null)
                {
                    p_node.Value.Dispose();
                    p_node = p_node.Next;
                }
            }
            finally
            {
                Monitor.Exit(mChildNodes);
            }
        }

        #endregion

        #region module          

        [IgnoreDataMember]
        [Zenteto.CommonModelLibrary.Attr.Description("配置信息")]
        [DisplayName("配置信息")]
        [XmlIgnore]
        [Category("Design")]
        [Zenteto.CommonModelLibrary.Attr.OrderIndex(100)]
        public virtual TaskFlowModuleProfile Profile
        {
            // The as cast yields null when the stored profile is not a TaskFlowModuleProfile;
            // RefDeviceName, TaskFlowType, DelayMillisecond and the device-name checks below all
            // read through this property.
            get { return mProfile as TaskFlowModuleProfile; }
        }

        [DataMember]
        [Zenteto.CommonModelLibrary.Attr.Description("关联设备名称")]
        [DisplayName("关联设备")]
        [Category("Design")]
        [Zenteto.CommonModelLibrary.Attr.OrderIndex(220)] 
        public virtual string RefDeviceName
        {
            get { return Profile.DeviceName; }
        }

        [IgnoreDataMember]
        [Zenteto.CommonModelLibrary.Attr.Description("任务流程类型")]
        [DisplayName("流程类型")]
        [XmlIgnore]
        [Category("Design")]
        [Zenteto.CommonModelLibrary.Attr.ReadOnly(true, true)]
        [Zenteto.CommonModelLibrary.Attr.OrderIndex(101)]
        public virtual EnumTaskFlowType TaskFlowType
        {
            get { return Profile.TaskFlowType; }
        }

        /// <summary>
        /// The four elapsed-time statistics always report 0 here; a subclass must override them to
        /// report real timings.
        /// </summary>
        public virtual long RunElapsedTimeMax
        {
            get { return 0; }
        }

        public virtual long RunElapsedTimeMin
        {
            get { return 0; }
        }

        public virtual long RunElapsedTimeAverage
        {
            get { return 0; }
        }

        public virtual long RunElapsedTimeLast
        {
            get { return 0; }
        }

        /// <summary>
        /// Reads and writes go straight to the profile, so the delay is kept with the module's
        /// configuration rather than in a field of this object.
        /// </summary>
        [DataMember]
        [Zenteto.CommonModelLibrary.Attr.Description("延时执行, 毫秒")]
        [DisplayName("延时执行")]
        [XmlAttribute]
        [Category("Design")]
        [Zenteto.CommonModelLibrary.Attr.OrderIndex(111)]
        public virtual int DelayMillisecond
        {
            get { return Profile.DelayMillisecond; }
            set { Profile.DelayMillisecond = value;}
        }

        [XmlIgnore]
        [IgnoreDataMember]
        [Category("Design")]
        [Zenteto.CommonModelLibrary.Attr.ReadOnly(true, true)]
        [Zenteto.CommonModelLibrary.Attr.OrderIndex(112)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override EnumMachineMode RunMode
        {
            // Taken from the owning machine found by walking up the parents, so it needs the
            // module to be attached to a controller.
            get { return Machine.RunMode; }
        }

        [XmlIgnore]
        [IgnoreDataMember]
        [Category("Design")]
        [Zenteto.CommonModelLibrary.Attr.ReadOnly(true, true)]
        [Zenteto.CommonModelLibrary.Attr.OrderIndex(116)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual long ExecuteTimeConsuming { get; set; }

        /// <summary>
        /// Starts as a success result, so a module that has never executed reports success.
        /// </summary>
        [XmlIgnore]
        [IgnoreDataMember]
        [Category("Design")]
        [Zenteto.CommonModelLibrary.Attr.ReadOnly(true, true)]
        [Zenteto.CommonModelLibrary.Attr.OrderIndex(117)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual OperateResult TaskResult { get; set; } = OperateResult.CreateSuccessResult();

        #endregion

        #region flow graph chain query

        [Browsable(false)]
        [XmlIgnore]
        [IgnoreDataMember]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Zenteto.CommonModelLibrary.Attr.OrderIndex(153)]
        public virtual ITaskFlowModule FirstChild
        {
            // FirstOrDefault returns the head of the child list, or null when there are no
            // children.
            get { return mChildNodes.FirstOrDefault(); }
        }

        [Browsable(false)]
        [XmlIgnore]
        [IgnoreDataMember]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Zenteto.CommonModelLibrary.Attr.OrderIndex(153)]
        public virtual ITaskFlowModule Parent
        {
            get 
            {
                // Gives null both when there is no parent and when the parent is not a module,
                // such as a controller at the top of the flow.
                return GetParentPropertyTypeDescriptor() as AbstractTaskFlowModuleBase;
            }
        }

        [Browsable(false)]
        [XmlIgnore]
        [IgnoreDataMember]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Zenteto.CommonModelLibrary.Attr.OrderIndex(154)]
        public virtual ITaskFlowModule Previous
        {
            get 
            {
                // The parent may be a module or a controller, so the cast targets the shared base
                // class that owns the child list.
                AbstractTaskFlowBase parent = GetParentPropertyTypeDescriptor() as AbstractTaskFlowBase;
                if (parent != null) 
                {
                    // Find returns the first node holding this module, so if the same module was
                    // added twice, the neighbour of its first occurrence is returned.
                    var current_node = parent.mChildNodes.Find(this);
                    if (current_node != null && current_node.Previous != null) 
                    {
                        return current_node.Previous.Value;
                    }
                }
                return null;
            }
        }

        [Browsable(false)]
        [XmlIgnore]
        [IgnoreDataMember]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Zenteto.CommonModelLibrary.Attr.OrderIndex(155)]
        public virtual ITaskFlowModule Next
        {
           
            get
            {
                // Mirrors Previous: for parent children [A, B, C], B.Next is C and C.Next is null
                // because C's node has no successor.
                AbstractTaskFlowBase parent = GetParentPropertyTypeDescriptor() as AbstractTaskFlowBase;
                if (parent != null)
                {
                    var current_node = parent.mChildNodes.Find(this);
                    if (current_node != null && current_node.Next != null)
                    {
                        return current_node.Next.Value;
                    }
                }
                return null;
            }
        }

        [Browsable(false)]
        [XmlIgnore]
        [IgnoreDataMember]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Zenteto.CommonModelLibrary.Attr.OrderIndex(158)]
        public virtual ILineMachineTrace Machine
        {
            get 
            {
                // Walks up one level per call: a module parent delegates to its own Machine, so
                // the recursion ends at the first controller, whose cast result is returned; with
                // no parent the result is null.
                var obj = GetParentPropertyTypeDescriptor();
                if (obj != null) 
                {
                    if (obj is AbstractTaskFlowModuleBase)
                        return (obj as AbstractTaskFlowModuleBase).Machine;
                    else if (obj is AbstractTaskFlowControllerBase)
                        return obj as ILineMachineTrace;
                }
                return null;
            }
        }

        #endregion

        #region fun

        public override IConnection GetConnection(string name)
        {
            // The null-conditional yields null when the module is detached; a non-null Machine
            // must also implement ITaskFlowBase, or the explicit cast throws.
            return ((ITaskFlowBase)Machine)?.GetConnection(name);
        }

        public override IConnection GetConnection(EnumCommunicationDevice device_type)
        {
            return ((ITaskFlowBase)Machine)?.GetConnection(device_type);
        }

        /// <summary>
        /// 获取连接器
        /// </summary>
        /// <returns></returns>
        public override IConnection GetConnection()
        {
            // An empty or null device name means no device is bound, so the base-class lookup is
            // used instead of a name lookup on the machine.
            if (string.IsNullOrEmpty(Profile.DeviceName)) 
            {
                return base.GetConnection();
            }
            return GetConnection(Profile.DeviceName);
        }

        public override IMachineDeviceTrace GetMachineDeviceTrace()
        {
            // Same rule as GetConnection: device name set means a named lookup through the
            // machine, otherwise the base-class result.
            if (string.IsNullOrEmpty(Profile.DeviceName))
            {
                return  base.GetMachineDeviceTrace();
            }
            return GetMachineDeviceTrace(Profile.DeviceName);
        }

        public override IMachineDeviceTrace GetMachineDeviceTrace(string name)
        {
            // Returns null when the module has no owning machine.
            return Machine?.GetTraceDevice(name);
        }

        public override IMachineDeviceTrace GetMachineDeviceTrace(EnumCommunicationDevice device_type)
        {
            return Machine?.GetTraceDevice(device_type);
        }

        #endregion

        #region 实现ITaskFlowModule接口

        /// <summary>
        /// 检查是否可以任务执行
        /// </summary>
        /// <returns>true=可执行,false=不可执行</returns>
        public abstract bool CheckExecuteAble();

        /// <summary>
        /// 阻塞直到任务可执行
        /// </summary>
        /// <returns>true=可执行,false=不可执行</returns>
        public abstract bool WaitExecuteAble();

        /// <summary>
        /// 阻塞直到任务可执行
        /// </summary>
        /// <param name="timeout">超时时间,单位:毫秒</param>
        /// <returns>true=可执行,false=不可执行</returns>
        public abstract bool WaitExecuteAble(int timeout);

        /// <summary>
        /// 任务流程是否执行完成
        /// </summary>
        /// <returns></returns>
        public override bool IsFinished()
        {
            // A module that is not attached to any machine is treated as finished, so callers
            // waiting on it do not block on a detached node.
            if (Machine == null)
            {
                return true;
            }
            return base.IsFinished();
        }

        /// <summary>
        /// 组合任务对象
        /// </summary>
        /// <param name="value">任务对象</param>
        /// <returns>组合节点</returns>
        public virtual ITaskFlowModule AppendPrevious(ITaskFlowModule value)
        {
            // Inserts value as a sibling just before this module by asking the parent's list to
            // place it ahead of this module; the returned object is this module, not value or the
            // parent.
            if (value == null)
                throw new ArgumentNullException("task object can't be null...");
            if (!(value is AbstractTaskFlowModuleBase))
                throw new InvalidCastException("task object:" + value.GetType().FullName + " can't Assignable From  AbstractTaskFlowModuleBase");
            // A module without a parent cannot take a sibling, so detached modules throw here.
            ZentetoFieldToPropertyTypeDescriptor parent = GetParentPropertyTypeDescriptor();
            if (parent == null)
                throw new ArgumentNullException("Parent node is null...");
            // Only module and controller parents are accepted; each exposes its own
            // AppendBeforeModule taking this module as the reference.
            if (parent is AbstractTaskFlowModuleBase)
                (parent as AbstractTaskFlowModuleBase).AppendBeforeModule(this, value);
            else if (parent is AbstractTaskFlowControllerBase)
                (parent as AbstractTaskFlowControllerBase).AppendBeforeModule(this, value);
            else
                throw new InvalidCastException("Parent node is invalid clazz:" + parent.GetType().FullName);
            return this;
        }

        /// <summary>
        /// 添加节点
        /// </summary>
        /// <param name="value">任务对象</param>
        /// <returns>组合节点</returns>
        public virtual ITaskFlowModule AppendNext(ITaskFlowModule value)
        {
            // Sibling insertion after this module: for parent children [A, B], B.AppendNext(C)
            // asks the parent to insert after B, giving [A, B, C], and returns B.
            if (value == null)
                throw new ArgumentNullException("task object can't be null...");
            if (!(value is AbstractTaskFlowModuleBase))
                throw new InvalidCastException("task object:" + value.GetType().FullName + " can't Assignable From  AbstractTaskFlowModuleBase");
            ZentetoFieldToPropertyTypeDescriptor parent = GetParentPropertyTypeDescriptor();
            if (parent == null)
                throw new ArgumentNullException("Parent node is null...");
            if (parent is AbstractTaskFlowModuleBase)
                (parent as AbstractTaskFlowModuleBase).AppendAfterModule(this, value);
            else if (parent is AbstractTaskFlowControllerBase)
                (parent as AbstractTaskFlowControllerBase).AppendAfterModule(this, value);
            else
                throw new InvalidCastException("Parent node is invalid clazz:" + parent.GetType().FullName);
            // Returns this module rather than the added one, so chained calls keep inserting
            // relative to the same reference module.
            return this;
        }

        /// <summary>
        /// 添加节点
        /// </summary>
        /// <param name="value">任务对象</param>
        public virtual ITaskFlowModule AppendModule(ITaskFlowModule value)
        {
            if (value == null)
                throw new ArgumentNullException("task object can't be null...");
            if (!(value is AbstractTaskFlowModuleBase))
                throw new InvalidCastException("task object:" + value.GetType().FullName + " can't Assignable From  AbstractTaskFlowModuleBase");
            //检查初始化
            (value as AbstractTaskFlowModuleBase).CheckAndInitialize(this);
            Monitor.Enter(mChildNodes);
            try
            {
                // Appending to the tail keeps children in insertion order, which is the order used
                // by initialization, disposal and the searches.
                mChildNodes.AddLast(value as AbstractTaskFlowModuleBase);
            }
            finally
            {
                Monitor.Exit(mChildNodes);
            }
            // Returns the container, so several AppendModule calls can be chained on the same
            // parent.
            return this;
        }

        /// <summary>
        /// 添加节点
        /// </summary>
        /// <param name="ref_obj">引用的节点</param>
        /// <param name="value">任务对象</param>
        public virtual ITaskFlowModule AppendAfterModule(ITaskFlowModule ref_obj, ITaskFlowModule value)
        {
            if (value == null)
                throw new ArgumentNullException("task object can't be null...");
            if (!(value is AbstractTaskFlowModuleBase))
                throw new InvalidCastException("task object:" + value.GetType().FullName + " can't Assignable From  AbstractTaskFlowModuleBase");
            //检查初始化
            (value as AbstractTaskFlowModuleBase).CheckAndInitialize(this);
            Monitor.Enter(mChildNodes);
            try
            {
                // A null reference means plain append at the end of the list.
                if (ref_obj != null)
                {
                    if (!(ref_obj is AbstractTaskFlowModuleBase))
                        throw new InvalidCastException("ref task object:" + ref_obj.GetType().FullName + " can't Assignable From  AbstractTaskFlowModuleBase");
                    // Find compares by equality on the module objects and returns the first match.
                    var ref_node = mChildNodes.Find(ref_obj as AbstractTaskFlowModuleBase);
                    // A reference that is not among the children falls back to appending: for [A,
                    // B], AppendAfterModule(X, C) with X absent gives [A, B, C], while
                    // AppendAfterModule(A, C) gives [A, C, B].
                    if (ref_node != null)
                        mChildNodes.AddAfter(ref_node, value as AbstractTaskFlowModuleBase);
                    else
                        mChildNodes.AddLast(value as AbstractTaskFlowModuleBase);
                }
                else
                {
                    mChildNodes.AddLast(value as AbstractTaskFlowModuleBase);
                }
            }
            finally
            {
                Monitor.Exit(mChildNodes);
            }
            return this;
        }

        /// <summary>
        /// 添加节点
        /// </summary>
        /// <param name="ref_obj">引用的节点</param>
        /// <param name="value">任务对象</param>
        public virtual ITaskFlowModule AppendBeforeModule(ITaskFlowModule ref_obj, ITaskFlowModule value)
        {
            if (value == null)
                throw new ArgumentNullException("task object can't be null...");
            if (!(value is AbstractTaskFlowModuleBase))
                throw new InvalidCastException("task object:" + value.GetType().FullName + " can't Assignable From  AbstractTaskFlowModuleBase");
            //检查初始化
            (value as AbstractTaskFlowModuleBase).CheckAndInitialize(this);
            Monitor.Enter(mChildNodes);
            try
            {
                // The same fallback rules as AppendAfterModule apply: a null or missing reference
                // appends at the end instead of failing.
                if (ref_obj != null)
                {
                    if (!(ref_obj is AbstractTaskFlowModuleBase))
                        throw new InvalidCastException("ref task object:" + ref_obj.GetType().FullName + " can't Assignable From  AbstractTaskFlowModuleBase");
                    var ref_node = mChildNodes.Find(ref_obj as AbstractTaskFlowModuleBase);
                    // For children [A, B], AppendBeforeModule(B, C) gives [A, C, B], and
                    // AppendBeforeModule(A, C) gives [C, A, B], making C the new FirstChild.
                    if (ref_node != null)
                        mChildNodes.AddBefore(ref_node, value as AbstractTaskFlowModuleBase);
                    else
                        mChildNodes.AddLast(value as AbstractTaskFlowModuleBase);
                }
                else
                {
                    mChildNodes.AddLast(value as AbstractTaskFlowModuleBase);
                }
            }
            finally
            {
                Monitor.Exit(mChildNodes);
            }
            return this;
        }

        /// <summary>
        /// 获取子节点
        /// </summary>
        /// <param name="name">名称</param>
        /// <returns>null=找不到</returns>
        public ITaskFlowModule GetChildTaskFlowModule(string name)
        {
            // Empty names are rejected before any comparison, so the search always has a real key.
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException("task name can't be null...");
            // The comparison ignores case and checks this module before its children, so a module
            // whose own name matches returns itself.
            if (string.Compare(Name, name, true) == 0)
                return this;
            // Each recursive call takes the child's own lock while the parent's lock is still
            // held, so locks are nested from the root downward.
            Monitor.Enter(mChildNodes);
            try
            {
                LinkedListNode<AbstractTaskFlowModuleBase> p_node = mChildNodes.First;
                while (p_node != null)
                {
                    // Depth-first and pre-order: for A with children B (child D) and C, searching
                    // "d" checks A, B, D and stops without visiting C.
                    ITaskFlowModule p_task = p_node.Value.GetChildTaskFlowModule(name);
                    if (p_task != null)
                        return p_task;
                    p_node = p_node.Next;
                }
            }
            finally
            {
                Monitor.Exit(mChildNodes);
            }
            return null;
        }

        /// <summary>
        /// 获取子节点
        /// </summary>
        /// <param name="match">匹配对象</param>
        /// <returns>null=找不到</returns>
        public ITaskFlowModule GetChildTaskFlowModule(Predicate<ITaskFlowModule> match)
        {
            if (match == null)
                throw new ArgumentNullException("match can't be null...");
            // The predicate sees this module first, then each subtree in list order; the first
            // match wins.
            if (match(this))
                return this;
            Monitor.Enter(mChildNodes);
            try
            {
                LinkedListNode<AbstractTaskFlowModuleBase> p_node = mChildNodes.First;
                while (p_node != null)
                {
                    ITaskFlowModule p_task = p_node.Value.GetChildTaskFlowModule(match);
                    if (p_task != null)
                        return p_task;
                    p_node = p_node.Next;
                }
            }
            finally
            {
                Monitor.Exit(mChildNodes);
            }
            return null;
        }

        /// <summary>
        /// 枚举所有的子节点
        /// </summary>
        /// <param name="match">匹配动作, 返回true则中断枚举</param>
        /// <returns>true=枚举被中断</returns>
        public bool ForeachChildTaskFlowModule(Predicate<ITaskFlowModule> match)
        {
            if (match == null)
                throw new ArgumentNullException("match can't be null...");
            // Returning true from the predicate stops the walk, and true is passed up through
            // every recursive level so all callers stop too.
            if (match(this))
                return true;
            Monitor.Enter(mChildNodes);
            try
            {
                LinkedListNode<AbstractTaskFlowModuleBase> p_node = mChildNodes.First;
                while (p_node != null)
                {
                    // For A with children B and C, the predicate is called on A, then B's subtree,
                    // then C's subtree; if it returns true at B, C is never visited.
                    if (p_node.Value.ForeachChildTaskFlowModule(match))
                        return true;
                    p_node = p_node.Next;
                }
            }
            finally
            {
                Monitor.Exit(mChildNodes);
            }
            // False means the predicate returned false for every node in this subtree.
            return false;
        }


        /// <summary>
        /// 在流程中寻找匹配的任务或节点
        /// </summary>
        /// <param name="match">匹配对象</param>
        /// <returns>null=找不到</returns>
        public ITaskFlowModule FindTaskFlowModule(Predicate<ITaskFlowModule> match)
        {
            // Unlike GetChildTaskFlowModule, this searches the whole flow held by the owning
            // machine, not only this module's subtree, so the module must be attached for Machine
            // to be non-null.
            ITaskFlowModule result_task = null;
            Machine.ForeachTaskFlowModule((ITaskFlowModule m) => 
            {
                // The lambda stores the first match in the captured variable and returns true to
                // stop the machine's enumeration.
                if (match(m))
                {
                    result_task = m;
                    return true;
                }
                return false;
            });
            // Null when no module in the flow satisfies the predicate.
            return result_task;
        }

        /// <summary>
        /// 在流程中寻找指定名称的任务或节点
        /// </summary>
        /// <param name="name">名称</param>
        /// <returns>null=找不到</returns>
        public ITaskFlowModule FindTaskFlowModule(string name)
        {
            // Like GetChildTaskFlowModule(string), empty names are rejected and matching ignores
            // case, but the search covers the machine's entire flow.
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException("parameter:name can't be null");
            ITaskFlowModule result_task = null;
            // The enumeration stops at the first module whose name matches, so with duplicate
            // names the one visited first by the machine's traversal is returned.
            Machine.ForeachTaskFlowModule((ITaskFlowModule m) => 
            {
                if (string.Compare(name, m.Name, true) == 0)
                {
                    result_task = m;
                    return true;
                }
                return false;
            });
            return result_task;
        }

        #endregion

        #region  extend

        /// <summary>
        /// Empty hook for subclasses; the overload below calls it after reporting progress.
        /// </summary>
        protected virtual void OnInitialized() { }

        /// <summary>
        /// The prompt callback is optional; when given, it receives this module and a progress
        /// message naming it before the parameterless hook runs.
        /// </summary>
        protected virtual void OnInitialized(Action<object, string> prompt_action)
        {
            if (prompt_action != null)
                prompt_action(this, "start initialize task flow:" + this.Name);
            OnInitialized();
        }

        #endregion
    }
}
