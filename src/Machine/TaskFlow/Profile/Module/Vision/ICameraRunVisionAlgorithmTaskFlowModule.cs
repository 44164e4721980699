using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Communication.Transfer;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Plugin.Vision;

namespace Zenteto.CommonModelLibrary.Machine.TaskFlow.Profile.Module.Vision
{
    /// <summary>
    /// 相机
    /// </summary>
    public interface ICameraRunVisionAlgorithmTaskFlowModule : IRunVisionAlgorithmTaskFlowModuleBase, ITaskFlowModule
    {
        /// <summary>
        /// 最大曝光数量
        /// </summary>
        int Max_Exposure_Count { get; }

        /// <summary>
        /// 根据曝光索引触发相机拍照
        /// </summary>
        /// <param name="exposure_index">曝光索引</param>
        /// <returns></returns>
        OperateResult<object> TriggerCamera(int exposure_index = 0);

        /// <summary>
        /// 根据曝光值触发相机拍照
        /// </summary>
        /// <param name="exposure_value">曝光值</param>
        /// <param name="balancewhite_ratio">白平衡比例</param>
        /// <returns></returns>
        OperateResult<object> TriggerCamera(double exposure_value, string balancewhite_ratio);

        /// <summary>
        /// 根据曝光索引打开光源控制器
        /// </summary>
        /// <param name="exposure_index"></param>
        /// <returns></returns>
        OperateResult TurnOnLightController(int exposure_index);

        /// <summary>
        /// 根据曝光索引关闭光源控制器
        /// </summary>
        /// <param name="exposure_index"></param>
        /// <param name="delay_close_time"></param>
        /// <returns></returns>
        OperateResult TurnOffLightController(int exposure_index = 0, int delay_close_time = 0);

        /// <summary>
        /// 根据光源控制器索引获取光源控制器连接实例
        /// </summary>
        /// <param name="lightcontroller_index"></param>
        /// <returns></returns>
        IConnection GetLightControllerConnection(int lightcontroller_index);
    }
}
