using System;

namespace Zenteto.CommonModelLibrary.Communication.Profile.Uart
{
    [Serializable]
    public enum EnumParity:ushort
    {
        /// <summary>
        /// 0:无校验
        /// </summary>
        None=0,

        /// <summary>
        /// 1:奇校验
        /// </summary>
        Odd=1,

        /// <summary>
        /// 2:偶校验
        /// </summary>
        Even=2,

        /// <summary>
        /// 3:标志校验
        /// </summary>
        Mark=3,

        /// <summary>
        /// 4:空格校验
        /// </summary>
        Space=4 
    }
}
