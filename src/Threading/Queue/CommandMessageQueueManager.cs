/*
 * Keeps a time-ordered queue of command messages that producers push, optionally with a delay, and
 * consumers take from. A semaphore counts pushes so consumers can block until work arrives. Each
 * message is wrapped with a due time in UTC ticks, and the linked list stays sorted by that time,
 * with ties kept in arrival order. Every list access runs under a lock on the list itself. The
 * semaphore is released after each push and by Clear, SetSignal and Dispose, so a signal only
 * hints that an item may exist and Popup can still find the list empty. When the list grows past
 * its capacity, one entry is dropped and disposed right after the insert.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Zenteto.CommonModelLibrary.Model.Args;

namespace Zenteto.CommonModelLibrary.Threading.Queue
{
    /// <summary>
    /// 命令消息队列管理器
    /// </summary>
    public class CommandMessageQueueManager : IDisposable, ISignalResetEvent
    {
        #region internal class ChildItemWithDelayEventArgs
        /// <summary>
        /// Wraps one queued message with its due time; Equals compares payloads, so a wrapper also
        /// matches the bare message it holds.
        /// </summary>
        private class ChildItemWithDelayEventArgs : GenericEventArgs<SenderCommandMessageEventArgs>, IDisposable
        {
            /// <summary>
            /// 描述子对象入列的时间
            /// </summary>
            public readonly long StartTime;

            public ChildItemWithDelayEventArgs(SenderCommandMessageEventArgs item) : this(item, 0) { }

            /// <summary>
            /// The due time is the current UTC tick count plus the delay, and a delay_time of 0 or
            /// less means due now. Example: delay_time 200 adds 200 × 10,000 = 2,000,000 ticks. The
            /// multiply is done in long because TicksPerMillisecond is long, so large int delays
            /// don't overflow.
            /// </summary>
            public ChildItemWithDelayEventArgs(SenderCommandMessageEventArgs item, int delay_time) : base(item)
            {
                StartTime = DateTime.UtcNow.Ticks;
                if (delay_time > 0)
                {
                    StartTime += delay_time * TimeSpan.TicksPerMillisecond;
                }
            }

            public void Dispose()
            {
                // Disposes the payload and swallows any exception it throws, so the trimming and
                // clearing loops that call this keep going.
                if (this.Value != null)
                {
                    try
                    {
                        this.Value.Dispose();
                    }
                    catch (Exception) { }
                }
            }

            /// <summary>
            /// When given another wrapper it compares the two wrapped payloads; for anything else
            /// it compares its own payload to obj directly.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (obj == null) return false;
                if (obj is ChildItemWithDelayEventArgs)
                {
                    return Value.Equals(((ChildItemWithDelayEventArgs)obj).Value);
                }
                else
                {
                    return Value.Equals(obj);
                }
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }
        }
        #endregion // internal class ChildItemWithDelayEventArgs

        #region mDelayItemList
        /// <summary>
        /// 双链表，发布命令消息的队列，发布方入队，消费方出队
        /// </summary>
        private LinkedList<ChildItemWithDelayEventArgs> mDelayItemList;
        #endregion // mDelayItemList

        /// <summary>
        /// 最大延时时间
        /// </summary>
        public int MaxDelayTime { get; set; }

        #region mSemaphoreCounter
        /// <summary>
        /// 命令消息队列的线程信号量
        /// </summary>
        private SemaphoreSlim mSemaphoreCounter;
        #endregion // mSemaphoreCounter

        #region mIsDisposed
        /// <summary>
        /// 消费者任务中止通知
        /// </summary>
        private volatile bool mIsDisposed;
        #endregion // mIsDisposed

        #region mMaxCount
        private int mMaxCount;
        #endregion // mMaxCount

        #region CommandMessageQueueManager()
        /// <summary>
        /// 构造函数
        /// </summary>
        public CommandMessageQueueManager() : this(Int32.MaxValue)
        { }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="max"></param>
        public CommandMessageQueueManager(int max)
        {
            // Capacity is clamped to at least 2. The parameterless constructor passes
            // Int32.MaxValue, which a list count can never exceed, so no trimming happens in that
            // case.
            mMaxCount = Math.Max(2, max);
            this.MaxDelayTime = 3000;
            mIsDisposed = false;

            mDelayItemList = new LinkedList<ChildItemWithDelayEventArgs>();
            // Starts with zero signals, so consumers block in Wait until the first push releases
            // one.
            mSemaphoreCounter = new SemaphoreSlim(0, Int32.MaxValue);
        }
        #endregion // CommandMessageQueueManager()

        #region Dispose()
        /// <summary>
        /// 摧毁
        /// </summary>
        public void Dispose()
        {
            // The flag is tested and set under the list lock, so only the first call proceeds. Any
            // push holding the lock either finishes its release first or sees the flag and skips
            // the release.
            lock (mDelayItemList)
            {
                if (mIsDisposed) return;
                mIsDisposed = true;
            }
            // One release wakes a consumer blocked in Wait so it can return and observe IsDispose;
            // any later Wait returns false because the flag is already set.
            mSemaphoreCounter.Release();
            onDisposed();
            lock (mDelayItemList)
            {
                // Disposed under the lock so it can't overlap a push's in-lock release, which
                // checks mIsDisposed first.
                mSemaphoreCounter.Dispose();
            }
        }

        /// <summary>
        /// Disposes every queued payload and empties the list; subclasses can override it, and
        /// Dispose calls it after waking the waiter.
        /// </summary>
        protected virtual void onDisposed()
        {
            lock (mDelayItemList)
            {
                for (LinkedListNode<ChildItemWithDelayEventArgs> pos = mDelayItemList.First; pos != null; pos = pos.Next)
                {
                    pos.Value.Dispose();
                }
                mDelayItemList.Clear();
            }
        }
        #endregion // Dispose()

        /// <summary>
        /// 清空信号并销毁队列里的子命令消息
        /// </summary>
        public void Clear()
        {
            // Each discarded item releases one signal, and one more is released after the loop, so
            // even an empty queue gets a signal. A consumer woken this way calls Popup, finds
            // nothing, and gets false.
            lock (mDelayItemList)
            {
                for (var pos = mDelayItemList.First; pos != null; pos = pos.Next)
                {
                    pos.Value.Dispose();
                    mSemaphoreCounter.Release();
                }
                mDelayItemList.Clear();
            }

            mSemaphoreCounter.Release();
        }

        #region mIsDisposed
        /// <summary>
        /// 命令消息队列是否中止工作
        /// </summary>
        /// <returns></returns>
        public bool IsDispose()
        {
            return mIsDisposed;
        }
        #endregion // mIsDisposed

        #region SemaphoreCounter
        /// <summary>
        /// 信号＋1: SemaphoreCounter.Release()
        /// </summary>
        public void SetSignal()
        {
            // Adds a signal without adding an item, so a blocked consumer wakes and its Popup may
            // return false.
            mSemaphoreCounter.Release();
        }

        /// <summary>
        /// 命令消息队列是否可以出队命令消息了: true=有命令消息待发布 false=无命令消息待发布
        /// SemaphoreCounter.CurrentCount
        /// </summary>
        public bool HasSignal()
        {
            // Reads the count without taking a signal; the value can change right after this
            // returns.
            if (mSemaphoreCounter.CurrentCount > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 等待命令消息有内容可以出队: SemaphoreCounter.Wait()
        /// </summary>
        /// <returns></returns>
        public bool Wait()
        {
            return Wait(-1);
        }
        /// <summary>
        /// 等待命令消息有内容可以出队: SemaphoreCounter.Wait(milliseconds_timeout)
        /// </summary>
        /// <param name="delay_time">延时时间</param>
        /// <returns></returns>
        public bool Wait(int delay_time)
        {
            // After Dispose, every call returns false at once without touching the semaphore.
            if (mIsDisposed)
            {
                return false;
            }

            // A positive delay_time waits at most that many ms and returns whether a signal was
            // taken. A negative value waits without limit and returns true. Zero returns true
            // without consuming any signal.
            if (delay_time > 0)
            {
                return mSemaphoreCounter.Wait(delay_time);
            }
            else if (delay_time < 0)
            {
                mSemaphoreCounter.Wait();
            }
            return true;
        }

        /// <summary>
        /// 清空命令消息隊列的信号
        /// 清空后剩余的信号对象不保证可以出队
        /// </summary>
        public void Reset()
        {
            try
            {
                // Drains signals with zero-timeout waits until none remain, swallowing exceptions
                // such as those from an already disposed semaphore. Items stay in the list, so
                // pending messages are left without matching signals.
                while (mSemaphoreCounter.CurrentCount > 0 && mSemaphoreCounter.Wait(0))
                {
                }
            }
            catch (Exception)
            { }
        }
        #endregion // SemaphoreCounter

        #region Count
        /// <summary>
        /// 命令消息队列里待发布的命令消息数
        /// </summary>
        public int Count
        {
            get
            {
                lock (mDelayItemList)
                {
                    return mDelayItemList.Count;
                }
            }
        }
        #endregion // Count

        #region checkMaxLimitedAndRemoveFirst()
        /// <summary>
        /// 超出队列容量检查：
        /// 如果队列的当前命令消息数超过最大长度，先查看队列里的第一条命令消息是否已到期超过5毫秒，是则丢弃第一条命令消息
        /// 否则丢弃队列里的最后一条命令消息
        /// </summary>
        private void checkMaxLimitedAndRemoveFirst()
        {
            // Runs under the caller's lock right after one insert, so the list is at most one over
            // capacity and a single removal restores it. Example with capacity 2 and three
            // entries: if the head fell due 5 ms or more ago it is dropped; otherwise the
            // latest-due tail is dropped, which may be the item just pushed.
            if (mMaxCount > 0 && mDelayItemList.Count > mMaxCount)
            {
                long now = DateTime.UtcNow.Ticks;
                // 5 ms in ticks: 5 × 10,000 = 50,000.
                long defaultMax = 5 * TimeSpan.TicksPerMillisecond;

                ChildItemWithDelayEventArgs wantedRemoveItem = mDelayItemList.First.Value;
                if ((now - wantedRemoveItem.StartTime) >= defaultMax)
                {
                    // 第一条命令消息已到期超过5毫秒，则只丢弃队列里的第一条命令消息
                    mDelayItemList.RemoveFirst();
                }
                else
                {
                    // 否则丢弃队列里的最后一条命令消息
                    wantedRemoveItem = mDelayItemList.Last.Value;
                    mDelayItemList.RemoveLast();
                }
                // 释放该命令消息对象
                if (wantedRemoveItem != null)
                {
                    try
                    {
                        wantedRemoveItem.Dispose();
                    }
                    catch (Exception) { }
                }
            }
        }
        #endregion // checkMaxLimitedAndRemoveFirst()

        #region Contain | Remove
        /// <summary>
        /// 判断该命令消息是否在队列中
        /// </summary>
        /// <param name="cmd">命令消息的 指令</param>
        /// <param name="sender">命令消息的 发送方</param>
        /// <returns></returns>
        public bool Contain(UInt32 cmd, Object sender = null)
        {
            // Matches on Command. A null sender matches any sender; otherwise sender.Equals
            // decides. Returns on the first match.
            lock (mDelayItemList)
            {
                for (var pos = mDelayItemList.First; pos != null; pos = pos.Next)
                {
                    SenderCommandMessageEventArgs itemRef = pos.Value.Value;
                    if (itemRef.Value.Command.Equals(cmd))
                    {
                        if (sender == null || sender.Equals(itemRef.Sender))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }
        /// <summary>
        /// 从命令消息队列里移除该命令消息：
        /// 移除队列中同一 指令 且发送方一致的所有命令消息，返回移除的数量
        /// </summary>
        /// <param name="cmd">命令消息的 指令</param>
        /// <param name="sender">命令消息的 发送方</param>
        /// <returns></returns>
        public int Remove(UInt32 cmd, Object sender = null)
        {
            // Uses the same matching rule as Contain, but removes and disposes every match and
            // returns how many were removed.
            int num = 0;
            lock (mDelayItemList)
            {
                LinkedListNode<ChildItemWithDelayEventArgs> pos = mDelayItemList.First;
                while (pos != null)
                {
                    SenderCommandMessageEventArgs itemRef = pos.Value.Value;
                    if (itemRef.Value.Command.Equals(cmd))
                    {
                        if (sender == null || sender.Equals(itemRef.Sender))
                        {
                            var tmp = pos.Value;
                            var removedNode = pos;
                            // Advance before unlinking, because a removed LinkedListNode's Next
                            // becomes null and the walk would stop early.
                            pos = pos.Next;
                            mDelayItemList.Remove(removedNode);
                            ++num;
                            // Disposed after it is unlinked and while the lock is still held, so
                            // no other thread can reach it through the list.
                            tmp.Dispose();
                            continue;
                        }
                    }

                    pos = pos.Next;
                }
            }

            return num;
        }
        #endregion // Contain | Remove

        #region Push
        /// <summary>
        /// 命令消息入队
        /// </summary>
        /// <param name="item">命令消息对象</param>
        public void Push(SenderCommandMessageEventArgs item) { Push(item, 0); }

        /// <summary>
        /// 命令消息入队
        /// </summary>
        /// <param name="item">命令消息对象</param>
        /// <param name="delay_time">该命令消息执行前的延时时间</param>
        public void Push(SenderCommandMessageEventArgs item, int delay_time)
        {
            // Null items, and any pushes after Dispose, are dropped silently with no signal.
            if (mIsDisposed || item == null) return;

            ChildItemWithDelayEventArgs child = new ChildItemWithDelayEventArgs(item, delay_time);
            lock (mDelayItemList)
            {
                LinkedListNode<ChildItemWithDelayEventArgs> pos = mDelayItemList.First;
                for (; pos != null; pos = pos.Next)
                {
                    // Inserted before the first entry that is due strictly later, so entries with
                    // equal due times keep push order. Example: with due times 10, 20, 20, 30, a
                    // new 20 goes in before 30.
                    if (pos.Value.StartTime > child.StartTime)
                    {
                        mDelayItemList.AddBefore(pos, child);
                        break;
                    }
                }
                // 尾部加入
                if (pos == null)
                {
                    mDelayItemList.AddLast(child);
                }

                // Trimming may remove the item just added; the signal below is released either
                // way.
                checkMaxLimitedAndRemoveFirst();

                // 命令消息队列有消息了，又可以出队了，设置队列可以工作了
                if (!mIsDisposed) mSemaphoreCounter.Release();
            }
        }

        /// <summary>
        /// 将属于相同主题的命令消息从队列中移除，用于后续的已执行的命令消息抢断剩余的命令消息，如发布线程任务： 
        /// 在集合里找一下自己，看发布命令的对象是否一致
        /// 回收残留队列中遇到的多余的同一 指令 的命令消息（已执行或者被抢断掉的线程任务）
        /// 再插入
        /// </summary>
        /// <param name="item">命令消息对象</param>
        /// <param name="delay_time">命令消息的抢断延时时间</param>
        public void PushAndRemove(SenderCommandMessageEventArgs item, int delay_time)
        {
            // Same null and disposed guard as Push.
            if (IsDispose() || item == null) return;

            ChildItemWithDelayEventArgs child = new ChildItemWithDelayEventArgs(item, delay_time);
            lock (mDelayItemList)
            {
                bool finished = false;
                LinkedListNode<ChildItemWithDelayEventArgs> pos = mDelayItemList.First;
                while (pos != null)
                {
                    SenderCommandMessageEventArgs itemRef = pos.Value.Value;
                    // Matching uses the new item's Command and Sender; a null Sender removes every
                    // entry with that Command, whoever sent it.
                    if (itemRef.Value.Command.Equals(item.Value.Command))
                    {
                        if (item.Sender == null || item.Sender.Equals(itemRef.Sender))
                        {
                            var tmp = pos.Value;
                            var removedNode = pos;
                            // Steps past the node before unlinking it, for the same reason as in
                            // Remove.
                            pos = pos.Next;
                            mDelayItemList.Remove(removedNode);
                            tmp.Dispose();
                            continue;
                        }
                    }
                    if (!finished)
                    {
                        // The insertion point is chosen only among entries that survive removal.
                        // The new node goes in before pos and the walk continues from pos, so it
                        // is never tested against itself.
                        if (pos.Value.StartTime > child.StartTime)
                        {
                            mDelayItemList.AddBefore(pos, child);
                            finished = true;
                        }
                    }

                    pos = pos.Next;
                }
                // 尾部加入
                if (!finished)
                {
                    mDelayItemList.AddLast(child);
                }

                checkMaxLimitedAndRemoveFirst();
                // 命令消息队列有消息了，又可以出队了，设置队列可以工作了
                if (!mIsDisposed) mSemaphoreCounter.Release();
            }
        }

        /// <summary>
        /// 尝试命令消息入队，放弃已经在队列里的命令消息
        /// </summary>
        /// <param name="item">命令消息对象</param>
        /// <param name="delay_time">命令消息的抢断延时时间</param>
        public bool PushAndIgnore(SenderCommandMessageEventArgs item, int delay_time)
        {
            // Returns false and inserts nothing when the queue is disposed or the item is null. It
            // also does so when an entry with the same Command and a matching Sender is already
            // queued; a null Sender matches any sender.
            if (IsDispose() || item == null) return false;

            ChildItemWithDelayEventArgs child = new ChildItemWithDelayEventArgs(item, delay_time);
            lock (mDelayItemList)
            {
                LinkedListNode<ChildItemWithDelayEventArgs> posInsert = null;
                for (LinkedListNode<ChildItemWithDelayEventArgs> pos = mDelayItemList.First; pos != null; pos = pos.Next)
                {
                    SenderCommandMessageEventArgs itemRef = pos.Value.Value;
                    if (itemRef.Value.Command.Equals(item.Value.Command))
                    {
                        if (item.Sender == null || item.Sender.Equals(itemRef.Sender))
                        {
                            return false;
                        }
                    }
                    // Only the first later-due entry is remembered, but the scan keeps going
                    // because a duplicate further on must still reject the push.
                    if (posInsert == null)
                    {
                        if (pos.Value.StartTime > child.StartTime)
                        {
                            posInsert = pos;
                        }
                    }
                }
                if (posInsert != null)
                {
                    mDelayItemList.AddBefore(posInsert, child);
                }
                else
                {
                    mDelayItemList.AddLast(child);
                }

                checkMaxLimitedAndRemoveFirst();
                // 命令消息队列有消息了，又可以出队了，设置队列可以工作了
                if (!mIsDisposed) mSemaphoreCounter.Release();
            }

            // True means the item was inserted, though trimming may already have dropped it.
            return true;
        }
        #endregion // Push

        #region Popup | PopupWithDelayTime
        /// <summary>
        /// 命令消息出队
        /// </summary>
        /// <param name="item">命令消息对象</param>
        /// <returns>true=取出了命令消息对象 false=队列为空</returns>
        public bool Popup(out SenderCommandMessageEventArgs item)
        {
            // Takes the head whatever its due time. The wrapper is not disposed, so ownership of
            // the payload passes to the caller.
            ChildItemWithDelayEventArgs child = null;
            item = null;
            lock (mDelayItemList)
            {
                if (mDelayItemList.First != null)
                {
                    child = mDelayItemList.First.Value;
                    mDelayItemList.RemoveFirst();
                    item = child.Value;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 命令消息出队
        /// </summary>
        /// <param name="item">命令消息对象</param>
        /// <returns>-1,0或正整数:-1 = 命令消息队里没有命令消息了 0=返回后,需要发布下一条命令消息 正整数=返回的命令消息还有等待时间</returns>
        public int PopupWithDelayTime(out SenderCommandMessageEventArgs item)
        {
            ChildItemWithDelayEventArgs child = null;
            item = null;
            lock (mDelayItemList)
            {
                if (mDelayItemList.First != null)
                {
                    child = mDelayItemList.First.Value;

                    // After Dispose, or while the list is over capacity, the head is handed out at
                    // once with 0 even if it is not yet due.
                    if (IsDispose() || mDelayItemList.Count > mMaxCount)
                    {
                        mDelayItemList.RemoveFirst();
                        item = child.Value;
                        return 0;
                    }

                    // Remaining wait in ticks; anything up to 1 ms counts as due. Example: a head
                    // due 50 ms from now gives 500,000 ticks, which is more than 10,000, so 50 is
                    // returned and the head stays queued.
                    long stamp = child.StartTime - DateTime.UtcNow.Ticks;
                    if (stamp <= TimeSpan.TicksPerMillisecond)
                    {
                        mDelayItemList.RemoveFirst();
                        item = child.Value;
                        return 0;
                    }

                    // Converts the wait to milliseconds for the caller to sleep; if it doesn't fit
                    // in an int, Convert throws and 10 is returned instead.
                    try { return Convert.ToInt32(stamp / TimeSpan.TicksPerMillisecond); }
                    catch { }
                    return 10;
                }
            }

            // -1 is returned only when the list is empty.
            return -1;
        }
        #endregion // Popup | PopupWithDelayTime
    }
}
