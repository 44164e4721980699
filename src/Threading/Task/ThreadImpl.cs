using System;
using System.Threading;

namespace Zenteto.CommonModelLibrary.Threading.Task
{
    /// <summary>
    /// 线程工作项的运行状态
    /// </summary>
    public enum ThreadTaskStatus
    {
        /// <summary>未运行</summary>
        Idle = ThreadTask.IDLE,
        /// <summary>运行中</summary>
        Running = ThreadTask.RUNNING,
        /// <summary>已结束</summary>
        Finished = ThreadTask.FINISHED,
    }

    /// <summary>
    /// 线程工作项运行状态改变通知
    /// </summary>
    public delegate void TaskStatusChangedHandler(ThreadTask task, ThreadTaskStatus from, ThreadTaskStatus to);

    /// <summary>
    /// 线程工作项启动、中止、取消操作通知
    /// </summary>
    public delegate void OnTaskCommmandHandler(ThreadTask task, object value);

    /// <summary>
    /// 线程池中的工作线程, 依次执行分配给它的线程工作项
    /// </summary>
    public sealed class ThreadImpl : IDisposable
    {
        private volatile bool mIsIdle;
        private volatile bool mIsDisposed;
        private int mExecuteCount;

        /// <summary>
        /// 构造工作线程
        /// </summary>
        /// <param name="proc">线程过程, 参数为本对象</param>
        public ThreadImpl(ParameterizedThreadStart proc)
        {
            if (proc == null)
            {
                throw new ArgumentNullException("ThreadImpl(), proc can't be null.");
            }
            mIsIdle = true;
            ThreadHandle = new Thread(proc);
            ThreadHandle.IsBackground = true;
        }

        /// <summary>
        /// 线程句柄
        /// </summary>
        public Thread ThreadHandle { get; private set; }

        /// <summary>
        /// 已执行的线程工作项数量
        /// </summary>
        public int ExecuteCount
        {
            get { return mExecuteCount; }
        }

        /// <summary>
        /// 启动线程, 线程过程的参数为本对象
        /// </summary>
        public void doStart()
        {
            ThreadHandle.Start(this);
        }

        /// <summary>
        /// 在本线程中执行线程工作项
        /// </summary>
        public void Execute(ThreadTask task)
        {
            ThreadPriority old = ThreadHandle.Priority;
            mIsIdle = false;
            Interlocked.Increment(ref mExecuteCount);
            try
            {
                ThreadHandle.Priority = task.Priority;
                task.Execute(this);
            }
            finally
            {
                ThreadHandle.Priority = old;
                mIsIdle = true;
            }
        }

        /// <summary>
        /// 是否空闲
        /// </summary>
        public bool IsIdle()
        {
            return mIsIdle;
        }

        /// <summary>
        /// 是否已释放; 释放后线程过程会退出循环
        /// </summary>
        public bool IsDisposed()
        {
            return mIsDisposed;
        }

        public void Dispose()
        {
            mIsDisposed = true;
        }

        public override string ToString()
        {
            return string.Format("ThreadImpl:0x{0:X8}, idle:{1}, executed:{2}", GetHashCode(), mIsIdle, mExecuteCount);
        }
    }
}
