using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using Zenteto.CommonModelLibrary.Communication.Content;
using Zenteto.CommonModelLibrary.Communication.Content.Common;
using Zenteto.CommonModelLibrary.Communication.Events;
using Zenteto.CommonModelLibrary.Machine;
using Zenteto.CommonModelLibrary.Machine.Data;
using Zenteto.CommonModelLibrary.Machine.LogicTrace;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Utils;

namespace Zenteto.CommonModelLibrary.Tests
{
    /// <summary>A caller's station logic.</summary>
    public class TfTrace : AbstractLogicTraceBase
    {
        public readonly List<string> Calls = new List<string>();
        public TfTrace(StationIdentify station) : base(station) { }

        protected override bool doRequestIntegerEvent(ILogicTraceManager m, string name, int req, out int resp)
        {
            resp = req + 1;
            return true;
        }

        protected override bool doCheckInEvent(ILogicTraceManager m, string name, string sn, ref ProcessResultCode[] codes)
        {
            Calls.Add("in:" + sn + ":" + codes.Length);
            codes[1] = ProcessResultCode.NG1;
            return true;
        }

        protected override bool doBindEvent(ILogicTraceManager m, string name, ushort slot, string fsn, string psn, out ProcessResultCode resp)
        {
            Calls.Add("bind:" + slot + ":" + fsn + ":" + psn);
            resp = ProcessResultCode.NG2;
            return true;
        }

        protected override bool doUnBindEvent(ILogicTraceManager m, string name, ushort slot, string fsn, out ProcessResultCode resp, out string sn)
        {
            resp = ProcessResultCode.Pass;
            sn = "F" + slot;
            return true;
        }

        protected override bool doRequestBinaryStreamEvent(ILogicTraceManager m, string name, byte[] req, ref byte[] resp)
        {
            resp[0] = (byte)(req[0] + 1);
            resp[1] = (byte)req.Length;
            return true;
        }

        protected override bool doMachineCommandEvent(ILogicTraceManager m, string name, ref EnumMachineMode mode, ref EnumMachineStatus status)
        {
            status = (EnumMachineStatus)3;
            return true;
        }

        protected override bool doMachineAlarmEvent(ILogicTraceManager m, string name, ref bool[] bits, out ProcessResultCode resp)
        {
            Calls.Add("alarm:" + bits.Length + ":" + string.Join("", bits.Take(4).Select(b => b ? "1" : "0")));
            resp = ProcessResultCode.NG3;
            return true;
        }

        protected override bool doNoticeTextEvent(ILogicTraceManager m, string name, ref string text)
        {
            text = text + "!";
            return true;
        }
    }

    public class TfEvent : IMachineEventMessageTrace
    {
        public readonly List<AbstractMessageContentBase> Sent = new List<AbstractMessageContentBase>();
        public TfEvent(CommunicateEventCode code, AbstractMessageContentBase req, AbstractMessageContentBase resp)
        {
            EventCode = code; RequestMessage = req; ResponseMessage = resp; Name = code.ToString();
        }
        public CommunicateEventCode EventCode { get; private set; }
        public string Name { get; private set; }
        public AbstractMessageContentBase RequestMessage { get; private set; }
        public AbstractMessageContentBase ResponseMessage { get; private set; }
        public void SetResponseResult(AbstractMessageContentBase response) { Sent.Add(response); }
    }

    public class TaskFlowLogicTraceTests
    {
        private static TfEvent Fire(TfTrace t, CommunicateEventCode code, AbstractMessageContentBase req, AbstractMessageContentBase resp, bool handled = true)
        {
            var e = new TfEvent(code, req, resp);
            Assert.Equal(handled, t.OnLogicTraceEventChanged(null, e));
            Assert.Equal(handled ? 1 : 0, e.Sent.Count);
            if (handled) Assert.Same(resp, e.Sent[0]);
            return e;
        }

        [Fact]
        public void HandledEventFillsTheResponse()
        {
            var t = new TfTrace(new StationIdentify(1, 2));
            var resp = new IntMessageContent();
            Fire(t, CommunicateEventCode.RequestInteger, new IntMessageContent { Value = 41 }, resp);
            Assert.Equal(42, resp.Value);
            Fire(t, CommunicateEventCode.HeartBeat, new IntMessageContent(), new IntMessageContent(), false);
        }

        [Fact]
        public void EachEventCodeReachesItsHook()
        {
            var t = new TfTrace(new StationIdentify(1, 2));

            var codes = new MultiResultCodeContent(EnumCommunicateDataFormat.Default, 4);
            Fire(t, CommunicateEventCode.CheckIn, new StringMessageContent("P1"), codes);
            Assert.Equal(new[] { ProcessResultCode.Pass, ProcessResultCode.NG1, ProcessResultCode.Pass, ProcessResultCode.Pass }, codes.Value);

            var bind = new BindContent { Slot = 3 };
            bind.CarrierSN.Value = "F1";
            bind.ProductSN.Value = "P1";
            var result = new ResultCodeContent();
            Fire(t, CommunicateEventCode.ReBind, bind, result);
            Assert.Equal(ProcessResultCode.NG2, result.Value);

            var unbind = new UnbindContent { Slot = 5 };
            var unbound = new UnbindResponseContent { ResultCode = ProcessResultCode.NG1 };
            Fire(t, CommunicateEventCode.UnBind, unbind, unbound);
            Assert.Equal(ProcessResultCode.Pass, unbound.ResultCode);
            Assert.Equal("F5", unbound.SerialNumber.Value);

            var bytes = new ByteArrayMessageContent(EnumCommunicateDataFormat.Default, 4);
            var req = new ByteArrayMessageContent(EnumCommunicateDataFormat.Default, 6);
            req.Value[0] = 9;
            Fire(t, CommunicateEventCode.RequestBinaryStream, req, bytes);
            Assert.Equal(new byte[] { 10, 6, 0, 0 }, bytes.Value);

            var cmd = new MachineCommandContent();
            Fire(t, CommunicateEventCode.MachineCommand, new MachineCommandContent(), cmd);
            Assert.Equal((EnumMachineStatus)3, cmd.MachineStatus);

            var alarm = new BitArrayMessageContent(EnumCommunicateDataFormat.Default, 2);
            alarm.Value.Add(new BoolMessageContent { Value = true });
            alarm.Value.Add(new BoolMessageContent { Value = false });
            alarm.Value.Add(new BoolMessageContent { Value = true });
            var alarmResult = new ResultCodeContent();
            Fire(t, CommunicateEventCode.MachineAlarm, alarm, alarmResult);
            Assert.Equal(ProcessResultCode.NG3, alarmResult.Value);

            var text = new StringMessageContent();
            Fire(t, CommunicateEventCode.NoticeText, new StringMessageContent("door"), text);
            Assert.Equal("door!", text.Value);

            Assert.Equal(new[] { "in:P1:4", "bind:3:F1:P1", "alarm:16:1010" }, t.Calls);
        }

        [Fact]
        public void UnhandledCodesAndDisposedTracesReturnFalse()
        {
            var t = new TfTrace(new StationIdentify(1, 2));
            var s = new StringMessageContent();
            Fire(t, CommunicateEventCode.RequestString, new StringMessageContent("x"), s, false);
            Assert.Equal(string.Empty, s.Value);
            var r = new ResultCodeContent(ProcessResultCode.NG4);
            Fire(t, CommunicateEventCode.VerifyString, new StringMessageContent("x"), r, false);
            Assert.Equal(ProcessResultCode.NG4, r.Value);

            t.Dispose();
            Assert.True(t.IsDisposed);
            Fire(t, CommunicateEventCode.RequestInteger, new IntMessageContent { Value = 1 }, new IntMessageContent(), false);

            Assert.Throws<NullReferenceException>(() => new TfTrace(null));
            Assert.Throws<NullReferenceException>(() => new TfTrace(new StationIdentify()));
        }

        private static readonly string CacheFile =
            Path.Combine(AppHelper.GetApplicationCommonDataPath(), "common", "logictrace_fixture_cache_info.dat");

        [Fact]
        public void FixturesAreKeptAcrossManagers()
        {
            try
            {
                if (File.Exists(CacheFile)) File.Delete(CacheFile);
                var m = new FixtureManagerBase();
                var f = m.GenerateFixture("F1", 2);
                Assert.Equal("F1", f.SerialNumber);
                Assert.Equal(2, f.MaxSlotCount);
                Assert.Same(f, m.GenerateFixture("f1"));
                Assert.True(f.BindProduct(1, "P1").IsSuccess);
                m.GenerateFixture("F2");
                ProductInfo pi;
                Assert.Same(f, m.GetFixtureByProductSN("p1", out pi));
                Assert.Equal("P1", pi.SerialNumber);
                Assert.Null(m.GetFixtureByProductSN("P9", out pi));
                Assert.Null(pi);
                m.Dispose();
                Assert.True(File.Exists(CacheFile));
                Assert.Null(m.GenerateFixture("F3"));
                Assert.Null(m.ListFixtures());

                var m2 = new FixtureManagerBase();
                Assert.False(File.Exists(CacheFile));
                Assert.Equal(new[] { "F1", "F2" }, m2.ListFixtures().Select(x => x.SerialNumber));
                FixtureInfo back;
                Assert.True(m2.GetFixture("F1", out back));
                Assert.NotSame(f, back);
                Assert.Equal(2, back.MaxSlotCount);

                FixtureInfo popped;
                Assert.True(m2.PopFixture("F1", out popped));
                Assert.Same(back, popped);
                Assert.False(m2.PopFixture("F1", out popped));
                Assert.Null(popped);
                m2.ClearFixture();
                Assert.Empty(m2.ListFixtures());
            }
            finally
            {
                if (File.Exists(CacheFile)) File.Delete(CacheFile);
            }
        }

        [Fact]
        public void FixtureListRules()
        {
            var m = new FixtureManagerBase();
            try
            {
                m.ClearFixture();
                var s1 = new StationIdentify(1, 1);
                foreach (var sn in new[] { "A", "B", "C", "D", "E" }) m.GenerateFixture(sn);
                m.GetFixture("B").LastStation = s1;
                m.GetFixture("D").LastStation = new StationIdentify(1, 1);
                m.GetFixture("E").LastStation = new StationIdentify(2, 1);

                var a2 = new FixtureInfo("a", 3);
                m.PushFixture(a2);
                Func<string> order = () => string.Join("", m.ListFixtures().Select(x => x.SerialNumber));
                Assert.Equal("BCDEa", order());
                Assert.Same(a2, m.GetFixture("A"));
                Assert.Null(m.GetFixture("Z"));
                Assert.Same(a2, m.FindFixture(x => x.MaxSlotCount == 3));
                var seen = new List<string>();
                m.ForEach(x => seen.Add(x.SerialNumber));
                Assert.Equal("BCDEa", string.Concat(seen));

                m.ClearFixture(s1);
                Assert.Equal("CEa", order());
                Assert.Equal("C", m.PopFixture().SerialNumber);
                Assert.Equal("a", m.PopFixture(x => x.MaxSlotCount == 3).SerialNumber);
                Assert.Null(m.PopFixture(x => false));
                foreach (var sn in new[] { "F", "G", "H", "I" }) m.GenerateFixture(sn);
                Assert.Equal(2, m.RemoveFixture(x => x.SerialNumber == "G" || x.SerialNumber == "I"));
                Assert.Equal("E", m.RemoveFirstFixture().SerialNumber);
                Assert.Equal("H", m.RemoveLastFixture().SerialNumber);
                Assert.Equal("F", order());
                m.ClearFixture(new StationIdentify());
                Assert.Null(m.PopFixture());
                Assert.Null(m.RemoveFirstFixture());
                Assert.Null(m.RemoveLastFixture());

                Assert.Throws<NullReferenceException>(() => m.GenerateFixture(""));
                Assert.Throws<NullReferenceException>(() => m.PushFixture(null));
                Assert.Throws<ArgumentOutOfRangeException>(() => m.GenerateFixture("X", 0));
                FixtureInfo none;
                Assert.False(m.PopFixture("", out none));
            }
            finally
            {
                m.ClearFixture();
                m.Dispose();
                if (File.Exists(CacheFile)) File.Delete(CacheFile);
            }
        }
    }
}
