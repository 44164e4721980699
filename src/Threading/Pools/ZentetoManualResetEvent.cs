/*
 * 设置个信号，只能触发一个，
 * 设置多个信号，只会保存一个，无倍数，
 * wait不需要重置，应用逻辑......
 */
using System;
using System.Threading;
using System.Runtime.InteropServices;

namespace Zenteto.CommonModelLibrary.Threading.Pools
{
    /// <summary>
    /// 手动置位事件。
    /// </summary>
    [ComVisible(true)]
    public sealed class ZentetoManualResetEvent : WaitHandle, ISignalResetEvent
    {
        /// <summary>
        /// 标准s，不支持高性能。
        /// </summary>
        private ManualResetEvent mSemaphore;
        /// <summary>
        /// 信号灯是否有置位。
        /// </summary>
        private volatile int mHasSignal;

        /// <summary>
        /// Holds the inner event's hash code, taken once at construction, so hashing and equality
        /// keep giving the same value after Dispose or Close sets the inner event to null.
        /// </summary>
        private int mHashCode;

        /// <summary>
        /// 构造函数。
        /// </summary>
        /// <param name="initialState">初始状态。
        ///     若为true，默认已触发状态，若为false，刚创建对象还为正常状态。
        /// </param>
        public ZentetoManualResetEvent(bool initialState)
        {
            //1. 设置创建信号灯
            mSemaphore = new ManualResetEvent(initialState);
            //2. 记录信号灯当前是否发送过信号，只是启动状态
            Interlocked.CompareExchange(ref mHasSignal, initialState == true ? 1 : 0, 0);
            //3. 设置内部句柄为信号灯句柄.
            SafeWaitHandle = mSemaphore.SafeWaitHandle;
            mHashCode = mSemaphore.GetHashCode();
        }
        /// <summary>
        /// 构造函数，无信号状态。
        /// </summary>
        public ZentetoManualResetEvent() : this(false)
        {
        }

        /// <summary>
        /// 是否已有信号触发。
        /// </summary>
        /// <returns>有信号触发，返回true；没有信号触发，返回false。</returns>
        public bool HasSignal()
        {
            // The flag changes only after the inner event's Set or Reset reports success, so a
            // reader racing with SetSignal can briefly see the handle signaled while this still
            // returns false.
            if (mHasSignal == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 等待信号灯，无超时。
        /// </summary>
        /// <returns></returns>
        public bool Wait()
        {
            // -1 is Timeout.Infinite, so this call blocks until the event is signaled.
            return Wait(-1);
        }
        /// <summary>
        /// 等待信号灯。
        /// </summary>
        /// <param name="millisecondtimeout">超时时间，单位毫秒。</param>
        /// <returns></returns>
        public bool Wait(int millisecondtimeout)
        {
            // After Dispose or Close the inner event is null, and waiting then returns true at
            // once instead of throwing, so no waiter hangs on a released event.
            if (mSemaphore == null)
            {
                return true;
            }
            return mSemaphore.WaitOne(millisecondtimeout);
        }
        /// <summary>
        /// 触捕宿主机父类。
        /// </summary>
        /// <returns></returns>
        public override bool WaitOne()
        {
            // Each WaitOne override routes to the inner event, so callers holding this object as a
            // plain WaitHandle get the same null check as Wait.
            return Wait(-1);
        }
        public override bool WaitOne(int millisecondsTimeout)
        {
            return Wait(millisecondsTimeout);
        }
        public override bool WaitOne(int millisecondsTimeout, bool exitContext)
        {
            if (mSemaphore == null)
            {
                return true;
            }
            // The exitContext flag is passed through unchanged to the inner event.
            return mSemaphore.WaitOne(millisecondsTimeout, exitContext);
        }
        public override bool WaitOne(TimeSpan timeout)
        {
            if (mSemaphore == null)
            {
                return true;
            }
            return mSemaphore.WaitOne(timeout);
        }
        /// <summary>
        /// 触捕宿主机父类。
        /// </summary>
        /// <param name="timeout">超时时间,单位：(1毫秒=10,000纳秒)。</param>
        /// <param name="exitContext"></param>
        /// <returns></returns>
        public override bool WaitOne(TimeSpan timeout, bool exitContext)
        {
            if (mSemaphore == null)
            {
                return true;
            }
            return mSemaphore.WaitOne(timeout, exitContext);
        }

        /// <summary>
        /// 设置信号灯。
        /// </summary>
        public void SetSignal()
        {
            // The flag is raised only when Set succeeds, and the exchange from 0 to 1 leaves an
            // already raised flag alone. Setting twice therefore still records a single signal,
            // and one Reset clears it. Waits never lower the flag, so every waiter passes until
            // Reset is called.
            if (mSemaphore != null && mSemaphore.Set())
            {
                Interlocked.CompareExchange(ref mHasSignal, 1, 0);
            }
        }
        /// <summary>
        /// 设置信号灯。触捕宿主机父类
        /// </summary>
        public void Set()
        {
            SetSignal();
        }
        /// <summary>
        /// 设置信号灯，触捕宿主机父类。
        /// </summary>
        public void Release()
        {
            SetSignal();
        }

        /// <summary>
        /// 重置信号灯。
        /// </summary>
        public void Reset()
        {
            // This is the only place after construction that lowers the flag, exchanging 1 for 0.
            // It does so only when the inner Reset succeeds.
            if (mSemaphore != null && mSemaphore.Reset())
            {
                Interlocked.CompareExchange(ref mHasSignal, 0, 1);
            }
        }

        /// <summary>
        /// 判断是否相同
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (obj is ZentetoManualResetEvent)
            {
                // Two instances are judged equal when their stored hash codes match. Any other
                // object, or a different hash code, falls back to base.Equals.
                if (this.GetHashCode() == obj.GetHashCode())
                {
                    return true;
                }
            }

            return base.Equals(obj);
        }
        /// <summary>
        /// 获取哈希码。
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            return mHashCode;
        }

        /// <summary>
        /// 释放资源。
        /// </summary>
        /// <param name="explicitDisposing"></param>
        protected override void Dispose(bool explicitDisposing)
        {
            // Disposing closes the inner event and nulls it. After that, waits return true, and
            // Set and Reset do nothing because of their null checks.
            if (mSemaphore != null)
            {
                mSemaphore.Dispose();
                mSemaphore = null;
            }
        }
        /// <summary>
        /// 关闭池，准备重新
        /// </summary>
        public override void Close()
        {
            // Close leaves the object in the same released state as Dispose. Calling it a second
            // time does nothing because the null check skips it.
            if (mSemaphore != null)
            {
                mSemaphore.Close();
                mSemaphore = null;
            }
        }
    }

}
