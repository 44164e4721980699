/*
 * Runs items through a worker-thread pool from the base class by handing each one to a delegate
 * the caller supplies. Which constructor runs decides which of two delegate forms is stored, and
 * the other field stays null. The override of the base hook OnDataProc sends each item to
 * whichever delegate is set.
 */
using System;
using System.Threading;

namespace Zenteto.CommonModelLibrary.Threading.Pools
{
    /// <summary>
    /// action 方式调用处理线程池
    /// </summary>
    /// <typeparam name="TData"></typeparam>
    public class ThreadActionPoolsManager<TData> : ThreadPoolsManager<TData> where TData : class
    {
        /// <summary>
        /// Set only by the single-argument constructor and null when the thread-aware constructor
        /// is used.
        /// </summary>
        public readonly Action<TData> ExecuteHandler;
        public readonly Action<Thread, TData> ExecuteWithThreadHandler;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="handler"></param>
        /// <param name="minthread"></param>
        /// <param name="maxthread"></param>
        public ThreadActionPoolsManager(Action<TData> handler,
            int minthread = 2,
            int maxthread = 5) : base(minthread, maxthread)
        {
            ExecuteHandler = handler;
            ExecuteWithThreadHandler = null;
            // The check runs after the base constructor and the field assignments, so a null
            // handler still throws before the instance can be used.
            if (handler == null)
            { throw new ArgumentNullException("ThreadActionPoolsManager(), action handler can't be null."); }
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="handler"></param>
        /// <param name="minthread"></param>
        /// <param name="maxthread"></param>
        public ThreadActionPoolsManager(Action<Thread, TData> handler,
            int minthread = 2,
            int maxthread = 5) : base(minthread, maxthread)
        {
            ExecuteWithThreadHandler = handler;
            ExecuteHandler = null;
            if (handler == null)
            { throw new ArgumentNullException("ThreadActionPoolsManager(), action handler can't be null."); }
        }
        /// <summary>
        /// 虚方法，执行数据处理，通过委托触发外部处理
        /// <para>使用者可以使用继承的方法，参照使用。</para>
        /// </summary>
        /// <param name="thread"></param>
        /// <param name="data"></param>
        protected override void OnDataProc(Thread thread, TData data)
        {
            // Each constructor sets exactly one delegate, so exactly one branch runs for each
            // item.
            if (ExecuteHandler != null)
            {
                ExecuteHandler(data);
            }
            else if (ExecuteWithThreadHandler != null)
            {
                // Passes the worker thread along so the handler can tell which pool thread is
                // running it.
                ExecuteWithThreadHandler(thread, data);
            }
        }
    }
}
