using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using Xunit;
using Zenteto.CommonModelLibrary.Base;
using Zenteto.CommonModelLibrary.Controller;
using Zenteto.CommonModelLibrary.Model;

namespace Zenteto.CommonModelLibrary.Tests
{
    public class CoreConsumer : IWarningConsumer
    {
        public readonly List<string> Log = new List<string>();
        public Action<IWarningConsumer> Perform;
        public bool Accept = true;

        public CoreConsumer(EnumWarningStyle style) { SupportStyle = style; }

        public EnumWarningStyle SupportStyle { get; private set; }

        public bool OnWarningStarted(object sender, EnumWarningStyle style, object value, long ticks, Action<IWarningConsumer> perform = null)
        {
            lock (Log) Log.Add("start " + sender + " " + style);
            Perform = perform;
            return Accept;
        }

        public void OnWarningStopped(object sender, EnumWarningStyle style)
        {
            lock (Log) Log.Add("stop " + sender + " " + style);
        }

        public bool Has(int count)
        {
            return CoreThreadingTests.WaitUntil(() => { lock (Log) return Log.Count >= count; });
        }
    }

    public class CoreUiConsumer : CoreConsumer, ISynchronizeInvoke
    {
        private readonly CoreUi mUi = new CoreUi();
        public CoreUiConsumer() : base(EnumWarningStyle.Dialog) { }
        public int Calls { get { return mUi.Calls; } }
        public bool InvokeRequired { get { return true; } }
        public IAsyncResult BeginInvoke(Delegate m, object[] a) { return mUi.BeginInvoke(m, a); }
        public object EndInvoke(IAsyncResult r) { return null; }
        public object Invoke(Delegate m, object[] a) { return mUi.Invoke(m, a); }
    }

    public class CoreWarningTests
    {
        private static readonly WarningManager sMgr = WarningManager.Instance();

        private static void With(IWarningConsumer c, Action body)
        {
            sMgr.RegisterConsumer(c);
            try { body(); }
            finally { sMgr.UnregisterConsumer(c); }
        }

        private static bool CountIs(int n)
        {
            return CoreThreadingTests.WaitUntil(() => sMgr.GetWarningCount() == n);
        }

        [Fact]
        public void WarningIsSplitIntoStylesAndStoppedInReverse()
        {
            var c = new CoreConsumer(EnumWarningStyle.Lamp | EnumWarningStyle.Buzzer | EnumWarningStyle.Dialog);
            With(c, () =>
            {
                sMgr.StartWarning("door", EnumWarningStyle.Lamp | EnumWarningStyle.Buzzer);
                Assert.True(c.Has(2));
                Assert.True(CountIs(1));
                sMgr.StopWarning("door");
                Assert.True(c.Has(4));
                Assert.Equal(new[] { "start door Lamp", "start door Buzzer", "stop door Buzzer", "stop door Lamp" }, c.Log);
                Assert.True(CountIs(0));
            });
        }

        [Fact]
        public void UiConsumerIsToldStartAndStopOnItsThread()
        {
            var c = new CoreUiConsumer();
            With(c, () =>
            {
                sMgr.StartWarning("ui-door", EnumWarningStyle.Dialog, "v");
                Assert.True(c.Has(1));
                Assert.True(CountIs(1));
                sMgr.StopWarning("ui-door", EnumWarningStyle.Dialog);
                Assert.True(c.Has(2));
                Assert.Equal(new[] { "start ui-door Dialog", "stop ui-door Dialog" }, c.Log);
                Assert.Equal(2, c.Calls);
                Assert.True(CountIs(0));
            });
        }

        [Fact]
        public void ConsumerGetsOnlyItsStylesAndPartialStopReshowsTheRest()
        {
            var lamp = new CoreConsumer(EnumWarningStyle.Lamp | EnumWarningStyle.Dialog);
            With(lamp, () =>
            {
                sMgr.StartWarning("press", EnumWarningStyle.Lamp | EnumWarningStyle.Buzzer | EnumWarningStyle.Dialog);
                Assert.True(lamp.Has(2));
                sMgr.StopWarning("press", EnumWarningStyle.Lamp);
                Assert.True(lamp.Has(4));
                Assert.True(CountIs(1));
                sMgr.StartWarning("press", EnumWarningStyle.None);
                Assert.True(lamp.Has(5));
                Assert.Equal(new[] { "start press Lamp", "start press Dialog", "stop press Lamp", "start press Dialog", "stop press Dialog" }, lamp.Log);
                Assert.True(CountIs(0));
            });
            Assert.Throws<ArgumentNullException>(() => sMgr.StopWarning(null));
        }

        [Fact]
        public void DeclinedWarningIsNotHeld()
        {
            var c = new CoreConsumer(EnumWarningStyle.Lamp) { Accept = false };
            With(c, () =>
            {
                sMgr.StartWarning("declined", EnumWarningStyle.Lamp);
                Assert.True(c.Has(1));
                sMgr.StopWarning("declined");
                sMgr.StartWarning("marker", EnumWarningStyle.Lamp);
                Assert.True(c.Has(2));
                Assert.Equal(new[] { "start declined Lamp", "start marker Lamp" }, c.Log);
                Assert.Equal(0, sMgr.GetWarningCount());
            });
        }

        [Fact]
        public void UserCancelRunsCallbackAndClearsWarning()
        {
            var c = new CoreConsumer(EnumWarningStyle.Dialog);
            var calls = new List<string>();
            With(c, () =>
            {
                sMgr.StartWarning("jam", EnumWarningStyle.Dialog, 7, (consumer, sender, style, value) =>
                {
                    lock (calls) calls.Add(sender + " " + style + " " + value + " " + (consumer == c));
                });
                Assert.True(c.Has(1));
                Assert.True(CountIs(1));
                c.Perform(c);
                Assert.True(CountIs(0));
                lock (calls) Assert.Equal("jam Dialog 7 True", calls[0]);
            });
        }

        [Fact]
        public void UnregisteringConsumerDropsItsWarnings()
        {
            var c = new CoreConsumer(EnumWarningStyle.Buzzer);
            sMgr.RegisterConsumer(c);
            sMgr.StartWarning("fan", EnumWarningStyle.Buzzer);
            Assert.True(c.Has(1));
            Assert.True(CountIs(1));
            sMgr.UnregisterConsumer(c);
            Assert.Equal(0, sMgr.GetWarningCount());
            Thread.Sleep(50);
            Assert.Equal(new[] { "start fan Buzzer" }, c.Log);
        }
    }
}
