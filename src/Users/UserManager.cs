using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Model.DataStore;
using Zenteto.CommonModelLibrary.Plugin;
using Zenteto.CommonModelLibrary.Threading.Listener;
using Zenteto.CommonModelLibrary.Utils;
using Zenteto.Logging;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;

namespace Zenteto.CommonModelLibrary.Users
{
	public sealed class UserManager : SingletonUtils<UserManager>, ICommandMessageListener, IAbstractCommandMessageListener<uint>
	{
		private readonly UserInfo mCurrentUser; //当前登陆的用户信息,单例对象

		private IAppContext mAppContent;

		private readonly List<UserSettingsChangedLogInfo> mChangeLogs;

		private readonly List<string> mLoginCacheUser;

		public IUserPermission LoginUser
		{
			get
			{
				return new UserInfo(mCurrentUser);
			}
		}

		public bool UsbDogMode
		{
			get
			{
				return true;
			}
		}

		[Serializable]
		public class UserLoginInfo
		{
			public UserInfo User
			{
				get;
				private set;
			}

			public UserLoginInfo(UserInfo user)
			{
				this.User = user;
			}
		}

		[Serializable]
		public class UserSettingsChangedLogInfo : AbstractDataStoreBase, IComparable<UserSettingsChangedLogInfo>
		{
			public string PropertyName
			{
				get;
				private set;
			}

			public string OldValue
			{
				get;
				private set;
			}

			public string NewValue
			{
				get;
				private set;
			}

			public string ChangedUserID
			{
				get;
				private set;
			}

			public UserSettingsChangedLogInfo(string name, string oldvalue, string newvalue, string userid)
			{
				this.PropertyName = name;
				this.OldValue = oldvalue;
				this.NewValue = newvalue;
				this.ChangedUserID = userid;
			}

			public override string ToString()
			{
				return string.Format("{0} {1} {2} : '{3}' -> '{4}', {5}", 
                    new object[]
				    {
					    base.CreateDate, 
					    base.CreateTime, 
					    this.PropertyName, 
					    this.OldValue, 
					    this.NewValue, 
					    this.ChangedUserID
				    });
			}

			public virtual int CompareTo(UserSettingsChangedLogInfo other)
			{
				int num = string.Compare(this.PropertyName, other.PropertyName, true);
				if (num == 0)
				{
					if (base.CreateTimeTicks > other.CreateTimeTicks)
					{
						num = 1;
					}
					else if (base.CreateTimeTicks < other.CreateTimeTicks)
					{
						num = -1;
					}
				}
				return num;
			}

			public override AbstractDataStoreBase Clone()
			{
				UserSettingsChangedLogInfo userSettingsChangedLogInfo = 
                    new UserSettingsChangedLogInfo(this.PropertyName, this.OldValue, this.NewValue, this.ChangedUserID);
				userSettingsChangedLogInfo.CopyFrom(this, true);
				return userSettingsChangedLogInfo;
			}
		}

		private const string CACHE_FILE_LOGIN_CACHE_USER = "LOGIN_CACHE_USERS.dat";

		public event OnUserLoginSuccess UserLoginHandler;

		private UserManager()
		{
			this.mAppContent = null;
			this.mCurrentUser = new UserInfo();
			this.mChangeLogs = new List<UserSettingsChangedLogInfo>();
			this.mLoginCacheUser = new List<string>();
			List<string> list = SerializerHelper.LoadBinaryCacheData<List<string>>(CACHE_FILE_LOGIN_CACHE_USER, false);
			if (list != null && list.Count > 0)
			{
				this.mLoginCacheUser.AddRange(list);
			}
		}

		public void SaveToStorage()
		{
			SerializerHelper.StoreBinaryCacheData(this.mLoginCacheUser, CACHE_FILE_LOGIN_CACHE_USER);
		}

		public OperateResult<IUserPermission> Login(string userid, string pwd, object tag)
		{
			// 本库不保存用户密码, 无法验证; 登录须经 UserLoginSuccess(带校验码的用户信息)
			return new OperateResult<IUserPermission>("Can't verify user:" + userid);
		}

		private string ComputeVerifyCode(UserInfo user)
		{
			if (user == null)
			{
				return string.Empty;
			}
			return SafetyUtil.MD5Encrypt32(
                string.Format("{0}.{1}.{2}.{3}", 
                new object[]
				{
					user.ID, 
					user.LoginTimeTicks, 
					user.Roles, 
					user.TargetID
				}));
		}

		public void UserLoginSuccess(UserInfo user)
		{
			if (user == null)
			{
				return;
			}
			if (!user.IsGuest() && string.Compare(user.VerifyCode, this.ComputeVerifyCode(user)) != 0)
			{
				LoggerFactory.ForContext(base.GetType().Name).Warnf("Invalid user info:'{0}'", 
                    new object[]
				    {
					    user.ToString()
				    });
				return;
			}
			if (string.Compare(user.ID, "dev00001", true) != 0 && string.Compare(user.ID, "devuser", true) != 0)
			{
				List<string> list;
				Monitor.Enter(list = this.mLoginCacheUser);
				try
				{
					this.mLoginCacheUser.RemoveAll((string m) => string.Compare(m, user.ID, true) == 0);
					this.mLoginCacheUser.Insert(0, user.ID);
					int num = this.mLoginCacheUser.Count<string>();
					if (num > 20)
					{
						this.mLoginCacheUser.RemoveAt(num - 1);
					}
				}
				finally
				{
					Monitor.Exit(list);
				}
			}
			UserInfo userInfo;
			Monitor.Enter(userInfo = this.mCurrentUser);
			try
			{
				this.mCurrentUser.CopyFrom(user);
				this.onUserLoginSuccessed(user);
			}
			finally
			{
				Monitor.Exit(userInfo);
			}
			this.SaveToStorage();
		}

		public string[] GetCacheUsers()
		{
			List<string> list;
			Monitor.Enter(list = this.mLoginCacheUser);
			try
			{
				if (this.mLoginCacheUser.Count > 0)
				{
					return this.mLoginCacheUser.ToArray();
				}
			}
			finally
			{
				Monitor.Exit(list);
			}
			return null;
		}

		public OperateResult<IUserPermission> Logout()
		{
			UserInfo userInfo;
			Monitor.Enter(userInfo = this.mCurrentUser);
			try
			{
				if (!this.mCurrentUser.IsGuest())
				{
					this.mCurrentUser.Logout();
					this.onUserLoginSuccessed(new UserInfo(this.mCurrentUser));
				}
			}
			finally
			{
				Monitor.Exit(userInfo);
			}
			return OperateResult.CreateSuccessResult<IUserPermission>(this.mCurrentUser);
		}

		public bool IsLogined()
		{
			return this.mCurrentUser.IsLogined();
		}

		public bool IsGuest()
		{
			return this.mCurrentUser.IsGuest();
		}

		public void SetAppContent(IAppContext app)
		{
			if (this.mAppContent != null)
			{
				return;
			}
			this.mAppContent = app;
			app.MainTaskInstance.RegisterMessageListener(SingletonUtils<UserManager>.Instance());
		}

		private void onUserLoginSuccessed(UserInfo info)
		{
			if (this.mAppContent != null)
			{
				this.mAppContent.MainTaskInstance.PostMessage(this, EnumCommandMessage.WM_USER_STATE_CHANGED, info, 0);
			}
			if (this.UserLoginHandler != null)
			{
				this.UserLoginHandler(info);
			}
		}

		public bool IsContainRole(UserRoleTypeEnum value)
		{
			return (uint)(this.mCurrentUser.Roles & value) > 0u;
		}

		public bool IsSupportAnyRoles(params UserRoleTypeEnum[] values)
		{
			return this.mCurrentUser.IsSupportAnyRoles(values);
		}

		public bool IsEngineer()
		{
			return this.IsSupportAnyRoles(new UserRoleTypeEnum[]
			{
				UserRoleTypeEnum.Engineer, 
				UserRoleTypeEnum.EngineerAoi, 
				UserRoleTypeEnum.EngineerPlc, 
				UserRoleTypeEnum.EngineerSoft
			});
		}

		public bool IsAdministrator()
		{
			return this.IsSupportAnyRoles(new UserRoleTypeEnum[]
			{
				UserRoleTypeEnum.Administrator, 
				UserRoleTypeEnum.Engineer, 
				UserRoleTypeEnum.EngineerAoi, 
				UserRoleTypeEnum.EngineerPlc, 
				UserRoleTypeEnum.EngineerSoft
			});
		}

		public OperateResult OnMessageHandler(object sender, uint cmd, object value)
		{
			if (cmd == (uint)EnumCommandMessage.PRIVATE_USER_CHANGED && value != null && (sender == null || !sender.Equals(this)))
			{
				this.mCurrentUser.CopyFrom(value as UserInfo);
			}
			return null;
		}

		public void PropertyChangedEventHandler(object sender, PropertyChangedEventArgs e)
		{
		}

		public void SetProfileChanged(string property_name, object oldvalue, object newvalue)
		{
			string oldText = string.Empty;
			string newText = string.Empty;
			if (oldvalue != null)
			{
				oldText = oldvalue.ToString();
			}
			if (newvalue != null)
			{
				newText = newvalue.ToString();
			}
			LoggerFactory.ForContext(base.GetType().Name).Warnf("Profile.Property:'{0}' Had changed by user:{1}, value:'{2}' -> '{3}'", 
                new object[]
			    {
				    property_name, 
				    this.LoginUser.ToUserName(), 
				    oldText, 
				    newText
			    });
			Monitor.Enter(this.mChangeLogs);
			try
			{
				this.mChangeLogs.Add(new UserSettingsChangedLogInfo(property_name, oldText, newText, this.LoginUser.ToUserName()));
				if (this.mChangeLogs.Count > 300)
				{
					this.mChangeLogs.RemoveAt(0);
				}
			}
			finally
			{
				Monitor.Exit(this.mChangeLogs);
			}
		}

		public void DumpLogs(Action<string> dump_action)
		{
			dump_action.Invoke(">>>>>>>>>>>>>DumpLogs>>>>>>>>>>>>>>>>>>>>>>>>>>>");
			foreach (UserSettingsChangedLogInfo current in this.mChangeLogs)
			{
				dump_action.Invoke(current.ToString());
			}
			dump_action.Invoke("<<<<<<<<<<<<<<DumpLogs<<<<<<<<<<<<<<<<<<<<<<<<<");
		}

		public bool PopLogs(out UserManager.UserSettingsChangedLogInfo info)
		{
			info = null;
			Monitor.Enter(this.mChangeLogs);
			try
			{
				if (this.mChangeLogs.Count > 0)
				{
					info = this.mChangeLogs.ElementAt(0);
					this.mChangeLogs.RemoveAt(0);
					return true;
				}
			}
			finally
			{
				Monitor.Exit(this.mChangeLogs);
			}
			return false;
		}

		public void RemoveLogs(Predicate<UserManager.UserSettingsChangedLogInfo> match)
		{
			Monitor.Enter(this.mChangeLogs);
			try
			{
				this.mChangeLogs.RemoveAll(match);
			}
			finally
			{
				Monitor.Exit(this.mChangeLogs);
			}
		}

		public void Clear()
		{
			if (!this.IsSupportAnyRoles(new UserRoleTypeEnum[]
			{
				UserRoleTypeEnum.Engineer
			}))
			{
				LoggerFactory.ForContext(base.GetType().Name).Warnf("current user:{0}, you have no permission to clear logs", 
                    new object[]
				    {
					    this.LoginUser.ToUserName()
				    });
				return;
			}
			Monitor.Enter(this.mChangeLogs);
			try
			{
				this.mChangeLogs.Clear();
			}
			finally
			{
				Monitor.Exit(this.mChangeLogs);
			}
		}

		public void SortLogs()
		{
			Monitor.Enter(this.mChangeLogs);
			try
			{
				this.mChangeLogs.Sort();
			}
			finally
			{
				Monitor.Exit(this.mChangeLogs);
			}
		}
	}
}
