namespace Zenteto.CommonModelLibrary.Machine
{
    /// <summary>
    /// 机台运行模式
    /// </summary>
    public enum EnumMachineMode
    {
        /// <summary>正常生产</summary>
        Normal = 0,
    }

    /// <summary>
    /// 机台运行状态(16位数值, 由设备定义)
    /// </summary>
    public enum EnumMachineStatus : ushort
    {
        /// <summary>未知</summary>
        Unkown = 0,
    }
}
