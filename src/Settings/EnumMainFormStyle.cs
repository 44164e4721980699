namespace Zenteto.CommonModelLibrary.Settings
{
    /// <summary>
    /// 主窗口风格
    /// </summary>
    public enum EnumMainFormStyle
    {
        /// <summary>带机台操作按钮</summary>
        MachineButtonsStyle = 0,
    }
}
