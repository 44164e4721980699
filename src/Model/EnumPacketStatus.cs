namespace Zenteto.CommonModelLibrary.Model
{
    /// <summary>
    /// 通讯数据包的发送状态, 按先后顺序递增
    /// </summary>
    public enum EnumPacketStatus : byte
    {
        /// <summary>等待发送</summary>
        PendingSend = 0,
        /// <summary>正在发送</summary>
        Sending = 1,
        /// <summary>发送成功</summary>
        SentSuccess = 2,
        /// <summary>已经收到应答</summary>
        ReceivedMessage = 3,
    }
}
