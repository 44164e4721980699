using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Threading.Listener;

namespace Zenteto.CommonModelLibrary.Plugin
{
    /// <summary>
    /// 主程序上下文, 由主程序实现并传给插件
    /// </summary>
    public interface IAppContext
    {
        /// <summary>
        /// 主任务(消息中心)
        /// </summary>
        IMainTask MainTaskInstance { get; }
    }

    /// <summary>
    /// 主程序的主任务, 负责分发命令消息, 由主程序实现
    /// </summary>
    public interface IMainTask
    {
        /// <summary>
        /// 注册命令消息的监听者
        /// </summary>
        void RegisterMessageListener(ICommandMessageListener listener);

        /// <summary>
        /// 投递命令消息
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="cmd">命令</param>
        /// <param name="value">参数</param>
        /// <param name="delay">延时(毫秒)</param>
        void PostMessage(object sender, EnumCommandMessage cmd, object value, int delay);
    }
}
