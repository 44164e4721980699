using Zenteto.CommonModelLibrary.Attr;
using System;

namespace Zenteto.CommonModelLibrary.Model
{
    /// <summary>
    ///  数据交互类型
    /// </summary>
    [Flags()]
    public enum EnumCommunicateDataFormat : ulong
    {
        /// <summary>
        /// 字节码,每个属性由固定长度组成
        /// </summary>
        [Description("字节码,每个属性由固定长度组成")]
        Default = 0x00000000,

        /// <summary>
        /// 字符串，用逗号分隔
        /// </summary>
        [Description("字符串，用逗号分隔")]
        StringWithComma = 0x00000001,

        /// <summary>
        /// 字符串，JSON模式
        /// </summary>
        [Description("字符串，JSON模式")]
        StringWithJson = 0x00000002,

        /// <summary>
        /// 网络顺序
        /// </summary>
        [Description("网络顺序")]
        NetworkOrder = 0x00000020,

        /// <summary>
        /// Word 是否需要高低位切换
        /// </summary>
        [Description("Word 是否需要高低位切换")]
        WordSwap = 0x00000040,

        /// <summary>
        /// Int 是否需要高低位切换
        /// </summary>
        [Description("Int 是否需要高低位切换")]
        IntSwap = 0x00000080,

        /// <summary>
        /// Long 是否需要高低位切换
        /// </summary>
        [Description("Long 是否需要高低位切换")]
        LongSwap = 0x00000100,

        /// <summary>
        /// 高低位切换
        /// </summary>
        [Description("高低位切换")]
        SwapOrder = 0x00000200,

        /// <summary>
        /// 读取字符串需要高低位切换
        /// </summary>
        [Description("读取字符串需要高低位切换")]
        ReadStringSwap = 0x00000400,

        /// <summary>
        /// 用空格替代  \0 \r \n
        /// </summary>
        [Description("用空格替代  \0 \r \n")]
        SpaceReplaceLineChar = 0x00000800,

        /// <summary>
        /// 遇到 \0 \r \n，就终止
        /// </summary>
        [Description("遇到 \0 \r \n，就终止")]
        ReadContinueString = 0x00001000,

        /// <summary>
        /// 写入的时候，需要高低位切换
        /// </summary>
        [Description("写入的时候，需要高低位切换")]
        WriteStringSwap = 0x00008000,

        /// <summary>
        /// 自动清理字符串中的空格
        /// </summary>
        [Description("自动清理字符串中的空格")]
        StringAutoTrim = 0x00010000,

        /// <summary>
        /// 自动清理特殊字符
        /// </summary>
        [Description("自动清理特殊字符")]
        StringAutoTrimTabChars = 0x00020000,

        /// <summary>
        /// 结尾是否自动添加回车符号
        /// </summary>
        [Description("结尾是否自动添加回车符号")]
        AppendLineChar = 0x00040000
    }

    /// <summary>
    /// 变化时的数据类型
    /// </summary>
    public enum EnumDataChangedModel
    {
        /// <summary>
        /// 总变化
        /// </summary>
        Total = 0,

        /// <summary>
        /// 增量变化
        /// </summary>
        Incremental
    }
}
