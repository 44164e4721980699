using Zenteto.CommonModelLibrary.Model;

namespace Zenteto.CommonModelLibrary.Threading.Listener
{
    /// <summary>
    /// 命令消息监听者
    /// </summary>
    public interface ICommandMessageListener
    {
        /// <summary>
        /// 处理命令消息; 返回null或者Unkown表示不处理
        /// </summary>
        OperateResult OnMessageHandler(object sender, uint cmd, object value);
    }

    /// <summary>
    /// 指定命令类型的命令消息监听者
    /// </summary>
    public interface IAbstractCommandMessageListener<TCommand>
    {
        /// <summary>
        /// 处理命令消息; 返回null或者Unkown表示不处理
        /// </summary>
        OperateResult OnMessageHandler(object sender, TCommand cmd, object value);
    }
}
