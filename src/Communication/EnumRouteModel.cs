using System;

namespace Zenteto.CommonModelLibrary.Communication
{
    /// <summary>
    /// 模块连接类型
    /// 不同的连接类型对应不同的链路以及配置参数
    /// </summary>
    [Serializable]
    public enum EnumRouteModel
    {
        /// <summary>
        /// 未分类
        /// </summary>
        NONE = 0,
        /// <summary>
        /// plc
        /// </summary>
        PLC = 1,
        /// <summary>
        /// VNC
        /// </summary>
        VNC = 2,
        /// <summary>
        /// RDP
        /// </summary>
        RDP = 3,
        /// <summary>
        /// SSH
        /// </summary>
        SSH = 4,
        /// <summary>
        /// TEL
        /// </summary>
        TEL = 5,
        /// <summary>
        /// FTP
        /// </summary>
        FTP = 6
    }
}
