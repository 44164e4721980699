namespace Zenteto.CommonModelLibrary.Model.Vision
{
    /// <summary>
    /// 带结果图像的算法结果
    /// </summary>
    public interface IVisionAlgorithmOperateResultImage
    {
        /// <summary>
        /// 结果图像
        /// </summary>
        System.Drawing.Image Image { get; set; }
    }
}
