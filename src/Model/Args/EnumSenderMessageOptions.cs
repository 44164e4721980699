namespace Zenteto.CommonModelLibrary.Model.Args
{
    /// <summary>
    /// 投递命令消息的选项
    /// </summary>
    public enum EnumSenderMessageOptions
    {
        /// <summary>普通消息</summary>
        Normal = 0,
    }
}
