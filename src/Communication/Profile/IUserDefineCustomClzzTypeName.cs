/*
 * Exposes a custom class type name string for a user-defined type.
 */
namespace Zenteto.CommonModelLibrary.Communication.Profile
{
    /// <summary>
    /// 支持二次样式的接口
    /// </summary>
    public interface IUserDefineCustomClzzTypeName
    {
        string CustomClzzTypeName { get; }
    }
}
