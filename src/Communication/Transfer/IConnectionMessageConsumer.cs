using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Model.Args;

namespace Zenteto.CommonModelLibrary.Communication.Transfer
{
    /// <summary>
    /// 作为设备传输的消费者的接口 使用者必须实现此接口
    /// </summary>
    public interface IConnectionMessageConsumer
    {
        /// <summary>
        /// 消费设备传输的内容
        /// </summary>
        /// <param name="value"></param>
        OperateResult OnConnectionMessageHandler(CommunicateMessageEventArgs value);
    }
}
