namespace Zenteto.CommonModelLibrary.Communication.Content
{
    /// <summary>
    /// 某消息在 PLC(二进制通讯) 占据的空间大小; 以字节为基本单位
    /// </summary>
    public enum EnumContentDataSize
    {
        /// <summary>
        /// 单个bit 1位
        /// </summary>
        OneBit =  0,

        /// <summary>
        /// 单个byte 8位
        /// </summary>
        OneByte = 1,

        /// <summary>
        /// 单个word 16位
        /// </summary>
        OneWord = 2,

        /// <summary>
        /// 双个word 32位
        /// </summary>
        TwoWord = 4,

        /// <summary>
        /// 四个word 64位
        /// </summary>
        FourWord = 8
    }
}
