namespace Zenteto.CommonModelLibrary.Model.Args
{
    /// <summary>
    /// 可以设置处理结果的消息参数; 第一次设置的结果有效
    /// </summary>
    public interface ISetResultEventArgs
    {
        /// <summary>
        /// 设置结果的时间(UTC ticks), 0表示还没有结果
        /// </summary>
        long SetResultTimeTicks { get; }

        /// <summary>
        /// 是否已经设置了结果
        /// </summary>
        bool IsAlreadySetResult();

        /// <summary>
        /// 设置处理结果
        /// </summary>
        void SetResult(object sender, OperateResult result);
    }

    /// <summary>
    /// 同步等待处理完成的消息参数
    /// </summary>
    public interface ISyncEventArgs
    {
        /// <summary>
        /// 等待处理完成(使用默认超时)
        /// </summary>
        bool Wait();

        /// <summary>
        /// 等待处理完成; 小于0一直等待, 0不等待
        /// </summary>
        bool Wait(int timeout);

        /// <summary>
        /// 释放等待者
        /// </summary>
        void Release();
    }

    /// <summary>
    /// 同步等待结果的消息参数: 设置结果时释放等待者
    /// </summary>
    public interface ISyncSetResultEventArgs : ISetResultEventArgs, ISyncEventArgs
    {
    }
}
