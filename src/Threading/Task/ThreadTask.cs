/*
 * Base class for a unit of work that runs once on a thread handed to Execute, where a subclass's
 * doProc does the work with UserData. Status moves from IDLE to RUNNING to FINISHED only through
 * Interlocked operations, so a second Execute is refused and Cancel can finish a task that never
 * started. The running thread is stored under mLocker so Cancel, Abort and Interrupt can reach it
 * from other threads. A manual-reset event, cleared when Execute starts and set when it ends, lets
 * Join block until the run is over. Protected logging helpers all route through LogPrint to a
 * logger created for the concrete type.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using Zenteto.CommonModelLibrary.Utils;
using Zenteto.Logging;

namespace Zenteto.CommonModelLibrary.Threading.Task
{
    /// <summary>
    /// Subclasses supply doProc. An instance runs at most once, because no code path returns the
    /// status to IDLE.
    /// </summary>
    [Guid("CDC2301D-6AE5-4326-A5DF-A43D4E97A7E8")]
    public abstract class ThreadTask
    {
        /// <summary>
        /// 线程未运行状态
        /// </summary>
        public const int IDLE = 1;
        /// <summary>
        /// 线程运行状态
        /// </summary>
        public const int RUNNING = 2;
        /// <summary>
        /// 线程终止运行
        /// </summary>
        public const int FINISHED = 3;

        /// <summary>
        /// 线程工作项的名称
        /// </summary>
        public String Name { get; private set; }

        /// <summary>
        /// 线程工作项的传入参数
        /// </summary>
        public object UserData { get; set; }

        /// <summary>
        /// 线程工作项的运行优先级
        /// </summary>
        public ThreadPriority Priority { get; set; }

        /// <summary>
        /// 线程工作项的运行状态
        /// <see cref="Zenteto.CommonModelLibrary.Threading.Task.ThreadTaskStatus"/>
        /// </summary>
        public ThreadTaskStatus TaskStatus
        {
            get { return (ThreadTaskStatus)mThreadTaskStatus; }
        }

        /// <summary>
        /// 线程工作项的创建时间戳
        /// </summary>
        public long CreateTimeTicks { get; private set; }

        /// <summary>
        /// 线程工作项的存活时间：线程工作项的创建时刻 到 当前时刻的时间长度，单位：毫秒
        /// </summary>
        public long CreateTimeIntervalMillisecond
        {
            get
            {
                // 线程工作项的创建时刻 到 当前时刻的时间长度
                DateTime now = DateHelper.UtcNow;
                // Ticks since construction divided by 10,000 ticks per ms; for example, a task
                // created 2.5 s ago gives 25,000,000 / 10,000 = 2500.
                return (now.Ticks - CreateTimeTicks) / TimeSpan.TicksPerMillisecond;
            }
        }

        /// <summary>
        /// 线程工作项运行状态改变通知
        /// </summary>
        public event TaskStatusChangedHandler StatusChangedHandler;

        /// <summary>
        /// 线程工作项运行周期：启动操作通知回调句柄
        /// </summary>
        public event OnTaskCommmandHandler OnStartHandler;
        /// <summary>
        /// 线程工作项运行周期：中止操作通知回调句柄
        /// </summary>
        public event OnTaskCommmandHandler OnStopHandler;
        /// <summary>
        /// 线程工作项运行周期：取消操作通知回调句柄
        /// </summary>
        public event OnTaskCommmandHandler OnCancelHandler;

        /// <remarks>由外部线程操作成员变量，线程自己不可改变该成员变量，所以必须保证多线程操作中的原子性问题，须定义一个锁成员来保证线程安全</remarks>
        [NonSerialized]
        private readonly object mLocker = new object();
        /// <summary>
        /// 线程工作项的运行状态：IDLE/RUNNING/FINISHED
        /// 共享的资源，外部或线程内访问必须保证线程安全
        /// 线程工作项只能按状态顺序运行一次
        /// </summary>
        private int mThreadTaskStatus;
        /// <summary>
        /// 线程工作项取消标记：true=已取消
        /// </summary>
        private volatile bool mIsCanceled;

        /// <summary>
        /// 线程工作项当前运行所在的线程
        /// 注意：外部线程须保证访问本成员变量时的线程安全
        /// </summary>
        private Thread mCurrentThread;
        /// <summary>
        /// Starts signaled so that Join on a task that never ran returns immediately; Execute
        /// resets it and sets it again when the run ends.
        /// </summary>
        [NonSerialized]
        private readonly ManualResetEvent mWaitingExitEvent;
        /// <summary>
        /// Execute calls this on the task's thread with UserData, but only if the task is not
        /// canceled; any exception it throws is caught and logged by Execute.
        /// </summary>
        protected abstract void doProc(object param);

        /// <summary>
        /// 线程任务的日志对象
        /// </summary>
        [NonSerialized]
        protected readonly ILogger sLog;

        /// <summary>
        /// 构造线程工作项对象
        /// </summary>
        public ThreadTask() : this(null, null) { }

        /// <summary>
        /// 构造线程工作项对象
        /// </summary>
        /// <param name="name">线程工作项的名称</param>
        public ThreadTask(String name) : this(name, null) { }

        /// <summary>
        /// 构造线程工作项对象
        /// </summary>
        /// <param name="name">线程工作项的名称</param>
        /// <param name="obj">线程工作项的传入参数</param>
        public ThreadTask(String name, object obj)
        {
            Priority = ThreadPriority.Normal;
            // The logger is keyed by the concrete subclass type, so a subclass's messages are
            // logged under its own type.
            sLog = LoggerFactory.GetLogger(GetType());

            mIsCanceled = false;
            UserData = obj;
            mThreadTaskStatus = IDLE; // 线程工作项只能运行一次

            CreateTimeTicks = DateHelper.UtcNow.Ticks;
            // A null or empty name falls back to the subclass's full type name, so unnamed tasks
            // of the same type compare equal under Equals.
            if (String.IsNullOrEmpty(name))
            {
                Name = GetType().FullName;
            }
            else
                Name = name;

            mWaitingExitEvent = new ManualResetEvent(true);
        }

        /// <summary>
        /// 默认此自定义线程任务类型的实例功能不区分大小写相等，可继承覆盖
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Names are compared case-insensitively against another task's Name or a string, so
            // Name "Sync" equals "sync"; anything else falls back to reference equality.
            if (obj == null) return false;

            if (obj is ThreadTask)
            {
                if (String.Compare(Name, ((ThreadTask)obj).Name, true) == 0)
                {
                    return true;
                }
            }
            else if (obj is String)
            {
                if (String.Compare(Name, obj.ToString(), true) == 0)
                {
                    return true;
                }
            }
            return base.Equals(obj);
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// 线程自定义任务的日志信息
        /// </summary>
        /// <returns></returns>
        public override String ToString()
        {
            // Background tasks get a _BG suffix after the name and status.
            if (IsBackground())
            {
                return String.Format("{0}_{1}_BG", Name, TaskStatus);
            }
            else
                return String.Format("{0}_{1}", Name, mThreadTaskStatus);
        }

        /// <summary>
        /// 线程自定义任务的运行状态
        /// </summary>
        /// <returns></returns>
        public bool IsIdle()
        {
            // Checks only whether a thread is attached, not the status field. It is true before
            // Execute and again after Execute's cleanup, and false while a run holds the thread.
            lock (mLocker)
            {
                if (mCurrentThread == null)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 等待线程自定义任务的执行完毕，默认等待无限时间，直到线程自定义任务的执行完毕
        /// </summary>
        public void Join()
        {
            Join(-1);
        }

        /// <summary>
        /// 等待线程自定义任务的执行完毕，指定等待该线程自定义任务的执行完毕的最大时间：-1=无限时间，直到线程自定义任务的执行完毕；等于0=不等待立即返回；正数=等待该线程自定义任务的执行完毕的最大时间值
        /// </summary>
        /// <param name="timeout">等待线程自定义任务的执行完毕的最大时间</param>
        public virtual void Join(int timeout)
        {
            // Returns nothing in either case, so a caller can't tell a timed-out wait from a
            // finished task; wait failures are logged rather than thrown.
            try
            {
                if (timeout > 0)
                {
                    // 等待线程自定义任务的执行完毕的最大时间
                    mWaitingExitEvent.WaitOne(timeout);
                }
                else if (timeout < 0)
                {
                    // 等待无限时间，直到线程自定义任务的执行完毕
                    mWaitingExitEvent.WaitOne();
                }
                // timeout == 0，不等待线程自定义任务的执行完毕，立即返回
            }
            catch (Exception ex)
            {
                sLog.Warn("Join(), wait for exit exception:" + ex.ToString());
            }
        }

        /// <summary>
        /// 终止线程自定义任务的执行
        /// </summary>
        public void Abort()
        {
            // The cancel flag and OnCancelHandler fire only on the first cancel. The thread is
            // copied under the lock and aborted outside it, so the lock isn't held during the
            // call. Listeners are told Idle to Finished whatever the actual status, and
            // mThreadTaskStatus is left unchanged.
            if (!mIsCanceled)
            {
                mIsCanceled = true;
                this.onCanceled();
            }
            Thread thread;
            lock (mLocker)
            {
                thread = mCurrentThread;
            }
            try
            {
                if (thread != null)
                {
                    thread.Abort();
                }
            }
            catch (Exception ex)
            {
                this.Warn(String.Format("ThreadTask::Interrupt() error: {0}", ex.ToString()));
            }
            this.notifyTaskStatusChangedListener(ThreadTaskStatus.Idle, ThreadTaskStatus.Finished);
        }

        /// <summary>
        /// 中断线程自定义任务的执行
        /// </summary>
        protected void Interrupt()
        {
            // Thread.Interrupt raises ThreadInterruptedException in the task thread when it next
            // blocks in a wait, sleep or join; if no thread is attached, nothing happens.
            Thread thread;
            lock (mLocker)
            {
                thread = mCurrentThread;
            }
            try
            {
                if (thread != null)
                {
                    thread.Interrupt();
                }
            }
            catch (Exception ex)
            {
                this.Warn(String.Format("ThreadTask::Interrupt() error: {0}", ex.ToString()));
            }
        }

        /// <summary>
        /// 只标记取消，不中断线程自定义任务的执行
        /// </summary>
        public void Cancel()
        {
            Cancel(false);
        }

        /// <summary>
        /// 取消线程自定义任务，可选是否中断线程自定义任务的执行
        /// </summary>
        /// <param name="interrupt">true=标记取消后再中断线程自定义任务的执行；false=只标记取消，不影响线程继续执行</param>
        public void Cancel(bool interrupt)
        {
            // Cancellation is one-way and runs its handler once; later calls return at once, even
            // with interrupt true.
            if (mIsCanceled)
            {
                return;
            }
            mIsCanceled = true;
            this.onCanceled();

            if (interrupt)
            {
                Thread thread;
                lock (mLocker)
                {
                    thread = mCurrentThread;
                }
                try
                {
                    if (thread != null)
                    {
                        thread.Interrupt();
                    }
                }
                catch (Exception ex)
                {
                    this.sLog.Warn(String.Format("ThreadTask::Cancel() error: {0}", ex.ToString()));
                }
            }

            // Here only a task that never started moves from IDLE to FINISHED, so a later Execute
            // fails its own IDLE check and skips doProc. A running task stays RUNNING until
            // Execute finishes it.
            if (Interlocked.CompareExchange(ref this.mThreadTaskStatus, ThreadTask.FINISHED, ThreadTask.IDLE) == ThreadTask.IDLE)
            {
                this.notifyTaskStatusChangedListener(ThreadTaskStatus.Idle, ThreadTaskStatus.Finished);
            }
        }

        /// <summary>
        /// 线程工作项是否后台运行还是前台运行
        /// </summary>
        /// <returns>true=线程工作项后台运行；false=线程工作项前台运行</returns>
        public virtual bool IsBackground()
        {
            return false;
        }

        /// <summary>
        /// 线程工作项是否已取消
        /// </summary>
        /// <returns></returns>
        public bool IsCanceled()
        {
            return mIsCanceled;
        }

        #region 自定义线程工作项的操作通知
        /// <summary>
        /// 线程工作项取消操作通知回调
        /// </summary>
        protected virtual void onCanceled()
        {
            // Copies the delegate to a local so that an unsubscribe on another thread between the
            // null check and the call can't null it; onTaskStarted, onTaskStoped and
            // notifyTaskStatusChangedListener do the same.
            OnTaskCommmandHandler itemRef = this.OnCancelHandler;
            if (itemRef != null)
            {
                itemRef(this, UserData);
            }
        }

        /// <summary>
        /// 线程工作项启动操作通知回调
        /// </summary>
        /// <param name="value">自定义开发者传入的线程工作项的成员数据对象</param>
        protected virtual void onTaskStarted(object value)
        {
            OnTaskCommmandHandler itemHandle = this.OnStartHandler;
            if (itemHandle != null)
            {
                itemHandle(this, value);
            }
        }

        /// <summary>
        /// 线程工作项终止操作通知回调
        /// </summary>
        /// <param name="value">自定义开发者传入的线程工作项的成员数据对象</param>
        protected virtual void onTaskStoped(object value)
        {
            OnTaskCommmandHandler itemHandle = this.OnStopHandler;
            if (itemHandle != null)
            {
                itemHandle(this, value);
            }
        }
        #endregion

        /// <summary>
        /// 线程工作项具体运行操作
        /// </summary>
        /// <param name="thread">线程工作项线程</param>
        internal void Execute(ThreadImpl thread)
        {
            int prevStatus = IDLE;
            try
            {
                // Claims the run by swapping IDLE for RUNNING. If another call already did so, or
                // Cancel finished the task, this throws and the outer catch only logs it.
                if ((prevStatus = Interlocked.CompareExchange(ref mThreadTaskStatus, RUNNING, IDLE)) != IDLE)
                {
                    //可能重复进入
                    Info(String.Format("Task(1) {0} status:{1}, can't run again...", Name, mThreadTaskStatus));
                    throw new ObjectDisposedException(
                        String.Format("Task({0}) status:{1}, task has disposed, can't run again...", Name,
                                      mThreadTaskStatus));
                }

                lock (mLocker)
                {
                    // Published under mLocker so that Cancel, Abort and Interrupt on other threads
                    // can reach the running thread.
                    mCurrentThread = thread.ThreadHandle;
                }

                if (mWaitingExitEvent != null)
                {
                    // From here, Join callers block until the finally block sets the event.
                    mWaitingExitEvent.Reset();
                }

                // If the cancel flag is set while the status was still IDLE, as after an Abort
                // before start, the start events and doProc are skipped but the finally cleanup
                // still runs.
                if (!mIsCanceled)
                {
                    try
                    {
                        this.notifyTaskStatusChangedListener(ThreadTaskStatus.Idle, ThreadTaskStatus.Running);
                        onTaskStarted(this.UserData);
                    }
                    catch (Exception e)
                    {
                        Warn("doProc(1), call onTaskStarted exception:" + e.ToString());
                        // Abort and interrupt exceptions from the start handlers are rethrown so
                        // that doProc doesn't run; other handler exceptions are only logged, and
                        // doProc still runs.
                        if (e is ThreadAbortException || e is ThreadInterruptedException) throw e;
                    }
                    doProc(UserData);
                }
            }
            catch (Exception e)
            {
                Error("doProc(90), call onTaskStoped exception:", e);
            }
            finally
            {
                // Cleanup is skipped only when prevStatus is RUNNING, meaning a second Execute hit
                // a task already running elsewhere. That way it doesn't detach that run's thread
                // or signal its exit.
                if (prevStatus != RUNNING)
                {
                    lock (mLocker)
                    {
                        mCurrentThread = null;
                    }
                    onTaskStoped(this.UserData);
                    // Exchange stores FINISHED and returns the prior status, normally RUNNING,
                    // which is reported as the from state.
                    notifyTaskStatusChangedListener((ThreadTaskStatus)Interlocked.Exchange(ref mThreadTaskStatus, FINISHED), ThreadTaskStatus.Finished);
                    // Set only after the status is FINISHED, so a caller released by Join reads
                    // the final status.
                    mWaitingExitEvent.Set();
                    Info(String.Format("Task(3) {0} finished from thread:0x{1:X8}", Name, thread.GetHashCode()));
                }
            }
            // Logged on every call, including refused ones.
            Info(String.Format("<<<<Task() {0} released from thread:0x{1:X8}<<<<<<<<<<<", Name, thread.GetHashCode()));
        }

        #region 线程工作项的日志和线程启停不同状态通知
        /// <summary>
        /// 线程不同状态的通知
        /// </summary>
        /// <param name="from">改变状态之前的状态</param>
        /// <param name="to">改变状态之后的状态</param>
        internal virtual void notifyTaskStatusChangedListener(ThreadTaskStatus from, ThreadTaskStatus to)
        {
            TaskStatusChangedHandler itemRef = this.StatusChangedHandler;
            if (itemRef != null)
            {
                itemRef(this, from, to);
            }
        }

        /// <summary>
        /// 线程工作项的日志：运行状态改变时记录线程工作项名称和状态
        /// </summary>
        /// <param name="level"><see cref="Zenteto.Logging.Category"/></param>
        /// <param name="message">线程工作项的日志信息</param>
        protected virtual void LogPrint(Category level, String message)
        {
            sLog.Print(level, message);
        }
        protected virtual void LogPrintf(Category level, String format, params object[] args)
        {
            LogPrint(level, String.Format(format, args));
        }

        /// <summary>
        /// 线程工作项的调试信息
        /// </summary>
        /// <param name="message">线程工作项的日志信息</param>
        protected virtual void Debug(String message)
        {
            LogPrint(Category.Debug, message);
        }
        protected virtual void Debugf(String format, params object[] args)
        {
            LogPrint(Category.Debug, String.Format(format, args));
        }

        /// <summary>
        /// 线程工作项处理业务时的提示信息
        /// </summary>
        /// <param name="message">线程工作项的日志信息</param>
        protected virtual void Info(String message)
        {
            LogPrint(Category.Info, message);
        }
        protected virtual void Infof(String format, params object[] args)
        {
            LogPrint(Category.Info, String.Format(format, args));
        }

        /// <summary>
        /// 线程工作项处理业务时的非常规情况的警告信息
        /// </summary>
        /// <param name="message">线程工作项的日志信息</param>
        protected virtual void Warn(String message)
        {
            LogPrint(Category.Warning, message);
        }
        protected virtual void Warnf(String format, params object[] args)
        {
            LogPrint(Category.Warning, String.Format(format, args));
        }

        /// <summary>
        /// 线程工作项处理业务时的失败情况的错误信息
        /// </summary>
        /// <param name="message">线程工作项的日志信息</param>
        /// <param name="ex">异常</param>
        protected virtual void Error(String message, Exception ex)
        {
            // The exception text is appended straight after the message with no separator; a null
            // ex logs the message alone.
            if (ex != null)
            {
                message += ex.ToString();
            }
            LogPrint(Category.Error, message);
        }
        /// <summary>
        /// Unlike Error, ex is used without a null check, so callers must pass one.
        /// </summary>
        protected virtual void Errorf(Exception ex, String format, params object[] args)
        {
            LogPrint(Category.Error, String.Format(format, args) + ex.ToString());
        }
        #endregion
    }
}
