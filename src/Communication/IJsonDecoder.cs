namespace Zenteto.CommonModelLibrary.Communication
{
    /// <summary>
    /// 转换操作中的 Json解析规范
    /// </summary>
    public interface IJsonDecoder
    { 
        /// <summary>
        /// 尝试根据指定的原材料将自身初始化
        /// </summary>
        /// <param name="buffer"></param>
        /// <returns></returns>
        bool TryJsonDecode(string buffer);
    }
}
