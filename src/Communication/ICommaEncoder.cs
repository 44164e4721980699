namespace Zenteto.CommonModelLibrary.Communication
{
    /// <summary>
    /// 转换操作中的 字符串编码规范
    /// </summary>
    public interface ICommaEncoder
    {
        /// <summary>
        /// 尝试把自身的数值 编码为字符串
        /// </summary>
        /// <returns></returns>
        bool TryCommaEncode(out string buffer);
    }
}
