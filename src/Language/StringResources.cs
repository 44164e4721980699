namespace Zenteto.CommonModelLibrary.Language
{
    /// <summary>
    /// 界面显示的字符串资源; 属性的 DisplayName/Category 写作 "StringResources.Language.X" 时从这里取得文本
    /// </summary>
    public static class StringResources
    {
        /// <summary>
        /// 当前语言的字符串
        /// </summary>
        public static DefaultLanguage Language = new DefaultLanguage();
    }

    /// <summary>
    /// 默认语言(简体中文)的字符串
    /// </summary>
    public class DefaultLanguage
    {
        public virtual string Assembly { get { return "程序集"; } }
        public virtual string AutoCheckUpgrade { get { return "自动检查升级"; } }
        public virtual string AutoLoaded { get { return "自动加载"; } }
        public virtual string AutoReconnect { get { return "自动重连"; } }
        public virtual string BaudRate { get { return "波特率"; } }
        public virtual string ButtonRight { get { return "按钮权限"; } }
        public virtual string CarrierSerialNumber { get { return "载具序列号"; } }
        public virtual string CarrierSlotCount { get { return "载具穴位数"; } }
        public virtual string Category_Events { get { return "事件"; } }
        public virtual string Category_Plugins { get { return "插件"; } }
        public virtual string ConnectionState { get { return "连接状态"; } }
        public virtual string ContainerMaximized { get { return "容器最大化"; } }
        public virtual string ContentByteCount { get { return "数据字节数"; } }
        public virtual string ContentType { get { return "内容类型"; } }
        public virtual string ContentValue { get { return "数值"; } }
        public virtual string CustomClzzTypeName { get { return "自定义类型名称"; } }
        public virtual string CustomSettings { get { return "自定义设置"; } }
        public virtual string DataBits { get { return "数据位"; } }
        public virtual string DataFmt { get { return "数据格式"; } }
        public virtual string DelayReadTime { get { return "延时读取时间"; } }
        public virtual string DepandMachine { get { return "依赖机台"; } }
        public virtual string DeviceType { get { return "设备类型"; } }
        public virtual string DtrEnable { get { return "DTR使能"; } }
        public virtual string Enable { get { return "启用"; } }
        public virtual string Encoding { get { return "编码"; } }
        public virtual string HeartBeatInterval { get { return "心跳间隔"; } }
        public virtual string HttpMethod { get { return "HTTP方法"; } }
        public virtual string IpAddress { get { return "IP地址"; } }
        public virtual string IsQueueMode { get { return "队列模式"; } }
        public virtual string KeepAliveInterval { get { return "保活间隔"; } }
        public virtual string LastExitTime { get { return "上次退出时间"; } }
        public virtual string LineSections { get { return "产线区段"; } }
        public virtual string LogHoldingDays { get { return "日志保存天数"; } }
        public virtual string LogSingleFileSize { get { return "单个日志文件大小"; } }
        public virtual string LoopReadInterval { get { return "循环读取间隔"; } }
        public virtual string MachineMode { get { return "机台模式"; } }
        public virtual string MachineResetButtonRight { get { return "复位按钮权限"; } }
        public virtual string MachineStartButtonRight { get { return "启动按钮权限"; } }
        public virtual string MachineStopButtonRight { get { return "停止按钮权限"; } }
        public virtual string MainFormStyle { get { return "主窗口样式"; } }
        public virtual string MaxCacheCount { get { return "最大缓存数"; } }
        public virtual string MaxConnCount { get { return "最大连接数"; } }
        public virtual string MaxSlotCount { get { return "最大穴位数"; } }
        public virtual string ModuleName { get { return "模块名称"; } }
        public virtual string NetworkDiscovery { get { return "网络发现"; } }
        public virtual string NodeName { get { return "名称"; } }
        public virtual string NodeRemark { get { return "备注"; } }
        public virtual string Parity { get { return "校验位"; } }
        public virtual string PluginProfileSuffix { get { return "插件配置后缀"; } }
        public virtual string Port { get { return "端口"; } }
        public virtual string PortName { get { return "端口名称"; } }
        public virtual string Priority { get { return "优先级"; } }
        public virtual string ProcessTimeout { get { return "处理超时"; } }
        public virtual string ProductSerialNumber { get { return "产品序列号"; } }
        public virtual string Protocol { get { return "通讯协议"; } }
        public virtual string ReadBufferSize { get { return "读缓冲区大小"; } }
        public virtual string ReadTimeout { get { return "读超时"; } }
        public virtual string RepeatReadCount { get { return "重复读取次数"; } }
        public virtual string ResultCode { get { return "结果代码"; } }
        public virtual string Route { get { return "路由"; } }
        public virtual string RouteStyle { get { return "路由方式"; } }
        public virtual string RtsEnable { get { return "RTS使能"; } }
        public virtual string SerialNumber { get { return "序列号"; } }
        public virtual string Slot { get { return "穴位"; } }
        public virtual string SockType { get { return "套接字类型"; } }
        public virtual string SplitPacketSize { get { return "分包大小"; } }
        public virtual string SplitWritePacketSize { get { return "写分包大小"; } }
        public virtual string StationName { get { return "工站名称"; } }
        public virtual string StatusCode { get { return "状态代码"; } }
        public virtual string StopBits { get { return "停止位"; } }
        public virtual string SupportLogLevel { get { return "日志级别"; } }
        public virtual string TargetUph { get { return "目标UPH"; } }
        public virtual string TestTimeMillisecond { get { return "测试时间(毫秒)"; } }
        public virtual string Timeout { get { return "超时"; } }
        public virtual string TraySlotCount { get { return "料盘穴位数"; } }
        public virtual string Url { get { return "网址"; } }
        public virtual string Version { get { return "版本"; } }
        public virtual string VersionCode { get { return "版本编号"; } }
        public virtual string WriteBufferSize { get { return "写缓冲区大小"; } }
        public virtual string WriteRetryCount { get { return "写重试次数"; } }
        public virtual string WriteTimeout { get { return "写超时"; } }
    }
}
