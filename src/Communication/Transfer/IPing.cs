namespace Zenteto.CommonModelLibrary.Communication.Transfer
{
    /// <summary>
    /// Implemented by devices that answer a liveness probe; only results above zero count as
    /// reachable.
    /// </summary>
    public interface IPing
    {
        /// <summary>
        /// 指定等待超时,Ping设备是否有效;不产生额外的Port连接
        ///      result <= 0 无效
        ///      result > 0 有效
        /// </summary>
        /// <param name="timeout"></param>
        /// <returns></returns>
        int Ping(int timeout = 1000);
    }
}
