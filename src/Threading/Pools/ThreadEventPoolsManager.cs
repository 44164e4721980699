using System.Threading;

namespace Zenteto.CommonModelLibrary.Threading.Pools
{
    /// <summary>
    /// 事件处理方式
    /// </summary>
    /// <typeparam name="TData"></typeparam>
    public class ThreadEventPoolsManager<TData> : ThreadPoolsManager<TData> where TData : class
    {
        /// <summary>
        /// 执行处理
        /// </summary>
        /// <param name="threadpools"></param>
        /// <param name="thread"></param>
        /// <param name="value"></param>
        public delegate void doExecuteHandler(ThreadEventPoolsManager<TData> threadpools, Thread thread, TData value);
        public event doExecuteHandler ExecuteHandler;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="handler">执行处理函数。为空也可，但需要子类以继承方式重载
        /// <para>此句虽然 C#7.2 支持以 ref <see cref="TData"/> 方式，但外部需要定制处理。</para>
        /// </param>
        /// <param name="minthread"></param>
        /// <param name="maxthread"></param>
        public ThreadEventPoolsManager(
            doExecuteHandler handler = null,
            int minthread = 2,
            int maxthread = 5) : base(minthread, maxthread)
        {
            if (handler != null)
            {
                this.ExecuteHandler += handler;
            }
        }

        /// <summary>
        /// 虚方法，执行数据处理，通过事件触发外部处理
        /// <para>使用者可以使用继承的方法，参照使用。</para>
        /// </summary>
        /// <param name="thread"></param>
        /// <param name="data"></param>
        protected override void OnDataProc(Thread thread, TData data)
        {
            doExecuteHandler handler = this.ExecuteHandler;
            if (handler != null)
            {
                handler(this, thread, data);
            }
            base.OnDataProc(thread, data);
        }
    }
}
