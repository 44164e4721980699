namespace Zenteto.CommonModelLibrary.Model
{
    /// <summary>
    /// IO功能代码: 轴的IO定义和设备功能按键
    /// </summary>
    public enum EnumFunctionCode
    {
        /// <summary>无</summary>
        None = 0,
        /// <summary>启动键</summary>
        Start,
        /// <summary>停止键</summary>
        Stop,
        /// <summary>复位键</summary>
        Reset,
        /// <summary>急停键</summary>
        EmergencyStop,
        /// <summary>原点信号</summary>
        Home,
        /// <summary>正限位信号</summary>
        PositiveLimit,
        /// <summary>负限位信号</summary>
        NegativeLimit,
        /// <summary>伺服报警信号</summary>
        Alarm,
    }
}
