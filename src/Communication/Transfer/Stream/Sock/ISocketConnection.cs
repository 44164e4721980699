/*
 * Extends a stream connection with its transport kind and both socket endpoints.
 */
using System.Net;

namespace Zenteto.CommonModelLibrary.Communication.Transfer.Stream.Sock
{
    /// <summary>
    /// 表示一个已经和对端建立联系的Connection
    /// </summary>
    public interface ISocketConnection : IStreamConnection
    {
        bool IsTcp { get; }

        /// <summary>
        /// Both endpoints are read-only through this interface.
        /// </summary>
        IPEndPoint LocalEndPoint { get; }

        /// <summary>
        /// 设置，获取远端
        /// </summary>
        IPEndPoint RemoteEndPoint { get; }
    }
}
