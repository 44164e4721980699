using System;

namespace Zenteto.CommonModelLibrary.Communication
{
    /// <summary>
    /// PLC     PLC机台(备料站)
    /// Robot   机械手臂(已废弃,改用MotionCard)
    /// MotionCard 工业控制板卡
    /// BarCodeScanner 一维/二维码扫描器
    /// BarCodePrinter 一维/二维码打印机
    /// RFID           RFID读写器
    /// MacMini        终检机 （微型电脑执行工作项目)
    /// IPC            工位研华板卡
    /// EIPC           原EIPC不升级微软没考虑到执行效率; 首件检查控制板卡
    /// EBalance       电子秤
    /// StressTester   应力测试机
    /// LightController 光源控制器
    /// StereoCamera     视觉系统(点胶定位)
    /// CNC              数控机台
    /// AGV              自动搬运
    /// Midi             乐器演奏机台
    /// </summary>
    [Serializable]
    public enum EnumCommunicationDevice:ushort
    {
        /*System Reserved*/
        Unkown = 0,
        PLC    = 1,
        Robot  = 2,
        MotionCard  = 3,
        Camera  = 4,
        StereoCamera = 5,
        ZentetoArmBox  = 6,
        BarCodeScanner = 7,
        BarCodePrinter = 8,
        RFID = 9,
        MacMini = 10,
        IPC = 11,
        EIPC = 12,
        EBalance = 13,
        StressTester = 14,
        LightController = 15,
        CNC             = 16,
        AGV             = 17,
        Midi            = 18,
        CustomDevice    = 19,
        /// <summary>
        /// HTTP/FTP 客户端
        /// </summary>
        HTTP            = 20,
        /// <summary>
        /// Web 服务端
        /// </summary>
        Web             = 21,
    }
}
