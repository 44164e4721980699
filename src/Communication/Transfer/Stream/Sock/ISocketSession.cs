using System;
using System.Net.Sockets;
using Zenteto.CommonModelLibrary.Base;
using Zenteto.CommonModelLibrary.Communication.Profile;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Utils;

namespace Zenteto.CommonModelLibrary.Communication.Transfer.Stream.Sock
{
    /// <summary>
    /// Socket 会话，用于存储会话级数据
    /// </summary>
    public interface ISocketSession : IStreamSession
    {
        /// <summary>
        /// 设置socket 的缓冲大小
        /// </summary>
        int SocketBufferSize { get; }

        /// <summary>
        /// 创造一个连接
        /// </summary>
        /// <param name="socket"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        ISocketConnection NewConnection(Socket socket, String name);
    }
}
