namespace Zenteto.CommonModelLibrary.Plugin
{
    /// <summary>
    /// 程序运行状态
    /// </summary>
    public enum AppState
    {
        /// <summary>检查运行环境</summary>
        CheckEnvironment,
    }
}
