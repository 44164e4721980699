using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using Zenteto.Logging;

namespace Zenteto.CommonModelLibrary.Threading.Pools
{
    /// <summary>
    /// 数据处理线程池: 压入的数据由工作线程取出并交给 OnDataProc 处理
    /// <para>最少保持 minthread 个工作线程; 数据积压时最多增加到 maxthread 个, 多出的线程空闲后退出</para>
    /// </summary>
    /// <typeparam name="TData"></typeparam>
    public abstract class ThreadPoolsManager<TData> : IDisposable where TData : class
    {
        private const int IDLE_TIMEOUT_MILLISECOND = 3000;

        private readonly ConcurrentQueue<TData> mDataList;
        private readonly SemaphoreSlim mSemaphoreCounter;
        private readonly LinkedList<Thread> mThreadList;
        private int mIdleCount;
        private volatile bool mIsDisposed;

        protected readonly ILogger sLog;

        /// <summary>
        /// 最小线程数
        /// </summary>
        public int MinThreadSize { get; private set; }

        /// <summary>
        /// 最大线程数
        /// </summary>
        public int MaxThreadSize { get; private set; }

        protected ThreadPoolsManager(int minthread, int maxthread)
        {
            MinThreadSize = Math.Max(1, minthread);
            MaxThreadSize = Math.Max(MinThreadSize, maxthread);
            sLog = LoggerFactory.GetLogger(GetType());
            mDataList = new ConcurrentQueue<TData>();
            mSemaphoreCounter = new SemaphoreSlim(0, int.MaxValue);
            mThreadList = new LinkedList<Thread>();
        }

        /// <summary>
        /// 等待处理的数据数量
        /// </summary>
        public int Count
        {
            get { return mDataList.Count; }
        }

        /// <summary>
        /// 压入一个需要处理的数据
        /// </summary>
        public void Push(TData data)
        {
            if (mIsDisposed)
            {
                sLog.Warn("Push(), thread pools had disposed...");
                return;
            }
            mDataList.Enqueue(data);
            Monitor.Enter(mThreadList);
            try
            {
                if (mThreadList.Count < MinThreadSize || (Volatile.Read(ref mIdleCount) == 0 && mThreadList.Count < MaxThreadSize))
                {
                    var thread = new Thread(threadProc);
                    thread.IsBackground = true;
                    mThreadList.AddLast(thread);
                    Interlocked.Increment(ref mIdleCount);
                    thread.Start();
                }
            }
            finally
            {
                Monitor.Exit(mThreadList);
            }
            mSemaphoreCounter.Release();
        }

        /// <summary>
        /// 在工作线程中处理数据, 子类重载
        /// </summary>
        protected virtual void OnDataProc(Thread thread, TData data)
        {
        }

        private void threadProc()
        {
            Thread self = Thread.CurrentThread;
            while (!mIsDisposed)
            {
                if (!mSemaphoreCounter.Wait(IDLE_TIMEOUT_MILLISECOND))
                {
                    Monitor.Enter(mThreadList);
                    try
                    {
                        if (mThreadList.Count > MinThreadSize)
                        {
                            mThreadList.Remove(self);
                            Interlocked.Decrement(ref mIdleCount);
                            return;
                        }
                    }
                    finally
                    {
                        Monitor.Exit(mThreadList);
                    }
                    continue;
                }
                TData data;
                if (mIsDisposed || !mDataList.TryDequeue(out data))
                {
                    continue;
                }
                Interlocked.Decrement(ref mIdleCount);
                try
                {
                    OnDataProc(self, data);
                }
                catch (Exception ex)
                {
                    sLog.Error("threadProc(), OnDataProc exception:", ex);
                }
                finally
                {
                    Interlocked.Increment(ref mIdleCount);
                }
            }
            Monitor.Enter(mThreadList);
            mThreadList.Remove(self);
            Interlocked.Decrement(ref mIdleCount);
            Monitor.Exit(mThreadList);
        }

        public void Dispose()
        {
            if (mIsDisposed)
            {
                return;
            }
            mIsDisposed = true;
            Monitor.Enter(mThreadList);
            int count = mThreadList.Count;
            Monitor.Exit(mThreadList);
            if (count > 0)
            {
                mSemaphoreCounter.Release(count);
            }
        }
    }
}
