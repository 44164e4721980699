/*
 * Keeps a plain first-in, first-out list guarded by locking on the list itself, with a
 * manual-reset event that is set while items are present. Push and its variants append, drop the
 * oldest item when the cap is exceeded, and set the event. Popup, SyncPopup and both Remove
 * overloads recompute the event from whether items remain. Waiting does not consume the event, so
 * every waiter passes together. SyncPopup combines the wait with taking the head. Dispose empties
 * the list without disposing items, sets the event to release waiters, runs OnDisposed, then
 * disposes the event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Zenteto.Logging;


namespace Zenteto.CommonModelLibrary.Threading.Queue
{
    /// <summary>
    /// Simple Queue Manager
    ///     USES:
    ///             Product and Consumer는 독립된 관리자가 되며, 비동기 설정같은 공유자원이 되지 않도록 한다.
    ///     
    /// </summary>
    public class SimpleQueueManager<TData> : IDisposable, ISignalResetEvent
    {
        /// <summary>
        /// 항목
        /// </summary>
        private readonly LinkedList<TData> mCacheItemList;
        /// <summary>
        /// Wait동기화 Object
        /// </summary>
        private ManualResetEventSlim mSemaphoreCounter;

        /// <summary>
        /// Disponse 활성화 처리
        /// </summary>
        private volatile Boolean mIsDisposed;
        /// <summary>
        /// 최대 항목 갯수
        /// </summary>
        private int mMaxCount;

        /// <summary>
        /// 최대 지연시간
        /// </summary>
        public int MaxDelayTime { get; set; }

        public SimpleQueueManager() :
            this(65535)
        {
        }

        public SimpleQueueManager(int max)
        {
            // Values of max below 1 are clamped, so the queue always keeps at least one item.
            mMaxCount = Math.Max(1, max);
            MaxDelayTime = 3000;

            mIsDisposed = false;

            mCacheItemList = new LinkedList<TData>();

            // The event starts unset, so Wait blocks until the first Push or SetSignal.
            mSemaphoreCounter = new ManualResetEventSlim(false);
            mSemaphoreCounter.Reset();
        }

        /// <summary>
        /// dispose():
        /// Description:
        ///     Object에 대한 disponse처리
        /// </summary>
        public void Dispose()
        {
            mIsDisposed = true;

            Monitor.Enter(mCacheItemList);
            // Queued items are dropped without being disposed.
            mCacheItemList.Clear();
            Monitor.Exit(mCacheItemList);
            // Setting the event after clearing wakes every thread blocked in Wait. SyncPopup
            // callers then find the list empty and return false.
            mSemaphoreCounter.Set();

            OnDisposed();

            Monitor.Enter(mCacheItemList);
            // Disposed under the list lock, so this cannot land in the middle of a locked Push,
            // Popup or Remove that sets or resets the event.
            mSemaphoreCounter.Dispose();
            Monitor.Exit(mCacheItemList);
        }

        /// <summary>
        /// OnDisposed():
        /// Description:
        ///     Dispose 처리시 데이터 처리를 위한 함수
        /// </summary>
        protected virtual void OnDisposed()
        {
        }

        /// <summary>
        /// Clear():
        ///    Queue Item 초기화
        /// </summary>
        public void Clear()
        {
            Monitor.Enter(mCacheItemList);
            mCacheItemList.Clear();
            // Clearing and resetting under one lock means a concurrent Push, which adds and sets
            // under the same lock, cannot have its signal reset away.
            mSemaphoreCounter.Reset();
            Monitor.Exit(mCacheItemList);
        }

        /// <summary>
        /// IsDispose():
        /// Description:
        ///     disposed 처리에 대한 상태 제공
        /// </summary>
        public bool IsDispose()
        {
            return mIsDisposed;
        }

        public void SetSignal()
        {
            // The event stays set until something resets it, so every Wait returns at once until
            // then, even with no items.
            mSemaphoreCounter.Set();
        }
        public bool HasSignal()
        {
            // Popup and Remove keep this equal to "list not empty", but SetSignal can make it true
            // with nothing queued.
            return mSemaphoreCounter.IsSet;
        }

        /// <summary>
        /// Wait():
        ///    무한대기
        /// </summary>
        public bool Wait()
        {
            return Wait(-1);
        }

        /// <summary>
        /// Wait():
        ///    파라미터 대기
        /// </summary>
        public bool Wait(int delay_time)
        {
            // Returns false only when disposed or when a positive timeout elapses. Zero returns
            // true without waiting, and swallowed exceptions also give true. The event stays set
            // after a wait, so several waiters can pass for one item.
            if (mIsDisposed)
            {
                return false;
            }

            try
            {
                if (delay_time > 0)
                {
                    return mSemaphoreCounter.Wait(delay_time);
                }
                else if (delay_time < 0)
                {
                    mSemaphoreCounter.Wait();
                }
            }
            catch (Exception)
            {
            }

            return true;
        }

        
        /// <summary>
        /// Reset():
        ///    대기 신호 초기화
        /// </summary>
        public void Reset()
        {
            try
            {
                // Resetting while items remain makes Wait block even though Popup would succeed,
                // until a later Push, Popup or SyncPopup sets it again.
                mSemaphoreCounter.Reset();
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Count():
        ///    queue Count 카운트 처리
        /// </summary>
        public int Count
        {
            get
            {
                int item_cnt;
                // Snapshot taken under the lock.
                Monitor.Enter(mCacheItemList);
                item_cnt = mCacheItemList.Count;
                Monitor.Exit(mCacheItemList);

                return item_cnt;
            }
        }

        /// <summary>
        /// Contain():
        /// Description:
        ///     전달된 Item과 일치항목 여부를 확인
        /// </summary>
        /// <param name="item">확인 대상 Key object</param>
        /// <returns>일치 여부</returns>
        public bool Contain(object item)
        {
            // There is no disposed check here, but Dispose empties the list and later pushes are
            // refused, so the result is false.
            if (item == null)
            {
                return false;
            }

            Monitor.Enter(mCacheItemList);
            try
            {
                for (LinkedListNode<TData> node = mCacheItemList.First; node != null; node = node.Next)
                {
                    // Equals is called on the queued value, which is never null because every push
                    // method rejects null.
                    if (node.Value.Equals(item))
                    {
                        return true;
                    }
                }
            }
            finally
            {
                Monitor.Exit(mCacheItemList);
            }

            return false;
        }

        /// <summary>
        /// Contain():
        /// Description:
        ///     전달된 함수 Predicate를 적용하여 항목 여부 확인
        /// </summary>
        /// <param name="match">확인 조건 Predicate</param>
        /// <returns>일치 여부</returns>
        public bool Contain(Predicate<TData> match)
        {
            if (match == null)
            {
                return false;
            }

            Monitor.Enter(mCacheItemList);
            try
            {
                for (LinkedListNode<TData> node = mCacheItemList.First; node != null; node = node.Next)
                {
                    // The predicate runs under the list lock and the scan stops at the first
                    // match.
                    if (match(node.Value))
                    {
                        return true;
                    }
                }
            }
            finally
            {
                Monitor.Exit(mCacheItemList);
            }

            return false;
        }
        /// <summary>
        /// function:
        /// Description:
        ///     QUEUE에 대한 ITEM으로 이동하는 함수를 제공
        /// </summary>
        /// <param name="action">대상처리 DELEGATE</param>
        public void ForEach(Action<TData> action)
        {
            if (action == null || mIsDisposed)
            {
                return;
            }

            Monitor.Enter(mCacheItemList);
            try
            {
                for (LinkedListNode<TData> node = mCacheItemList.First; node != null; node = node.Next)
                {
                    // Runs the action in queue order while the lock is held, so other locked
                    // members wait until it returns.
                    action(node.Value);
                }
            }
            finally
            {
                Monitor.Exit(mCacheItemList);
            }
        }


        /// <summary>
        /// remove():
        /// Description:
        ///      전달된 Item과 일치하는 항목을 queue에서 제거처리
        /// </summary>
        /// <param name="item">대상 Key object</param>
        /// <returns>제거된 항목의 갯수</returns>
        public int Remove(object item)
        {
            if (item == null )
            {
                return 0;
            }

            int remove_cnt = 0;
            Monitor.Enter(mCacheItemList);
            try
            {
                LinkedListNode<TData> node = mCacheItemList.First;
                while (node != null)
                {
                    // Matching items are unlinked without disposal. The next node is read before
                    // removal because an unlinked node loses its links.
                    if (node.Value.Equals(item))
                    {
                        LinkedListNode<TData> remove_tmp = node;

                        node = node.Next;
                        mCacheItemList.Remove(remove_tmp);

                        remove_cnt++;
                    }
                    else
                    {
                        node = node.Next;
                    }
                }

                // The event is recomputed from what remains, so waiters block again once the list
                // is empty.
                if(mCacheItemList.Count > 0)
                {
                    mSemaphoreCounter.Set();
                }
                else
                {
                    mSemaphoreCounter.Reset();
                }
            }
            finally
            {
                Monitor.Exit(mCacheItemList);
            }

            return remove_cnt;
        }
        /// <summary>
        /// remove():
        /// Description:
        ///      함수 Predicate를 적용하여 일치하는 항목을 queue에서 제거처리
        /// </summary>
        /// <param name="match">제거 조건 Predicate</param>
        /// <returns>제거된 항목의 갯수</returns>
        public int Remove(Predicate<TData> match)
        {
            // Unlike Remove(object), this overload returns 0 once disposed.
            if (match == null || mIsDisposed)
            {
                return 0;
            }

            int remove_cnt = 0;
            Monitor.Enter(mCacheItemList);
            try
            {
                LinkedListNode<TData> node = mCacheItemList.First;
                while (node != null)
                {
                    if (match(node.Value))
                    {
                        LinkedListNode<TData> remove_tmp = node;

                        node = node.Next;
                        mCacheItemList.Remove(remove_tmp);

                        remove_cnt++;
                    }
                    else
                    {
                        node = node.Next;
                    }
                }

                if (mCacheItemList.Count > 0)
                {
                    mSemaphoreCounter.Set();
                }
                else
                {
                    mSemaphoreCounter.Reset();
                }
            }
            finally
            {
                Monitor.Exit(mCacheItemList);
            }

            return remove_cnt;
        }
        /// <summary>
        /// checkMaxLimitedAndRemoveFirst():
        /// Description:
        ///     Max Limited점검 처리
        /// </summary>
        private void checkMaxLimitedAndRemoveFirst()
        {
            // Called with the lock held after each append. Dropping the single oldest head
            // restores the cap, so with max 3 and A, B, C queued, pushing D leaves B, C, D and
            // disposes A if it is IDisposable.
            if (mMaxCount > 0 && mCacheItemList.Count > mMaxCount)
            {
                TData remove_item = mCacheItemList.First.Value;
                mCacheItemList.RemoveFirst();

                if (remove_item != null && remove_item is IDisposable)
                {
                    try { (remove_item as IDisposable).Dispose(); }
                    catch (Exception) { }
                }
            }
        }
        /// <summary>
        /// Push():
        /// Description:
        ///     queue에 전달된 Item을 삽입한다.( 대기시간 지정하지 않음)
        /// </summary>
        /// <param name="item">queue처리 object</param>
        public void Push(TData item)
        {
            if (IsDispose() || item == null)
            {
                return;
            }

            Monitor.Enter(mCacheItemList);
            try
            {
                // Append, trim and signal all happen under the lock, so no consumer can reset the
                // event between this item's arrival and the Set.
                mCacheItemList.AddLast(item);

                checkMaxLimitedAndRemoveFirst();
                mSemaphoreCounter.Set();
            }
            finally
            {
                Monitor.Exit(mCacheItemList);
            }
        }

        public void PushAndRemove(TData item)
        {
            if (IsDispose() || item == null)
            {
                return;
            }

            Monitor.Enter(mCacheItemList);
            try
            {
                // The walk starts at the node that was last before the append. The new item is
                // never compared and survives at the tail as the only equal copy.
                LinkedListNode<TData> node = mCacheItemList.Last;
                mCacheItemList.AddLast(item);
                while (node != null)
                {
                    // Earlier equal items are removed back to front and disposed when IDisposable,
                    // with the previous node read before each removal. Example: A, B, A plus a new
                    // A leaves B, A.
                    if (node.Value.Equals(item))
                    {
                        TData remove_item = node.Value;

                        LinkedListNode<TData> remove_tmp = node;

                        node = node.Previous;
                        mCacheItemList.Remove(remove_tmp);
                        if( remove_item is IDisposable )
                        {
                            try { (remove_item as IDisposable).Dispose(); }
                            catch { }
                        }
                    }
                    else
                    {
                        node = node.Previous;
                    }
                }

                checkMaxLimitedAndRemoveFirst();
                mSemaphoreCounter.Set();
            }
            finally
            {
                Monitor.Exit(mCacheItemList);
            }
        }
        public void PushAndRemove(TData item, Predicate<TData> match)
        {
            if (IsDispose() || item == null)
            {
                return;
            }

            Monitor.Enter(mCacheItemList);
            try
            {
                // Uses the same backward walk, but match decides what goes and removed items are
                // not disposed. The new item is exempt because the walk starts before it.
                LinkedListNode<TData> node = mCacheItemList.Last;
                mCacheItemList.AddLast(item);
                while (node != null)
                {
                    if (match(node.Value))
                    {
                        LinkedListNode<TData> remove_tmp = node;

                        node = node.Previous;
                        mCacheItemList.Remove(remove_tmp);
                    }
                    else
                    {
                        node = node.Previous;
                    }
                }

                checkMaxLimitedAndRemoveFirst();
                mSemaphoreCounter.Set();
            }
            finally
            {
                Monitor.Exit(mCacheItemList);
            }
        }

        public bool PushAndIgnore(TData item)
        {
            if (IsDispose() || item == null)
            {
                return false;
            }

            Monitor.Enter(mCacheItemList);
            try
            {

                LinkedListNode<TData> node = mCacheItemList.First;
                while (node != null)
                {
                    // An equal item already queued means nothing is added and false is returned.
                    // The same happens when disposed or given null.
                    if (node.Value.Equals(item))
                    {
                        return false;
                    }
                    node = node.Next;
                }

                mCacheItemList.AddLast(item);

                // Trimming can still drop the oldest item after a successful add.
                checkMaxLimitedAndRemoveFirst();
                mSemaphoreCounter.Set();
            }
            finally
            {
                Monitor.Exit(mCacheItemList);
            }

            return true;
        }

        /// <summary>
        /// popup():
        /// Description:
        ///     Queue에 등록된 Item 첫번째 항목 Pop Up 처리
        /// </summary>
        /// <param name="item">대상출력 object</param>
        /// <param name="actionFilter">대상항목 찾은 후 Filter 조건</param>
        /// <returns>대상 동작 유무</returns>
        public bool Popup(out TData item, Predicate<TData> actionFilter = null)
        {
            item = default(TData);
             
            Monitor.Enter(mCacheItemList);
            try
            {
                for (LinkedListNode<TData> node = mCacheItemList.First; node != null; node = node.Next)
                {
                    // Takes the first item the filter accepts, or the head when there is no
                    // filter. Ownership passes to the caller without disposal.
                    if (actionFilter == null || actionFilter(node.Value))
                    {
                        item = node.Value;
                        mCacheItemList.Remove(node);
                        return true;
                    }
                }
            }
            finally
            {
                // The finally block runs after both the early return and a miss, so on either path
                // the event ends up matching whether items remain.
                if (mCacheItemList.Count > 0)
                {
                    mSemaphoreCounter.Set();
                }
                else
                {
                    mSemaphoreCounter.Reset();
                }

                Monitor.Exit(mCacheItemList);
            }

            return false;
        }

        /// <summary>
        /// syncPopup():
        /// Description:
        ///     Queue에 등록된 Item 처리동기화
        /// </summary>
        /// <param name="item">대상출력 object</param>
        /// <param name="delay_time">대기시간 ms</param>
        /// <returns>대상 동작 유무</returns>
        public bool SyncPopup(out TData item, int delay_time = -1)
        {
            item = default(TData);
            if (mIsDisposed == false )
            {
                Monitor.Enter(mCacheItemList);
                try
                {
                    // Before waiting, the event is brought in line with the list. A leftover
                    // signal from SetSignal or an earlier pop is cleared when the list is empty,
                    // and a queued item sets it.
                    if (mCacheItemList.First != null)
                    {
                        mSemaphoreCounter.Set();
                    }
                    else
                    {
                        mSemaphoreCounter.Reset();
                    }
                }
                finally
                {
                    Monitor.Exit(mCacheItemList);
                }
            }
           

            // The default -1 blocks until the event is set, 0 polls without blocking, and false
            // comes only from disposal or an elapsed positive delay.
            if (Wait(delay_time) == false )
            {
                return false;
            }
            Monitor.Enter(mCacheItemList);
            try
            {
                // Another consumer may have taken the item between Wait and this lock, so the head
                // is checked again.
                if (mCacheItemList.First != null)
                {
                    item = mCacheItemList.First.Value;
                    mCacheItemList.RemoveFirst();
                    return true;
                }
            }
            finally
            {
                // Also runs after the successful return, so the event reflects the list after the
                // head was removed.
                if (mIsDisposed)
                {
                    // 해제된 대기 객체는 건드리지 않는다
                }
                else if (mCacheItemList.Count > 0)
                {
                    mSemaphoreCounter.Set();
                }
                else
                {
                    mSemaphoreCounter.Reset();
                }

                Monitor.Exit(mCacheItemList);
            }
            // Reached when the wait ended but nothing was queued, for example after Dispose set
            // the event or another consumer got there first.
            return false;
        }
    }
}
