using System;

namespace Zenteto.CommonModelLibrary.Model.Motion
{
    /// <summary>
    /// 马达移动方向
    /// </summary>
    public enum EnumMotorMoveDirection
    {
        /// <summary>正方向</summary>
        Front = 0,
        /// <summary>反方向</summary>
        Back,
    }

    /// <summary>
    /// 马达移动过程中回调的处理结果
    /// </summary>
    public enum EnumMotorMoveAction
    {
        /// <summary>继续移动</summary>
        Continue = 0,
        /// <summary>停止移动</summary>
        Stop,
    }

    /// <summary>
    /// 马达属性, 可组合
    /// </summary>
    [Flags]
    public enum EnumMotorProperty
    {
        /// <summary>无</summary>
        None = 0,
        /// <summary>伺服马达</summary>
        ServoMotor = 0x01,
        /// <summary>步进马达</summary>
        StepperMotor = 0x02,
        /// <summary>带绝对值编码器</summary>
        AbsoluteEncoder = 0x04,
    }

    /// <summary>
    /// 输入IO的动作: 等待的信号
    /// </summary>
    public enum EnumInputIoAction
    {
        /// <summary>等待信号有效</summary>
        WaitTurnOn = 0,
        /// <summary>等待信号无效</summary>
        WaitTurnOff,
    }

    /// <summary>
    /// 输出IO的动作
    /// </summary>
    public enum EnumOutputIoAction
    {
        /// <summary>关闭输出</summary>
        TurnOff = 0,
        /// <summary>打开输出</summary>
        TurnOn,
    }
}
