/*
 * Exposes the keep-alive interval as an unsigned integer, so it cannot be negative.
 */
namespace Zenteto.CommonModelLibrary.Communication.Profile
{
    public interface IKeepAliveInterval
    {
        uint KeepAliveInterval{ get; }
    }
}
