using System;

namespace Zenteto.CommonModelLibrary.Model
{
    /// <summary>
    /// 访问许可权限
    /// </summary>
    [Flags()]
    public enum EnumFilePermissionType : int
    {
        /// <summary>
        /// 不可访问
        /// </summary>
        None = 0,

        /// <summary>
        /// " 执行 "
        /// </summary>
        Execute = 1,

        /// <summary>
        /// " 只写 "
        /// </summary>
        Write = 2,

        /// <summary>
        /// " 只读 "
        /// </summary>
        Read = 4
    }
}
