using System;
using System.Collections.Concurrent;
using System.Threading;
using Zenteto.CommonModelLibrary.Utils;

namespace Zenteto.CommonModelLibrary.Threading.Pools
{
    /// <summary>
    /// 缓存信号(ZentetoManualResetEvent)管理, 取出的信号都是复位状态
    /// </summary>
    public sealed class SignalPoolsManager : SingletonUtils<SignalPoolsManager>, IDisposable
    {
        private readonly ConcurrentQueue<ISignalResetEvent> mCacheList;
        private bool mIsDisposed;

        private SignalPoolsManager()
        {
            mIsDisposed = false;
            this.mCacheList = new ConcurrentQueue<ISignalResetEvent>();
        }

        public void Dispose()
        {
            mIsDisposed = true;
            ISignalResetEvent obj = null;
            Monitor.Enter(this.mCacheList);
            while (this.mCacheList.TryDequeue(out obj))
            {
                obj.SetSignal();
            }
            Monitor.Exit(this.mCacheList);
        }

        /// <summary>
        /// 取出一个复位状态的信号
        /// </summary>
        /// <returns></returns>
        public ISignalResetEvent Dequeue()
        {
            ISignalResetEvent item = null;
            Monitor.Enter(this.mCacheList);
            try
            {
                // 从缓存取数据
                if (this.mCacheList.TryDequeue(out item))
                {
                    item.Reset();
                    return item;
                }

                // 创建一个新的信号
                return new ZentetoManualResetEvent(false);
            }
            finally
            {
                Monitor.Exit(this.mCacheList);
            }
        }

        /// <summary>
        /// 将信号重新存储到池中，以便后续重复使用
        /// </summary>
        /// <param name="obj"></param>
        public void Enqueue(ref ISignalResetEvent obj)
        {
            if (obj == null || mIsDisposed)
            {
                return;
            }
            Monitor.Enter(this.mCacheList);
            try
            {
                // 检查是否已经存在
                foreach (ISignalResetEvent item in this.mCacheList.ToArray())
                {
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
