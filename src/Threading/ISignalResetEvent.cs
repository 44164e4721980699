namespace Zenteto.CommonModelLibrary.Threading
{
    /// <summary>
    /// 可以等待、置位和复位的信号
    /// </summary>
    public interface ISignalResetEvent
    {
        /// <summary>
        /// 是否已经置位
        /// </summary>
        bool HasSignal();

        /// <summary>
        /// 一直等待信号
        /// </summary>
        bool Wait();

        /// <summary>
        /// 等待信号, 超时返回false; 负数表示一直等待
        /// </summary>
        bool Wait(int millisecondtimeout);

        /// <summary>
        /// 置位信号
        /// </summary>
        void SetSignal();

        /// <summary>
        /// 复位信号
        /// </summary>
        void Reset();
    }
}
