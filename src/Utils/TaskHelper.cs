using System;
using System.Threading.Tasks;

namespace Zenteto.CommonModelLibrary.Utils
{
    /// <summary>
    /// 扩展使用TaskHelper模式
    /// </summary>
    public static class TaskHelper
    {
        /// <summary>
        ///   Creates a task that completes after a time delay.
        /// </summary>
        ///
        /// <param name="dueTime">The number of milliseconds to delay.</param>
        ///
        /// <returns>
        ///   A task that represents the time delay.
        /// </returns>
        /// 
        /// <example>
        ///   <para>The following example shows how to use a 5-second delay with
        ///   a continuation:</para>
        ///   <code>
        ///   Random rand = new Random();
        ///   int delay = 1000* rand.Next(1, 6);
        ///   Console.WriteLine("Delaying for {0} seconds.", delay);
        ///   var delayTask = TaskHelper.Delay(delay);
        ///   delayTask.ContinueWith((antecedent) =>
        ///                            {
        ///                              Console.WriteLine("Task completed...");
        ///                            } );
        ///   delayTask.Wait();             
        ///   Console.WriteLine("Task ended.");   
        ///   // The example displays output like the following:
        ///   //    Delaying for 2 seconds.
        ///   //    Task completed...
        ///   //    Task ended.           
        ///   </code>
        /// </example>
        public static Task Delay(int dueTime)
        {
            // -1 means an infinite wait, so the returned task never completes; anything below -1
            // is rejected before a timer is created.
            if (dueTime < -1)
                throw new ArgumentOutOfRangeException("dueTime");

            // Declared before the constructor call so the callback can capture the variable and
            // dispose the timer.
            System.Threading.Timer timer = null;
            var tcs = new System.Threading.Tasks.TaskCompletionSource<bool>();
            timer = new System.Threading.Timer(_ =>
            {
                // With period -1 the callback fires only once, so disposing here releases the
                // timer after its single tick.
                using (timer)
                    tcs.TrySetResult(true);
            },
                             null, dueTime, -1 /* <- this makes it a one shot timer */ );
            return tcs.Task;

        }

        public static void QueueUserWork(System.Threading.WaitCallback callback)
        {
            System.Threading.ThreadPool.QueueUserWorkItem(callback);
        }

        public static System.Threading.Tasks.Task AsyncRun(System.Action task)
        {
            return AsyncRun(task, System.Threading.Tasks.TaskCreationOptions.None);
        }

        public static System.Threading.Tasks.Task AsyncRun(System.Action task,
            System.Threading.Tasks.TaskCreationOptions taskOption)
        {
            return AsyncRun(task, taskOption, null);
        }

        public static System.Threading.Tasks.Task AsyncRun(System.Action task, System.Action<Exception> exceptionHandler)
        {
            return AsyncRun(task, System.Threading.Tasks.TaskCreationOptions.None, exceptionHandler);
        }

        public static System.Threading.Tasks.Task AsyncRun(System.Action task,
            System.Threading.Tasks.TaskCreationOptions taskOption, System.Action<Exception> exceptionHandler)
        {
            var pTaskAction = System.Threading.Tasks.Task.Factory.StartNew(task, taskOption);
            // With no handler the caller gets the action's own task, so its faults and
            // cancellation surface on that task.
            if (exceptionHandler == null)
                return pTaskAction;
            // With a handler the caller gets the continuation instead, which completes normally
            // even when the action faulted; the fault is seen only by the handler.
            return pTaskAction.ContinueWith((t) =>
            {
                // The handler receives the AggregateException wrapping the action's errors; a
                // cancelled action calls nothing.
                if (t.IsFaulted)
                    exceptionHandler(t.Exception);
            }, System.Threading.Tasks.TaskContinuationOptions.None);
        }

        public static System.Threading.Tasks.Task AsyncRun(System.Action<object> task, object state)
        {
            return AsyncRun(task, state, System.Threading.Tasks.TaskCreationOptions.None);
        }

        public static System.Threading.Tasks.Task AsyncRun(System.Action<object> task, object state,
            System.Threading.Tasks.TaskCreationOptions taskOption)
        {
            return AsyncRun(task, state, taskOption, null);
        }

        public static System.Threading.Tasks.Task AsyncRun(System.Action<object> task, object state,
            System.Action<Exception> exceptionHandler)
        {
            return AsyncRun(task, state, System.Threading.Tasks.TaskCreationOptions.None, exceptionHandler);
        }

        public static System.Threading.Tasks.Task AsyncRun(System.Action<object> task, object state,
            System.Threading.Tasks.TaskCreationOptions taskOption, System.Action<Exception> exceptionHandler)
        {
            // State goes to the action as its argument, so the delegate need not capture it.
            var pTaskAction = System.Threading.Tasks.Task.Factory.StartNew(task, state, taskOption);
            if (exceptionHandler == null)
                return pTaskAction;
            return pTaskAction.ContinueWith((t) =>
            {
                if (t.IsFaulted)
                    exceptionHandler(t.Exception);
            }, System.Threading.Tasks.TaskContinuationOptions.None);
        }
    }
}
