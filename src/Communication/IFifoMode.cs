using Zenteto.CommonModelLibrary.Model;

namespace Zenteto.CommonModelLibrary.Communication
{
    /// <summary>
    /// 如果管道支持先进先出(FIFO mode) 消息机制
    /// 支持可实现此接口
    /// </summary>
    public interface IFifoMode
    {
        /// <summary>
        /// 查看是否在 FIFO 模式
        /// </summary>
        bool IsFifoMode { get; }

        /// <summary>
        /// 重置 FIFO模式（清空队列）
        /// </summary>
        void Reset();

        /// <summary>
        /// 模拟 分派到 队列中
        /// </summary>
        /// <param name="seqid"></param>
        void PushOne(ushort seqid);

        /// <summary>
        /// 弹出一个 Seqid
        /// </summary>
        /// <returns></returns>
        ushort PopOne();
    }
}
