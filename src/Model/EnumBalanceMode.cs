using Zenteto.CommonModelLibrary.Attr;
using System;

namespace Zenteto.CommonModelLibrary.Model
{
    [Serializable()]
    public enum EnumBalanceMode
    {
        /// <summary>
        /// 复制
        /// </summary>
        Source,

        /// <summary>
        /// 循环
        /// </summary>
        Roundrobin,

        /// <summary>
        /// 随机
        /// </summary>
        Random,

        /// <summary>
        /// 备用
        /// </summary>
        Backup,

        /// <summary>
        /// 主从
        /// </summary>
        MasterSlave,

        /// <summary>
        /// 主副
        /// </summary>
        MasterFoil
    }
}
