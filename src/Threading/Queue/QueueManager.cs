/*
 * Keeps a queue of items sorted by the UTC tick at which each becomes due: push time plus an
 * optional delay. A counting semaphore sits beside the list. Push, Clear and SetSignal release it,
 * and consumers take signals through Wait, while Popup and PopupWithDelayTime remove items without
 * taking any. A consumer therefore usually calls Wait and then a pop method. The list is guarded
 * by locking on the list itself, and every Push trims it to the size cap. Dispose wakes all
 * waiters, disposes queued IDisposable items and then disposes the semaphore.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Zenteto.Logging;
using System.Runtime.InteropServices;


namespace Zenteto.CommonModelLibrary.Threading.Queue
{
    /// <summary>
    /// Queue Manager
    ///     USES:
    ///             Product and Consumer는 독립된 관리자가 되며, 비동기 설정같은 공유자원이 되지 않도록 한다.
    ///     
    /// </summary>
    [GuidAttribute("362D0066-4552-459D-981A-D5740BF3351A")]
    public class QueueManager<TChild> : IDisposable, ISignalResetEvent
    {
        /// <summary>
        /// 지연된 단위 Queue항목을 갖는 클래스 정의
        /// </summary>
        private class ChildItemWithDelay : IDisposable
        {
            /// <summary>
            /// 시작시간 처리
            /// </summary>
            public readonly long StartTime;

            /// <summary>
            /// Queue처리 대상 항목
            /// </summary>
            public readonly TChild Value;
            /// <summary>
            /// An undelayed item is stamped with the current tick, so it is due at once.
            /// </summary>
            public ChildItemWithDelay(TChild item)
                : this(item, 0)
            {
            }
            /// <summary>
            /// StartTime is the due moment in UTC ticks: now plus delay_time milliseconds. For
            /// example, a delay of 250 adds 250 × 10,000 = 2,500,000 ticks. Zero or negative delays
            /// leave it at the current tick. The int × long product is computed as long, so large
            /// delays do not overflow.
            /// </summary>
            public ChildItemWithDelay(TChild item, int delay_time)
            {
                StartTime = DateTime.UtcNow.Ticks;
                if (delay_time > 0)
                {
                    StartTime += delay_time * TimeSpan.TicksPerMillisecond;
                }
                Value = item;
            }

            /// <summary>
            /// Disposes the wrapped value only when it implements IDisposable and swallows any
            /// exception, so trimming, clearing or removing keeps going over the other items.
            /// </summary>
            public void Dispose()
            {
                if (Value is IDisposable)
                {
                    try { (Value as IDisposable).Dispose(); }
                    catch (Exception) { }
                }
            }
        }

        /// <summary>
        /// 지연시간을 가진 Queue항목
        /// </summary>
        private readonly LinkedList<ChildItemWithDelay> mDelayItemList;
        /// <summary>
        /// Wait동기화 Object
        /// </summary>
        private SemaphoreSlim mSemaphoreCounter;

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

        public QueueManager() :
            this(65535)
        {
        }

        public QueueManager(int max)
        {
            // Values of max below 1 are clamped, so 0 or a negative max gives a queue that keeps
            // one item.
            mMaxCount = Math.Max(1, max);
            MaxDelayTime = 3000;

            mIsDisposed = false;

            mDelayItemList = new LinkedList<ChildItemWithDelay>();

            // Starts with no signals and can count up to int.MaxValue.
            mSemaphoreCounter = new SemaphoreSlim(0, int.MaxValue);
        }

        /// <summary>
        /// dispose():
        /// Description:
        ///     Object에 대한 disponse처리
        /// </summary>
        public void Dispose()
        {
            // The flag is raised first, so Wait, Push and the lookup and removal methods return
            // early from here on.
            mIsDisposed = true;

            // Releasing the gap up to int.MaxValue lifts the count to its maximum, which wakes
            // every thread blocked in Wait. Any exception from Release is ignored so that disposal
            // continues.
            try { mSemaphoreCounter.Release(int.MaxValue - mSemaphoreCounter.CurrentCount); }
            catch (Exception) { }

            // OnDisposed runs while the semaphore still exists. The base version disposes and
            // drops every queued item.
            OnDisposed();

            // Wait checks the flag before touching the semaphore, so it returns false rather than
            // reaching the disposed object.
            mSemaphoreCounter.Dispose();

        }

        /// <summary>
        /// OnDisposed():
        /// Description:
        ///     Dispose 처리시 데이터 처리를 위한 함수
        /// </summary>
        protected virtual void OnDisposed()
        {
            // Holds the list lock while each wrapper disposes its value, then empties the list. An
            // override that wants item disposal must call this base version.
            Monitor.Enter(mDelayItemList);
            try
            {
                for (LinkedListNode<ChildItemWithDelay> node = mDelayItemList.First; node != null; node = node.Next)
                {
                    node.Value.Dispose();
                }
                mDelayItemList.Clear();
            }
            finally
            {
                Monitor.Exit(mDelayItemList);
            }
        }
        /// <summary>
        /// Clear():
        ///    Queue Item 초기화
        /// </summary>
        public void Clear()
        {
            Monitor.Enter(mDelayItemList);
            try
            {
                for (LinkedListNode<ChildItemWithDelay> node = mDelayItemList.First; node != null; node = node.Next)
                {
                    node.Value.Dispose();
                    // Each removed item releases one signal, and another release follows after the
                    // lock is dropped. Clearing three items therefore adds four signals, and woken
                    // consumers may find Popup returning false.
                    mSemaphoreCounter.Release();
                }
                mDelayItemList.Clear();
            }
            finally
            {
                Monitor.Exit(mDelayItemList);
            }

            mSemaphoreCounter.Release();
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
            // Adds one signal with no item behind it. The consumer it wakes gets false or -1 from
            // its pop unless something was queued meanwhile.
            mSemaphoreCounter.Release();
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
            // Disposal is the only case that returns false without waiting.
            if (mIsDisposed)
            {
                return false;
            }
          
            try
            {
                if (delay_time > 0)
                {
                    // A positive timeout consumes one signal if one arrives in time, and the
                    // result reports whether it did.
                    return mSemaphoreCounter.Wait(delay_time);
                }
                else if (delay_time < 0)
                {
                    // A negative value blocks until a signal is taken. Zero takes nothing and
                    // falls through to true at once.
                    mSemaphoreCounter.Wait();
                }
            }
            catch (Exception)
            {
            }

            // Reached for zero, for a completed infinite wait, or after a swallowed semaphore
            // exception, so true alone does not prove a signal was consumed.
            return true;
        }

        public bool HasSignal()
        {
            // Reads CurrentCount without taking a signal, so another consumer may take it before
            // the caller acts.
            if ( mSemaphoreCounter.CurrentCount > 0 )
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reset():
        ///    대기 신호 초기화
        /// </summary>
        public void Reset()
        {
            try
            {
                if (mSemaphoreCounter.CurrentCount > 0)
                {
                    // Takes signals with a zero timeout until none is left. Signals released while
                    // the loop runs may be taken too.
                    while (mSemaphoreCounter.Wait(0))
                    {
                    }
                }
            }
            catch (Exception )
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
                // Read under the list lock; the value can be stale as soon as the lock is
                // released.
                Monitor.Enter(mDelayItemList);
                item_cnt = mDelayItemList.Count;
                Monitor.Exit(mDelayItemList);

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
            // TChild.Equals is called on each queued value, never on null, because Push rejects
            // null items.
            if (item == null || mIsDisposed)
            {
                return false;
            }

            Monitor.Enter(mDelayItemList);
            try
            {
                for (LinkedListNode<ChildItemWithDelay> node = mDelayItemList.First; node != null; node = node.Next)
                {
                    TChild child_item = node.Value.Value;
                    if (child_item.Equals(item))
                    {
                        return true;
                    }
                }
            }
            finally
            {
                Monitor.Exit(mDelayItemList);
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
        public bool Contain(Predicate<TChild> match)
        {
            if (match == null || mIsDisposed)
            {
                return false;
            }

            Monitor.Enter(mDelayItemList);
            try
            {
                for (LinkedListNode<ChildItemWithDelay> node = mDelayItemList.First; node != null; node = node.Next)
                {
                    // The predicate runs under the list lock in due-time order, and the scan stops
                    // at the first match.
                    if (match.Invoke(node.Value.Value))
                    {
                        return true;
                    }
                }
            }
            finally
            {
                Monitor.Exit(mDelayItemList);
            }

            return false;
        }
        /// <summary>
        /// ContainByKey():
        /// Description:
        ///     전달된 Key와 일치항목이 포함되어있는지 확인한다. : object.Equals() 함수 처리
        /// </summary>
        /// <param name="key">확인 대상 Key object</param>
        /// <returns>일치 여부</returns>
        public bool ContainByKey(object key)
        {
            // Uses the same comparison as Contain(object): each queued value's Equals is asked
            // about the key, so matching depends on how TChild defines Equals.
            if (key == null || mIsDisposed)
            {
                return false;
            }

            Monitor.Enter(mDelayItemList);
            try
            {
                for (LinkedListNode<ChildItemWithDelay> node = mDelayItemList.First; node != null; node = node.Next)
                {
                    TChild child_item = node.Value.Value;
                    if (child_item.Equals(key))
                    {
                        return true;
                    }
                }
            }
            finally
            {
                Monitor.Exit(mDelayItemList);
            }
            return false;
        }
        /// <summary>
        /// function:
        /// Description:
        ///     QUEUE에 대한 ITEM으로 이동하는 함수를 제공
        /// </summary>
        /// <param name="action">대상처리 DELEGATE</param>
        public void ForEach(Action<TChild> action)
        {
            if (action == null || mIsDisposed)
            {
                return;
            }

            Monitor.Enter(mDelayItemList);
            try
            {
                for (LinkedListNode<ChildItemWithDelay> node = mDelayItemList.First; node != null; node = node.Next)
                {
                    // The action runs on each item in due-time order while the lock is held, so
                    // other threads calling any locked member block until it returns.
                    action.Invoke(node.Value.Value);
                }
            }
            finally
            {
                Monitor.Exit(mDelayItemList);
            }
        }

        /// <summary>
        /// checkMaxLimitedAndRemoveFirst():
        /// Description:
        ///     Max Limited점검 처리
        /// </summary>
        private void checkMaxLimitedAndRemoveFirst()
        {
            // Called from Push with the lock held. The mMaxCount > 0 test always passes because
            // the constructor clamps to at least 1. One removal per call restores the cap, since
            // each Push adds a single item.
            if (mMaxCount > 0 && mDelayItemList.Count > mMaxCount)
            {
                long cur_ticks = DateTime.UtcNow.Ticks;
                // 5ms
                long range_ticks = 5 * TimeSpan.TicksPerMillisecond;

                ChildItemWithDelay remove_item = mDelayItemList.First.Value;
                // If the head has been due for at least 5 ms, it is dropped. Otherwise the
                // latest-due tail is dropped, and that can be the item just pushed. Example: max 2
                // with items due 20 ms ago, now and in 1 s drops the head; if the head were only 2
                // ms overdue, the 1 s item would go.
                if (cur_ticks - remove_item.StartTime >= range_ticks)
                {
                    mDelayItemList.RemoveFirst();
                }
                else
                {
                    remove_item = mDelayItemList.Last.Value;
                    mDelayItemList.RemoveLast();
                }

                if (remove_item != null)
                {
                    try { remove_item.Dispose(); }
                    catch (Exception) { }
                }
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
            if (item == null || mIsDisposed)
            {
                return 0;
            }

            int remove_cnt = 0;
            Monitor.Enter(mDelayItemList);
            try
            {
                LinkedListNode<ChildItemWithDelay> node = mDelayItemList.First;
                while (node != null)
                {
                    TChild child_item = node.Value.Value;
                    // Each equal item is unlinked and its wrapper disposed, which disposes the
                    // value if it is IDisposable.
                    if (child_item.Equals(item))
                    {
                        ChildItemWithDelay remove_node = node.Value;

                        LinkedListNode<ChildItemWithDelay> remove_tmp = node;

                        // The next node is read before removal because a removed node no longer
                        // links to its neighbours.
                        node = node.Next;
                        mDelayItemList.Remove(remove_tmp);

                        remove_cnt++;
                        remove_node.Dispose();
                    }
                    else
                    {
                        node = node.Next;
                    }
                }
            }
            finally
            {
                Monitor.Exit(mDelayItemList);
            }

            // Signals are not taken back, so the signal count can now exceed the item count.
            return remove_cnt;
        }
        /// <summary>
        /// remove():
        /// Description:
        ///      함수 Predicate를 적용하여 일치하는 항목을 queue에서 제거처리
        /// </summary>
        /// <param name="match">제거 조건 Predicate</param>
        /// <returns>제거된 항목의 갯수</returns>
        public int Remove(Predicate<TChild> match)
        {
            if (match == null || mIsDisposed)
            {
                return 0;
            }

            int remove_cnt = 0;
            Monitor.Enter(mDelayItemList);
            try
            {
                LinkedListNode<ChildItemWithDelay> node = mDelayItemList.First;
                while (node != null)
                {
                    // Unlike Remove(object), matched items are unlinked without being disposed, so
                    // their cleanup falls to the caller.
                    if (match.Invoke(node.Value.Value))
                    {
                        LinkedListNode<ChildItemWithDelay> remove_tmp = node;

                        node = node.Next;
                        mDelayItemList.Remove(remove_tmp);

                        remove_cnt++;
                    }
                    else
                    {
                        node = node.Next;
                    }
                }
            }
            finally
            {
                Monitor.Exit(mDelayItemList);
            }

            return remove_cnt;
        }

        /// <summary>
        /// removeTimeout():
        /// Description:
        ///     시간대기에 대한 기준에 의한 item 삭제 처리
        /// </summary>
        /// <param name="timeout">제거시간 ms/1000</param>
        /// <returns>삭제된 갯수</returns>
        public int RemoveTimeout(int timeout, Action<TChild> removeCallback = null)
        {
            if (mIsDisposed)
            {
                return 0;
            }

            long cur_ticks = DateTime.UtcNow.Ticks;
            // An item expires once its due time is at least timeout ms in the past, and StartTime
            // already includes any push delay. Example: timeout 1000 is 10,000,000 ticks, so an
            // item pushed at T with delay 500 expires at T + 1.5 s. Zero removes every item
            // already due.
            long last_ticks = timeout * TimeSpan.TicksPerMillisecond;
            int remove_cnt = 0;

            Monitor.Enter(mDelayItemList);
            try
            {
                LinkedListNode<ChildItemWithDelay> node = mDelayItemList.First;
                while (node != null)
                {
                    if (cur_ticks - node.Value.StartTime >= last_ticks)
                    {
                        TChild child_item = node.Value.Value;

                        LinkedListNode<ChildItemWithDelay> remove_tmp = node;

                        node = node.Next;
                        mDelayItemList.Remove(remove_tmp);

                        remove_cnt++;

                        // With a callback, the removed item is passed on undisposed for the
                        // callback to own, and the callback runs inside the list lock. Without
                        // one, IDisposable items are disposed and their exceptions ignored.
                        if (removeCallback != null)
                        {
                            removeCallback(child_item);
                        }
                        else if (child_item is IDisposable)
                        {
                            try { (child_item as IDisposable).Dispose(); }
                            catch (Exception) { }
                        }
                    }
                    else
                    {
                        node = node.Next;
                    }
                }
            }
            finally
            {
                Monitor.Exit(mDelayItemList);
            }

            return remove_cnt;
        }

        /// <summary>
        /// Push():
        /// Description:
        ///     queue에 전달된 Item을 삽입한다.( 대기시간 지정하지 않음)
        /// </summary>
        /// <param name="item">queue처리 object</param>
        public void Push(TChild item)
        {
            Push(item, 0);
        }
        /// <summary>
        /// Push():
        /// Description:
        ///     queue에 전달된 Item을 삽입한다.( 대기시간 지정 )
        /// </summary>
        /// <param name="item">queue처리 object</param>
        /// <param name="delay_time">지연시간 ms</param>
        public void Push(TChild item, int delay_time)
        {
            // Null items and pushes after disposal are dropped silently, with no signal.
            if (IsDispose() || item == null)
            {
                return;
            }
            ChildItemWithDelay node = new ChildItemWithDelay(item, delay_time);

            Monitor.Enter(mDelayItemList);
            try
            {
                LinkedListNode<ChildItemWithDelay> cur_node = mDelayItemList.First;
                for (; cur_node != null; cur_node = cur_node.Next)
                {
                    // The item is inserted before the first node due strictly later. This keeps
                    // the list ordered by StartTime and keeps equal due times in push order.
                    // Example: with items due at +100 ms and +300 ms, a push with delay 200 lands
                    // between them.
                    if (cur_node.Value.StartTime > node.StartTime)
                    {
                        mDelayItemList.AddBefore(cur_node, node);
                        break;
                    }
                }

                // cur_node is null only when the loop ran off the end without inserting, including
                // on an empty list.
                if (cur_node == null)
                {
                    mDelayItemList.AddLast(node);
                }

                // Trimming runs after insertion, so the new item is itself a candidate for
                // removal.
                checkMaxLimitedAndRemoveFirst();
            }
            finally
            {
                Monitor.Exit(mDelayItemList);
            }

            // Released after the lock is dropped and even when trimming removed an item, so a
            // woken consumer must cope with an empty pop.
            mSemaphoreCounter.Release();
        }


        /// <summary>
        /// popup():
        /// Description:
        ///     Queue에 등록된 Item 첫번째 항목 Pop Up 처리
        /// </summary>
        /// <param name="item">대상출력 object</param>
        /// <param name="actionFilter">대상항목 찾은 후 Filter 조건</param>
        /// <returns>대상 동작 유무</returns>
        public bool Popup(out TChild item, Func<TChild, long, bool> actionFilter = null)
        {
            Monitor.Enter(mDelayItemList);
            try
            {
                ChildItemWithDelay child_item = null;
                for (LinkedListNode<ChildItemWithDelay> node = mDelayItemList.First; node != null; node = node.Next)
                {
                    child_item = node.Value;
                    // Returns the first item in due-time order that the filter accepts. The filter
                    // also gets the item's StartTime in UTC ticks, so it can reject items not yet
                    // due. With no filter, the head is returned even if its due time is still
                    // ahead.
                    if (actionFilter == null || actionFilter(child_item.Value, child_item.StartTime))
                    {
                        item = child_item.Value;
                        // The item is unlinked without disposal, ownership passes to the caller,
                        // and no semaphore signal is taken.
                        mDelayItemList.Remove(node);
                        return true;
                    }
                }
            }
            finally
            {
                Monitor.Exit(mDelayItemList);
            }
            // Reached on an empty list or when the filter accepts nothing.
            item = default(TChild);
            return false;
        }
        /// <summary>
        /// popup():
        /// Description:
        ///     Queue에 등록된 Item 첫번째 항목 Pop Up 처리
        /// </summary>
        /// <param name="item">대상출력 object</param>
        /// <param name="actionFilter">대상항목 찾은 후 Filter 조건</param>
        /// <returns>대상 동작 유무</returns>
        public bool Popup(out TChild item, Predicate<TChild> actionFilter = null)
        {
            Monitor.Enter(mDelayItemList);
            try
            {
                ChildItemWithDelay child_item = null;
                for (LinkedListNode<ChildItemWithDelay> node = mDelayItemList.First; node != null; node = node.Next)
                {
                    child_item = node.Value;
                    // Works like the other overload, but the filter sees only the value, so due
                    // times are never checked.
                    if (actionFilter == null || actionFilter(child_item.Value))
                    {
                        item = child_item.Value;
                        mDelayItemList.Remove(node);
                        return true;
                    }
                }
            }
            finally
            {
                Monitor.Exit(mDelayItemList);
            }
            item = default(TChild);
            return false;
        }
        /// <summary>
        /// popupWithDelayTime():
        /// Description:
        ///     Queue에 등록된 Item 첫번째 항목 Pop Up 처리
        /// </summary>
        /// <param name="item">대상출력 object</param>
        /// <param name="actionFilter">대상항목 찾은 후 Filter 조건</param>
        /// <returns>대기시간 ( 0 : 즉시실행, -1:대상없음, >0: 지연된 ms 대기시간 )</returns>
        public int PopupWithDelayTime(out TChild item, Predicate<TChild> actionFilter = null)
        {
            item = default(TChild);
            ChildItemWithDelay child_item = null;

            Monitor.Enter(mDelayItemList);
            try
            {
                for (LinkedListNode<ChildItemWithDelay> node = mDelayItemList.First; node != null; node = node.Next)
                {
                    child_item = node.Value;
                    if (actionFilter == null || actionFilter(child_item.Value))
                    {
                        // Only the first accepted item is examined. Because the list is sorted, it
                        // is the earliest-due of the accepted ones, and tic is its remaining wait
                        // in ticks.
                        long tic = child_item.StartTime - DateTime.UtcNow.Ticks;
                        // 지연된 동작처리가 필요하지 않음
                        if (IsDispose() == true || mDelayItemList.Count >= mMaxCount || tic <= TimeSpan.TicksPerMillisecond)
                        {
                            // Handed out now when the queue is disposed, when the list is at or
                            // above mMaxCount, or when the item is due within 1 ms (10,000 ticks).
                            // It is unlinked without disposal.
                            mDelayItemList.Remove(node);
                            item = child_item.Value;
                            return 0;
                        }
                        else
                        {
                            // Otherwise the item stays queued and the remaining milliseconds are
                            // returned with truncation, so 2,500,000 ticks gives 250. If the value
                            // does not fit an int, Convert throws and 50 is returned instead.
                            try { return Convert.ToInt32(tic / TimeSpan.TicksPerMillisecond); }
                            catch { }
                            return 50;
                        }
                    }
                }
            }
            finally
            {
                Monitor.Exit(mDelayItemList);
            }

            // -1 means no item was accepted, including on an empty list; item stays default.
            return -1;
        }

    }
}
