using System;
using System.Linq;
using System.Threading;
using Xunit;
using Zenteto.CommonModelLibrary.Utils;

namespace Zenteto.CommonModelLibrary.Tests
{
    public class CoreSingleton : SingletonUtils<CoreSingleton>
    {
        public static int Made;
        private CoreSingleton() { Interlocked.Increment(ref Made); Thread.Sleep(20); }
    }

    public class CoreUtilsTests
    {
        [Fact]
        public void DelayCompletesAfterItsTime()
        {
            var task = TaskHelper.Delay(100);
            Assert.False(task.Wait(20));
            Assert.True(task.Wait(1000));
        }

        [Fact]
        public void AsyncRunPassesStateAndReportsTheException()
        {
            Exception seen = null;
            var failed = new ManualResetEvent(false);
            TaskHelper.AsyncRun(() => { throw new InvalidOperationException("x"); }, ex => { seen = ex; failed.Set(); });
            Assert.True(failed.WaitOne(2000));
            Assert.IsType<InvalidOperationException>(((AggregateException)seen).InnerException);
            Assert.True(TaskHelper.AsyncRun(() => { }).Wait(2000));
            object state = null;
            var ran = new ManualResetEvent(false);
            TaskHelper.AsyncRun(s => { state = s; ran.Set(); }, "st");
            Assert.True(ran.WaitOne(2000));
            Assert.Equal("st", state);
            var queued = new ManualResetEvent(false);
            TaskHelper.QueueUserWork(s => queued.Set());
            Assert.True(queued.WaitOne(2000));
        }

        [Fact]
        public void SleepControlNeedsWindowsKernel32()
        {
            Assert.Throws<EntryPointNotFoundException>(() => SystemSleepHelper.PreventSleep());
            Assert.Throws<EntryPointNotFoundException>(() => SystemSleepHelper.ResotreSleep());
        }

        [Fact]
        public void GuidCheckRejectsBlankAndBoardDefaultIds()
        {
            Assert.True(SystemSleepHelper.IsValidGuid("4C4C4544-0042-3510-8052-B4C04F395A32"));
            Assert.False(SystemSleepHelper.IsValidGuid("00000000-0000-0000-0000-00000000AB12"));
            Assert.False(SystemSleepHelper.IsValidGuid("ffffffff-ffff-ffff-ffff-ffffffffffff"));
            Assert.False(SystemSleepHelper.IsValidGuid("03000200-0400-0500-0006-000700080009"));
            Assert.False(SystemSleepHelper.IsValidGuid("4C4C4544-0042-3510"));
            Assert.False(SystemSleepHelper.IsValidGuid(""));
        }

        [Fact]
        public void SingletonIsMadeOnceForAllThreads()
        {
            var got = new CoreSingleton[4];
            var threads = Enumerable.Range(0, 4).Select(i => new Thread(() => got[i] = CoreSingleton.Instance())).ToList();
            threads.ForEach(t => t.Start());
            threads.ForEach(t => t.Join());
            Assert.Equal(1, CoreSingleton.Made);
            Assert.All(got, g => Assert.Same(got[0], g));
        }
    }
}
