using System;

namespace Zenteto.CommonModelLibrary.Communication
{
    [Serializable]
    public enum EnumCommunicationMode : ushort
    {
        /// <summary>
        /// 使用Socket机制与外部设备进行通讯
        /// </summary>
        Socket         = 0,
        
        /// <summary>
        /// 使用Com串口机制与外部设备进行通讯
        /// </summary>
        SerialPort     = 1,
        
        /// <summary>
        /// 使用ksat motion运动控制库机制与外部设备进行通讯
        /// </summary>
        MotionCard     = 2,

        /// <summary>
        /// 使用ksat visual check 机制，主动PUSH event
        /// </summary>
        AoiCamera      = 3,

        /// <summary>
        /// 使用ksat IPC 机制，主动PUSH event 
        /// </summary>
        Ipc            = 4,

        /// <summary>
        /// 支持与CNC设备交互的链路
        /// </summary>
        Cnc            = 5,
        /*
         * README! 苹果终检机(Tester) 的设备工作方式为；主动push监听主动发起send()会有连接冲突事件, ThrownException 会导致链路断掉.
         * 且 苹果需要支持授权机制, 卡关信息..权限..等文件的动态加载.
         * 所以特新设计为 MacTester通讯原理；本质上讲它不是Request/Response的双工通讯方式；而是连接后主动向 机
         * 台push 最新的CheckList/StartList；Tester会通过回调函数 OnBarcodeReceived/OnGetCheckListReceived
         * 回传处理结果。Tester内部会维持一定的消息通道过滤短时间内外来过多的消息;在保证接口不发生异常的前提下; 不会将请求传达到
         * 用户注册的回调函数; 这样就避免了 WinExec.exe 调用TesterService.dll 方式启动一个Native Thread 而渐渐消耗掉进程的Handle
         */
        MacTester      =6,
        /// <summary>
        /// 自定义设备,不使用Ksat Foundation;完全使用自定义的设备Library去开发.
        /// </summary>
        CustomDevice   = 7
    }
    
    public enum EnumCommunicationSocketType:ushort
    {
        /// <summary>
        /// 使用Tcp Socket
        /// </summary>
        Tcp                = 0,

        /// <summary>
        /// 使用Udp Socket
        /// </summary>
        Udp                = 1,

        /// <summary>
        /// 使用IPC Thread Message
        /// </summary>
        Ipc                = 2,

        /// <summary>
        /// 使用http request
        /// </summary>
        Http               = 3,
        
        /// <summary>
        /// 使用 grpc
        /// </summary>
        gRpc               = 4,

        /// <summary>
        /// 使用 tars
        /// </summary>
        Tars               = 5
    }
}
