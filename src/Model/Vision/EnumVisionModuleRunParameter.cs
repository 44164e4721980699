using System;

namespace Zenteto.CommonModelLibrary.Model.Vision
{
    /// <summary>
    /// 视觉算法模块的运行参数, 可组合
    /// <para>位0~6: 支持的曝光(第1~7次拍照); 名称Exposure也用作参数字典中曝光索引的键</para>
    /// </summary>
    [Flags]
    public enum EnumVisionModuleRunParameter : ulong
    {
        /// <summary>无</summary>
        None = 0,
        /// <summary>曝光位(第1~7次拍照)</summary>
        Exposure = 0x7F,
        /// <summary>允许并行运行</summary>
        ParallelMode = 0x100,
        /// <summary>抽样运行</summary>
        SimplingMode = 0x200,
        /// <summary>输入图像取上一个算法的输出图像</summary>
        ImageInputFromLastOutput = 0x400,
        /// <summary>生成输出图像</summary>
        GenerateOutputImage = 0x800,
        /// <summary>生成输出图像并替换输入图像</summary>
        GenerateOutputImageAndReplaceInputImage = 0x1000,
    }

    /// <summary>
    /// 视觉算法类型
    /// </summary>
    public enum EnumVisionAlgorithmType
    {
        /// <summary>普通算法</summary>
        Normal = 0,
        /// <summary>AI检测</summary>
        AiDetect,
    }

    /// <summary>
    /// 光源控制器在哪几次曝光(拍照)时打开, 可组合
    /// </summary>
    [Flags]
    public enum CameraExposureStyle
    {
        /// <summary>不打开</summary>
        None = 0,
        /// <summary>第1次曝光</summary>
        Exposure1 = 0x01,
        /// <summary>第2次曝光</summary>
        Exposure2 = 0x02,
        /// <summary>第3次曝光</summary>
        Exposure3 = 0x04,
        /// <summary>第4次曝光</summary>
        Exposure4 = 0x08,
        /// <summary>第5次曝光</summary>
        Exposure5 = 0x10,
        /// <summary>第6次曝光</summary>
        Exposure6 = 0x20,
        /// <summary>第7次曝光</summary>
        Exposure7 = 0x40,
    }
}
