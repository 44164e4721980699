using System;

namespace Zenteto.CommonModelLibrary.Users
{
    /// <summary>
    /// 用户角色, 可组合; 数值越大权限越高
    /// </summary>
    [Flags]
    public enum UserRoleTypeEnum
    {
        /// <summary>访客</summary>
        Guest = 0x01,
        /// <summary>维修人员</summary>
        Repairer = 0x02,
        /// <summary>工程师</summary>
        Engineer = 0x04,
        /// <summary>软件工程师</summary>
        EngineerSoft = 0x08,
        /// <summary>PLC工程师</summary>
        EngineerPlc = 0x10,
        /// <summary>AOI工程师</summary>
        EngineerAoi = 0x20,
        /// <summary>管理员</summary>
        Administrator = 0x40,
    }
}
