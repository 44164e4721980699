using Zenteto.CommonModelLibrary.Model.Args;
using Zenteto.CommonModelLibrary.Threading.Listener;

namespace Zenteto.CommonModelLibrary.Plugin.Modularity
{
    /// <summary>
    /// 插件模块, 拥有自己的消息队列; 命令消息投递到模块后由模块自己的线程处理
    /// </summary>
    public interface IModule : ICommandMessageListener
    {
        /// <summary>
        /// 投递命令消息到模块的消息队列
        /// </summary>
        void PostCommandMessage(object sender, CommandMessageEventArgs message);
    }
}
