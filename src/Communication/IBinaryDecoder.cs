namespace Zenteto.CommonModelLibrary.Communication
{
    /// <summary>
    /// 转换操作中的 二进制解析规范
    /// </summary>
    public interface IBinaryDecoder
    {
        /// <summary>
        /// 尝试根据指定的原材料将自身初始化
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="offset"></param>
        /// <param name="length"></param>
        /// <returns>返回 numbers of datas in length was be decoded</returns>
        int TryBinaryDecode(byte[] buffer, ref int offset, int length);
    }
}
