namespace Zenteto.CommonModelLibrary.Model
{
    /// <summary>
    /// 网关服务器(厂区)
    /// </summary>
    public enum EnumGatewayServerMap
    {
        /// <summary>未知</summary>
        Unkown = 0,
        /// <summary>KSLT A区</summary>
        KSLT_A,
        /// <summary>KSLT D区</summary>
        KSLT_D,
        /// <summary>臻腾</summary>
        ZENTETO,
    }
}
