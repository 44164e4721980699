using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Xunit;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Model.Args;
using Zenteto.CommonModelLibrary.Plugin.Modularity;
using Zenteto.CommonModelLibrary.Threading;
using Zenteto.CommonModelLibrary.Threading.Listener;
using Zenteto.CommonModelLibrary.Threading.Pools;
using Zenteto.CommonModelLibrary.Threading.Queue;
using Zenteto.CommonModelLibrary.Threading.Task;

namespace Zenteto.CommonModelLibrary.Tests
{
    /// <summary>A UI thread as WinForms marshals to it: runs the call at once, counts it.</summary>
    public class CoreUi : ISynchronizeInvoke
    {
        public int Calls;
        public bool InvokeRequired { get { return true; } }
        public IAsyncResult BeginInvoke(Delegate m, object[] a) { Invoke(m, a); return null; }
        public object EndInvoke(IAsyncResult r) { return null; }
        public object Invoke(Delegate m, object[] a)
        {
            Interlocked.Increment(ref Calls);
            return m.DynamicInvoke(a ?? new object[] { this, EventArgs.Empty });
        }
    }

    public class CoreTask : ThreadTask
    {
        public int Runs;
        public readonly ManualResetEvent Started = new ManualResetEvent(false);
        public readonly List<string> Seen = new List<string>();
        private readonly bool mBlock;

        public CoreTask(string name, bool block = false) : base(name)
        {
            mBlock = block;
            StatusChangedHandler += (t, from, to) => { lock (Seen) Seen.Add(from + ">" + to); };
        }

        protected override void doProc(object param)
        {
            Interlocked.Increment(ref Runs);
            Started.Set();
            if (mBlock) new ManualResetEvent(false).WaitOne();
        }

        public bool WaitFinished(int ms)
        {
            return CoreThreadingTests.WaitUntil(() => { lock (Seen) return Seen.Any(x => x.EndsWith(">Finished")); }, ms);
        }
    }

    public class CoreListener : ICommandMessageListener
    {
        public int Calls;
        public OperateResult OnMessageHandler(object sender, uint cmd, object value)
        {
            Calls++;
            return cmd == 5 ? OperateResult.CreateSuccessResult(value) : null;
        }
    }

    public class CoreUiListener : CoreUi, ICommandMessageListener
    {
        public OperateResult OnMessageHandler(object sender, uint cmd, object value)
        {
            return OperateResult.CreateSuccessResult(value);
        }
    }

    public class CoreModule : CoreListener, IModule
    {
        public readonly List<CommandMessageEventArgs> Posted = new List<CommandMessageEventArgs>();
        public void PostCommandMessage(object sender, CommandMessageEventArgs message) { Posted.Add(message); }
    }

    public class CoreModuleMsg
    {
        public string Text;
    }

    public class CoreModuleCallback : SingletonThreadPoolsManager<CoreModuleMsg>.IModuleCallback
    {
        public readonly List<string> Got = new List<string>();
        public readonly List<Thread> Threads = new List<Thread>();
        public void doMessageProcesser(Thread thread, CoreModuleMsg data)
        {
            lock (Got) { Got.Add(data.Text); Threads.Add(thread); }
        }
    }

    public class CoreThreadingTests
    {
        internal static bool WaitUntil(Func<bool> done, int ms = 3000)
        {
            var sw = Stopwatch.StartNew();
            while (!done())
            {
                if (sw.ElapsedMilliseconds > ms) return false;
                Thread.Sleep(5);
            }
            return true;
        }

        private static SenderCommandMessageEventArgs Msg(uint cmd, object sender, string value)
        {
            return new SenderCommandMessageEventArgs(sender, new CommandMessageEventArgs(cmd, value));
        }

        [Fact]
        public void QueueHandsOutItemsByDueTime()
        {
            var q = new QueueManager<string>();
            q.Push("late", 200);
            q.Push("now");
            string item;
            Assert.Equal(0, q.PopupWithDelayTime(out item));
            Assert.Equal("now", item);
            int wait = q.PopupWithDelayTime(out item);
            Assert.InRange(wait, 150, 200);
            Assert.Null(item);
            Assert.True(q.Wait(1000));
            Thread.Sleep(wait + 20);
            Assert.Equal(0, q.PopupWithDelayTime(out item));
            Assert.Equal("late", item);
            Assert.Equal(-1, q.PopupWithDelayTime(out item));
        }

        [Fact]
        public void QueueAtCapacityDropsNewestAndStopsDelaying()
        {
            var q = new QueueManager<string>(2);
            q.Push("a", 1000);
            q.Push("b", 1000);
            q.Push("c", 1000);
            var kept = new List<string>();
            q.ForEach(kept.Add);
            Assert.Equal(new[] { "a", "b" }, kept);
            string item;
            Assert.Equal(0, q.PopupWithDelayTime(out item));
            Assert.Equal("a", item);
        }

        [Fact]
        public void QueueRemovesByValueFilterAndAge()
        {
            var q = new QueueManager<string>();
            q.Push("a");
            q.Push("b");
            q.Push("a");
            q.Push("future", 500);
            Assert.True(q.Contain("a"));
            Assert.Equal(2, q.Remove("a"));
            Assert.False(q.Contain("a"));
            string item;
            Assert.True(q.Popup(out item, (Predicate<string>)(s => s.StartsWith("f"))));
            Assert.Equal("future", item);
            q.Push("later", 500);
            var removed = new List<string>();
            Assert.Equal(1, q.RemoveTimeout(0, removed.Add));
            Assert.Equal(new[] { "b" }, removed);
            Assert.Equal(1, q.Count);
            q.Dispose();
            Assert.False(q.Wait(100));
            q.Push("x");
            Assert.Equal(0, q.Count);
        }

        [Fact]
        public void SimpleQueueIgnoresDuplicatesAndSyncPopsInOrder()
        {
            var q = new SimpleQueueManager<string>();
            q.Push("x");
            Assert.False(q.PushAndIgnore("x"));
            q.Push("y");
            string a, b, c;
            Assert.True(q.SyncPopup(out a, 10));
            Assert.True(q.SyncPopup(out b, 10));
            Assert.False(q.SyncPopup(out c, 10));
            Assert.Equal("x", a);
            Assert.Equal("y", b);
        }

        [Fact]
        public void SimpleQueueReplacesOldAndDropsOldestOverCapacity()
        {
            var q = new SimpleQueueManager<string>(2);
            q.Push("a");
            q.Push("b");
            q.PushAndRemove("a");
            var items = new List<string>();
            q.ForEach(items.Add);
            Assert.Equal(new[] { "b", "a" }, items);
            q.Push("c");
            items.Clear();
            q.ForEach(items.Add);
            Assert.Equal(new[] { "a", "c" }, items);
            Assert.Equal(1, q.Remove("a"));
            Assert.True(q.HasSignal());
            Assert.Equal(1, q.Remove("c"));
            Assert.False(q.HasSignal());
        }

        [Fact]
        public void SimpleQueueSyncPopupWaitsForAnotherThread()
        {
            var q = new SimpleQueueManager<string>();
            new Thread(() => { Thread.Sleep(50); q.Push("late"); }).Start();
            string item;
            Assert.True(q.SyncPopup(out item, 3000));
            Assert.Equal("late", item);
        }

        [Fact]
        public void CommandQueueReplacesSameCommandAndSender()
        {
            var q = new CommandMessageQueueManager();
            q.Push(Msg(7, "s1", "a"));
            q.PushAndRemove(Msg(7, "s1", "b"), 0);
            q.Push(Msg(7, "s2", "c"));
            Assert.Equal(2, q.Count);
            SenderCommandMessageEventArgs item;
            Assert.True(q.Popup(out item));
            Assert.Equal("b", item.Value.Value);
        }

        [Fact]
        public void CommandQueueIgnoresQueuedAndRemovesBySender()
        {
            var q = new CommandMessageQueueManager();
            q.Push(Msg(7, "s1", "a"), 200);
            Assert.False(q.PushAndIgnore(Msg(7, "s1", "d"), 0));
            Assert.True(q.PushAndIgnore(Msg(8, "s1", "e"), 0));
            q.Push(Msg(7, "s2", "f"));
            Assert.True(q.Contain(7, "s2"));
            Assert.False(q.Contain(9));
            SenderCommandMessageEventArgs item;
            Assert.Equal(0, q.PopupWithDelayTime(out item));
            Assert.Equal("e", item.Value.Value);
            Assert.Equal(1, q.Remove(7, "s2"));
            Assert.InRange(q.PopupWithDelayTime(out item), 100, 200);
            Assert.Equal(1, q.Remove(7));
            Assert.Equal(-1, q.PopupWithDelayTime(out item));
        }

        [Fact]
        public void TaskPoolRunsTaskOnceAndReportsFinished()
        {
            var task = new CoreTask("core-job1");
            TaskPoolsManager.Instance().AddTask(task);
            Assert.True(task.WaitFinished(3000));
            Assert.Equal(1, task.Runs);
            Assert.Equal(new[] { "Idle>Running", "Running>Finished" }, task.Seen);
            Assert.Equal(ThreadTaskStatus.Finished, task.TaskStatus);
            Assert.True(TaskPoolsManager.Instance().GetRunningThreadCount() > 0);
        }

        [Fact]
        public void TaskCancelledBeforeQueuedNeverRuns()
        {
            var cancelled = new CoreTask("core-cancelled");
            int cancels = 0;
            cancelled.OnCancelHandler += (t, v) => cancels++;
            cancelled.Cancel();
            Assert.Equal(ThreadTaskStatus.Finished, cancelled.TaskStatus);
            Assert.Equal(new[] { "Idle>Finished" }, cancelled.Seen);
            var next = new CoreTask("core-after");
            TaskPoolsManager.Instance().AddTask(cancelled);
            TaskPoolsManager.Instance().AddTask(next);
            Assert.True(next.WaitFinished(3000));
            Thread.Sleep(50);
            Assert.Equal(0, cancelled.Runs);
            Assert.Equal(1, cancels);
        }

        [Fact]
        public void RunningTaskIsFoundByNameAndInterruptedByCancel()
        {
            var pool = TaskPoolsManager.Instance();
            var task = new CoreTask("Core-Block", true);
            object started = null, stopped = null;
            task.UserData = "ud";
            task.OnStartHandler += (t, v) => started = v;
            task.OnStopHandler += (t, v) => stopped = v;
            pool.AddTask(task);
            Assert.True(task.Started.WaitOne(3000));
            Assert.Same(task, pool.GetThreadTask("core-block"));
            Assert.Equal(ThreadTaskStatus.Running, task.TaskStatus);
            Assert.False(task.IsIdle());
            task.Cancel(true);
            task.Join(3000);
            Assert.True(task.WaitFinished(3000));
            Assert.Equal(ThreadTaskStatus.Finished, task.TaskStatus);
            Assert.True(task.IsCanceled());
            Assert.Equal("ud", started);
            Assert.Equal("ud", stopped);
            Assert.True(WaitUntil(() => pool.GetThreadTask("core-block") == null));
        }

        [Fact]
        public void AsyncTaskRunsBackgroundAndPostsResult()
        {
            var task = new AsyncTask<int, int, int>(null, "core-async", 21);
            var order = new List<string>();
            int result = 0;
            var done = new ManualResetEvent(false);
            task.PreExecute += t => order.Add("pre");
            task.BackgroundDoing += (t, p) => { order.Add("bg"); t.PublishProgress(p + 1); return p * 2; };
            task.ProgressUpdate += (t, v) => order.Add("progress " + v);
            task.PostExecute += (t, r) => { result = r; order.Add("post"); done.Set(); };
            TaskPoolsManager.Instance().AddTask(task);
            Assert.True(done.WaitOne(3000));
            Assert.Equal(42, result);
            Assert.Equal(new[] { "pre", "bg", "progress 22", "post" }, order);
        }

        [Fact]
        public void AsyncTaskMarshalsToControlAndPostsDefaultOnError()
        {
            var ui = new CoreUi();
            var task = new AsyncTask<int, int, int>(ui, "core-async-ui", 21);
            int result = -1;
            var done = new ManualResetEvent(false);
            task.PreExecute += t => { };
            task.BackgroundDoing += (t, p) => { t.PublishProgress(1); throw new InvalidOperationException("bg"); };
            task.ProgressUpdate += (t, v) => { };
            task.PostExecute += (t, r) => { result = r; done.Set(); };
            TaskPoolsManager.Instance().AddTask(task);
            Assert.True(done.WaitOne(3000));
            Assert.Equal(0, result);
            Assert.Equal(3, ui.Calls);
        }

        [Fact]
        public void ModulePoolsDeliverEachModuleInOrderOnItsOwnThread()
        {
            var got = new List<Tuple<object, int, Thread, long>>();
            var sw = Stopwatch.StartNew();
            var pools = new GeneralModuleThreadPools<string>((th, module, data) =>
            {
                lock (got) got.Add(Tuple.Create(module, int.Parse(data), th, sw.ElapsedMilliseconds));
            });
            pools.AddMessage("M1", "1");
            pools.AddMessage("M1", "2", 100);
            pools.AddMessage("M2", "3");
            Assert.True(WaitUntil(() => { lock (got) return got.Count == 3; }));
            var m1 = got.Where(g => "M1".Equals(g.Item1)).ToList();
            Assert.Equal(new[] { 1, 2 }, m1.Select(g => g.Item2));
            Assert.True(m1[1].Item4 >= 95);
            Assert.Same(m1[0].Item3, m1[1].Item3);
            Assert.NotSame(m1[0].Item3, got.Single(g => "M2".Equals(g.Item1)).Item3);
            var joining = new Thread(pools.Join) { IsBackground = true };
            joining.Start();
            Assert.True(joining.Join(5000));
            pools.Dispose();
        }

        [Fact]
        public void ModulePoolsRemoveAndClearQueuedMessages()
        {
            var got = new List<string>();
            var pools = new GeneralModuleThreadPools<string>((th, module, data) => { lock (got) got.Add(data); });
            pools.AddMessage("M", "5", 300);
            Assert.True(pools.ContainMessage("M", "5"));
            Assert.True(pools.Contain((m, d) => d == "5"));
            pools.RemoveMessage("M", "5");
            Assert.False(pools.ContainMessage("M", "5"));
            pools.AddMessage("M", "6", 300);
            pools.AddMessage("M", "7", 0, true);
            Thread.Sleep(400);
            lock (got) Assert.Equal(new[] { "7" }, got);
            pools.Dispose();
        }

        [Fact]
        public void SingletonPoolsDeliverToModuleCallbacks()
        {
            var pools = SingletonThreadPoolsManager<CoreModuleMsg>.Instance();
            var m1 = new CoreModuleCallback();
            var m2 = new CoreModuleCallback();
            pools.Push(m1, new CoreModuleMsg { Text = "a" });
            pools.Push(m1, new CoreModuleMsg { Text = "b" }, 100);
            pools.Push(m2, new CoreModuleMsg { Text = "c" });
            Assert.True(WaitUntil(() => { lock (m1.Got) return m1.Got.Count == 2; }));
            Assert.True(WaitUntil(() => { lock (m2.Got) return m2.Got.Count == 1; }));
            Assert.Equal(new[] { "a", "b" }, m1.Got);
            Assert.Same(m1.Threads[0], m1.Threads[1]);
            Assert.NotSame(m1.Threads[0], m2.Threads[0]);
        }

        [Fact]
        public void EventAndActionPoolsHandQueuedDataToWorkers()
        {
            var byEvent = new List<string>();
            var byAction = new List<string>();
            var threads = new List<Thread>();
            var ev = new ThreadEventPoolsManager<string>((p, th, v) => { lock (byEvent) { byEvent.Add(v); threads.Add(th); } });
            var act = new ThreadActionPoolsManager<string>(v => { lock (byAction) byAction.Add(v); });
            foreach (var s in new[] { "a", "b", "c" })
            {
                ev.Push(s);
                act.Push(s);
            }
            Assert.True(WaitUntil(() => { lock (byEvent) lock (byAction) return byEvent.Count == 3 && byAction.Count == 3; }));
            Assert.Equal(new[] { "a", "b", "c" }, byEvent.OrderBy(s => s));
            Assert.Equal(new[] { "a", "b", "c" }, byAction.OrderBy(s => s));
            Assert.DoesNotContain(Thread.CurrentThread, threads);
            ev.Dispose();
            act.Dispose();
            Assert.Throws<ArgumentNullException>(() => new ThreadActionPoolsManager<string>((Action<string>)null));
        }

        [Fact]
        public void ThreadPoolGrowsToMaxThreadsThenQueues()
        {
            var entered = new SemaphoreSlim(0);
            var gate = new ManualResetEvent(false);
            int done = 0;
            var pool = new ThreadActionPoolsManager<string>((th, v) => { entered.Release(); gate.WaitOne(); Interlocked.Increment(ref done); }, 1, 2);
            pool.Push("1");
            Assert.True(entered.Wait(3000));
            pool.Push("2");
            Assert.True(entered.Wait(3000));
            pool.Push("3");
            Assert.False(entered.Wait(100));
            Assert.Equal(1, pool.Count);
            gate.Set();
            Assert.True(WaitUntil(() => done == 3));
            pool.Dispose();
            pool.Push("4");
            Assert.Equal(0, pool.Count);
        }

        [Fact]
        public void ManualResetEventSetsWaitsAndResets()
        {
            var ev = new ZentetoManualResetEvent();
            Assert.False(ev.Wait(10));
            ev.Set();
            Assert.True(ev.Wait(10));
            Assert.True(ev.HasSignal());
            Assert.Equal(0, WaitHandle.WaitAny(new WaitHandle[] { ev }, 10));
            ev.Reset();
            Assert.False(ev.HasSignal());
            Assert.False(ev.WaitOne(10));
        }

        [Fact]
        public void SignalPoolHandsOutResetSignalsAndKeepsEachOnce()
        {
            var pool = SignalPoolsManager.Instance();
            for (int i = 0; i < 16; i++) pool.Dequeue(); // the pool is shared: start it empty
            ISignalResetEvent sig = pool.Dequeue();
            Assert.False(sig.HasSignal());
            sig.SetSignal();
            var same = sig;
            pool.Enqueue(ref sig);
            pool.Enqueue(ref same);
            var again = pool.Dequeue();
            Assert.Same(sig, again);
            Assert.False(again.HasSignal());
            Assert.NotSame(sig, pool.Dequeue());
        }

        [Fact]
        public void SleepEventIsCutShortOnlyByCancelDuringSleep()
        {
            var pool = SleepPoolsManager.Instance();
            var ev = pool.Dequeue();
            var sw = Stopwatch.StartNew();
            ev.Cancel();
            Assert.False(ev.Sleep(100));
            Assert.True(sw.ElapsedMilliseconds >= 90);
            new Thread(() => { Thread.Sleep(50); ev.Interrupt(); }).Start();
            sw.Restart();
            Assert.True(ev.Sleep(3000));
            Assert.True(sw.ElapsedMilliseconds < 2000);
            Assert.False(ev.Sleep(0));
            pool.Enqueue(ref ev);
            Assert.Same(ev, pool.Dequeue());
        }

        [Fact]
        public void ListenerManagerDeliversOnceAndSetsResult()
        {
            var owner = new object();
            var mgr = new CommandMessageListenerManager(owner);
            var lsn = new CoreListener();
            mgr.RegisterListener(lsn);
            OperateResult got = null;
            object from = null;
            var args = new CommandWithResultMessageEventArgs(5, "v", (s, r) => { from = s; got = r; });
            Assert.True(mgr.NotifyListener("snd", args));
            Assert.False(mgr.NotifyListener("snd", args));
            Assert.Equal(1, lsn.Calls);
            Assert.Same(owner, from);
            Assert.True(got.IsSuccess);
            Assert.Equal("v", ((OperateResult<object>)got).Content);
        }

        [Fact]
        public void ListenerManagerReportsWhenNobodyTakesTheMessage()
        {
            OperateResult none = null, ignored = null;
            var empty = new CommandMessageListenerManager(null);
            Assert.False(empty.NotifyListener(null, new CommandWithResultMessageEventArgs(5, 1, (s, r) => none = r)));
            Assert.Equal(ProcessResultCode.NotSupportCommand, none.ResultCode);
            var mgr = new CommandMessageListenerManager(null);
            mgr.RegisterListener(new CoreListener());
            Assert.False(mgr.NotifyListener(null, new CommandWithResultMessageEventArgs(6, 1, (s, r) => ignored = r)));
            Assert.Equal(ProcessResultCode.NotSupportCommandState, ignored.ResultCode);
        }

        [Fact]
        public void ListenerManagerFiltersBySenderPostsToModulesAndMarshals()
        {
            var mgr = new CommandMessageListenerManager(null);
            var only = new CoreListener();
            var module = new CoreModule();
            var ui = new CoreUiListener();
            mgr.RegisterListener(only, "s1");
            mgr.RegisterListener(module);
            mgr.RegisterListener(ui);
            mgr.RegisterListener(ui);
            Assert.Equal(3, mgr.GetCount());
            Assert.True(mgr.NotifyListener("s2", new CommandMessageEventArgs(5, 1)));
            Assert.Equal(0, only.Calls);
            Assert.Single(module.Posted);
            Assert.Equal(0, module.Calls);
            Assert.Equal(1, ui.Calls);
            mgr.NotifyListener("s1", new CommandMessageEventArgs(5, 2));
            Assert.Equal(1, only.Calls);
            mgr.UnregisterListener(only, "s1");
            Assert.Equal(2, mgr.GetCount());
        }

    }
}
