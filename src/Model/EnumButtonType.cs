using System;

namespace Zenteto.CommonModelLibrary.Model
{
    /// <summary>
    /// 确定|取消按钮的类型
    /// </summary>
    [Flags()]
    public enum EnumButtonType
    {
        /// <summary>
        /// 未定义
        /// </summary>
        None = 0,

        /// <summary>
        /// 应用按钮
        /// </summary>
        Apply = 0x0001,

        /// <summary>
        /// 确定按钮
        /// </summary>
        OK = 0x0002,

        /// <summary>
        /// 取消按钮
        /// </summary>
        Cancel = 0x0004,

        /// <summary>
        /// 保存
        /// </summary>
        Save = 0x0020,

        /// <summary>
        /// 另存为按钮
        /// </summary>
        SaveAs = 0x0040,

        /// <summary>
        /// 浏览文件按钮
        /// </summary>
        OpenFile = 0x0080,

        /// <summary>
        /// 浏览文件夹按钮
        /// </summary>
        OpenFolder = 0x0100,

        /// <summary>
        /// 添加文件按钮
        /// </summary>
        OpenImageFile = 0x0200,
    }
}
