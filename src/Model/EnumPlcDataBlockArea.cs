namespace Zenteto.CommonModelLibrary.Model
{
    /// <summary>
    /// PLC数据区(寄存器区域); 名称即Keyence的软元件前缀; 0表示无效
    /// </summary>
    public enum EnumPlcDataBlockArea : ushort
    {
        /// <summary>数据寄存器(字)</summary>
        DM = 1,
        /// <summary>数据寄存器(位)</summary>
        DMBits = 2,
        /// <summary>输入输出继电器</summary>
        CIO = 3,
        /// <summary>内部辅助继电器</summary>
        WR = 4,
        /// <summary>保持继电器</summary>
        HR = 5,
        /// <summary>特殊辅助继电器</summary>
        AR = 6,
    }

    /// <summary>
    /// 数据单元类型, 数值为单元的字节数
    /// </summary>
    public enum EnumUnitType
    {
        /// <summary>字节</summary>
        Byte = 1,
        /// <summary>字(2字节)</summary>
        Word = 2,
        /// <summary>双字(4字节)</summary>
        Int = 4,
        /// <summary>长整数(8字节)</summary>
        Long = 8,
    }

    /// <summary>
    /// 数据内容的字节长度
    /// </summary>
    public enum DataSize
    {
        /// <summary>1个字节</summary>
        TYPE_INT8 = 1,
        /// <summary>2个字节</summary>
        TYPE_INT16 = 2,
    }
}
