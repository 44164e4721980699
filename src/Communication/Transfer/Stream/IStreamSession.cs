using Zenteto.CommonModelLibrary.Base;
using Zenteto.CommonModelLibrary.Communication.Message;
using Zenteto.CommonModelLibrary.Communication.Profile;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Utils;

namespace Zenteto.CommonModelLibrary.Communication.Transfer.Stream
{
    /// <summary>
    /// Stream系列声明，流式传输，声明各种常量，包含报头尺寸，最大buffer尺寸
    /// </summary>
    public interface IStreamSession : ISession
    {
        /// <summary>
        /// 消息缓冲大小
        /// 通信的最大尺寸为Variant的尺寸+HeaderLength + MessageBuiferSize 尺寸
        /// </summary>
        int MessageBufferSize { get; }

        /// <summary>
        /// 用于数据安全传输的阈值，假设为1024，
        /// 则表示传输的内容，如果大于1024个
        /// byte，则实际上的交互数据为
        /// 1024 + MessageBufferSize + HeaderBuffer 的尺寸
        /// 
        /// 数值需要小于MessageBufferSize
        /// 线度0&lt;T&lt;=MessageBufferSize
        /// 
        /// 1，理想情况下，T与MessageBufferSize相等，最大化利用传输线路
        /// 2，小于MessageBufferSize, 会降低传输效率
        /// 
        /// 而MessageBufferSize，一次传输的SocketOrS的最大数据数量，
        /// 值可以设置为1024，也可以设置为更大的值
        /// 但值太小会增加传输的分片数目
        /// 
        /// </summary>
        int TranserBufferSize { get; }
    }
}
