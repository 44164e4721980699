namespace Zenteto.CommonModelLibrary.Communication
{
    /// <summary>
    /// HTTP请求方法
    /// </summary>
    public enum EnumHttpMethod
    {
        /// <summary>GET</summary>
        Get = 0,
        /// <summary>POST</summary>
        Post,
    }

    /// <summary>
    /// HTTP请求内容类型
    /// </summary>
    public enum EnumHttpContentType
    {
        /// <summary>application/x-www-form-urlencoded</summary>
        Form = 0,
        /// <summary>application/json</summary>
        Json,
    }

    /// <summary>
    /// HTTP内容编码
    /// </summary>
    public enum EnumHttpEncoding
    {
        /// <summary>UTF-8</summary>
        UTF8 = 0,
        /// <summary>GBK</summary>
        GBK,
    }
}
