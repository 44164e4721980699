/*
 * Collects warning start and stop requests from any thread, queues them and hands them one at a
 * time to a single background thread that passes them on to registered consumers. A start request
 * is offered to the consumers whose SupportStyle shares a bit with its style, and the first one
 * that accepts stores it at the head of its own linked list of held warnings. A stop request
 * removes every held item with the same sender and an overlapping style from each consumer's list
 * and notifies that consumer, then either starts the warning now at the head again or hides a form
 * consumer whose list has become empty. The consumer dictionary, and the lists inside it, are
 * guarded by locking the dictionary itself. Calls into a consumer that implements
 * ISynchronizeInvoke are marshalled onto its thread. Dispose ends the background loop, and after
 * it every public method returns without doing anything.
 */
using Zenteto.CommonModelLibrary.Base;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Threading.Queue;
using Zenteto.CommonModelLibrary.Utils;
using Zenteto.Logging;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;

namespace Zenteto.CommonModelLibrary.Controller
{
    /// <summary>
    /// 系统各种异常警报的管理器
    /// </summary>
    public sealed class WarningManager : SingletonUtils<WarningManager>, IDisposable
    {
        /// <summary>
        /// One static logger, shared by the manager and its nested item classes.
        /// </summary>
        private static readonly ILogger sLog = LoggerFactory.ForContext("WarningManager");

        /// <summary>
        /// Holds each registered consumer and the warnings it currently shows, with the newest
        /// accepted one first, because AddFirst is used. The dictionary object is also the lock for
        /// itself and for every list it holds.
        /// </summary>
        private readonly Dictionary<IWarningConsumer, LinkedList<WarningItemInfo>> mWarningConsumerList;
        /// <summary>
        /// Pending start and stop items. Public methods push them from any thread, and only the
        /// background loop pops them.
        /// </summary>
        private readonly SimpleQueueManager<WarningItemBaseInfo> mWarningList;
        /// <summary>
        /// Auto-reset event that starts signaled. Register, Unregister and Dispose set it.
        /// </summary>
        private readonly AutoResetEvent mSignalEvent;
        private Thread mThread;
        /// <summary>
        /// Once true, every public method returns at once and the background loop exits when it
        /// next checks this flag.
        /// </summary>
        public bool IsDisposed { get; private set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        private WarningManager()
        {
            IsDisposed           = false;
            mSignalEvent         = new AutoResetEvent(true);
            mWarningConsumerList = new Dictionary<IWarningConsumer, LinkedList<WarningItemInfo>>();
            mWarningList         = new SimpleQueueManager<WarningItemBaseInfo>();
            // Each pass pops at most one item, dispatches it by its runtime type and then calls
            // Wait(5000) on the queue before checking IsDisposed again.
            mThread              = new Thread(m =>
            {
                while (!IsDisposed)
                {
                    try
                    {
                        WarningItemBaseInfo item;
                        // Popup returns false when nothing is queued, and then nothing is
                        // dispatched on this pass.
                        if (mWarningList.Popup(out item))
                        {
                            // StopWarningItemInfo and WarningItemInfo are sibling classes, so the
                            // order of these type tests does not matter.
                            if (item is WarningItemInfo)
                            {
                                notifyConsumerStart(item as WarningItemInfo);
                            }
                            else if (item is StopWarningItemInfo)
                            {
                                notifyConsumerStop(item as StopWarningItemInfo);
                            }
                            else
                            {
                                // Any other subclass of WarningItemBaseInfo is only logged and
                                // then dropped.
                                sLog.Warnf("not support the warning item class.{0}..", item.GetType().FullName);
                            }
                        }

                        mWarningList.Wait(5000);
                    }
                    catch (Exception ex)
                    {
                        // Catching here keeps the thread alive. This covers consumer exceptions
                        // and the ThreadInterruptedException that Dispose causes, after which the
                        // loop re-checks IsDisposed.
                        sLog.Warnf("background thread exception:{0}", ex.ToString());
                    }
                }
            });
            // A background thread does not keep the process running on its own.
            mThread.IsBackground = true;
            mThread.Start();
        }

        public void Dispose()
        {
            // A repeated Dispose call returns here and does no further work.
            if (IsDisposed)
            {
                return;
            }

            // The flag is set before the queue is disposed and the thread is interrupted, so the
            // loop stops taking items before those resources go away.
            IsDisposed = true;
            mSignalEvent.Set();
            mWarningList.Dispose();
            if (mThread != null)
            {
                // Interrupt breaks a blocking Wait so the thread sees IsDisposed without waiting
                // out the 5000 ms.
                mThread.Interrupt();
            }
            mSignalEvent.Set();
        }

        /// <summary>
        /// 消费者向管理器注册; 注销操作，因此在开始注册和注销操作都发送信号给后台线程，以统一进行工作;
        /// </summary>
        /// <param name="consumer"></param>
        public void RegisterConsumer(IWarningConsumer consumer)
        {
            if (IsDisposed)
            {
                return;
            }

            if (consumer == null)
            {
                throw new ArgumentNullException("IWarningConsumer can't be null...");
            }

            // The decision is made under the lock, while logging and signaling happen after it is
            // released.
            bool isNew = false;
            lock (mWarningConsumerList)
            {
                // Registering the same consumer twice is ignored, and the list of warnings it
                // already holds is kept.
                if (false == mWarningConsumerList.ContainsKey(consumer))
                {
                    mWarningConsumerList.Add(consumer, new LinkedList<WarningItemInfo>());
                    isNew = true;
                }
            }
            sLog.Infof("RegisterConsumer(1), register consumer:{0} result:{1}", consumer, isNew);
            if (isNew)
            {
                mSignalEvent.Set();
            }
        }

        /// <summary>
        /// 消费者向管理器注销; 
        /// </summary>
        /// <param name="consumer"></param>
        public void UnregisterConsumer(IWarningConsumer consumer)
        {
            if (IsDisposed)
            {
                return;
            }

            if (consumer == null)
            {
                throw new ArgumentNullException("IWarningConsumer can't be null...");
            }

            // The head of the consumer's list is taken and the entry is removed under the lock.
            // The list is then walked without the lock, so the PerformStopped callbacks do not run
            // while the dictionary is locked.
            LinkedListNode<WarningItemInfo> node = null;
            bool exist = false;
            lock (mWarningConsumerList)
            {
                if (mWarningConsumerList.ContainsKey(consumer))
                {
                    node = mWarningConsumerList[consumer].First;
                }
                exist = mWarningConsumerList.Remove(consumer);
            }
            sLog.Infof("UnregisterConsumer(1), unregister consumer:{0} result:{1}", consumer, exist);
            while (node != null)
            {
                // 通知方法收回(由其他告警信息PUSH，POP，雖然已經不再受某人在監控，那方法仍然會保持原始狀態，直到其他告警信息來臨才會還原原始狀態)
                // 由于注销就将其彻底删除吧，因此恢复动作一定要在UnregisterConsumer执行过程中完成
                // 1:主动请求报警的地方，必须在之后全权负责其事完成;
                // 2:经由WarningManager服务配置的，WarningManager报警将自动按照其方式处理;
                node.Value.PerformStopped(consumer);
                node = node.Next;
            }
            if (exist)
            {
                mSignalEvent.Set();
            }
        }

        /// <summary>
        /// Copies the dictionary's pairs under the lock so that registration from another thread
        /// cannot break the enumeration. The lists inside the copy are the same objects as those in
        /// the dictionary, so later changes to them are made under the lock again. Consumers are
        /// tried in the copy's order, and the method returns after the first one that accepts, so
        /// each start item is held by at most one consumer.
        /// </summary>
        private void notifyConsumerStart(WarningItemInfo info)
        {
            List<KeyValuePair<IWarningConsumer, LinkedList<WarningItemInfo>>> consumerList;
            lock (mWarningConsumerList)
            {
                consumerList = new List<KeyValuePair<IWarningConsumer, LinkedList<WarningItemInfo>>>(mWarningConsumerList);
            }
            {
                // 由于消费者会注册进来，就有可能导致枚举器会报错;
                foreach (var item in consumerList)
                {
                    // Bitwise flag test. For example, with an info style of 2, a consumer
                    // supporting 1|2 = 3 gives 2 & 3 = 2 and is offered the item, while a consumer
                    // supporting only 1 gives 0 and is skipped.
                    if ((info.WarningStyle & item.Key.SupportStyle) == 0)
                    {
                        continue;
                    }

                    var findNode = item.Value.First;
                    while (findNode != null)
                    {
                        // A held item with an equal Sender and exactly the same style counts as
                        // already shown, so a repeated start is only logged at the else branch
                        // below.
                        if (findNode.Value.Sender.Equals(info.Sender) && findNode.Value.WarningStyle == info.WarningStyle)
                        {
                            break;
                        }
                        findNode = findNode.Next;
                    }
                    if (findNode == null)
                    {
                        try
                        {
                            // RequestStart may run the consumer's handler synchronously on the
                            // consumer's own thread, and it returns false if the consumer refuses
                            // or its handler throws.
                            if (info.RequestStart(item.Key))
                            {
                                lock (mWarningConsumerList)
                                {
                                    item.Value.AddFirst(info);
                                }
                                // Later consumers in the copy are not offered this item once one
                                // has accepted it.
                                return;
                            }
                            else
                            {
                                // After a refusal the loop moves on to the next matching consumer.
                                sLog.Warnf("notifyConsumerStart(4), RequestStart warning:{0}, style:{1} failed", info.Sender.ToString(), info.WarningStyle);
                            }
                        }
                        catch (Exception ex)
                        {
                            sLog.Warnf("notifyConsumerStart(5), RequestStart warning:{0}, style:{1} exception:{2}", info.Sender.ToString(), info.WarningStyle, ex.ToString());
                            // An ObjectDisposedException is taken to mean the consumer no longer
                            // exists. Its entry is dropped together with its held list, without
                            // calling PerformStopped, and this item is not offered to any
                            // remaining consumer.
                            if (ex is ObjectDisposedException)
                            {
                                //由于通知的消费者，FORM已经不存在，因此得注销消费者
                                lock (mWarningConsumerList)
                                {
                                    mWarningConsumerList.Remove(item.Key);
                                }
                                return;
                            }
                        }
                    }
                    else
                    {
                        sLog.Infof("notifyConsumerStart(7), warning:{0}, style:{1} existing...", info.Sender.ToString(), info.WarningStyle);
                    }
                }
            }
        }

        /// <summary>
        /// Works on a copy of the keys taken under the lock. For each matching consumer it removes
        /// every held item from the same sender whose style overlaps the request and calls
        /// RequestStop with the overlapping bits. If anything was removed, it restarts the new head
        /// of the list, or hides a form consumer whose list is now empty.
        /// </summary>
        private void notifyConsumerStop(StopWarningItemInfo info)
        {
            List<IWarningConsumer> consumerList = null;
            lock (mWarningConsumerList)
            {
                if (mWarningConsumerList.Count > 0)
                {
                    consumerList = new List<IWarningConsumer>(mWarningConsumerList.Keys);
                }
            }
            if (consumerList == null || consumerList.Count == 0)
            {
                // With no consumers registered, a stop request is logged and dropped.
                sLog.Warnf("notifyConsumerStop(1), no found any consumer...");
                return;
            }
            foreach (var item in consumerList)
            {
                // A style that is not positive matches every consumer, whatever its SupportStyle.
                if (info.WarningStyle <= 0 || (info.WarningStyle & item.SupportStyle) != 0)
                {
                    LinkedList<WarningItemInfo> list = null;
                    lock (mWarningConsumerList)
                    {
                        //注意：在LOCK的过程中，是有可能将消费者彻底注销掉的，因此应该注意。
                        if (mWarningConsumerList.ContainsKey(item))
                        {
                            // The list is fetched again under the lock because the consumer may
                            // have been unregistered after the key copy was made.
                            list = mWarningConsumerList[item];
                        }
                    }
                    //如果没有注销，去除警报项并且通知第一个警报项完成;
                    if (list != null && list.Count != 0)
                    {
                        bool hideException = false;
                        int oldCount       = list.Count;
                        var findNode       = list.First;
                        while (findNode != null)
                        {
                            // Only the sender decides a match at this level. The style test inside
                            // then chooses which of that sender's items are removed.
                            if (findNode.Value.Sender.Equals(info.Sender))
                            {
                                //有一个风格被清除就会被唤醒!!!
                                if (info.WarningStyle == EnumWarningStyle.None || (findNode.Value.WarningStyle & info.WarningStyle) > 0)
                                {
                                    // Only the overlapping bits are reported. For example, an item
                                    // of style 2 and a request of 2|4 give 2. If the overlap
                                    // equals None, the item's own style is reported instead.
                                    var informStyle = findNode.Value.WarningStyle & info.WarningStyle;
                                    if (informStyle == EnumWarningStyle.None)
                                    {
                                        informStyle = findNode.Value.WarningStyle;
                                    }
                                    sLog.Infof("notifyConsumerStop(2), RequestStop warning:{0}, style:{1}, consumer:{2} failed", info.Sender.ToString(), info.WarningStyle, item);
                                    try
                                    {
                                        // RequestStop does nothing for an item that currently has
                                        // no consumer. Otherwise it clears the item's consumer and
                                        // notifies it.
                                        findNode.Value.RequestStop(informStyle);
                                    }
                                    catch (Exception ex)
                                    {
                                        sLog.Warnf("notifyConsumerStop(5), RequestStop warning:{0}, style:{1} exception:{2}", info.Sender.ToString(), info.WarningStyle, ex.ToString());
                                        // A disposed consumer is unregistered and its list
                                        // cleared. hideException then skips the restart and hide
                                        // step below, which would only touch the dead consumer
                                        // again.
                                        if (ex is ObjectDisposedException)
                                        {
                                            lock (mWarningConsumerList)
                                            {
                                                mWarningConsumerList.Remove(item);
                                            }
                                            hideException = true;
                                            //全部清除
                                            list.Clear();
                                            break;
                                        }
                                    }

                                    // The loop moves to the next node before removing the current
                                    // one so the walk can go on. The continue statement skips the
                                    // advance at the end of the loop, which would otherwise move
                                    // past a node without checking it.
                                    var deleteNode = findNode;
                                    findNode       = findNode.Next;
                                    list.Remove(deleteNode);
                                    continue;
                                }
                            }
                            findNode = findNode.Next;
                        }
                        //当有刪除動作時，那就算是有新增或刪除都應當再次執行它
                        //一旦完，最後一項了，且沒有再執行前哪怕通知應該還原(如果有可殺，又顯示可殺，
                        //可殺在用戶強行終止時又得重復執行)
                        //如果已經終止了，就不要管了
                        if (!hideException && list.Count != oldCount)
                        {
                            sLog.Infof("notifyConsumerStop(7), warning:{0}, style:{1}, consumer:{2}, warning.count:{3} -> {4}", info.Sender.ToString(), info.WarningStyle, item, oldCount, list.Count);
                            try
                            {
                                if (list.First != null)
                                {
                                    list.First.Value.RequestStart(item);
                                }
                                else if (item is IFormWarningConsumer)
                                {
                                    // BeginInvoke queues Hide on the consumer's thread and does
                                    // not wait for it. Exceptions raised there never reach the
                                    // outer catch, so the lambda handles them itself.
                                    if (typeof(ISynchronizeInvoke).IsAssignableFrom(item.GetType()))
                                    {
                                        (item as ISynchronizeInvoke).BeginInvoke(new Action<IFormWarningConsumer>(m =>
                                        {
                                            try
                                            {
                                                m.Hide();
                                            }
                                            catch(Exception ex)
                                            {
                                                sLog.Warnf("notifyConsumerStop(10), request hide consumer:{0}, xception:{1}", m, ex.ToString());
                                                if (ex is ObjectDisposedException)
                                                {
                                                    lock (mWarningConsumerList)
                                                    {
                                                        mWarningConsumerList.Remove(m);
                                                    }
                                                }
                                            }
                                        }), new object[] { item });
                                    }
                                    else
                                    {
                                        try
                                        {
                                            (item as IFormWarningConsumer).Hide();
                                        }
                                        catch(Exception ex)
                                        {
                                            sLog.Warnf("notifyConsumerStop(11), request hide consumer:{0}, xception:{1}", item, ex.ToString());
                                            if (ex is ObjectDisposedException)
                                            {
                                                lock (mWarningConsumerList)
                                                {
                                                    mWarningConsumerList.Remove(item);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // Covers exceptions from restarting the next head and from the
                                // direct Hide path. A disposed consumer is unregistered here too.
                                sLog.Warnf("notifyConsumerStop(8), RequestStart next warning:{0}, style:{1} exception:{2}", info.Sender.ToString(), info.WarningStyle, ex.ToString());
                                if (ex is ObjectDisposedException)
                                {
                                    lock (mWarningConsumerList)
                                    {
                                        mWarningConsumerList.Remove(item);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return;
        }

        /// <summary>
        /// Target of every item callback: it turns a finished warning into a stop request with the
        /// same sender and style, which the background thread then applies to all consumers.
        /// RequestStop clears the item's Consumer before running the callback, so on that path this
        /// returns early and does not queue another stop. When a consumer calls PerformStopped,
        /// Consumer is still set and the stop is queued. Both paths return 0.
        /// </summary>
        int PerformWarningFromConsumer(WarningItemInfo info)
        {
            if (info == null || info.Consumer == null)
            {
                return 0;
            }
            mWarningList.Push(new StopWarningItemInfo(info.Sender, info.WarningStyle));
            return 0;
        }

        /// <summary>
        /// Counts distinct senders across all consumers' lists under the lock, using Equals through
        /// List.Contains. For example, consumer X holding (s1, 1) and (s1, 2) and consumer Y
        /// holding (s2, 1) gives 2.
        /// </summary>
        public int GetWarningCount()
        {
            List<object> list = new List<object>();
            lock (mWarningConsumerList)
            {
                foreach (var item in mWarningConsumerList)
                {
                    LinkedListNode<WarningItemInfo> findNode = item.Value.First;
                    while (findNode != null)
                    {
                        if (false == list.Contains(findNode.Value.Sender))
                        {
                            list.Add(findNode.Value.Sender);
                        }
                        findNode = findNode.Next;
                    }
                }
            }

            return list.Count;
        }

        public void StartWarning(object sender, EnumWarningStyle warning_style)
        {
            if (IsDisposed)
            {
                return;
            }

            if (sender == null)
            {
                throw new ArgumentNullException("warning sender can't be null...");
            }

            //不将null，而是用空字符串，因为空字符串属作为实例，可以跟踪到真实的发送经过。
            StartWarning(sender, warning_style, string.Empty);
        }

        public void StartWarning(object sender, EnumWarningStyle warning_style, object value)
        {
            if (IsDisposed)
            {
                return;
            }

            if (sender == null)
            {
                throw new ArgumentNullException("warning sender can't be null...");
            }

            // This overload passes false, so consumers receive no stop action for the warning.
            StartWarning(sender, warning_style, value, false);
        }

        public void StartWarning(object sender, EnumWarningStyle warning_style, object value, bool canceled_by_user)
        {
            if (IsDisposed)
            {
                return;
            }

            if (sender == null)
            {
                throw new ArgumentNullException("warning sender can't be null...");
            }

            // A start call with style None is queued as a stop request for that sender.
            if (warning_style == EnumWarningStyle.None)
            {
                mWarningList.Push(new StopWarningItemInfo(sender, warning_style));
            }
            else
            {
                // Splits the requested style into items, one for each defined non-None enum value
                // whose bits all lie within the request. For example, 1|4 gives separate items for
                // 1 and for 4, plus one for any defined member equal to 5.
                Array arry = Enum.GetValues(typeof(EnumWarningStyle));
                foreach (EnumWarningStyle item in arry)
                {
                    if (EnumWarningStyle.None != item && (item & warning_style) == item)
                    {
                        // The consumer argument of the callback is ignored, and only the item is
                        // passed on. canceled_by_user decides whether the consumer receives
                        // PerformStopped as its stop action.
                        WarningItemInfo info = new WarningItemInfo(sender, item, value, canceled_by_user, (consumer, m) =>
                        {
                            PerformWarningFromConsumer(m);
                        });
                        mWarningList.Push(info);
                    }
                }
            }
        }

        public void StartWarning(object sender, EnumWarningStyle warning_style, object value, OnWarningPerformCallback PerformAction)
        {
            if (IsDisposed)
            {
                return;
            }

            if (sender == null)
            {
                throw new ArgumentNullException("warning sender can't be null...");
            }

            if (warning_style == EnumWarningStyle.None)
            {
                mWarningList.Push(new StopWarningItemInfo(sender, warning_style));
            }
            else
            {
                Array arry = Enum.GetValues(typeof(EnumWarningStyle));
                foreach (EnumWarningStyle item in arry)
                {
                    if (EnumWarningStyle.None != item && (item & warning_style) == item)
                    {
                        // This overload always passes true, so consumers always receive a stop
                        // action. The callback runs the caller's PerformAction first, logging any
                        // exception it throws, and then PerformWarningFromConsumer. It therefore
                        // also fires when the warning is stopped through RequestStop, but on that
                        // path no new stop request is queued.
                        mWarningList.Push(new WarningItemInfo(sender, item, value, true, (consumer, info) =>
                        {
                            if (PerformAction != null && info != null && consumer != null)
                            {
                                try
                                {
                                    PerformAction(consumer, info.Sender, info.WarningStyle, info.Value);
                                }
                                catch (Exception ex)
                                {
                                    sLog.Warnf("StartWarning(3), PerformAction.style:{0}, exception:{1}", info.WarningStyle, ex.ToString());
                                }
                            }
                            PerformWarningFromConsumer(info);
                        }));
                    }
                }
            }
        }

        /// <summary>
        /// The default of None stops every style from this sender. The request is queued and
        /// applied later on the background thread.
        /// </summary>
        public void StopWarning(object sender, EnumWarningStyle warning_style = EnumWarningStyle.None)
        {
            if (IsDisposed)
            {
                return;
            }

            if (sender == null)
            {
                throw new ArgumentNullException("warning sender can't be null...");
            }
            mWarningList.Push(new StopWarningItemInfo(sender, warning_style));
        }

        #region 系统警报方法

        /// <summary>
        /// Common part of queued items: the sender, the style and the time the item was created.
        /// The creation time is passed to consumers when the warning starts.
        /// </summary>
        private class WarningItemBaseInfo
        {
            public readonly object Sender;
            public readonly EnumWarningStyle WarningStyle;
            public readonly long CreateTimeTicks;

            public WarningItemBaseInfo(object sender, EnumWarningStyle warning_style)
            {
                Sender          = sender;
                WarningStyle    = warning_style;
                CreateTimeTicks = DateHelper.UtcNow.Ticks;
            }

            /// <summary>
            /// Items with an equal Sender and the same style are equal, and otherwise reference
            /// equality decides. Any object that is not an item is compared against the Sender.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (obj == null)
                {
                    return false;
                }
                if (obj is WarningItemBaseInfo)
                {
                    var o = obj as WarningItemBaseInfo;
                    if (Sender.Equals(o.Sender) && WarningStyle == o.WarningStyle)
                    {
                        return true;
                    }
                    return base.Equals(obj);
                }
                else
                {
                    return obj.Equals(Sender);
                }
            }

            public override int GetHashCode()
            {
                // Only Sender feeds the hash, so items that Equals treats as equal always share a
                // hash code.
                return -655711964 + EqualityComparer<object>.Default.GetHashCode(Sender);
            }

            public virtual string ToDateCreateTime()
            {
                // Formats the creation ticks with DateHelper using the pattern shown.
                return DateHelper.ToStringFromTicksEpoch(CreateTimeTicks, "yyyy-MM-dd");
            }

            public virtual string ToTimeCreateTime()
            {
                return DateHelper.ToStringFromTicksEpoch(CreateTimeTicks, "HH:mm:ss");
            }

            public virtual string ToDateTimeCreateTime()
            {
                return DateHelper.ToStringFromTicksEpoch(CreateTimeTicks, "yyyy-MM-dd HH:mm:ss");
            }
        }

        /// <summary>
        /// Carries no data of its own: its type alone tells the background loop to run the stop
        /// path.
        /// </summary>
        private class StopWarningItemInfo : WarningItemBaseInfo
        {
            public StopWarningItemInfo(object sender, EnumWarningStyle warning_style)
                : base(sender, warning_style)
            { }
        }

        /// <summary>
        /// One start request for one style. Consumer records which consumer accepted it and is read
        /// and written under lock(this), because the background thread, consumer threads and
        /// UnregisterConsumer all touch it.
        /// </summary>
        private class WarningItemInfo : WarningItemBaseInfo
        {
            public readonly object Value;
            public readonly bool IsCanceledByUser;
            public IWarningConsumer Consumer { get; private set; }

            /// <summary>
            /// Invoked when the warning is stopped, or when the consumer that holds it acts on it.
            /// </summary>
            private readonly Action<IWarningConsumer, WarningItemInfo> PerformAction;

            public WarningItemInfo(object sender, EnumWarningStyle warning_style, object value, bool canceled_by_user, Action<IWarningConsumer, WarningItemInfo> callback)
                : base(sender, warning_style)
            {
                Value          = value;
                PerformAction  = callback;
                IsCanceledByUser = canceled_by_user;
                Consumer       = null;
            }

            /// <summary>
            /// 执行停止动作
            /// </summary>
            /// <param name="consumer"></param>
            public void PerformStopped(IWarningConsumer consumer)
            {
                // Runs the callback only when the caller is the consumer that accepted this item,
                // and then always clears Consumer, so a later RequestStop on the item does
                // nothing.
                IWarningConsumer currentConsumer = null;
                lock (this)
                {
                    currentConsumer = Consumer;
                }
                sLog.Infof("PerformStopped(1), sender:{0}, WarningStyle:{1}, consumer:{2}", Sender, WarningStyle, consumer);
                if (PerformAction != null && consumer.Equals(currentConsumer))
                {
                    PerformAction(consumer, this);
                }
                lock (this)
                {
                    Consumer = null;
                }
            }

            /// <summary>
            /// 请求开始,并弹跳出窗口
            /// </summary>
            /// <param name="consumer"></param>
            /// <returns></returns>
            public bool RequestStart(IWarningConsumer consumer)
            {
                bool isSucceed = false;
                // For an ISynchronizeInvoke consumer, Invoke runs the handler on the consumer's
                // thread and waits, and the lambda writes the captured isSucceed. An exception
                // from the handler is logged and counts as a refusal, while an exception from
                // Invoke itself goes up to notifyConsumerStart.
                if (typeof(ISynchronizeInvoke).IsAssignableFrom(consumer.GetType()))
                {
                    (consumer as ISynchronizeInvoke).Invoke(new Action<IWarningConsumer, WarningItemInfo>((warningConsumer, m) =>
                    {
                        try
                        {
                            if (m.IsCanceledByUser)
                            {
                                isSucceed = warningConsumer.OnWarningStarted(m.Sender, m.WarningStyle, m.Value, m.CreateTimeTicks, new Action<IWarningConsumer>(m.PerformStopped));
                            }
                            else
                            {
                                isSucceed = warningConsumer.OnWarningStarted(m.Sender, m.WarningStyle, m.Value, m.CreateTimeTicks, null);
                            }
                        }
                        catch (Exception ex)
                        {
                            sLog.Warnf("RequestStart(5), sender:{0}, WarningStyle:{1}, consumer:{2}, Exception:{3}", m.Sender, m.WarningStyle, warningConsumer, ex.ToString());
                        }
                    }), new object[] { consumer, this });
                }
                else
                {
                    try
                    {
                        // Only items that can be cancelled by the user hand the consumer
                        // PerformStopped as the action to call when the warning is finished.
                        if (IsCanceledByUser)
                        {
                            isSucceed = consumer.OnWarningStarted(Sender, WarningStyle, Value, CreateTimeTicks, new Action<IWarningConsumer>(PerformStopped));
                        }
                        else
                        {
                            isSucceed = consumer.OnWarningStarted(Sender, WarningStyle, Value, CreateTimeTicks, null);
                        }
                    }
                    catch (Exception ex)
                    {
                        sLog.Warnf("RequestStart(8), sender:{0}, WarningStyle:{1}, consumer:{2}, Exception:{3}", Sender, WarningStyle, consumer, ex.ToString());
                    }
                }
                sLog.Infof("RequestStart(9), request start result:{0}, sender:{1}, WarningStyle:{2}, consumer:{3}", isSucceed, Sender, WarningStyle, consumer);
                if (isSucceed)
                {
                    // Recording the consumer on success is what lets RequestStop and
                    // PerformStopped find it later.
                    lock (this)
                    {
                        Consumer = consumer;
                    }
                }
                return isSucceed;
            }

            public void RequestStop(EnumWarningStyle style)
            {
                IWarningConsumer consumer = null;
                // Taking and clearing Consumer together under the lock means only the first stop
                // for an item notifies anyone.
                lock (this)
                {
                    if (Consumer == null)
                    {
                        return;
                    }
                    consumer = Consumer;
                    Consumer = null;
                }

                sLog.Infof("RequestStop(2), sender:{0}, WarningStyle:{1}, consumer:{2}", Sender, WarningStyle, consumer);
                // On the ISynchronizeInvoke path the stop notice and the callback run later on the
                // consumer's thread, and this method does not wait for them.
                if (typeof(ISynchronizeInvoke).IsAssignableFrom(consumer.GetType()))
                {
                    (consumer as ISynchronizeInvoke).BeginInvoke(new Action<WarningItemInfo>(m =>
                    {
                        try
                        {
                            consumer.OnWarningStopped(m.Sender, style);
                        }
                        catch (Exception ex)
                        {
                            sLog.Warnf("RequestStop(5), sender:{0}, WarningStyle:{1}, consumer:{2}, Exception:{3}", Sender, WarningStyle, consumer, ex.ToString());
                        }

                        if (m.PerformAction != null)
                        {
                            m.PerformAction(consumer, m);
                        }
                    }), new object[] { this });
                }
                else
                {
                    try
                    {
                        consumer.OnWarningStopped(Sender, style);
                    }
                    catch (Exception ex)
                    {
                        sLog.Warnf("RequestStop(8), sender:{0}, WarningStyle:{1}, consumer:{2}, Exception:{3}", Sender, WarningStyle, consumer, ex.ToString());
                    }

                    if (PerformAction != null)
                    {
                        PerformAction(consumer, this);
                    }
                }
            }
        }
        #endregion
    }
}
