using System;
using System.Collections.Generic;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Model.Data;
using Zenteto.CommonModelLibrary.Model.Vision;

namespace Zenteto.CommonModelLibrary.Plugin.Vision
{
    /// <summary>
    /// 视觉算法实例: 名称、版本和配置中的自定义参数
    /// </summary>
    public interface IVisionAlgorithmModuleInstance
    {
        /// <summary>
        /// 算法名称
        /// </summary>
        string Name { get; }

        /// <summary>
        /// 算法版本
        /// </summary>
        string VersionCode { get; }

        /// <summary>
        /// 获取配置中的自定义参数
        /// </summary>
        string GetProfileCustomValue(string key);

        /// <summary>
        /// 获取配置中的整数自定义参数, 无法转换时返回默认值
        /// </summary>
        int GetProfileCustomInteger(string key, int default_value);

        /// <summary>
        /// 遍历配置中的自定义参数
        /// </summary>
        void ForeachProfileCustomValues(Action<string, string> action);

        /// <summary>
        /// 查找配置中第一个满足条件的自定义参数
        /// </summary>
        StringKeyValuePair ForeachProfileCustomParameters(Predicate<StringKeyValuePair> action);
    }

    /// <summary>
    /// 视觉算法模块, 由 AbstractVisionAlgorithmModuleBase 实现
    /// </summary>
    public interface IVisionAlgorithmModule : IVisionAlgorithmModuleInstance, IDisposable
    {
        /// <summary>
        /// 是否启用
        /// </summary>
        bool Enable { get; }

        /// <summary>
        /// 初始化算法
        /// </summary>
        OperateResult Initialize(Action<object, string> prompt_action = null);

        /// <summary>
        /// 运行算法
        /// </summary>
        VisionAlgorithmResultInfo Run(string sender, object input_image, Dictionary<string, object> value);
    }
}
