/*
 * Runs queued ThreadTask objects on a growable set of ThreadImpl worker threads. AddTask enqueues
 * a task, skipping duplicates, signals a shared SemaphoreSlim and, depending on thread counts and
 * idle workers, starts another worker. Each worker's IdleThreadProc drains the queue, listing each
 * running task in mTaskDoingList, and otherwise blocks on the semaphore for up to 20 s; surplus
 * workers above MinThreadSize leave after a timed-out wait. Release stops intake, disposes workers
 * and cancels running and queued tasks. Join then waits for the worker threads, which is the order
 * Dispose uses.
 */
using Zenteto.CommonModelLibrary.Base;
using Zenteto.CommonModelLibrary.Threading.Task;
using Zenteto.CommonModelLibrary.Utils;
using Zenteto.Logging;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Zenteto.CommonModelLibrary.Threading.Pools
{
    /// <summary>
    /// 执行任务管理线程，具有任务队列等处理功能
    /// <para>参考 System.Threading.SemaphoreSlim 使用</para>
    /// </summary>
    public sealed class TaskPoolsManager : SingletonUtils<TaskPoolsManager>, IDisposable
    {
        private static readonly ILogger sLog = LoggerFactory.GetLogger("TaskPoolsManager");
        /// <summary>
        /// Pending tasks; workers pop from this queue without taking a lock.
        /// </summary>
        private readonly ConcurrentQueue<ThreadTask> mThreadTaskList;
        /// <summary>
        /// Tasks currently executing, newest first, guarded by locking the list itself; Release and
        /// GetThreadTask read it through snapshots.
        /// </summary>
        private readonly LinkedList<ThreadTask> mTaskDoingList;
        /// <summary>
        /// Worker records, guarded by locking the list; its count drives both AddTask's growth
        /// decision and the workers' idle-exit check.
        /// </summary>
        private readonly LinkedList<ThreadImpl> mThreadList;
        /// <summary>
        /// Used only as a wake-up signal: it starts at 0, is capped at 65535 counts, and gets extra
        /// Release calls during shutdown so workers blocked in Wait return.
        /// </summary>
        private readonly SemaphoreSlim mSemaphoreCounter;
        /// <summary>
        /// Volatile so workers see shutdown without taking a lock.
        /// </summary>
        private volatile bool mIsDestoryed;
        private int mMinThreadSize;
        private int mMaxThreadSize;

        /// <summary>
        /// 最小线程数
        /// </summary>
        public int MinThreadSize
        {
            get
            {
                return mMinThreadSize;
            }
            set
            {
                // Clamped to at least 1; MaxThreadSize clamps the same way.
                mMinThreadSize = Math.Max(1, value);
            }
        }

        /// <summary>
        /// 最大线程数
        /// </summary>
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
        /// 回掉检查函试
        /// </summary>
        public ICheckPermission CheckApi { get; private set; }

        private TaskPoolsManager()
        {
            MinThreadSize = 2;
            MaxThreadSize = 5;

            mIsDestoryed = false;
            mSemaphoreCounter = new SemaphoreSlim(0, ushort.MaxValue);
            mTaskDoingList = new LinkedList<ThreadTask>();
            mThreadTaskList = new ConcurrentQueue<ThreadTask>();
            mThreadList = new LinkedList<ThreadImpl>();
            // The permission checker comes from a shared singleton instance; Release disposes it
            // if it implements IDisposable.
            CheckApi = SingletonUtils<ZentetoTestManagerEx>.Instance();
        }

        /// <summary>
        /// Shuts the pool down in stages, releasing the semaphore after each stage so blocked
        /// workers wake up and see mIsDestoryed. A repeat call only adds one more wake-up.
        /// </summary>
        public void Release()
        {
            sLog.Warn(String.Format("release(0), mIsDestoryed:{0}...", mIsDestoryed));
            if (mIsDestoryed)
            {
                mSemaphoreCounter.Release();
                return;
            }
            mIsDestoryed = true;
            mSemaphoreCounter.Release();

            // 关闭鉴权无处Server
            if (this.CheckApi is IDisposable)
            { ((IDisposable)CheckApi).Dispose(); }

            sLog.Warn(String.Format("release(1), doingsize:{0}, ThreadList:{1}...", mTaskDoingList.Count, mThreadList.Count));
            Monitor.Enter(mThreadList);
            // Workers are disposed from a snapshot, outside the lock; each worker's own loop exit
            // removes it from mThreadList.
            var threads = new LinkedList<ThreadImpl>(mThreadList);
            Monitor.Exit(mThreadList);
            for (var p = threads.First; p != null; p = p.Next)
            {
                sLog.Warnf("release(3-1), start dispose thread:{0}, {1}", p.Value.GetType().FullName, p.Value.ToString());
                p.Value.Dispose();
                mSemaphoreCounter.Release();
            }
            mSemaphoreCounter.Release();

            Monitor.Enter(this.mTaskDoingList);
            // Running tasks are cancelled from a snapshot. A failing Cancel is logged and the loop
            // moves on, and the finally block adds one semaphore release per task.
            var tasks = new LinkedList<ThreadTask>(this.mTaskDoingList);
            Monitor.Exit(this.mTaskDoingList);
            sLog.Warnf("release(4), start release running task.count:{0}", tasks.Count);
            for (var p = tasks.First; p != null; p = p.Next)
            {
                try
                {
                    sLog.Warnf("release(5-1), start release running task:{0}, {1}, {2}", p.Value.GetType().FullName, p.Value.Name, p.Value.ToString());
                    p.Value.Cancel(true);
                }
                catch(Exception ex)
                {
                    sLog.Error(string.Format("release(5), interrupt doing task:{0}", p.Value.Name) + ", exception:", ex);
                }
                finally
                {
                    mSemaphoreCounter.Release();
                }
            }
            mSemaphoreCounter.Release();

            sLog.Warnf("release(6), start release cache task.count:{0}", mThreadTaskList.Count);
            // Enumerating a ConcurrentQueue walks a snapshot; queued tasks are cancelled but not
            // removed from the queue.
            foreach (var item in mThreadTaskList)
            {
                try
                {
                    sLog.Warnf("release(6-1), start release cache task:{0}, {1}, {2}", item.GetType().FullName, item.Name, item.ToString());
                    item.Cancel(true);
                }
                catch(Exception ex)
                {
                    sLog.Error(string.Format("release(6-3), interrupt task:{0}", item.Name) + ", exception:", ex);
                }
            }
            mSemaphoreCounter.Release();
            sLog.Warn(String.Format("release(8), doingsize:{0}, ThreadList:{1}...", mTaskDoingList.Count, mThreadList.Count));
        }

        public void Join()
        {
            // Blocks the caller until each worker not yet disposed has ended its thread, logging
            // and skipping join failures. Dispose calls it after Release so the workers have
            // already been told to stop.
            Monitor.Enter(this.mThreadList);
            var threads = new LinkedList<ThreadImpl>(this.mThreadList);
            Monitor.Exit(this.mThreadList);
            sLog.Warn(String.Format("join(0), start size:{0}, mIsDestoryed:{1}...", this.mThreadList.Count, this.mIsDestoryed));
            for (var p = threads.First; p != null; p = p.Next)
            {
                var th = p.Value;
                if (!th.IsDisposed())
                {
                    sLog.Warn(String.Format("join(1), thread:{0:X8}..threadid:{1:X8}, IsIdle:{2}", th.GetHashCode(), th.ThreadHandle, th.IsIdle()));
                    try
                    {
                        th.ThreadHandle.Join();
                    }
                    catch(Exception ex)
                    {
                        sLog.Warn(String.Format("join(2), ThreadTask Exception:{0}...", ex));
                    }
                }
            }
            sLog.Warn(String.Format("join(3), end...", this.mThreadList.Count));
        }

        public void Dispose()
        {
            Release();
            Join();
        }

        public bool IsCanceled()
        {
            return mIsDestoryed;
        }

        /// <summary>
        /// 添加一个 ThreadTask 到队列中并尝试分配线程去执行
        /// </summary>
        /// <param name="task"></param>
        public void AddTask(ThreadTask task)
        {
            // After shutdown a task is dropped with a warning; only a null task on a live pool
            // throws.
            if (mIsDestoryed)
            {
                sLog.Warn("addTask, destoryed...");
                return;
            }
            if (task == null)
            {
                sLog.Warn("addTask, ThreadTask can't be null...");
                throw new NullReferenceException("addTask, ThreadTask can't be null...");
            }
            sLog.Info(string.Format(
                "addTask(2), minThreadSize: {0}, maxThreadSize:{1}, currentSize:{2}, tasksize:{3}",
                MinThreadSize, MaxThreadSize, mThreadList.Count, mThreadTaskList.Count));
            // The task is queued and the semaphore released before any new thread is created, so a
            // worker already waiting can take the task at once.
            doPushTaskImpl(task);// 1. 添加到队列中
            // 唤醒持触工具线程来处理数据 // 通知线程观察到当前队列中有数据了
            mSemaphoreCounter.Release();

            // 判断是否需要新开线程来执行任务
            bool allowCreateThread = false;// 是否允许
            // 如果当前线程数小于最小线程数，那么必须开执行
            Monitor.Enter(this.mThreadList);
            try
            {
                // Below MinThreadSize a worker is always added. Below MaxThreadSize one is added
                // when fewer than 3 workers are idle after having run a task. At MaxThreadSize
                // none is added. Example with the defaults 2 and 5: 4 workers with 2 of them idle
                // gives idleCount 2 < 3, so a fifth worker starts.
                if (mThreadList.Count < MinThreadSize)
                {
                    allowCreateThread = true;// 必须开新线程来执行
                }
                else if (mThreadList.Count < MaxThreadSize)
                {
                    int idleCount = 0;
                    for (var p = this.mThreadList.First; p != null; p = p.Next)
                    {
                        // Workers that have never executed a task are not counted, so freshly
                        // started workers do not hold back growth.
                        if (p.Value.IsIdle() && p.Value.ExecuteCount > 0)
                            idleCount++;
                    }
                    if (idleCount < 3)
                    {
                        allowCreateThread = true;
                    }
                    sLog.Infof("addTask(4-3), task:{0},{1}, allowCreateThread:{2}, idle.count:{3},ThreadList.Count:{4}",
                        task.Name, task.ToString(), allowCreateThread, idleCount, mThreadList.Count);
                }
                else
                {// 超出数量限制，只能等当前线程处理完之后继续执行
                    sLog.Infof(
                       "addTask(4-4), task:{0},{1}, mThreadList.Count:{2} > MaxThreadSize:{3}, MinThreadSize:{4}, MaxThreadSize:{5}",
                       task.Name, task.ToString(), mThreadList.Count, MaxThreadSize,
                       MinThreadSize, MaxThreadSize);
                }

                // 2. 判断当前是否需要创建线程
                if (allowCreateThread && !IsCanceled())
                {
                    // The thread is listed before doStart while this lock is held, so its
                    // IdleThreadProc finds the existing node; the extra release adds one more
                    // wake-up count.
                    var thread = new ThreadImpl(IdleThreadProc);
                    sLog.Infof(
                        "addTask(4-5), task:{0},{1}, allowCreateThread:{2}, thread.Handle:{3:X8}",
                         task.Name, task.ToString(), allowCreateThread, thread.ThreadHandle.GetHashCode());
                    this.mThreadList.AddFirst(thread);// 添加线程到框架中
                    thread.doStart();
                    mSemaphoreCounter.Release();
                }
            }
            finally
            {
                Monitor.Exit(this.mThreadList);
            }
            sLog.Infof(
                    "addTask(end), task:{0},{1}, allowCreateThread:{2}, DoingListSize:{3}, threadsize:{4}, tasksize:{5}, MinThreadSize:{6}, MaxThreadSize:{7}",
                     task.Name, task.ToString(), allowCreateThread, mTaskDoingList.Count, mThreadList.Count, mThreadTaskList.Count,
                     MinThreadSize, MaxThreadSize);
        }

        private void doPushTaskImpl(ThreadTask task)
        {
            // Rejects a task already waiting in the queue, judged by ThreadTask's default
            // equality; a task that is currently running is not checked and can be queued again.
            if (mThreadTaskList.Contains(task))
            {
                // 不允许重复添加到队列中
                sLog.Warn(string.Format("doPushTaskImpl(), task: {0}({1}), {2}, existing...", task.Name, task.GetType().FullName, task.ToString()));
                return;
            }
            this.mThreadTaskList.Enqueue(task);
        }

        /// <summary>
        /// 返回活动的线程数，包括空闲线程
        /// </summary>
        /// <returns></returns>
        public int GetRunningThreadCount()
        {
            Monitor.Enter(this.mThreadList);
            // Read under the lock so the count is not taken during a worker's add or remove.
            int count = this.mThreadList.Count;
            Monitor.Exit(this.mThreadList);
            return count;
        }

        /// <summary>
        /// 返回空闲线程数
        /// </summary>
        /// <returns></returns>
        public int GetIdleThreadCount()
        {
            int count = 0;
            Monitor.Enter(this.mThreadList);
            // Idle state is checked on a snapshot outside the lock, so the count can already be
            // out of date when it is returned.
            var threads = new LinkedList<ThreadImpl>(this.mThreadList);
            Monitor.Exit(this.mThreadList);
            for (var p = threads.First; p != null; p = p.Next)
            {
                if(p.Value.IsIdle())
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// 通过任务名称查找某一个任务
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public ThreadTask GetThreadTask(string name)
        {
            // Searches running tasks first, then queued ones, comparing names case-insensitively;
            // returns the first match, or null.
            Monitor.Enter(this.mTaskDoingList);
            var doings = new LinkedList<ThreadTask>(this.mTaskDoingList);
            Monitor.Exit(this.mTaskDoingList);
            for (var p = doings.First; p != null; p = p.Next)
            {
                if (String.Compare(p.Value.Name, name, true) == 0)
                {
                    return p.Value;
                }
            }
            foreach (var item in mThreadTaskList)
            {
                if (String.Compare(item.Name, name, true) == 0)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// 弹出一个任务
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private bool popupTask(out ThreadTask item)
        {
            // Non-blocking; returns false at once when the queue is empty.
            return this.mThreadTaskList.TryDequeue(out item);
        }

        /// <summary>
        /// 线程内部回调过程
        /// </summary>
        /// <param name="stateInfo"></param>
        private void IdleThreadProc(Object stateInfo)
        {
            // Worker loop for one ThreadImpl. It finds its list node, adding it if absent, then
            // alternates between draining the task queue and waiting on the semaphore until
            // shutdown, its own disposal or an idle exit.
            ThreadImpl th = (ThreadImpl)stateInfo;
            LinkedListNode<ThreadImpl> p = null;
            Monitor.Enter(this.mThreadList);
            p = this.mThreadList.Find(th) ?? this.mThreadList.AddFirst(th);// 查找已添加到框架中的线程
            Monitor.Exit(this.mThreadList);

            long lastExecutTime = DateTime.UtcNow.Ticks;
            // 3. 开始处理队列中的数据
            while (!IsCanceled() && !th.IsDisposed())
            {
                ThreadTask task = null;
                try
                {
                    // After each popped task, whether skipped as cancelled or run, the loop goes
                    // straight back to the queue without waiting. A worker therefore drains all
                    // pending work before it blocks, and unconsumed semaphore counts only cause
                    // quick extra wake-ups later.
                    if (this.popupTask(out task) == true)
                    {// 当前分配到一个需要需要执行的（由 AddTask 压入到队列中）
                        lastExecutTime = DateTime.UtcNow.Ticks;
                        if (task.IsCanceled())
                        {// 已取消，则不处理，但需要移除队列
                            continue;
                        }
                        else
                        {// 需要执行的任务
                            // Listing the task as running lets Release cancel it and GetThreadTask
                            // find it; it is removed after Execute returns, or by the catch block
                            // if Execute throws.
                            Monitor.Enter(this.mTaskDoingList);
                            this.mTaskDoingList.AddFirst(task);
                            Monitor.Exit(this.mTaskDoingList);
                            // 执行命令
                            th.Execute(task);
                            Monitor.Enter(this.mTaskDoingList);
                            this.mTaskDoingList.Remove(task);
                            Monitor.Exit(this.mTaskDoingList);
                        }
                        lastExecutTime = DateTime.UtcNow.Ticks;
                        continue;
                    }
                }
                catch (Exception ex)
                {
                    if (task != null)
                    {
                        sLog.Warn($"IdleThreadProc(3-1) id:0x{th.GetHashCode().ToString("X8")}, execute task:{task.Name},{task.ToString()} Exception:{ex}");
                        Monitor.Enter(this.mTaskDoingList);
                        this.mTaskDoingList.Remove(task);
                        Monitor.Exit(this.mTaskDoingList);
                    }
                    else
                    {
                        sLog.Warn($"IdleThreadProc(3-2) id:0x{th.GetHashCode().ToString("X8")}, Exception:{ex}");
                    }
                }
                // Checked again before blocking so a shutdown during the task skips the wait.
                if (IsCanceled())
                {
                    break;
                }
                // 4. 等待信号触发，实现没数据过来，则线程挂到，不浪费时间
                try
                {
                    // 休眠轮询
                    if (!this.mSemaphoreCounter.Wait(20 * 1000))
                    {
                        // 如果多线程挂起超时且当前线程数已经超过了最小线程数时，则终止线程，并移除
                        Monitor.Enter(this.mThreadList);
                        // After a 20 s timeout the worker exits only when more than MinThreadSize
                        // workers exist and 3 s (30,000,000 ticks) have passed since its last
                        // task. A timed-out wait alone lasts 20 s, so a surplus worker normally
                        // leaves on its first timeout.
                        int minCount = this.mThreadList.Count;
                        Monitor.Exit(this.mThreadList);
                        if (minCount > MinThreadSize)
                        {
                            if (DateTime.UtcNow.Ticks - lastExecutTime >= 3L * 1000 * 10000)
                            {
                                break;
                            }
                        }
                        continue;
                    }
                }
                catch (Exception ex)
                {
                    sLog.Warn($"IdleThreadProc(5-1), thread:{th.GetHashCode().ToString("X8")}.{th.IsDisposed()}, SemaphoreCounter.Wait Exception: {ex.ToString()}");
                }
            }

            // 当前的线程管理之中回收掉
            Monitor.Enter(this.mThreadList);
            // After leaving the loop the worker removes its own node and disposes its ThreadImpl.
            this.mThreadList.Remove(p);
            Monitor.Exit(this.mThreadList);

            th.Dispose();
        }
    }
}
