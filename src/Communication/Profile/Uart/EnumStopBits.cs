using System;

namespace Zenteto.CommonModelLibrary.Communication.Profile.Uart
{
    [Serializable]
    public enum EnumStopBits:ushort
    {
        /// <summary>
        /// 0: 无停止位
        /// </summary>
        None=0,

        /// <summary>
        /// 1: 一个停止位
        /// </summary>
        One = 1,

        /// <summary>
        /// 2: 两个停止位
        /// </summary>
        Two = 2,

        /// <summary>
        /// 3: 1.5个停止位
        /// </summary>
        OnePointFive = 3,
    }
}
