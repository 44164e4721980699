/*
 * Exposes the delay, as an int, between automatic loop reads.
 */
namespace Zenteto.CommonModelLibrary.Communication.Profile
{
    /// <summary>
    /// 自动循环读取的延迟
    /// </summary>
    public interface IAutoLoopReadInterval
    {
        int LoopReadInterval {get; }
    }
}
