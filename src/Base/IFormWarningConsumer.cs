using Zenteto.CommonModelLibrary.Model;

namespace Zenteto.CommonModelLibrary.Base
{
    /// <summary>
    /// 实现IFormWarningConsumer 接口与 IWarningConsumer 不同的是
    /// 标准的IWarningConsumer只能通知一次；
    /// 通过IFormWarningConsumer 接口；实现了 Hide动作后可再次触发Warning.
    /// Example: 可以通过自定义UserForm上线触发两次及多次；首次 捕获 LampWarningUtility 告警事件
    /// 然后实现 Hide 接口隐藏 关闭自定义UserForm. 后续再发生 事件后，继续fire OnWarningStarted 
    /// 早这个过程中，可提供准备资源、机会函用户自行缓解此种需求。
    /// 如果标准的IWarningConsumer，长连接的方式只能fire一次OnwarningStarted 事件；而线程没有退出；
    /// 造成新的事件，无法被消费。
    /// </summary>
    public interface IFormWarningConsumer: IWarningConsumer
    {
        /// <summary>
        /// 可强制隐藏关闭，或触发新的事件通知；永久性的弹窗者。
        /// </summary>
        void Hide();

        /// <summary>
        /// 告知是否可见。
        /// Hide后，框体仍然在线运行中时不触发新的异常通知；此种设计；避免快速
        /// 刷新的闪烁现象。
        /// </summary>
        bool Visible { get; }
    }
}
