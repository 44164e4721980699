using Zenteto.CommonModelLibrary.Attr;

namespace Zenteto.CommonModelLibrary.Model
{
    /// <summary>
    /// 指令消息
    /// </summary>
    public enum EnumCommandMessage : uint
    {
        /// <summary>消息事件起始编码</summary>
        WM_EVENTCODE_BEGIN = 0x00000001,

        /// <summary>机械手切换模式</summary>
        WM_ROBOT_SWITCH_MODE = 0x0000000A,
        /// <summary>机械手状态</summary>
        WM_ROBOT_STATUS = 0x0000000B,
        /// <summary>机械手 获取当前的位置</summary>
        WM_ROBOT_GET_CURRENT_POSITION = 0x0000000C,
        /// <summary>机械手 获取内部指定点的位置</summary>
        WM_ROBOT_GET_INNER_POSITION = 0x0000000D,
        /// <summary>机械手 停止运行</summary>
        WM_ROBOT_STOP = 0x0000000E,
        /// <summary>机械手 启动相对位置运动</summary>
        WM_ROBOT_MOVE = 0x0000000F,
        /// <summary>机械手 启动到绝对位置运动</summary>
        WM_ROBOT_MOVETO = 0x00000010,
        /// <summary>机械手 启动到指定的位置列表</summary>
        WM_ROBOT_MOVETO_INNER_POSITION = 0x00000011,
        /// <summary>机械手 设置内部指定点的栅栏</summary>
        WM_ROBOT_SET_INNER_POSITION_FENCE = 0x00000012,
        /// <summary>机械手 发送自定义的指令</summary>
        WM_ROBOT_CUSTOM_COMMAND = 0x00000013,

        /// <summary>触发相机</summary>
        WM_TRIGGER_CAMMERA = 0x0000001E,

        // 控制器
        /// <summary>运动控制起始编码</summary>
        WM_MOTION_START = 0x00000096,
        /// <summary>IO 状态</summary>
        WM_MOTION_IO_STATUS_CHANGED = 0x00000096,
        /// <summary>马达状态</summary>
        WM_MOTION_MOTOR_STATUS_CHANGED = 0x00000097,
        /// <summary>通知程序的心跳状态</summary>
        WM_MOTION_HEARTBEAT = 0x00000098,
        /// <summary>读取输入状态</summary>
        WM_MOTION_IO_READ_INPUT = 0x00000099,
        /// <summary>读取输出状态</summary>
        WM_MOTION_IO_READ_OUTPUT = 0x0000009A,
        /// <summary>设置输出状态</summary>
        WM_MOTION_IO_WRITE_OUTPUT = 0x0000009B,
        /// <summary>读取马达状态</summary>
        WM_MOTION_MOTOR_GET_STATUS = 0x0000009C,

        // UI_消息
        /// <summary>系统消息起始编码</summary>
        WM_SYSTEM = 0x00000100,
        /// <summary>系统状态发生改变</summary>
        WM_USER_STATE_CHANGED = 0x00000101,
        /// <summary>用户已经登录</summary>
        WM_USER_LOGIN = 0x00000102,
        /// <summary>用户已经退出</summary>
        WM_USER_LOGOUT = 0x00000103,
        /// <summary>主标题发生改变</summary>
        WM_UPDATE_MAINTITLE = 0x00000104,
        /// <summary>名称附加状态文本发生改变</summary>
        WM_UPDATE_TOOLSTRIPSTATUS = 0x00000105,
        /// <summary>全局设置发生改变</summary>
        WM_SETTING_CHANGED = 0x00000106,
        /// <summary>通知主视图打开报警窗口</summary>
        WM_SHOW_WARNING = 0x00000107,
        /// <summary>通知主视图关闭报警窗口</summary>
        WM_HIDE_WARNING = 0x00000108,
        /// <summary>按下了一个键</summary>
        WM_KEY_DOWN = 0x00000109,
        /// <summary>放开了一个键</summary>
        WM_KEY_UP = 0x0000010A,
        /// <summary>按下并放开了一个键</summary>
        WM_KEY_PRESSED = 0x0000010B,
        /// <summary>获取视图实例</summary>
        WM_GET_VIEW = 0x0000010C,
        /// <summary>加载或者创建视图实例</summary>
        WM_SHOW_VIEW = 0x0000010D,
        /// <summary>更新视图实例</summary>
        WM_UPDATE_VIEW = 0x0000010E,
        /// <summary>刷新视图实例</summary>
        WM_REFRESH_VIEW = 0x0000010F,
        /// <summary>定时器事件</summary>
        WM_TIMER = 0x00000110,
        /// <summary>重置事件</summary>
        WM_RESET = 0x00000111,
        /// <summary>显示事件</summary>
        WM_SHOW = 0x00000112,
        /// <summary>隐藏事件</summary>
        WM_HIDE = 0x00000113,
        /// <summary>退出程序</summary>
        WM_QUIT = 0x00000114,
        /// <summary>显示图像</summary>
        WM_SHOW_IMAGE = 0x00000115,
        /// <summary>更新图形</summary>
        WM_UPDATE_IMAGE = 0x00000116,
        /// <summary>显示文本</summary>
        WM_SHOW_TEXT = 0x00000117,
        /// <summary>更新文本</summary>
        WM_UPDATE_TEXT = 0x00000118,
        /// <summary>显示对象</summary>
        WM_SHOW_OBJECT = 0x00000119,
        /// <summary>更新对象</summary>
        WM_UPDATE_OBJECT = 0x0000011A,
        /// <summary>触发动作</summary>
        WM_TRIGGER = 0x0000011B,
        /// <summary>更新运行耗时</summary>
        WM_UPDATE_RUNNING_DURATION = 0x0000011C,
        /// <summary>加载主视图窗口事件</summary>
        WM_MAINVIEW_LOADED = 0x0000011D,
        /// <summary>用户信息发生改变(内部消息, 同步各模块的当前用户)</summary>
        PRIVATE_USER_CHANGED = 0x0000011E,

        // 连接
        /// <summary>数据连接消息起始编码</summary>
        WM_CONNECTION_EXCEPTION = 0x00000200,
        /// <summary>通讯连接成功</summary>
        WM_CONNECTION_CONNECTED = 0x00000201,
        /// <summary>通讯连接失败</summary>
        WM_CONNECTION_DISCONNECTED = 0x00000202,
        /// <summary>通讯连接状态发生改变</summary>
        WM_CONNECTION_STATUS_CHANGED = 0x00000203,
        /// <summary>通讯连接数据包状态发生改变</summary>
        WM_CONNECTION_PACKET_STATUS_CHANGED = 0x00000204,
        /// <summary>主动发起连接数据连接断开请求</summary>
        WM_CONNECTION_DISCONNECT = 0x00000205,
        /// <summary>读取连接的数据</summary>
        WM_CONNECTION_READ_DATA = 0x00000206,
        /// <summary>写连接的数据</summary>
        WM_CONNECTION_WRITE_DATA = 0x00000207,
        /// <summary>收到客户端数据应答</summary>
        WM_CONNECTION_RECEIVED_DATA = 0x00000208,
        /// <summary>通讯握手包</summary>
        WM_CONNECTION_HANDSHAKE = 0x00000209,
        /// <summary>发送服务信号</summary>
        WM_START_NETWORK_DISCOVERY_SERVICE = 0x0000020A,

        // 机械总信息
        /// <summary>机械追踪器起始编码</summary>
        WM_MACHINE_TRACER_START = 0x00000340,
        /// <summary>开始初始化追踪管理器</summary>
        WM_MACHINE_TRACER_MANAGER_START_INITIALIZING = 0x00000341,
        /// <summary>追踪管理器已经成功初始化</summary>
        WM_MACHINE_TRACER_MANAGER_INITIALIZED = 0x00000342,
        /// <summary>追踪管理器状态发生改变</summary>
        WM_MACHINE_TRACER_MANAGER_STATUS_CHANGED = 0x00000343,
        /// <summary>获取追踪管理器接口</summary>
        WM_MACHINE_TRACER_GET_TRACER_MANAGER = 0x00000344,
        /// <summary>获取机械设备追踪器</summary>
        WM_MACHINE_TRACER_GET_MACHINE = 0x00000345,
        /// <summary>获取设备追踪器</summary>
        WM_MACHINE_TRACER_GET_DEVICE = 0x00000346,
        /// <summary>添加其他逻辑追踪器</summary>
        WM_MACHINE_TRACER_ADD_LOGIC_TRACER = 0x00000347,
        /// <summary>移除其他逻辑追踪器</summary>
        WM_MACHINE_TRACER_REMOVE_LOGIC_TRACER = 0x00000348,
        /// <summary>获取夹具管理器</summary>
        WM_MACHINE_TRACER_GET_FIXTURE_MANAGER = 0x00000349,
        /// <summary>设置夹具管理器</summary>
        WM_MACHINE_TRACER_SET_FIXTURE_MANAGER = 0x0000034A,
        /// <summary>追踪器事件</summary>
        WM_MACHINE_TRACER_EVENT_CHANGED = 0x0000034B,
        /// <summary>追踪器定时器</summary>
        WM_MACHINE_TRACER_TIMER = 0x0000034C,
        /// <summary>通知其他设备读取</summary>
        WM_MACHINE_TRACER_READ_DEVICE = 0x0000034D,
        /// <summary>通知其他设备写入</summary>
        WM_MACHINE_TRACER_WRITE_DEVICE = 0x0000034E,

        // 机械总信息
        /// <summary>机械设备起始编码</summary>
        WM_MACHINE_INITIALIZE = 0x00000370,
        /// <summary>启动一个机械设备</summary>
        WM_MACHINE_START = 0x00000371,
        /// <summary>停止一个机械设备</summary>
        WM_MACHINE_STOP = 0x00000372,
        /// <summary>重置机械设备</summary>
        WM_MACHINE_RESET = 0x00000373,
        /// <summary>报告重置状态发生改变</summary>
        WM_MACHINE_RESETING_STATUS_CHANGED = 0x00000374,
        /// <summary>发送绑定操作结果</summary>
        WM_MACHINE_BIND_RESULT = 0x00000375,
        /// <summary>机械设备状态改变</summary>
        WM_MACHINE_STATUS_CHANGED = 0x00000376,
        /// <summary>设备模式发生改变</summary>
        WM_MACHINE_MODE_CHANGED = 0x00000377,
        /// <summary>设备报修</summary>
        WM_MACHINE_ALARM = 0x00000378,
        /// <summary>统计良率</summary>
        WM_MACHINE_YIELD = 0x00000379,
        /// <summary>统计良OEE</summary>
        WM_MACHINE_OEE = 0x0000037A,
        /// <summary>设备资料发生改变</summary>
        WM_MACHINE_INFOR_CHANGED = 0x0000037B,

        // 任务流程
        /// <summary>流程任务起始编码</summary>
        WM_TASKFLOW_START = 0x00000400,
        /// <summary>任务流程已经成功初始化</summary>
        WM_TASKFLOW_INITIALIZED = 0x00000401,

        // 机械设备追踪器
        /// <summary>设备追踪器起始编码</summary>
        WM_DEVICE_STATUS_CHANGED = 0x00000420,
        /// <summary>设备运行的模式发生改变</summary>
        WM_DEVICE_MODE_CHANGED = 0x00000421,
        /// <summary>设备报修</summary>
        WM_DEVICE_ALARM = 0x00000422,
        /// <summary>统计良率</summary>
        WM_DEVICE_YIELD = 0x00000423,
        /// <summary>设备OEE</summary>
        WM_DEVICE_OEE = 0x00000424,

        // 数据库
        /// <summary>数据存储起始编码</summary>
        WM_DATA_STORAGE_INSERT = 0x00000430,

        // 自定义编件指令
        /// <summary>从第一个流程模块开始的自定义信息</summary>
        WM_CUSTOM_COMMAND_MODULE_FIRST = 0x00010000,
        /// <summary>从第二个流程模块开始的自定义信息</summary>
        WM_CUSTOM_COMMAND_MODULE_SECOND = 0x00011000,
        /// <summary>从第三个流程模块开始的自定义信息</summary>
        WM_CUSTOM_COMMAND_MODULE_THREE = 0x00012000,
        /// <summary>从第四个流程模块开始的自定义信息</summary>
        WM_CUSTOM_COMMAND_MODULE_FOUR = 0x00013000,
        /// <summary>从第五个流程模块开始的自定义信息</summary>
        WM_CUSTOM_COMMAND_MODULE_FIVE = 0x00014000,
        /// <summary>从第六个流程模块开始的自定义信息</summary>
        WM_CUSTOM_COMMAND_MODULE_SIX = 0x00015000,
        /// <summary>从第七个流程模块开始的自定义信息</summary>
        WM_CUSTOM_COMMAND_MODULE_SEVEN = 0x00016000,
        /// <summary>从第八个流程模块开始的自定义信息</summary>
        WM_CUSTOM_COMMAND_MODULE_EIGHT = 0x00017000,

        // 开发者实现类
        /// <summary>开发者自定义的消息起始编码</summary>
        WM_CUSTOM_COMMAND = 0x00020000,
    }
}
