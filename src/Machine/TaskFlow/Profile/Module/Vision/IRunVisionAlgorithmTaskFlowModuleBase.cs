/*
 * Declares a vision-algorithm task-flow module tied to one camera ID.
 * GenerateRequestRunVisionImageProcessTraceInfo builds a request object. StartRunVisionAlgorithm
 * either returns such a request or takes one and returns an OperateResult. doRunVisionAlgorithm
 * takes the same request type and returns a list of VisionAlgorithmResultInfo.
 * ForeachVisionAlgorithmModule returns the algorithm module chosen by a predicate.
 */
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Model.Vision;
using Zenteto.CommonModelLibrary.Plugin.Vision;
using System;
using System.Collections.Generic;

namespace Zenteto.CommonModelLibrary.Machine.TaskFlow.Profile.Module.Vision
{
    /// <summary>
    /// It inherits ITaskFlowModule, so a vision module has the same profile, parent and child
    /// links, and status members as any other module.
    /// </summary>
    public interface IRunVisionAlgorithmTaskFlowModuleBase : ITaskFlowModule
    {
        /// <summary>
        /// 相机ID
        /// </summary>
        int CameraID { get; }

        /// <summary>
        /// 触发视觉检测流程
        /// </summary>
        /// <returns></returns>
        RequestRunVisionImageProcessTraceInfo StartRunVisionAlgorithm();

        /// <summary>
        /// 触发视觉检测流程
        /// </summary>
        /// <returns></returns>
        OperateResult StartRunVisionAlgorithm(RequestRunVisionImageProcessTraceInfo input_object);

        /// <summary>
        /// 执行视觉检测
        /// </summary>
        List<VisionAlgorithmResultInfo> doRunVisionAlgorithm(RequestRunVisionImageProcessTraceInfo input_object);

        /// <summary>
        /// 产生请求检测对象
        /// </summary>
        /// <returns></returns>
        RequestRunVisionImageProcessTraceInfo GenerateRequestRunVisionImageProcessTraceInfo();

        /// <summary>
        /// 遍历视觉模块
        /// </summary>
        /// <param name="match"></param>
        IVisionAlgorithmModule ForeachVisionAlgorithmModule(Predicate<IVisionAlgorithmModule> match);

        /// <summary>
        /// 重新初始化
        /// </summary>
        void ReInitializeAlgorithmModule();
    }
}
