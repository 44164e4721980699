using System.Threading;
using Xunit;
using Zenteto.CommonModelLibrary.Utils;

namespace Zenteto.CommonModelLibrary.Tests
{
    public class UtilsTests
    {
        [Fact]
        public void TaskHelperDelayCompletesAfterItsTime()
        {
            var task = TaskHelper.Delay(100);
            Assert.False(task.Wait(20));
            Assert.True(task.Wait(1000));
        }

        [Fact]
        public void TaskHelperAsyncRunReportsTheException()
        {
            var seen = new ManualResetEvent(false);
            TaskHelper.AsyncRun(() => { throw new System.InvalidOperationException("x"); }, ex => seen.Set());
            Assert.True(seen.WaitOne(2000));
        }
    }
}
