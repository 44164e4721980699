namespace Zenteto.CommonModelLibrary.Model.MacTester
{
    /// <summary>
    /// 测试机(槽位)状态
    /// </summary>
    public enum EnumMacTesterStatus
    {
        /// <summary>未知</summary>
        Unkown = 0,
        /// <summary>空闲</summary>
        Idle,
        /// <summary>测试中</summary>
        Busy,
    }

    /// <summary>
    /// 测试结果
    /// </summary>
    public enum EnumMacTesterResultCode
    {
        /// <summary>未知</summary>
        Unkown = 0,
        /// <summary>测试通过</summary>
        Pass,
    }

    /// <summary>
    /// 测试开始的通知, 参数是站点信息的副本
    /// </summary>
    public delegate void MacTesterStartEvent(MacTesterStationInfo station);

    /// <summary>
    /// 测试完成的通知, 参数是站点信息的副本
    /// </summary>
    public delegate void MacTesterCompleteEvent(MacTesterStationInfo station);
}
