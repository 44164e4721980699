using System;

namespace Zenteto.CommonModelLibrary.Model
{
    /// <summary>
    /// 报警方式, 可组合; 报警管理器会拆分成单个方式逐一通知
    /// </summary>
    [Flags]
    public enum EnumWarningStyle
    {
        /// <summary>无(停止时表示所有方式)</summary>
        None = 0,
        /// <summary>三色灯</summary>
        Lamp = 0x01,
        /// <summary>蜂鸣器</summary>
        Buzzer = 0x02,
        /// <summary>弹窗提示</summary>
        Dialog = 0x04,
    }
}
