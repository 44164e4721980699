using System.Collections.Generic;

namespace Zenteto.CommonModelLibrary.Communication.Profile.MotionCard
{
    public interface IExtendIoModuleProfile
    {
        /// <summary>
        /// IO模块版本
        /// </summary>
        string CardVersion { get; }

        /// <summary>
        /// IO模块输入点数
        /// </summary>
        int InputPortCount { get; }

        /// <summary>
        /// IO模块输出点数
        /// </summary>
        int OutputPortCount { get; }

        /// <summary>
        /// IO模块输入端口配置和DI/AI注册状态
        /// 最多1024位
        /// </summary>
        List<IoBitProfile> InputPorts { get; }

        /// <summary>
        /// IO模块输出端口配置和DI/AI注册状态
        /// 最多1024位
        /// </summary>
        List<IoBitProfile> OutputPorts { get; }

        /// <summary>
        /// 获取指定的IO模块端口配置
        /// </summary>
        /// <param name="ioindex"></param>
        /// <param name="input_or_output"></param>
        /// <returns></returns>
        IoBitProfile GetIoProperty(int ioindex, bool input_or_output);
    }
}
