namespace Zenteto.CommonModelLibrary.Users
{
    /// <summary>
    /// 用户权限接口
    /// </summary>
    public interface IUserPermission
    {
        /// <summary>
        /// 用户ID
        /// </summary>
        string ID { get; }

        /// <summary>
        /// 用户名称, 格式: ID(Name)
        /// </summary>
        string ToUserName();

        /// <summary>
        /// 是否拥有其中任意一个角色
        /// </summary>
        bool IsSupportAnyRoles(params UserRoleTypeEnum[] values);
    }

    /// <summary>
    /// 用户登录成功(或者退出)的通知
    /// </summary>
    public delegate void OnUserLoginSuccess(UserInfo user);
}
