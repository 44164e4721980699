using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using Xunit;
using Zenteto.CommonModelLibrary.Communication.Profile;
using Zenteto.CommonModelLibrary.Communication.Transfer;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Model.Args;

namespace Zenteto.CommonModelLibrary.Tests
{
    public class ModelArgsTests
    {
        private class Conn : IConnection
        {
            public OperateResult Reply;
            public readonly List<CommunicateMessageEventArgs> Seen = new List<CommunicateMessageEventArgs>();

            public OperateResult OnConnectionMessageHandler(CommunicateMessageEventArgs value)
            {
                Seen.Add(value);
                return Reply;
            }

            public AbstractCommunicationProfile Profile { get; set; }
            public long ConnectionID { get; set; }
            public ConnectionState State { get; set; }
            public long LatestActiveTime { get; set; }
            public object UserData { get; set; }
            public string Name { get; set; }
            public bool Enable { get; set; }
            public string Remark { get; set; }
            public bool IsDisposed() { throw new NotImplementedException(); }
            public void Dispose() { throw new NotImplementedException(); }
            public void NotifyPropertyValueChangedEventHandler(object sender, PropertyChangedEventArgs e) { throw new NotImplementedException(); }
            public event PropertyChangedEventHandler PropertyChanged { add { } remove { } }
        }

        private class Disposable : IDisposable
        {
            public int Count;
            public void Dispose() { Count++; }
        }

        private const uint Cmd = (uint)EnumCommandMessage.WM_ROBOT_STATUS;

        [Fact]
        public void CommandMessageMatchesItsCommandAndDisposesItsValue()
        {
            var v = new Disposable();
            var a = new CommandMessageEventArgs(EnumCommandMessage.WM_ROBOT_STATUS, v);
            var b = new CommandMessageEventArgs(Cmd, null);
            Assert.Equal(Cmd, a.Command);
            Assert.True(b.MsgID > a.MsgID);
            Assert.True(a.Equals(EnumCommandMessage.WM_ROBOT_STATUS));
            Assert.True(a.Equals(Cmd));
            Assert.False(a.Equals(Cmd + 1));
            Assert.True(a.Equals(b));
            Assert.False(a.Equals(new CommandMessageEventArgs(EnumCommandMessage.WM_ROBOT_SWITCH_MODE, null)));
            Assert.Equal(a.MsgID, new CommandMessageEventArgs(a).MsgID);

            Assert.Equal(new DateTime(a.TimeTicks, DateTimeKind.Utc).ToLocalTime().ToString("yy-MM-dd HH:mm:ss.fff"), a.CreateDateTimeString());
            a.Dispose();
            b.Dispose();
            Assert.Equal(1, v.Count);
        }

        [Fact]
        public void FirstResultWinsAndCallsBackOnce()
        {
            var got = new List<string>();
            var args = new CommandWithResultMessageEventArgs(Cmd, 1, (s, r) => got.Add(s + "=" + r));
            Assert.False(args.IsAlreadySetResult());
            args.SetResult("a", new OperateResult(ProcessResultCode.NG2, "x"));
            args.SetResult("b", OperateResult.CreateSuccessResult());
            Assert.True(args.IsAlreadySetResult());
            Assert.NotEqual(0, args.SetResultTimeTicks);
            Assert.Equal(new[] { "a=NG2:x" }, got);

            Assert.Throws<ArgumentNullException>(() => new CommandWithResultMessageEventArgs(Cmd, 1, null));
        }

        private static void ReleasesOnResultAndDropsALateOne(Func<Action<object, OperateResult>, int, ISyncSetResultEventArgs> make)
        {
            int calls = 0;
            var args = make((s, r) => Interlocked.Increment(ref calls), 2000);
            var setter = Task.Run(() => { Thread.Sleep(100); args.SetResult(null, OperateResult.CreateSuccessResult()); });
            Assert.True(args.Wait());
            Assert.True(setter.Wait(2000));
            args.SetResult(null, OperateResult.CreateSuccessResult());
            Assert.Equal(1, calls);
            Assert.True(args.Wait(0));

            var late = make((s, r) => Interlocked.Increment(ref calls), 100);
            var start = DateTime.UtcNow;
            Assert.False(late.Wait());
            Assert.InRange((DateTime.UtcNow - start).TotalMilliseconds, 80, 1500);
            Assert.True(late.IsAlreadySetResult());
            late.SetResult(null, OperateResult.CreateSuccessResult());
            Assert.Equal(1, calls);
        }

        [Fact]
        public void SyncCommandResultFromAnotherThreadReleasesTheWaiter()
        {
            ReleasesOnResultAndDropsALateOne((cb, t) => new SyncCommandMessageEventArgs(Cmd, null, cb, t));
        }

        [Fact]
        public void SyncCommunicateResultFromAnotherThreadReleasesTheWaiter()
        {
            ReleasesOnResultAndDropsALateOne((cb, t) => new SyncCommunicateWithResultMessageEventArgs(new Conn(), Cmd, null, cb, t));
        }

        [Fact]
        public void SyncCustomResultFromAnotherThreadReleasesTheWaiter()
        {
            ReleasesOnResultAndDropsALateOne((cb, t) => new SyncCustomSetResultMessageEventArgs(7, null, cb, t));
            Assert.Throws<ArgumentNullException>(() => new SyncCustomSetResultMessageEventArgs(9, null, null));
        }

        [Fact]
        public void SyncWaitNegativeWaitsForeverAndZeroNotAtAll()
        {
            int calls = 0;
            var args = new SyncCommandMessageEventArgs(Cmd, null, (s, r) => calls++);
            var waiter = Task.Run(() => args.Wait());
            Assert.False(waiter.Wait(300));
            args.SetResult(this, OperateResult.CreateSuccessResult());
            Assert.True(waiter.Wait(2000));
            Assert.True(waiter.Result);
            Assert.Equal(1, calls);

            var released = new SyncCommandMessageEventArgs(Cmd, null, (s, r) => calls++);
            released.Release();
            Assert.True(released.Wait());
            Assert.Equal(1, calls);

            var now = new SyncCommandMessageEventArgs(Cmd, null, (s, r) => calls++, 5000);
            var start = DateTime.UtcNow;
            Assert.False(now.Wait(0));
            Assert.InRange((DateTime.UtcNow - start).TotalMilliseconds, 0, 500);
        }

        [Fact]
        public void ProcessMessageHandsFailuresBackToTheCaller()
        {
            var conn = new Conn { Reply = new OperateResult(ProcessResultCode.NotSupportCommand, "no") };
            var got = new List<object>();
            var args = new CommunicateWithResultMessageEventArgs(conn, Cmd, "payload", (s, r) => { got.Add(s); got.Add(r); });

            var ret = args.ProcessMessage();
            Assert.Same(conn.Reply, ret);
            Assert.Same(args, conn.Seen[0]);
            Assert.Equal(new object[] { conn, conn.Reply }, got);

            got.Clear();
            conn.Reply = OperateResult.CreateSuccessResult();
            var ok = new CommunicateWithResultMessageEventArgs(conn, Cmd, "payload", (s, r) => got.Add(r));
            Assert.True(ok.ProcessMessage().IsSuccess);
            Assert.Empty(got);
            Assert.False(ok.IsAlreadySetResult());

            conn.Reply = null;
            var none = new CommunicateWithResultMessageEventArgs(conn, Cmd, "payload", (s, r) => got.Add(r));
            Assert.Null(none.ProcessMessage());
            Assert.Equal(new object[] { null }, got);
        }

        [Fact]
        public void CommunicateMessagesConvertToCommandsAndRequests()
        {
            var conn = new Conn();
            var got = new List<OperateResult>();
            var args = new SyncCommunicateWithResultMessageEventArgs(conn, Cmd, "v", (s, r) => got.Add(r), 700);

            var cmd = args.ToCommandMessage();
            Assert.Same(conn, cmd.Sender);
            var inner = Assert.IsType<SyncCommandMessageEventArgs>(cmd.Value);
            Assert.Equal(Cmd + ",v,700", string.Join(",", inner.Command, inner.Value, inner.Timeout));
            inner.SetResult(conn, OperateResult.CreateSuccessResult());
            Assert.Single(got);

            Assert.Same(args, args.ToRequest());
            var resp = new CommunicateResponseMessageEventArgs(conn, Cmd, "r");
            var req = resp.ToRequest();
            Assert.True(resp.IsResponse && req.IsRequest);
            Assert.Same(conn, req.Connection);
            Assert.True(req.Equals(new CommunicateMessageEventArgs(conn, Cmd, null, true)));
            Assert.False(req.Equals(resp));
            Assert.False(req.Equals(new CommunicateMessageEventArgs(new Conn(), Cmd, null, true)));

            var plain = new CommunicateMessageEventArgs(conn, Cmd, "p").ToCommandMessage();
            Assert.IsType<CommandMessageEventArgs>(plain.Value);
            Assert.Throws<ArgumentNullException>(() => new CommunicateMessageEventArgs(null, Cmd, null));
        }

        [Fact]
        public void CustomResultArgsMatchByMessageId()
        {
            var got = new List<OperateResult>();
            var a = new CustomSetResultMessageEventArgs(42, "v", (s, r) => got.Add(r));
            Assert.True(a.Equals(new CustomSetResultMessageEventArgs(42, null, null)));
            Assert.False(a.Equals(new CustomSetResultMessageEventArgs(43, "v", null)));
            a.SetResult(this, new OperateResult(ProcessResultCode.NG1, "first"));
            a.SetResult(this, OperateResult.CreateSuccessResult());
            Assert.True(a.IsAlreadySetResult());
            Assert.Equal("NG1:first", got[0].ToString());
            Assert.Single(got);

            var noCallback = new CustomSetResultMessageEventArgs(1, null, null);
            noCallback.SetResult(this, OperateResult.CreateSuccessResult());
            Assert.False(noCallback.IsAlreadySetResult());
        }

        [Fact]
        public void SenderMessagesMatchByCommandAndSender()
        {
            var v = new Disposable();
            var a = new SenderCommandMessageEventArgs("s1", new CommandMessageEventArgs(Cmd, v));
            Assert.True(a.Equals(new SenderCommandMessageEventArgs("s1", new CommandMessageEventArgs(Cmd, null))));
            Assert.True(a.Equals(new SenderCommandMessageEventArgs(null, new CommandMessageEventArgs(Cmd, null))));
            Assert.False(a.Equals(new SenderCommandMessageEventArgs("s2", new CommandMessageEventArgs(Cmd, null))));
            Assert.False(a.Equals(new SenderCommandMessageEventArgs("s1", new CommandMessageEventArgs(Cmd + 1, null))));
            Assert.True(a.Equals(EnumCommandMessage.WM_ROBOT_STATUS));
            a.Dispose();
            Assert.Equal(1, v.Count);
        }
    }
}
