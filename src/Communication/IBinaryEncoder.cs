namespace Zenteto.CommonModelLibrary.Communication
{
    /// <summary>
    /// 转换操作中的 二进制编码规范
    /// </summary>
    public interface IBinaryEncoder
    {
        /// <summary>
        /// 尝试把自身的数值 编码为写到二进制流(字节流)
        /// </summary>
        /// <returns></returns>
        int TryBinaryEncode(byte[] buffer, ref int offset, int length);
    }
}
