namespace Zenteto.CommonModelLibrary.Model
{
    /// <summary>
    /// 文件已经存在时的操作
    /// </summary>
    public enum EnumFileExists : int
    {
        /// <summary>
        /// 覆盖
        /// </summary>
        Overwrite = 0,

        /// <summary>
        /// 追加
        /// </summary>
        Append,

        /// <summary>
        /// 忽略
        /// </summary>
        Skip
    }
}
