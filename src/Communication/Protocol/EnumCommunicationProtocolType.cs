using System;

namespace Zenteto.CommonModelLibrary.Communication.Protocol
{
    /*
     * 英文缩写字母注意写大写
     */
    public enum EnumCommunicationProtocolType :ushort
    {
        None = 0,
        
        /// <summary>
        /// 二进制格式的内容: OmronPLC => 使用byte[] 的二进制报文
        /// </summary>
        Binary = 1,
        /// <summary>
        /// 字符串格式的内容: MValve20 ==> 使用字符串为报文格式
        /// </summary>
        String = 2,
        /// <summary>
        /// Robot 原生协议DO ==> 就是一连串DO ByteBinary.ToString() == DO
        /// </summary>
        ZentetoRobot = 3,

        /// <summary>
        /// TCP客户端数据流(未指定数据格式)
        /// </summary>
        TcpClient = 4,

        /// <summary>
        /// 支持OPC协议
        /// </summary>
        OPC = 16,
        /// <summary>
        /// 基于Tcp的Fins协议
        /// </summary>
        FinsTcp = 17,
        /// <summary>
        /// 基于Udp的Fins协议
        /// </summary>
        FinsUdp = 18,
         /// <summary>
        /// 基于Tcp的ModBus协议
        /// </summary>
        ModBusTcp = 19,
        /// <summary>
        /// Rtu
        /// </summary>
        ModBusRtu = 20,
        /// <summary>
        /// Ascii
        /// </summary>
        ModbusAscii = 21,
        /// <summary>
        /// 基士电KEPLC 专有协议
        /// </summary>
        KeyencePlc = 22,

        /// <summary>
        /// SLMP协议
        /// </summary>
        SLMP = 23,

        /// <summary>
        /// DeviceNet协议
        /// </summary>
        DeviceNet  =24,
         /// <summary>
        /// ProfiNet协议
        /// </summary>
        ProfiNet =25,
        ProfiBus=26,
        
        #region 设备厂商私有自定义
        /// <summary>
        /// 支持 设备厂商提供的非标准自定义协议
        /// </summary>
        VendorPrivate = 48,
        
        // 私有协议 从49 开始
        Siemens = 49,
        Kuka = 50,
        Inovance = 51,
        Omron = 52,
        Mitsubishi = 53,
        Panasonic = 54,
        Epson = 55,
        Deson = 56,
        GoogolTech = 57,
        Advantech = 58,
        LeadShine = 59,

        // 雷赛IOC模块 模拟量模式
        LeadShineAnalog=60,
        
        // 雷赛IOC模块 ethercat模式
        LeadShineEtherCat=61,

        // 赛为吉象
        Sygole =62,
        #endregion

        /// <summary>
        /// CNC协议的起始值(保留), 也是设备厂商私有PLC协议的上限
        /// </summary>
        ReservedForCNC = 63,

    }
}
