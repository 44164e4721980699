/*
 * Declares which user roles may access a target. GetSupportRoles merges every PermissionAttribute
 * on a type into one role value.
 */
using System;
using Zenteto.CommonModelLibrary.Users;
using System.Reflection;

namespace Zenteto.CommonModelLibrary.Attr
{
    /// <summary>
    /// 静态属性，用于描述允许访问的用户角色
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.GenericParameter | AttributeTargets.Enum, AllowMultiple = true)]
    public class PermissionAttribute : Attribute
    {
        public PermissionAttribute(UserRoleTypeEnum value)
        {
            this.Value = value;
        }
        /// <summary>
        /// 值
        /// </summary>
        public UserRoleTypeEnum Value { get; set; }

        /// <summary>
        /// 获取支持访问的角色
        /// </summary>
        public static UserRoleTypeEnum GetSupportRoles(Type obj)
        {
            // A null type gets Guest only.
            if (obj == null) return UserRoleTypeEnum.Guest;
            object[] attributes = obj.GetCustomAttributes(typeof(PermissionAttribute), false);
            // Starts from Guest and ORs in each declared role, so the result always includes Guest
            // and treats UserRoleTypeEnum as bit flags. With no attributes, the result is Guest
            // alone.
            UserRoleTypeEnum roles = UserRoleTypeEnum.Guest;
            if (attributes != null)
            {
                foreach (PermissionAttribute attribute in attributes)
                {
                    roles |= attribute.Value;
                }
            }
            return roles;
        }
    }
}
