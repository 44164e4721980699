namespace Zenteto.CommonModelLibrary.Communication
{
    /// <summary>
    /// 转换操作中的 Json编码规范
    /// </summary>
    public interface IJsonEncoder
    {
        /// <summary>
        /// 尝试把自身的数值 编码为Json字符串
        /// </summary>
        /// <returns></returns>
        bool TryJsonEncode(out string buffer);
    }
}
