/*
 * Runs a pool of background worker threads that each serve the message queue of one module object
 * at a time, handing every message to the processing delegate given to the constructor. AddMessage
 * routes a message to the entry whose module is equal to it. If there is none, it reuses an entry
 * whose module has been cleared, or else it starts a new thread. Each worker loops in
 * IdleThreadProc, popping ready messages, waiting on its queue between them, and either retiring
 * itself or releasing its module once it has stayed idle long enough. The linked list of entries
 * is the shared state, and every read or change of it, and of an entry's module, happens under a
 * monitor on that list. Dispose and Join end the workers by disposing their queues, which their
 * loops check.
 */
using Zenteto.CommonModelLibrary.Threading.Queue;
using Zenteto.Logging;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace Zenteto.CommonModelLibrary.Threading.Pools
{
    /// <summary>
    /// 带有模块的线程池。
    /// 最简约单线程模型:
    /// 1. 发送端只要管理自己的消息，对自己消息队列做操作。
    /// 2. 响应端每个模块单个线程做一件事情，不允许多线程响应同一个模块消息
    /// 最简约多线程队列,对固定的几个线程消息进行多线程响应
    /// 1. 发送端只管理自己消息队列，但可多个不同线程对自己队列进行管理。
    /// 2. 响应端只管理自己模块消息队列，可同时有多个线程管理同一个模块的消息队列。
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class GeneralModuleThreadPools<T> : IDisposable
    {
        /// <summary>
        /// 线程信息。
        /// </summary>
        protected class ThreadInfo
        {
            /// <summary>
            /// 线程对应的模块。
            /// 一个模块的消息按发送端的先后顺序进行处理。
            /// </summary>
            public object Module { get; set; }
            /// <summary>
            /// 线程对象。
            /// </summary>
            public readonly Thread ThreadProc;
            /// <summary>
            /// 线程的消息队列。
            /// </summary>
            public readonly QueueManager<T> CacheList;

            /// <summary>
            /// 构造函数。
            /// </summary>
            /// <param name="module">对应的模块。</param>
            /// <param name="t">线程对象。</param>
            public ThreadInfo(object module, Thread t)
            {
                // Module may later be set to null by the worker itself, which marks the entry as
                // free for AddMessage to reuse for another module.
                Module = module;
                ThreadProc = t;
                CacheList = new QueueManager<T>();
            }

            /// <summary>
            /// 等待信号灯。
            /// </summary>
            /// <param name="time">超时时间(毫秒).</param>
            public void Wait(int time)
            {
                // Blocks the worker on its own queue for at most the given milliseconds, so pushes
                // to this queue or its disposal can presumably end the wait early.
                CacheList.Wait(time);
            }

            /// <summary>
            /// 判断消息相等
            /// </summary>
            /// <param name="obj"></param>
            /// <returns></returns>
            public override bool Equals(object obj)
            {
                // Equality goes by module, and a ThreadInfo also compares equal to a bare module
                // object. LinkedList.Find in IdleThreadProc relies on this to locate the worker's
                // own node.
                if (obj == null)
                {
                    return false;
                }
                if (obj is ThreadInfo)
                {
                    return Module.Equals((obj as ThreadInfo).Module);
                }
                else
                {
                    return Module.Equals(obj);
                }
            }
            /// <summary>
            /// 获取哈希码。
            /// </summary>
            /// <returns></returns>
            public override int GetHashCode()
            {
                // The hash code stays per instance rather than per module; log lines print it as
                // an identifier for the worker.
                return base.GetHashCode();
            }
        }
        /// <summary>
        /// 线程列表。
        /// </summary>
        private readonly LinkedList<ThreadInfo> mThreadList;
        /// <summary>
        /// 线程池是否已销毁。
        /// </summary>
        private volatile bool mIsDestoryed;



        /// <summary>
        /// 线程最小数目。
        /// </summary>
        private int mMinThreadSize;
        /// <summary>
        /// 模块最小数目。
        /// </summary>
        public int MinThreadSize
        {
            get
            {
                return mMinThreadSize;
            }
            set
            {
                // Clamped to at least 1, so 0 or a negative value becomes 1; IdleThreadProc
                // compares the list count against this value to decide whether an idle worker may
                // exit.
                mMinThreadSize = Math.Max(1, value);
            }
        }

        /// <summary>
        /// 线程最多数目。
        /// </summary>
        private int mMaxThreadSize;
        /// <summary>
        /// 模块最大数目。
        /// </summary>
        public int MaxThreadSize
        {
            get
            {
                return mMaxThreadSize;
            }
            set
            {
                // Clamped to at least 1, in the same way as MinThreadSize.
                mMaxThreadSize = Math.Max(1, value);
            }
        }

        /// <summary>
        /// 线程空闲超时秒数。
        /// </summary>
        private long mIdleTimeoutSecond;
        /// <summary>
        /// 每个线程最短有效时间。
        /// </summary>
        public long IdleTimeOutSecond
        {
            get
            {
                return mIdleTimeoutSecond;
            }
            set
            {
                // Clamped to at least 1 second; IdleThreadProc converts it to ticks, so the
                // default of 2 gives 20,000,000 ticks of allowed emptiness.
                mIdleTimeoutSecond = Math.Max(1, value);
            }
        }
        /// <summary>
        /// 线程实际执行处理代理。
        /// </summary>
        private readonly Action<Thread, object, T> doMessageProcesser;

        /// <summary>
        /// 日志对象。
        /// </summary>
        private readonly ILogger sLog;


        /// <summary>
        /// 构造函数。
        /// </summary>
        /// <param name="doProcesser">线程最后处理传递过来的数据，执行对应的行为。</param>
        public GeneralModuleThreadPools(Action<Thread, object, T> doProcesser)
        {
            if (doProcesser == null)
            {
                // A processing delegate is required because every popped message is handed to it.
                throw new ArgumentNullException("invalid process handler...");
            }
            this.doMessageProcesser = doProcesser;
            this.sLog = LoggerFactory.GetLogger(this.GetType());
            mThreadList = new LinkedList<ThreadInfo>();
            // Assigned to the field directly, bypassing the clamping setter, which is harmless for
            // the constant 2.
            mIdleTimeoutSecond = 2;
            this.MinThreadSize = 2;
            this.MaxThreadSize = 5;
            mIsDestoryed = false;
        }

        /// <summary>
        /// 销毁资源。
        /// </summary>
        public void Dispose()
        {
            // The flag is raised first so that running worker loops stop at their next check and
            // AddMessage rejects new messages.
            this.mIsDestoryed = true;
            {
                Monitor.Enter(mThreadList);
                // A snapshot is taken so that the queues can be disposed outside the lock. Workers
                // take that same lock while they clean up and remove their own nodes.
                var tempList = new LinkedList<ThreadInfo>(mThreadList);
                Monitor.Exit(mThreadList);

                for (var curr = tempList.First; curr != null; curr = curr.Next)
                {
                    // Disposing a queue is what makes IsDispose true in the worker loop, so each
                    // worker exits and removes its own node.
                    curr.Value.CacheList.Dispose();
                }
            }
        }

        /// <summary>
        /// 判断线程池是否已取消。
        /// </summary>
        /// <returns>是，返回true；否，返回false。</returns>
        public bool IsCanceled()
        {
            return this.mIsDestoryed;
        }

        /// <summary>
        /// 等待所有线程处理完缓存中的数据，并执行退出。
        /// </summary>
        public virtual void Join()
        {
            {
                Monitor.Enter(mThreadList);
                // The same snapshot approach as Dispose is used, and it matters more here: Join
                // blocks on each thread, and a worker's final cleanup needs the list lock, so
                // holding it here would deadlock.
                var tempList = new LinkedList<ThreadInfo>(mThreadList);
                Monitor.Exit(mThreadList);

                foreach (var info in tempList)
                {
                    try
                    {
                        // The queue is disposed before joining, because a worker only leaves its
                        // loop once its queue reports disposed or the pool is cancelled.
                        info.CacheList.Dispose();
                        info.ThreadProc.Join();

                    }
                    catch (Exception e)
                    {
                        // A failure on one entry is logged and the loop continues, so the
                        // remaining threads are still joined.
                        sLog.Info(string.Format("join(2), ThreadTask Exception:{0}...", e));
                    }
                }
            }
        }
        /// <summary>
        /// 判断是否包含某个消息。
        /// </summary>
        /// <param name="match">匹配消息处理代理。</param>
        /// <returns>是，返回true；否，返回false。</returns>
        public bool Contain(Func<object, T, bool> match)
        {
            if (match == null)
            {
                return false;
            }
            {
                Monitor.Enter(mThreadList);
                try
                {
                    // The caller's predicate receives each entry's module together with each
                    // queued message. The result is true as soon as any queue holds a match, and
                    // an empty pool gives false.
                    for (var curr = mThreadList.First; curr != null; curr = curr.Next)
                    {
                        ThreadInfo info = curr.Value;
                        if (info.CacheList.Contain((m) => { return match(info.Module, m); }))
                        {
                            return true;
                        }
                    }
                }
                finally
                {
                    Monitor.Exit(mThreadList);
                }
            }
            return false;
        }
        /// <summary>
        /// 根据消息进行精确查找
        /// </summary>
        /// <param name="module"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public bool ContainMessage(object module, object msg)
        {
            if (module == null)
            {
                return false;
            }

            {
                Monitor.Enter(mThreadList);
                try
                {
                    // Only the first entry with an equal module is checked; AddMessage normally
                    // keeps at most one entry per module. Free entries with a null module are
                    // skipped.
                    for (var curr = mThreadList.First; curr != null; curr = curr.Next)
                    {
                        if (curr.Value.Module != null && module.Equals(curr.Value.Module))
                        {
                            return curr.Value.CacheList.Contain(msg);
                        }
                    }
                }
                finally
                {
                    Monitor.Exit(mThreadList);
                }
            }
            return false;
        }
        /// <summary>
        /// 根据消息进行精确移除
        /// </summary>
        /// <param name="module"></param>
        /// <param name="msg"></param>
        public void RemoveMessage(object module, object msg)
        {
            if (module == null)
            {
                return;
            }

            {
                Monitor.Enter(mThreadList);
                try
                {
                    for (var curr = mThreadList.First; curr != null; curr = curr.Next)
                    {
                        if (curr.Value.Module != null && module.Equals(curr.Value.Module))
                        {
                            // Only queued messages are affected; a message already popped and
                            // being processed by the worker is not.
                            curr.Value.CacheList.Remove(msg);
                            return;
                        }
                    }
                }
                finally
                {
                    Monitor.Exit(mThreadList);
                }
            }
        }
        /// <summary>
        /// 根据模块级全部移除(只移除回收管理器中的内容，不包含正在处理中的内容，也不包含已经传递到对应模块中的消息。)
        /// </summary>
        /// <param name="module"></param>
        public void RemoveModule(object module)
        {
            if (module == null)
            {
                return;
            }

            {
                Monitor.Enter(mThreadList);
                try
                {
                    for (var curr = mThreadList.First; curr != null; curr = curr.Next)
                    {
                        if (curr.Value.Module != null && module.Equals(curr.Value.Module))
                        {
                            // Only the queue is emptied. The entry keeps its module and thread,
                            // and it is released later by the idle timeout.
                            curr.Value.CacheList.Clear();
                            return;
                        }
                    }
                }
                finally
                {
                    Monitor.Exit(mThreadList);
                }
            }
        }
        /// <summary>
        /// 根据要求移除当前回收管理器中的数据
        /// </summary>
        /// <param name="match"></param>
        public void Remove(Func<object, T, bool> match)
        {
            if (match == null)
            {
                return;
            }
            {
                Monitor.Enter(mThreadList);
                try
                {
                    for (var curr = mThreadList.First; curr != null; curr = curr.Next)
                    {
                        ThreadInfo info = curr.Value;
                        // Calling the predicate with default(T) lets it claim a whole module. If
                        // it returns true for that probe, the entire queue is cleared; otherwise
                        // each queued message is tested one by one. For example, a predicate that
                        // ignores the message and checks only the module clears that module's
                        // whole queue.
                        if (match(info.Module, default(T)))
                        {
                            curr.Value.CacheList.Clear();
                        }
                        else
                        {
                            info.CacheList.Remove((m) => { return match(info.Module, m); });
                        }
                    }
                }
                finally
                {
                    Monitor.Exit(mThreadList);
                }
            }
        }

        /// <summary>
        /// 向回收池添加任务。
        /// Note: 需要添加的任务类型需要继继承不同模块加对应消息类。
        /// 若没有回收任务线程，创建新的一个线程进行管理。
        /// 若不同线程监听同一个模块的不同类型的消息，当前数据类T需要有指标比较来判断属于同一个模块。
        /// </summary>
        /// <param name="module">模块对象。</param>
        /// <param name="data">要添加的任务。</param>
        /// <param name="delay">延时时间。</param>
        /// <param name="clearold">添加信息前清除已存在的所有消息。</param>
        public void AddMessage(object module, T data, int delay = 0, bool clearold = false)
        {
            // Nothing is queued after Dispose. The null check on data only has an effect when T is
            // a reference type.
            if (mIsDestoryed || module == null || data == null)
            {
                return;
            }
            {
                Monitor.Enter(mThreadList);
                try
                {
                    ThreadInfo emptyModuleInfo = null;
                    // One pass does two jobs: it looks for the module's existing entry and
                    // remembers a free entry. If there are several free entries, the last one
                    // visited is kept.
                    for (var curr = mThreadList.First; curr != null; curr = curr.Next)
                    {
                        //保留一个空闲的模块级线程
                        if (curr.Value.Module == null)
                        {
                            emptyModuleInfo = curr.Value;
                        }
                        else if (module.Equals(curr.Value.Module))
                        {
                            //清除该对象上的问题
                            if (clearold)
                            {
                                // With clearold, pending messages for this module are dropped
                                // before the new one is pushed, so only the latest message is left
                                // waiting.
                                curr.Value.CacheList.Clear();
                            }
                            curr.Value.CacheList.Push(data, delay);
                            return;
                        }

                    }
                    if (emptyModuleInfo != null)
                    {
                        emptyModuleInfo.Module = module;
                        // A reused entry may still hold messages from its previous module, so they
                        // are cleared before it takes on the new module.
                        emptyModuleInfo.CacheList.Clear();
                        emptyModuleInfo.CacheList.Push(data, delay);
                        return;
                    }

                    var t = new Thread(new ParameterizedThreadStart(IdleThreadProc));
                    // Background threads do not keep the process alive if Dispose or Join is never
                    // called.
                    t.IsBackground = true;
                    var info = new ThreadInfo(module, t);

                    info.CacheList.Push(data, delay);
                    // The entry is added and started while the lock is still held, so the new
                    // worker's own lookup in IdleThreadProc cannot run until this call has
                    // returned.
                    mThreadList.AddFirst(info);
                    t.Start(info);
                }
                finally
                {
                    Monitor.Exit(mThreadList);
                }
            }
        }
        /// <summary>
        /// 为模块空闲连接的大小等待超时
        /// 此线程不处理正常的发送端，只对返回事件流程进行处理
        /// </summary>
        /// <param name="stateInfo">线程信息块.</param>
        private void IdleThreadProc(Object stateInfo)
        {
            int timeoutCount = 0;
            //----------------------------
            //查找线程的信息
            var info = (ThreadInfo)stateInfo;
            {
                Monitor.Enter(mThreadList);
            }
            // The node is looked up once so that the worker can later remove itself by node; it is
            // reset to null once that removal has happened.
            var infoNode = mThreadList.Find(info);
            {
                Monitor.Exit(mThreadList);
            }
            //-----------------------------
            var begin = DateTime.UtcNow.Ticks;
            var sw = new Stopwatch();
            try
            {
                // The loop ends when the pool is cancelled, when this queue is disposed by Dispose
                // or Join, or when the idle logic below retires the worker.
                while (IsCanceled() == false && info.CacheList.IsDispose() == false)//Join释放队列后退出
                {
                    var timeDelta = 0;
                    T msg = default(T);
                    {
                        timeDelta = info.CacheList.PopupWithDelayTime(out msg);
                        // As the branches here treat it, a return of 0 means a message was popped
                        // and must be processed now. A positive value is the number of
                        // milliseconds until the next delayed message is due, and a negative value
                        // means nothing is queued.
                        if (timeDelta == 0)
                        {
                            // Resetting begin restarts the idle clock, so the idle timeout counts
                            // from the last processed message and not from when the thread
                            // started.
                            begin = DateTime.UtcNow.Ticks;
                            sw.Restart();
                            #region 对应处理逻辑
                            try
                            {
                                {
                                    Monitor.Enter(mThreadList);
                                }
                                // The module is read under the lock because AddMessage may assign
                                // it and the idle logic may clear it concurrently. If it has
                                // already been cleared, the popped message is not processed.
                                object module = info.Module;
                                {
                                    Monitor.Exit(mThreadList);
                                }
                                if (module != null)
                                {
                                    doMessageProcesser(info.ThreadProc, module, msg);//传递到对应的模块处理
                                }
                            }
                            catch (Exception ex)
                            {
                                // An exception from the user delegate is logged and does not end
                                // the worker, so later messages for the module are still
                                // processed.
                                sLog.Warn(string.Format("IdleThreadProc({0:X8}) Do User Proc Exception: {1}", info.GetHashCode(), ex.ToString()));
                            }
                            timeoutCount = 0;
                            begin = DateTime.UtcNow.Ticks;
                            sw.Stop();
                            #endregion
                        }
                        else
                        {
                            try
                            {
                                if (timeDelta <= 0)
                                {
                                    ++timeoutCount;
                                    // With nothing queued, the worker waits up to 2 seconds per
                                    // pass, so the idle check below runs about every 2 seconds
                                    // even without any signal.
                                    info.Wait(2000);
                                }
                                else if (timeDelta > 0)
                                {
                                    // For a delayed message the worker waits exactly until it is
                                    // due. For example, if the message is due in 300 ms, the
                                    // worker waits 300 and then loops back to pop it.
                                    info.Wait(timeDelta);
                                }
                            }
                            catch (Exception ex)
                            {
                                sLog.Warn(string.Format("IdleThreadProc({0:X8}) Wait for delay:" + timeDelta + " Exception: {1}", info.GetHashCode(), ex.ToString()));
                            }
                            {
                                Monitor.Enter(mThreadList);
                            }
                            if (info.CacheList.Count == 0)
                            {
                                // The worker is only retired after its queue has been empty for
                                // the whole idle timeout. With the defaults, that means 2 seconds
                                // since the last processed message or since the worker started.
                                if (DateTime.UtcNow.Ticks - begin >= this.mIdleTimeoutSecond * TimeSpan.TicksPerSecond)
                                {
                                    // Workers beyond the minimum leave the pool. For example, with
                                    // MinThreadSize 2 and three entries, the first worker to idle
                                    // out removes itself. The two that remain only drop their
                                    // module and stay alive as free entries.
                                    if (mThreadList.Count > this.MinThreadSize)
                                    {
                                        mThreadList.Remove(infoNode);
                                        infoNode = null;
                                    }
                                    else
                                    {
                                        // Clearing the module keeps the thread parked for
                                        // AddMessage to reuse. This happens again on every later
                                        // timed-out pass until a new module is assigned.
                                        info.Module = null;//保留一个可供选择的空闲线程
                                    }
                                }

                            }
                            {
                                Monitor.Exit(mThreadList);
                            }
                            // The node was removed under the lock above, so the loop is left here,
                            // after the lock has been released.
                            if (infoNode == null)
                            {
                                sLog.Info(string.Format("IdleThreadProc(222) thread count:{0} > min {1}, and reduce this thread:0x{2:X8}...", mThreadList.Count, this.MinThreadSize, info.ThreadProc.GetHashCode()));
                                break;//大于最小线程数目 
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // An unexpected exception ends this worker; cleanup still runs below.
                sLog.Warn(string.Format("IdleThreadProc(333) id:0x{0:X8}<<<<Exception:{1}", info.GetHashCode(), e));
            }
            sLog.Warnf("<<<<<<<<<<<<<<<<<<IdleThreadProc()<<<<<<<<<<<<<<<<<<<<<<<");
            {
                Monitor.Enter(mThreadList);
                try
                {
                    // Cleanup runs on every exit path. The queue is disposed, and the node is
                    // removed if the idle logic has not already done so, so a worker that stops
                    // for any reason drops out of the list and AddMessage can no longer route
                    // messages to it.
                    info.CacheList.Dispose();
                    if (infoNode != null)
                    {
                        mThreadList.Remove(infoNode);
                    }
                }
                catch { }
                finally { Monitor.Exit(mThreadList); }
            }
        }
    }
}
