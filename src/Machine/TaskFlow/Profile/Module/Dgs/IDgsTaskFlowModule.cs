namespace Zenteto.CommonModelLibrary.Machine.TaskFlow.Profile.Module.Dgs
{
    /// <summary>
    /// Dgs 流程模块
    /// </summary>
    public interface IDgsTaskFlowModule
    {
        /// <summary>
        /// 引用的设备的名称
        /// </summary>
        string RefDeviceName { get; }

        /// <summary>
        /// 绑定的设备的名称
        /// </summary>
        string AttachDeviceName { get; }
    }
}
