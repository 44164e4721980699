/*
 * Wraps a message id and payload so that a receiver can report one OperateResult back through a
 * callback. The callback delegate doubles as the lock around SetResultTimeTicks, and a nonzero
 * value there means the result is done. The Sync subclass lets the caller block in Wait. Wait
 * borrows a signal from the SignalPoolsManager pool. SetResult runs the callback and then Release,
 * which sets that signal and returns it to the pool. Otherwise Wait returns the signal itself when
 * its timeout expires.
 */
using System;
using Zenteto.CommonModelLibrary.Threading;
using Zenteto.CommonModelLibrary.Threading.Pools;
using Zenteto.CommonModelLibrary.Utils;


namespace Zenteto.CommonModelLibrary.Model.Args
{
    [Serializable]
    public class CustomSetResultMessageEventArgs : ObjectEventArgs, ISetResultEventArgs
    {
        #region attributes
        public readonly long MsgID;
        protected readonly Action<object, OperateResult> ResultCallback;
        #endregion attributes

        #region constructor
        public long SetResultTimeTicks { get; protected set; }

        public CustomSetResultMessageEventArgs(long msgid, object v, Action<object, OperateResult> callback)
            : base(v)
        {
            this.MsgID = msgid;
            this.ResultCallback = callback;
        }
        #endregion constructor

        #region methods

        /// <summary>
        /// Two args with the same MsgID count as equal even when they are different objects;
        /// anything else falls back to the base comparison.
        /// </summary>
        public override bool Equals(object obj)
        {
            if(obj is CustomSetResultMessageEventArgs && this.MsgID == (obj as CustomSetResultMessageEventArgs).MsgID)
            {
                return true;
            }
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        #endregion methods

        #region methods
        /// <summary>
        /// (interface API)
        /// SetResultBase 物件是否已有回應結果,對應號碼必須相同為前提。
        /// </summary>
        /// <returns></returns>
        public virtual bool IsAlreadySetResult()
        {
            // Without a callback there is no lock object, so the result is never reported as set.
            if (ResultCallback == null) return false;
            bool isSet = false;

            // Every member that reads or writes SetResultTimeTicks or the pooled signal locks on
            // this same delegate instance.
            System.Threading.Monitor.Enter(ResultCallback);
            if (SetResultTimeTicks != 0)
            {
                isSet = true;
            }
            System.Threading.Monitor.Exit(ResultCallback);
            return isSet;
        }

        /// <summary>
        /// (interface API)
        /// 設定回應結果給等待回應的執行緒用，如果不產生回應則會timeout
        /// 所以SyncRunJob, SyncRunProgram 等必須有回應才能取得結果
        /// </summary>
        /// <param name="result"></param>
        public virtual void SetResult(object sender, OperateResult result)
        {
            if (ResultCallback == null) return;

            System.Threading.Monitor.Enter(ResultCallback);
            try
            {
                // Only the first call stamps the time and invokes the callback; later calls are
                // ignored. The callback runs while the lock is held.
                if (this.SetResultTimeTicks == 0)
                {
                    this.SetResultTimeTicks = DateHelper.UtcNow.Ticks;
                    ResultCallback(sender, result);
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(ResultCallback);
            }
        }
        #endregion methods
    }

    [Serializable]
    public class SyncCustomSetResultMessageEventArgs : CustomSetResultMessageEventArgs, ISyncSetResultEventArgs
    {
        #region attributes
        /// <summary>
        /// A negative value means Wait() blocks with no limit, and zero means it does not wait at
        /// all.
        /// </summary>
        public readonly int Timeout = -1;
        private ISignalResetEvent mSemaphoreEvent;
        #endregion attributes

        #region constructor
        public SyncCustomSetResultMessageEventArgs(long msgid, object v, Action<object, OperateResult> callback, int timeout = -1)
            : base(msgid, v, callback)
        {
            // The callback is mandatory here because every Wait and Release call locks on it.
            if (callback == null)
                throw (new ArgumentNullException("ResultCallback can't be null."));

            this.Timeout = timeout;
            this.mSemaphoreEvent = null;
        }
        #endregion constructor

        #region method
        /// <summary>
        /// 同步執行時,可以啟動 Wait，等待 ResultCallback 被呼叫則可關掉 Wait
        /// </summary>
        /// <returns></returns>
        public bool Wait()
        {
            return this.Wait(this.Timeout);
        }

        /// <summary>
        /// 同步執行時,可以啟動 Wait，等待 ResultCallback 被呼叫則可關掉 Wait
        /// </summary>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public bool Wait(int timeout)
        {
            ISignalResetEvent sig = null;

            System.Threading.Monitor.Enter(this.ResultCallback);
            try
            {
                // If the result was already set, return true at once without borrowing a signal.
                if (this.SetResultTimeTicks != 0) return true;

                // The signal is kept in the field so that Release, running on another thread, can
                // find and set it.
                sig = this.mSemaphoreEvent = SingletonUtils<SignalPoolsManager>.Instance().Dequeue();
            }
            finally
            {
                System.Threading.Monitor.Exit(this.ResultCallback);
            }
            
            bool ret = true;
            if (sig != null)
            {
                // For example, timeout 500 waits up to 500 ms, -1 waits until signalled, and 0
                // returns false immediately.
                if (timeout > 0)
                {
                    ret = sig.Wait(timeout);
                }
                else if (timeout < 0)
                {
                    ret = sig.Wait(-1);
                }
                else
                {
                    ret = false;
                }

                // If Release has not already returned the signal, it goes back to the pool here.
                // The time stamp then makes IsAlreadySetResult true, and any later base SetResult
                // skips the callback.
                System.Threading.Monitor.Enter(this.ResultCallback);

                if (this.mSemaphoreEvent != null)
                {
                    SingletonUtils<SignalPoolsManager>.Instance().Enqueue(ref this.mSemaphoreEvent);
                    this.mSemaphoreEvent = null;
                }
                this.SetResultTimeTicks = DateHelper.UtcNow.Ticks;
                System.Threading.Monitor.Exit(this.ResultCallback);
            }
            return ret;
        }

        /// <summary>
        /// 在set result被呼叫時，會透過呼叫release
        /// </summary>
        public virtual void Release()
        {
            ISignalResetEvent sig = null;
            System.Threading.Monitor.Enter(this.ResultCallback);
            try
            {
                // The time is stamped even when no thread is waiting, so a later Wait returns true
                // at once.
                this.SetResultTimeTicks = DateHelper.UtcNow.Ticks;
                sig = this.mSemaphoreEvent;
                if (this.mSemaphoreEvent != null)
                {
                    sig.SetSignal();
                    SingletonUtils<SignalPoolsManager>.Instance().Enqueue(ref this.mSemaphoreEvent);
                    this.mSemaphoreEvent = null;
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this.ResultCallback);
            }
        }
        #endregion method

        #region overrides

        public override void SetResult(object sender, OperateResult result)
        {
            // The callback runs first, so a thread woken by Release sees the result already
            // delivered.
            base.SetResult(sender, result);
            Release();
        }
        #endregion overrides
    }
}
