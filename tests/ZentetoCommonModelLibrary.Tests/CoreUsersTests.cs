using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Plugin;
using Zenteto.CommonModelLibrary.Threading.Listener;
using Zenteto.CommonModelLibrary.Users;
using Zenteto.CommonModelLibrary.Utils;

namespace Zenteto.CommonModelLibrary.Tests
{
    public class CoreApp : IAppContext, IMainTask
    {
        public ICommandMessageListener Registered;
        public readonly List<string> Posted = new List<string>();
        public IMainTask MainTaskInstance { get { return this; } }
        public void RegisterMessageListener(ICommandMessageListener listener) { Registered = listener; }
        public void PostMessage(object sender, EnumCommandMessage cmd, object value, int delay)
        {
            Posted.Add(cmd + " " + ((UserInfo)value).ID);
        }
    }

    public class CoreUsersTests
    {
        private static readonly UserManager sMgr = UserManager.Instance();

        /// <summary>A user as the login server hands it out: VerifyCode = MD5 of "ID.LoginTimeTicks.Roles.TargetID".</summary>
        internal static UserInfo Signed(string id, params UserRoleTypeEnum[] roles)
        {
            var u = new UserInfo(id, id + "-name", roles) { LoginToken = "tok-" + id, TargetID = "T1" };
            u.VerifyCode = SafetyUtil.MD5Encrypt32(string.Format("{0}.{1}.{2}.{3}", u.ID, u.LoginTimeTicks, u.Roles, u.TargetID));
            return u;
        }

        [Fact]
        public void UserRolesDecideEngineerAndAdministrator()
        {
            var u = new UserInfo("u1", "bob", UserRoleTypeEnum.Repairer);
            Assert.False(u.IsEngineer());
            Assert.False(u.IsAdministrator());
            Assert.Equal("ID:u1(bob):Repairer", u.ToString());
            u.AddRoles(UserRoleTypeEnum.EngineerPlc);
            Assert.True(u.IsEngineer());
            Assert.True(u.IsAdministrator());
            Assert.Equal(UserRoleTypeEnum.EngineerPlc, u.GetMaxRole());
            Assert.Equal("Repairer,EngineerPlc", u.GetRoleString());
            u.RemoveRoles(UserRoleTypeEnum.EngineerPlc);
            Assert.Equal(UserRoleTypeEnum.Repairer, u.GetMaxRole());
            var guest = new UserInfo();
            Assert.True(guest.IsGuest());
            Assert.False(guest.IsLogined());
        }

        [Fact]
        public void RoleQueriesDifferInHowManyRolesMustMatch()
        {
            var u = new UserInfo("u2", "ann", UserRoleTypeEnum.Repairer, UserRoleTypeEnum.Engineer);
            var both = UserRoleTypeEnum.Repairer | UserRoleTypeEnum.Administrator;
            Assert.False(u.IsSupportRole(both));
            Assert.True(u.IsContainRole(both));
            Assert.True(u.IsSupportAnyRoles(UserRoleTypeEnum.Administrator, UserRoleTypeEnum.Repairer));
            Assert.False(u.IsSupportAnyRoles(UserRoleTypeEnum.Administrator, UserRoleTypeEnum.Guest));
            Assert.True(u.IsSupportManger(UserRoleTypeEnum.Repairer));
            Assert.False(u.IsSupportManger(UserRoleTypeEnum.Engineer));
        }

        [Fact]
        public void LoginStateNeedsTokenAndRealIdAndOnlineNeedsLongToken()
        {
            var u = new UserInfo("u3", "cy", UserRoleTypeEnum.Engineer);
            Assert.False(u.IsLogined());
            u.LoginSuccess("cy", "u3");
            Assert.True(u.IsLogined());
            Assert.False(u.IsOnlineMode());
            u.LoginToken = new string('a', 32);
            Assert.True(u.IsOnlineMode());
            var copy = new UserInfo(u);
            Assert.Equal(u.LoginToken, copy.LoginToken);
            Assert.True(copy.Equals(u));
            u.Logout();
            Assert.False(u.IsLogined());
            Assert.Equal(UserInfo.GUEST_ID, u.ID);
            Assert.True(u.IsGuest());
        }

        [Fact]
        public void ManagerAcceptsSignedUserAndCachesIt()
        {
            var user = Signed("e7", UserRoleTypeEnum.Engineer);
            var seen = new List<UserInfo>();
            OnUserLoginSuccess h = seen.Add;
            sMgr.UserLoginHandler += h;
            try
            {
                sMgr.UserLoginSuccess(user);
                Assert.True(sMgr.IsLogined());
                Assert.True(sMgr.IsEngineer());
                Assert.Equal("e7(e7-name)", sMgr.LoginUser.ToUserName());
                Assert.Equal("e7", sMgr.GetCacheUsers()[0]);
                var file = SerializerHelper.LoadBinaryCacheData<List<string>>("LOGIN_CACHE_USERS.dat");
                Assert.Equal("e7", file[0]);
                Assert.Equal("e7", seen.Single().ID);
                Assert.False(sMgr.Login("nobody", "wrong", null).IsSuccess);
                sMgr.Logout();
                Assert.False(sMgr.IsLogined());
                Assert.True(sMgr.IsGuest());
                Assert.Equal(UserInfo.GUEST_ID, seen[1].ID);
            }
            finally
            {
                sMgr.UserLoginHandler -= h;
                sMgr.Logout();
            }
        }

        [Fact]
        public void ManagerRejectsUserWhoseCodeDoesNotMatch()
        {
            var wrong = Signed("bad1", UserRoleTypeEnum.Administrator);
            wrong.VerifyCode = "0123456789abcdef0123456789abcdef";
            var changed = Signed("bad2", UserRoleTypeEnum.Repairer);
            changed.Roles = UserRoleTypeEnum.Administrator;
            int events = 0;
            OnUserLoginSuccess h = u => events++;
            sMgr.UserLoginHandler += h;
            try
            {
                sMgr.UserLoginSuccess(wrong);
                sMgr.UserLoginSuccess(changed);
                Assert.False(sMgr.IsLogined());
                Assert.False(sMgr.IsAdministrator());
                Assert.Equal(0, events);
                var cache = sMgr.GetCacheUsers() ?? new string[0];
                Assert.DoesNotContain("bad1", cache);
                Assert.DoesNotContain("bad2", cache);
            }
            finally
            {
                sMgr.UserLoginHandler -= h;
                sMgr.Logout();
            }
        }

        [Fact]
        public void LoginCacheKeepsTwentyMostRecentWithoutDevUsers()
        {
            try
            {
                for (int i = 1; i <= 21; i++)
                {
                    sMgr.UserLoginSuccess(Signed("c" + i, UserRoleTypeEnum.Repairer));
                }
                sMgr.UserLoginSuccess(Signed("c5", UserRoleTypeEnum.Repairer));
                sMgr.UserLoginSuccess(Signed("devuser", UserRoleTypeEnum.Engineer));
                var cache = sMgr.GetCacheUsers();
                Assert.Equal(20, cache.Length);
                Assert.Equal(new[] { "c5", "c21", "c20" }, cache.Take(3));
                Assert.Single(cache, "c5");
                Assert.DoesNotContain("c1", cache);
                Assert.DoesNotContain("devuser", cache);
                Assert.Equal("devuser", sMgr.LoginUser.ID);
            }
            finally
            {
                sMgr.Logout();
            }
        }

        [Fact]
        public void ProfileChangesAreLoggedWithTheUserAndClearedOnlyByEngineer()
        {
            UserManager.UserSettingsChangedLogInfo info;
            while (sMgr.PopLogs(out info)) { }
            try
            {
                sMgr.SetProfileChanged("Speed", 1, 2);
                sMgr.SetProfileChanged("Acc", null, 5);
                var lines = new List<string>();
                sMgr.DumpLogs(lines.Add);
                Assert.Equal(4, lines.Count);
                Assert.EndsWith("Speed : '1' -> '2', 123456(Guest)", lines[1]);
                sMgr.Clear();
                sMgr.SortLogs();
                Assert.True(sMgr.PopLogs(out info));
                Assert.Equal("Acc", info.PropertyName);
                Assert.Equal("", info.OldValue);
                Assert.Equal(0, info.CompareTo(info));
                sMgr.UserLoginSuccess(Signed("e8", UserRoleTypeEnum.Engineer));
                sMgr.SetProfileChanged("Jerk", 3, 4);
                sMgr.RemoveLogs(l => l.PropertyName == "Speed");
                Assert.True(sMgr.PopLogs(out info));
                Assert.Equal("e8(e8-name)", info.ChangedUserID);
                sMgr.SetProfileChanged("Jerk", 4, 5);
                sMgr.Clear();
                Assert.False(sMgr.PopLogs(out info));
            }
            finally
            {
                sMgr.Logout();
            }
        }

        [Fact]
        public void ManagerTellsTheAppAndTakesUserChangesFromOthers()
        {
            var app = new CoreApp();
            sMgr.SetAppContent(app);
            try
            {
                Assert.Same(sMgr, app.Registered);
                sMgr.UserLoginSuccess(Signed("a9", UserRoleTypeEnum.Administrator));
                Assert.Equal(new[] { "WM_USER_STATE_CHANGED a9" }, app.Posted);
                Assert.Null(sMgr.OnMessageHandler(sMgr, (uint)EnumCommandMessage.PRIVATE_USER_CHANGED, new UserInfo("x1", "x", UserRoleTypeEnum.Repairer)));
                Assert.Equal("a9", sMgr.LoginUser.ID);
                sMgr.OnMessageHandler("other", (uint)EnumCommandMessage.PRIVATE_USER_CHANGED, new UserInfo("x1", "x", UserRoleTypeEnum.Repairer));
                Assert.Equal("x1", sMgr.LoginUser.ID);
            }
            finally
            {
                sMgr.Logout();
            }
        }
    }
}
