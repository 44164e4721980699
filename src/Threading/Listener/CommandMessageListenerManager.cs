/*
 * Keeps a lock-guarded list of command message listeners, each paired with the senders it accepts,
 * and delivers CommandMessageEventArgs to them. RegisterListener and UnregisterListener add or
 * remove sender filters for each listener, where a null sender is stored as "*" and matches every
 * sender; an entry is dropped once its last sender is removed. NotifyListener takes a snapshot of
 * the matching entries under the lock and then calls each entry's doNotifyListener outside it.
 * Module listeners get the message posted; other listeners are first checked against a static
 * per-listener history of recent message keys, then called directly or through ISynchronizeInvoke.
 * If no listener yields a result, the args receive NotSupportCommand or NotSupportCommandState.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.ComponentModel;
using System.Runtime.InteropServices;

using Zenteto.Logging;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Plugin.Modularity;
using Zenteto.CommonModelLibrary.Model.Args;

namespace Zenteto.CommonModelLibrary.Threading.Listener
{
    /// <summary>
    /// 命令事件监听管理器 class
    /// </summary>
    [Guid("AA0330BB-F62C-4E80-B805-A8F3A28A818B")]
    public class CommandMessageListenerManager : IDisposable
    {
        #region Internal Class

        /// <summary>
        /// Pairs one listener with the senders it accepts; each access to SenderList is done while
        /// holding SenderList's own monitor.
        /// </summary>
        private class ListenerItemMap
        {
            public readonly ICommandMessageListener                      Listener;
            public readonly LinkedList<object>                           SenderList;

            public ListenerItemMap(ICommandMessageListener listener, object sender)
            {
                this.Listener = listener;
                this.SenderList = new LinkedList<object>();
                this.AddSender(sender);
            }

            public bool CheckSupport(object sender)
            {
                // A null sender is treated as "*", so it matches only entries that were registered
                // with a null sender.
                if (sender == null) { sender = CommandMessageListenerManager.ALL_LISTENER_KEY; }
                System.Threading.Monitor.Enter(SenderList);
                try
                {
                    for (LinkedListNode<object> node = SenderList.First; node != null; node = node.Next)
                    {
                        // An entry matches when it lists this exact sender or holds "*"; for
                        // example, an entry registered once with null accepts messages from any
                        // sender.
                        if (node.Value.Equals(sender)) { return true; }
                        else if (node.Value.Equals(CommandMessageListenerManager.ALL_LISTENER_KEY)) { return true; }
                    }//for
                }
                finally { System.Threading.Monitor.Exit(SenderList); }
                return false;
            }//func _check_support

            public void AddSender(object sender)
            {
                if (sender == null) { sender = CommandMessageListenerManager.ALL_LISTENER_KEY; }
                System.Threading.Monitor.Enter(SenderList);
                try
                {
                    for (LinkedListNode<object> node = SenderList.First; node != null; node = node.Next)
                    {
                        // Duplicate senders, compared with Equals, are ignored, so registering the
                        // same pair twice leaves one entry in the list.
                        if (sender.Equals(node.Value)) { return; }
                    }//for
                    SenderList.AddLast(sender);
                }
                finally { System.Threading.Monitor.Exit(SenderList); }
            }//func _add_sender

            /// <summary>
            /// Returns how many senders remain; the caller drops the whole entry when this reaches
            /// 0. A sender that is not listed leaves the count unchanged.
            /// </summary>
            public int RemoveSender(object sender)
            {
                if (sender == null) { sender = CommandMessageListenerManager.ALL_LISTENER_KEY; }
                System.Threading.Monitor.Enter(SenderList);
                try
                {
                    for (LinkedListNode<object> node = SenderList.First; node != null; node = node.Next)
                    {
                        if (sender.Equals(node.Value))
                        {
                            SenderList.Remove(node);
                            return SenderList.Count;
                        }//if
                    }//for
                }
                finally { System.Threading.Monitor.Exit(SenderList); }
                return SenderList.Count;
            }//func _remove_sender

            /// <summary>
            /// Delivers one message to this entry's listener. It returns the handler's result, or
            /// null when the message was posted to a module or skipped as a repeat.
            /// </summary>
            public OperateResult doNotifyListener(object owner, object sender, CommandMessageEventArgs message, ref bool notifyresult, bool forcesync = false, bool forcesetresult = false)
            {
                OperateResult result = null;

                if (this.Listener is IModule)
                {
                    // For ISyncSetResultEventArgs the post is queued on the thread pool instead of
                    // made on the calling thread; in both module paths notifyresult is left
                    // unchanged.
                    if (message is ISyncSetResultEventArgs)
                    {
                        ThreadPool.QueueUserWorkItem((m) => {
                            Tuple<IModule, object, CommandMessageEventArgs> tmsg = m as Tuple<IModule, object, CommandMessageEventArgs>;
                            tmsg.Item1.PostCommandMessage(tmsg.Item2, tmsg.Item3);
                        }, new Tuple<IModule, object, CommandMessageEventArgs>(this.Listener as IModule, sender, message));
                    }
                    else (this.Listener as IModule).PostCommandMessage(sender, message);
                    return null;
                }//if
                else
                {
                    // The repeat-detection key joins the message's time ticks, message id, command
                    // and the sender's hash code as hex, with 0 in the last place for a null
                    // sender.
                    string key = string.Format("{0:X}-{1:X}-{2:X}-{3:X}", message.TimeTicks, message.MsgID, message.Command, (sender == null ? 0 : sender.GetHashCode()));

                    Monitor.Enter(gLastNotifyMessageList);
                    try
                    {
                        LinkedList<string> lstlist;
                        // The history is keyed by the listener's hash code and is static, so it is
                        // shared by every manager instance in the process.
                        if (gLastNotifyMessageList.TryGetValue(this.Listener.GetHashCode(), out lstlist))
                        {
                            // Scans from the newest key back with a case-insensitive compare; a
                            // match means this listener already got this message, so it is logged
                            // and skipped.
                            for (LinkedListNode<string> node = lstlist.Last; node != null; node = node.Previous)
                            {
                                if (string.Compare(node.Value, key, true) == 0)
                                {
                                    LoggerFactory.GetLogger("PluginCommandMessage").Warnf("CommandMessageListenerManager::doNotifyListener(6) CommandMessageEventArgs '{0}'  has posted successed, ignore this notify {1}...", key, this.Listener.ToString());
                                    return null;
                                }
                            }//for
                        }//if
                        else
                        {
                            lstlist = new LinkedList<string>();
                            gLastNotifyMessageList.Add(this.Listener.GetHashCode(), lstlist);
                        }//else
                        lstlist.AddLast(key);
                        // Keeps at most 50 keys per listener: adding the 51st key evicts the
                        // oldest one.
                        if (lstlist.Count > 50) { lstlist.RemoveFirst(); }
                    }
                    finally { Monitor.Exit(gLastNotifyMessageList); }
                }

                // Listeners implementing ISynchronizeInvoke that report InvokeRequired have their
                // handler marshalled to their own thread.
                if (typeof(ISynchronizeInvoke).IsAssignableFrom(this.Listener.GetType()) && (this.Listener as ISynchronizeInvoke).InvokeRequired)
                {
                    bool tf = notifyresult;
                    // Invoke blocks until the handler finishes, so tf carries its outcome.
                    // BeginInvoke returns at once, so the handler's outcome reaches notifyresult
                    // and the returned result only if it has already run.
                    if (forcesync || message is ISyncEventArgs)
                    {
                        (this.Listener as ISynchronizeInvoke).Invoke(new Action<object, object, CommandMessageEventArgs>((o, snd, msg) => {
                            result = this.Listener.OnMessageHandler(snd, msg.Command, msg.Value);
                            // A non-null result that is not IsUnkown counts as handled and is
                            // stored on the message with the owner; forcesetresult stores even a
                            // null or unknown result.
                            if (result != null && !result.IsUnkown) { tf = true; msg.SetResult(o, result); }
                            else if (forcesetresult) { msg.SetResult(o, result); }//!if
                        }), new object[] { owner, sender, message });
                    }//if
                    else
                    {
                        (this.Listener as ISynchronizeInvoke).BeginInvoke(new Action<object, object, CommandMessageEventArgs>((o, snd, msg) => {
                            result = this.Listener.OnMessageHandler(snd, msg.Command, msg.Value);
                            if (result != null && !result.IsUnkown) { tf = true; msg.SetResult(o, result); }
                            else if (forcesetresult) { msg.SetResult(o, result); }//!if
                        }), new object[] { owner, sender, message });
                    }//else//!if
                    notifyresult = tf;
                }//if
                else
                {
                    // Runs the handler on the caller's thread.
                    result = this.Listener.OnMessageHandler(sender, message.Command, message.Value);
                    if (result != null && !result.IsUnkown) { notifyresult = true; message.SetResult(owner, result); }
                    else if (forcesetresult) { message.SetResult(owner, result); }//!if
                }//else

                return result;
            }//func doNotifyListener
        }//Class ListenerItemMap

        #endregion

        /// <summary>
        /// Sender key meaning "all senders"; null senders are mapped to it.
        /// </summary>
        private const string ALL_LISTENER_KEY = "*";

        /// <summary>
        /// Per-listener recent message keys used by doNotifyListener to skip repeated deliveries;
        /// guarded by its own monitor.
        /// </summary>
        private static readonly Dictionary<int, LinkedList<string>> gLastNotifyMessageList = new Dictionary<int, LinkedList<string>>();

        private readonly LinkedList<ListenerItemMap>                     mListenerList;

        /// <summary>
        /// Volatile so a Dispose on one thread is seen by Register and Unregister calls on other
        /// threads.
        /// </summary>
        private volatile bool                                            mIsDisposed;

        private readonly object                                          mOwner;

        protected readonly Zenteto.Logging.ILogger sLog;

        public CommandMessageListenerManager(object owner)
        {
            // Without an owner, the manager itself is the owner passed to SetResult.
            if (owner == null) { this.mOwner = this; }
            else { this.mOwner = owner; }
            this.sLog = Zenteto.Logging.LoggerFactory.GetLogger(this.GetType());
            this.mListenerList = new LinkedList<ListenerItemMap>();
        }

        #region IDisposable

        public bool IsDisposed { get { return mIsDisposed; } }

        /// <summary>
        /// Runs only once: the flag is set, then onDisposed runs, then the list is cleared. Later
        /// Register and Unregister calls return without effect.
        /// </summary>
        public void Dispose()
        {
            if (!mIsDisposed)
            {
                mIsDisposed = true;
                this.onDisposed();
                System.Threading.Monitor.Enter(mListenerList);
                this.mListenerList.Clear();
                System.Threading.Monitor.Exit(mListenerList);
            }
        }//func Dispose

        protected virtual void onDisposed() { }

        public int GetCount()
        {
            System.Threading.Monitor.Enter(this.mListenerList);
            int result = this.mListenerList.Count;
            System.Threading.Monitor.Exit(this.mListenerList);
            return result;
        }//func GetCount

        #endregion

        #region Manage Methods

        //事件回呼虛擬函數
        protected virtual void onRegisteredListener(ICommandMessageListener listener)
        {
            // The single-argument hooks forward with a null sender; the manager itself raises only
            // the two-argument hooks.
            this.onRegisteredListener(listener, null);
        }//func onRegisteredListener()
        protected virtual void onRegisteredListener(ICommandMessageListener listener, object sender) { }//func onRegisteredListener()

        //事件回呼虛擬函數
        protected virtual void onUnregisteredListener(ICommandMessageListener listener)
        {
            this.onUnregisteredListener(listener, null);
        }//func onUnregisteredListener()
        protected virtual void onUnregisteredListener(ICommandMessageListener listener, object sender) { }//func onUnregisteredListener()

        public void RegisterListener(ICommandMessageListener listener)
        {
            this.RegisterListener(listener, null);
        }//func RegisterListener()
        public void RegisterListener(ICommandMessageListener listener, object sender)
        {
            // A null listener throws even after disposal, because this check comes before the
            // disposed check.
            if (listener == null) { throw new ArgumentNullException("RegisterListener(), listener can't be null..."); }
            if (this.IsDisposed) { return; }
            System.Threading.Monitor.Enter(this.mListenerList);
            try
            {
                for (LinkedListNode<ListenerItemMap> node = this.mListenerList.First; node != null; node = node.Next)
                {
                    ListenerItemMap item = node.Value;
                    // A listener already present only gains the new sender; in this branch the
                    // hook runs while the lock is held, whereas for a new entry it runs after the
                    // lock is released.
                    if (item.Listener.Equals(listener))
                    {
                        item.AddSender(sender);
                        this.onRegisteredListener(listener, sender);
                        return;
                    }//if
                }//for
                this.mListenerList.AddLast(new ListenerItemMap(listener, sender));
            }
            finally { System.Threading.Monitor.Exit(this.mListenerList); }
            this.onRegisteredListener(listener, sender);
        }//func RegisterListener()

        public void UnregisterListener(ICommandMessageListener listener)
        {
            this.UnregisterListener(listener, null);
        }//func UnregisterListener()
        public void UnregisterListener(ICommandMessageListener listener, object sender)
        {
            if (listener == null) { throw new ArgumentNullException("UnregisterListener(), listener can't be null..."); }
            if (this.IsDisposed) { return; }
            System.Threading.Monitor.Enter(this.mListenerList);
            try
            {
                for (LinkedListNode<ListenerItemMap> node = this.mListenerList.First; node != null; node = node.Next)
                {
                    ListenerItemMap item = node.Value;
                    if (item.Listener.Equals(listener))
                    {
                        // The entry is removed only when no senders remain. For example, a
                        // listener registered for A and B that is unregistered for A stays
                        // registered for B, and the hook is raised in both cases.
                        if (item.RemoveSender(sender) == 0)
                        {
                            LinkedListNode<ListenerItemMap> remove_node = node;
                            node = node.Next;
                            this.mListenerList.Remove(remove_node);
                        }//if
                        this.onUnregisteredListener(listener, sender);
                        return;
                    }//if
                }//for
            }
            finally { System.Threading.Monitor.Exit(this.mListenerList); }
        }//func UnregisterListener()

        #endregion

        #region Notify

        /// <summary>
        /// Marked Obsolete with error set, so any code that calls it fails to compile; delivery
        /// goes through ListenerItemMap.doNotifyListener instead.
        /// </summary>
        [Obsolete("disabled", true)]
        protected virtual OperateResult doNotifyListener(ICommandMessageListener listener, object sender, CommandMessageEventArgs message, ref bool notifyresult, bool forcesync = false, bool forcesetresult = false)
        {
            OperateResult result = null;
            if (listener is IModule)
            {
                if (message is ISyncSetResultEventArgs)
                {
                    ThreadPool.QueueUserWorkItem((m) => {
                        Tuple<IModule, object, CommandMessageEventArgs> tmsg = m as Tuple<IModule, object, CommandMessageEventArgs>;
                        tmsg.Item1.PostCommandMessage(tmsg.Item2, tmsg.Item3);
                    }, new Tuple<IModule,object,CommandMessageEventArgs>(listener as IModule, sender, message));
                }
                else (listener as IModule).PostCommandMessage(sender, message);
                return null;
            }//if IModule

            if (typeof(ISynchronizeInvoke).IsAssignableFrom(listener.GetType()) && (listener as ISynchronizeInvoke).InvokeRequired)
            {
                bool tf = notifyresult;
                Action<ICommandMessageListener, CommandMessageEventArgs, object> handler = new Action<ICommandMessageListener, CommandMessageEventArgs, object>((lsn, msg, snd) => {
                    result = lsn.OnMessageHandler(snd, msg.Command, msg.Value);
                    if (result != null && !result.IsUnkown) { tf = true; msg.SetResult(this.mOwner, result); }
                    else if (forcesetresult) { msg.SetResult(this.mOwner, result); }//!if
                });
                if (forcesync || message is ISyncEventArgs)
                {
                    (listener as ISynchronizeInvoke).Invoke(handler, new object[] { listener, message, sender });
                }//if
                else
                {
                    (listener as ISynchronizeInvoke).BeginInvoke(handler, new object[] { listener, message, sender });
                }
                notifyresult = tf;
            }//if
            else
            {
                result = listener.OnMessageHandler(sender, message.Command, message.Value);
                if (result != null && !result.IsUnkown) { notifyresult = true; message.SetResult(this.mOwner, result); }
                else if (forcesetresult) { message.SetResult(this.mOwner, result); }//!if
            }//else

            return result;
        }//func doNotifyListener

        /// <summary>
        /// Returns true when at least one listener produced a handled result; otherwise it writes a
        /// failure result into args.
        /// </summary>
        public bool NotifyListener(object sender, CommandMessageEventArgs args, bool forcesync = true)
        {
            int listenercount = 0;
            LinkedList<ListenerItemMap> slistenerlist = null;

            #region Collection listenerlist of this sender...

            System.Threading.Monitor.Enter(this.mListenerList);
            try
            {
                // A null sender is delivered to every entry without filtering.
                if (sender == null) { slistenerlist = new LinkedList<ListenerItemMap>(this.mListenerList); }
                else
                {
                    slistenerlist = new LinkedList<ListenerItemMap>();
                    for (LinkedListNode<ListenerItemMap> node = this.mListenerList.First; node != null; node = node.Next)
                    {
                        ListenerItemMap item = node.Value;
                        if (item.CheckSupport(sender)) { slistenerlist.AddLast(item); }
                    }//for
                }
            }
            finally { System.Threading.Monitor.Exit(this.mListenerList); }

            #endregion

            bool result = false;
            LinkedListNode<ListenerItemMap> node1 = slistenerlist.First;
            // notifyresult is shared across the loop, so once any listener sets it, it stays true.
            // forcesetresult stays false here, so unknown results are never written.
            bool notifyresult = false;
            bool forcesetresult = false;
            while (node1 != null)
            {
                ListenerItemMap item = node1.Value;
                try
                {
                    listenercount++;
                    // Called outside the list lock, so handlers run without holding it.
                    item.doNotifyListener(this.mOwner, sender, args, ref notifyresult, forcesync, forcesetresult);
                    if (notifyresult) { result = true; }
                }
                catch (ObjectDisposedException ex)
                {
                    // A disposed listener is removed from the manager, is not counted, and the
                    // loop moves on to the next node before continuing.
                    ListenerItemMap remove_item = node1.Value;
                    node1 = node1.Next;
                    if (remove_item != null)
                    {
                        System.Threading.Monitor.Enter(this.mListenerList);
                        this.mListenerList.Remove(remove_item);
                        System.Threading.Monitor.Exit(this.mListenerList);
                    }//if
                    listenercount--;
                    sLog.Warn("NotifyListener(6) ObjectDisposedException:" + ex.ToString());
                    continue;
                }
                catch (Exception ex)
                {
                    // Any other exception is logged and the listener is not counted, but its entry
                    // stays registered.
                    listenercount--;
                    sLog.Warn("NotifyListener(7) exception:" + ex.ToString());
                }
                node1 = node1.Next;//!
            }//for

            if (!result)
            {
                // For example, two matching listeners where one throws and the other returns an
                // unknown result give a count of 1, so the result is NotSupportCommandState rather
                // than NotSupportCommand.
                if (listenercount <= 0) { args.SetResult(mOwner, new OperateResult(ProcessResultCode.NotSupportCommand, "not found any listener for message:" + args.Command)); }
                else { args.SetResult(mOwner, new OperateResult(ProcessResultCode.NotSupportCommandState, "all listener ignore the message:" + args.Command)); }//!if
            }
            return result;
        }//func NotifyListener

        #endregion
    }//Class
}//Name
