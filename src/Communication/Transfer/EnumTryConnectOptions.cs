using System;

namespace Zenteto.CommonModelLibrary.Communication.Transfer
{
    /// <summary>
    /// 会话尝试连接的选项
    /// </summary>
    [Flags]
    public enum EnumTryConnectOptions
    {
        /// <summary>已存在连接时直接使用</summary>
        None = 0,
    }
}
