/*
 * Runs a pool of background threads in which each thread serves one module callback at a time and
 * owns that module's queue of pending data. Push finds the thread already bound to the module,
 * otherwise rebinds a thread whose module was cleared, and otherwise starts a new thread.
 * IdleThreadProc then pops ready items, honouring delays, and hands each one to the bound module.
 * An idle worker either leaves the list, when more than MinThreadSize workers exist, or unbinds
 * its module so Push can reuse it. Changes to the list and to a thread's binding are made while
 * holding a lock on mThreadList. A small pool of reusable, interruptible sleep events sits
 * alongside.
 */
using Zenteto.CommonModelLibrary.Utils;
using Zenteto.Logging;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace Zenteto.CommonModelLibrary.Threading.Pools
{
    /// <summary>
    /// 池化线程管理器
    /// </summary>
    public class SingletonThreadPoolsManager<TData> : SingletonUtils<SingletonThreadPoolsManager<TData>>
    {
        /// <summary>
        /// Pairs one worker thread with the module it currently serves and that module's queue of
        /// pending data; a null Module marks the worker as unbound and free for Push to hand to
        /// another module.
        /// </summary>
        private class ThreadInfo
        {
            public IModuleCallback Module { get; set; }
            public readonly Thread ThreadProc;
            /// <summary>
            /// Push fills this queue and only this worker's IdleThreadProc pops from it, so items
            /// for one module are processed one at a time on one thread.
            /// </summary>
            public readonly Queue.QueueManager<TData> CacheList;

            public ThreadInfo(IModuleCallback module, Thread t)
            {
                this.Module = module;
                this.ThreadProc = t;

                this.CacheList = new Queue.QueueManager<TData>();
            }

            /// <summary>
            /// Blocks the worker on its own queue for up to the given number of milliseconds;
            /// IdleThreadProc calls it when nothing is ready to run.
            /// </summary>
            public void Wait(int time)
            {
                CacheList.Wait(time);
            }

            /// <summary>
            /// Equality goes by bound module, and a bare module object also compares equal to the
            /// ThreadInfo serving it; list searches and Find rely on this.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (obj == null) return false;
                if (obj is ThreadInfo)
                    return this.Module.Equals((obj as ThreadInfo).Module);
                return this.Module.Equals(obj);
            }
            public override int GetHashCode()
            {
                return base.GetHashCode();
            }
        }

        /// <summary>
        /// Implemented by users of the pool; doMessageProcesser runs on the worker bound to the
        /// module and receives that worker's thread and one popped item.
        /// </summary>
        public interface IModuleCallback
        {
            void doMessageProcesser(Thread thread, TData data);
        }

        /// <summary>
        /// Worker records, newest first; the list object is also the lock that guards list changes
        /// and module rebinding.
        /// </summary>
        private readonly LinkedList<ThreadInfo> mThreadList;
        /// <summary>
        /// Volatile so worker loops see the flag set by Dispose without taking the lock.
        /// </summary>
        private volatile bool mIsDestoryed;
        private int mMinThreadSize;
        private int mMaxThreadSize;
        /// <summary>
        /// Seconds an empty worker may stay idle before it is retired or unbound; IdleThreadProc
        /// converts it to ticks as seconds × 10,000,000.
        /// </summary>
        private long mIdleTimeoutSecond;
        private readonly ILogger sLog;

        public int MinThreadSize
        {
            get
            {
                return mMinThreadSize;
            }
            set
            {
                // Clamped to at least 1, so zero or negative input becomes 1; the other two limits
                // clamp the same way.
                mMinThreadSize = Math.Max(1, value);
            }
        }

        public int MaxThreadSize
        {
            get
            {
                return mMaxThreadSize;
            }
            set
            {
                mMaxThreadSize = Math.Max(1, value);
            }
        }

        /// <summary>
        /// 线程空闲多长时间，则回收，时间单位为秒，用于回收多线程用
        /// </summary>
        public long IdleTimeOutSecond
        {
            get
            {
                return this.mIdleTimeoutSecond;
            }
            set
            {
                this.mIdleTimeoutSecond = Math.Max(1, value);
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        protected SingletonThreadPoolsManager()
        {
            sLog = LoggerFactory.GetLogger(this.GetType());
            this.mThreadList = new LinkedList<ThreadInfo>();
            // Defaults are a 5 s idle timeout and 2 to 5 threads, set through the clamping
            // properties.
            this.mIdleTimeoutSecond = 5;
            this.MinThreadSize = 2;
            this.MaxThreadSize = 5;
            mIsDestoryed = false;
        }

        /// <summary>
        /// 结束
        /// </summary>
        public void Dispose()
        {
            // The flag is raised first so workers leave their loops on their next check; the
            // queues are then disposed from a snapshot taken under the lock, after the lock has
            // been released.
            mIsDestoryed = true;

            Monitor.Enter(this.mThreadList);
            var items = new LinkedList<ThreadInfo>(this.mThreadList);
            Monitor.Exit(this.mThreadList);
            foreach (var item in items)
            {
                item.CacheList.Dispose();
            }
        }

        /// <summary>
        /// 是否释放
        /// </summary>
        /// <returns></returns>
        public bool IsCanceled()
        {
            return mIsDestoryed;
        }

        /// <summary>
        /// 判断数据是否存在
        /// </summary>
        /// <param name="match"></param>
        /// <returns></returns>
        public bool Contain(Func<IModuleCallback, TData, bool> match)
        {
            // Returns true as soon as any worker's queue holds an item for which match(module,
            // item) is true; a null predicate gives false.
            if (match == null)
            {
                return false;
            }
            Monitor.Enter(this.mThreadList);
            try
            {
                for (var p = this.mThreadList.First; p != null; p = p.Next)
                {
                    var info = p.Value;
                    if (info.CacheList.Contain((m) => match(info.Module, m)))
                    {
                        return true;
                    }
                }
                return false;
            }
            finally
            {
                Monitor.Exit(this.mThreadList);
            }
        }

        /// <summary>
        /// Looks only in the queue of the worker bound to module and returns that queue's answer
        /// for msg; false when module is null or no worker serves it.
        /// </summary>
        public bool ContainMessage(IModuleCallback module, Object msg)
        {
            if (module == null)
            {
                return false;
            }
            Monitor.Enter(this.mThreadList);
            try
            {
                for (var p = this.mThreadList.First; p != null; p = p.Next)
                {
                    if (p.Value.Module != null && module.Equals(p.Value.Module))
                    {
                        return p.Value.CacheList.Contain(msg);
                    }
                }
                return false;
            }
            finally
            {
                Monitor.Exit(this.mThreadList);
            }
        }
        /// <summary>
        /// Removes msg from the queue of the worker bound to module and stops there, because Push
        /// binds a module to at most one worker.
        /// </summary>
        public void RemoveMessage(IModuleCallback module, Object msg)
        {
            if (module == null)
            {
                return;
            }
            Monitor.Enter(this.mThreadList);
            try
            {
                for (var p = this.mThreadList.First; p != null; p = p.Next)
                {
                    if (p.Value.Module != null && module.Equals(p.Value.Module))
                    {
                        p.Value.CacheList.Remove(msg);
                        return;
                    }
                }
            }
            finally
            {
                Monitor.Exit(this.mThreadList);
            }
        }

        /// <summary>
        /// Empties the module's queue but keeps the binding; the worker unbinds or retires later
        /// through the idle timeout.
        /// </summary>
        public void RemoveModule(IModuleCallback module)
        {
            if (module == null)
            {
                return;
            }
            Monitor.Enter(this.mThreadList);
            try
            {
                for (var p = this.mThreadList.First; p != null; p = p.Next)
                {
                    if (p.Value.Module != null && module.Equals(p.Value.Module))
                    {
                        p.Value.CacheList.Clear();
                        return;
                    }
                }
            }
            finally
            {
                Monitor.Exit(this.mThreadList);
            }
        }

        /// <summary>
        /// 移除数据
        /// </summary>
        public void Remove(Func<IModuleCallback, TData, bool> match)
        {
            if (match == null)
            {
                return;
            }
            Monitor.Enter(this.mThreadList);
            try
            {
                for (var p = this.mThreadList.First; p != null; p = p.Next)
                {
                    var info = p.Value;
                    // The predicate is first probed with default(TData). If it accepts the module
                    // with that value, the whole queue is cleared; otherwise only the items it
                    // accepts are removed. Example: a predicate that tests only the module and
                    // ignores the data clears that module's queue outright.
                    if (match(info.Module, default(TData)))
                    {
                        p.Value.CacheList.Clear();
                    }
                    else
                    {
                        info.CacheList.Remove((m) => match(info.Module, m));
                    }
                }
            }
            finally
            {
                Monitor.Exit(this.mThreadList);
            }
        }

        /// <summary>
        /// 添加数据
        /// </summary>
        public void Push(IModuleCallback module, TData data, int delay = 0, bool clearold = false)
        {
            // Pushes after Dispose, and pushes with a null module or null data, are ignored
            // without any error.
            if (mIsDestoryed || module == null || data == null)
            {
                return;
            }
            Monitor.Enter(this.mThreadList);
            try
            {
                // Scans every worker: one already bound to module wins immediately, otherwise the
                // last unbound worker seen is kept for reuse.
                ThreadInfo emptyModuleInfo = null;
                var p = this.mThreadList.First;
                while (p != null)
                {
                    if (p.Value.Module == null)
                    {
                        emptyModuleInfo = p.Value;
                    }
                    else if (module.Equals(p.Value.Module))
                    {
                        if (clearold)
                        {// 清除掉之前的数据
                            p.Value.CacheList.Clear();
                        }
                        p.Value.CacheList.Push(data, delay);
                        return;
                    }
                    p = p.Next;
                }
                if (emptyModuleInfo != null)
                {
                    // The worker reads Module under this same lock before each call, so after
                    // rebinding its next item goes to the new module; the queue is cleared first
                    // so the previous module's leftover items are not delivered to the new one.
                    emptyModuleInfo.Module = module;
                    emptyModuleInfo.CacheList.Clear();
                    emptyModuleInfo.CacheList.Push(data, delay);
                    return;
                }
                // 上面没检索到，则需要创建
                var thread = new Thread(IdleThreadProc);
                thread.IsBackground = true;
                var element = new ThreadInfo(module, thread);
                element.CacheList.Push(data, delay);
                mThreadList.AddFirst(element);
                thread.Start(element);
            }
            finally
            {
                Monitor.Exit(this.mThreadList);
            }
        }

        /// <summary>
        /// Worker loop for one ThreadInfo. It looks up its own list node once, then repeatedly pops
        /// the next ready item and passes it to the current module. When nothing is ready, it waits
        /// and then checks whether it has been idle long enough to retire or unbind.
        /// </summary>
        private void IdleThreadProc(Object stateInfo)
        {
            int ret = 0;
            int timeoutCount = 0;
            ThreadInfo element = (ThreadInfo)stateInfo;
            Monitor.Enter(this.mThreadList);
            LinkedListNode<ThreadInfo> p = this.mThreadList.Find(element);
            Monitor.Exit(this.mThreadList);

            long lastExecutTime = DateTime.UtcNow.Ticks;

            Stopwatch sw = new Stopwatch();

            try
            {
                while (!IsCanceled())
                {
                    TData item = default(TData);
                    // The code treats 0 as an item returned in item, a negative value as an empty
                    // queue, and a positive value as the milliseconds until the earliest delayed
                    // item is due.
                    ret = element.CacheList.PopupWithDelayTime(out item);

                    if (ret == 0)
                    {// 有数据
                        lastExecutTime = DateTime.UtcNow.Ticks;
                        sw.Restart();
                        // 得到处理相关的处理对象
                        try
                        {
                            Monitor.Enter(this.mThreadList);
                            // Module is read under the lock because Push may rebind it and the
                            // idle path may set it to null; with null, the item is dropped.
                            var module = element.Module;
                            Monitor.Exit(this.mThreadList);
                            if (module != null)
                            {
                                module.doMessageProcesser(element.ThreadProc, item);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Exceptions from the callback are logged and swallowed so one failing
                            // item does not end the worker.
                            sLog.Warn(string.Format("IdleThreadProc({0:X8}) Do User Proc Exception: {1}", element.GetHashCode(), ex.ToString()));
                        }
                        timeoutCount = 0;
                        // Reset again after the callback, so idle time is measured from the end of
                        // processing rather than its start.
                        lastExecutTime = DateTime.UtcNow.Ticks;
                        sw.Stop();
                    }
                    else
                    {
                        try
                        {
                            if (ret < 0)
                            {
                                timeoutCount++;
                                element.Wait(2000);// 无数据时等待2秒后再尝试
                            }
                            else if (ret > 0)
                            {
                                element.Wait(ret);// 等待到延时数据可处理
                            }
                        }
                        catch (Exception ex)
                        {
                            sLog.Warn(string.Format("IdleThreadProc({0:X8}) Wait for delay:" + ret + " Exception: {1}", element.GetHashCode(), ex.ToString()));
                        }
                        // 没数据或超时
                        Monitor.Enter(this.mThreadList);
                        // The idle test and the removal happen under the lock so they cannot
                        // interleave with Push rebinding this worker. Example: with a 5 s timeout
                        // the limit is 50,000,000 ticks; an empty worker whose last item finished
                        // 6 s ago is removed when more than MinThreadSize workers exist, and is
                        // otherwise unbound.
                        if (element.CacheList.Count == 0)
                        {// 当缓存没有可处理的对象时，才需要判断是否要清理回收
                            if (DateTime.UtcNow.Ticks - lastExecutTime >= mIdleTimeoutSecond * 1000 * 10000)
                            {// 超过空闲超时时间无数据到达，则关闭线程
                                if (mThreadList.Count > MinThreadSize)
                                {// 只有在现有的线程数大于最小线程数时，才可以清除回收线程资源
                                    mThreadList.Remove(p);
                                    p = null;
                                }
                                else
                                {
                                    // Unbinding keeps the thread running but lets Push hand it to
                                    // any module.
                                    element.Module = null;
                                }
                            }
                        }
                        Monitor.Exit(this.mThreadList);
                        // A null node means this worker removed itself, so the loop ends and the
                        // final block does not remove the node a second time.
                        if (p == null)
                        {// 线程已经被移除，需要退出
                            sLog.Info(string.Format("IdleThreadProc(222) thread count:{0} > min {1}, and reduce this thread:0x{2:X8}...", mThreadList.Count, MinThreadSize, element.ThreadProc.GetHashCode()));
                            break;
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                sLog.Warn($"IdleThreadProc(333) id:0x{element.GetHashCode().ToString("X8")}<<<<Exception:{ex}");
            }
            // Runs after the loop ends by cancellation, by retirement or through an exception
            // caught above: the queue is disposed and the node is removed if it is still listed,
            // and failures here are ignored.
            Monitor.Enter(this.mThreadList);
            try
            {
                element.CacheList.Dispose();
                if (p != null) mThreadList.Remove(p);
            }
            catch(Exception)
            {
            }
            finally
            {
                Monitor.Exit(this.mThreadList);
            }
        }
    }

    /// <summary>
    /// 可中断的线程休眠事件，基于 ManualResetEvent 实现
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public sealed class ThreadSleepEvent
    {
        private readonly ManualResetEvent mSemaphore;

        /// <summary>
        /// 构造函数。
        /// </summary>
        public ThreadSleepEvent()
        {
            // The event is created in the signalled state; Sleep resets it before each wait.
            this.mSemaphore = new ManualResetEvent(true);
        }

        /// <summary>
        /// 进入无限阻塞状态，此时如果不Release则会一直占用;
        /// </summary>
        /// <returns></returns>
        public bool Sleep()
        {
            return Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// 进入阻塞状态直到超时或信号被触发，如果 Timeout 为负参数，则进入无限阻塞状态
        /// </summary>
        /// <param name="millisecondtimeout">等待时间</param>
        /// <returns></returns>
        public bool Sleep(int millisecondtimeout)
        {
            // A zero timeout returns false at once and leaves the event untouched. Otherwise the
            // event is reset first, so a Cancel issued before Sleep is discarded and only a Set
            // during the wait ends it early. The result is true when signalled and false on
            // timeout.
            if (millisecondtimeout == 0) return false;
            mSemaphore.Reset();
            return this.mSemaphore.WaitOne(millisecondtimeout);
        }

        /// <summary>
        /// 发出信号，中断阻塞的线程的等待
        /// </summary>
        public void Cancel()
        {
            // Sets the event, releasing a current Sleep; it stays set until the next Sleep resets
            // it. Interrupt does exactly the same.
            this.mSemaphore.Set();
        }

        /// <summary>
        /// 发出信号，中断阻塞的线程的等待
        /// </summary>
        public void Interrupt()
        {
            this.mSemaphore.Set();
        }
    }

    /// <summary>
    /// 缓存信号事件管理
    /// </summary>
    public sealed class SleepPoolsManager : SingletonUtils<SleepPoolsManager>, IDisposable
    {
        /// <summary>
        /// Pooled events; the queue object is also used as a Monitor lock so that the duplicate
        /// check and the enqueue in Enqueue happen as one step.
        /// </summary>
        private readonly System.Collections.Concurrent.ConcurrentQueue<ThreadSleepEvent> mCacheList;
        private bool mIsDisposed;

        private SleepPoolsManager()
        {
            mIsDisposed = false;
            this.mCacheList = new System.Collections.Concurrent.ConcurrentQueue<ThreadSleepEvent>();
        }

        public void Dispose()
        {
            // Marks the pool disposed so later Enqueue calls are ignored, then empties the pool
            // and signals each event taken out.
            mIsDisposed = true;
            ThreadSleepEvent obj = null;
            Monitor.Enter(this.mCacheList);
            while (this.mCacheList.TryDequeue(out obj))
            {
                obj.Cancel();
            }
            Monitor.Exit(this.mCacheList);
        }

        /// <summary>
        /// 取出一个可用的 ThreadSleepEvent 对象
        /// </summary>
        /// <returns></returns>
        public ThreadSleepEvent Dequeue()
        {
            // Hands out a pooled event when one exists, otherwise a new one; callers return it
            // through Enqueue.
            ThreadSleepEvent item = null;
            Monitor.Enter(this.mCacheList);
            try
            {
                // 从缓存取数据
                if (this.mCacheList.TryDequeue(out item))
                {
                    return item;
                }

                // 创建一个新的ThreadSleepEvent对象
                return new ThreadSleepEvent();
            }
            finally
            {
                Monitor.Exit(this.mCacheList);
            }
        }

        /// <summary>
        /// 将当前的ThreadSleepEvent对象重新存储到池中，以便后续重复使用
        /// </summary>
        /// <param name="obj"></param>
        public void Enqueue(ref ThreadSleepEvent obj)
        {
            // A null event, or any return after Dispose, is ignored.
            if (obj == null || mIsDisposed)
            {
                return;
            }
            Monitor.Enter(this.mCacheList);
            try
            {
                // 检查是否已经存在
                foreach (ThreadSleepEvent item in this.mCacheList.ToArray())
                {
                    // ThreadSleepEvent does not override Equals, so this is reference equality and
                    // the same instance is never queued twice.
                    if (item.Equals(obj))
                    {
                        return;
                    }
                }
                // 不存在，则将其加入到缓存队列
                this.mCacheList.Enqueue(obj);
            }
            finally
            {
                Monitor.Exit(this.mCacheList);
            }
        }
    }
}
