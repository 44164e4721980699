using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using Zenteto.CommonModelLibrary.Utils;

namespace Zenteto.CommonModelLibrary.Users
{
    [Serializable]
    [DataContract]
    [Guid("38EAAA3A-5B10-4311-BE8F-8127D68913DE")]

    public class UserInfo : IUserPermission
    {

        [NonSerialized]
        public const string GUEST_ID = "123456";

        [DataMember]
        [System.Xml.Serialization.XmlAttribute]
        public virtual string ID { get; set; }


        [DataMember]
        [System.Xml.Serialization.XmlAttribute]
        public virtual string Name { get; set; }

        [DataMember]
        public virtual UserRoleTypeEnum Roles { get; set; }

        [DataMember]
        public virtual long LoginTimeTicks { get; set; }

        [DataMember]
        public virtual string LoginToken { get; set; }

        [DataMember]
        public virtual string Remark { get; set; }

        [DataMember]
        public virtual string TargetID { get; set; }

        [DataMember]
        public virtual string VerifyCode { get; set; }

        public UserInfo()
        {
            ID = GUEST_ID;
            Name = UserRoleTypeEnum.Guest.ToString();
            Remark = "Default Guest";
            Roles = UserRoleTypeEnum.Guest;
            LoginToken = string.Empty;
            LoginTimeTicks = DateHelper.UtcNow.Ticks;
            TargetID = string.Empty;
            VerifyCode = string.Empty;
        }

        public UserInfo(string id, string name, params UserRoleTypeEnum[] roles)
        {
            ID = id;
            Name = name;
            foreach (var role in roles)
            {
                Roles |= role;
            }
            LoginTimeTicks = DateHelper.UtcNow.Ticks;
        }

        public UserInfo(UserInfo other)
        {
            if (other == null)
            {
                return;
            }
            ID = other.ID;
            Name = other.Name;
            Roles = other.Roles;
            LoginToken = other.LoginToken;
            LoginTimeTicks = other.LoginTimeTicks;
            Remark = other.Remark;
            TargetID = other.TargetID;
        }

        public virtual void CopyFrom(UserInfo other)
        {
            if (other == null)
            {
                return;
            }
            ID = other.ID;
            Name = other.Name;
            Roles = other.Roles;
            LoginToken = other.LoginToken;
            LoginTimeTicks = other.LoginTimeTicks;
            Remark = other.Remark;
            TargetID = other.TargetID;
        }

        public virtual void Logout()
        {
            ID = GUEST_ID;
            Name = UserRoleTypeEnum.Guest.ToString();
            Remark = "Default Guest";
            Roles = UserRoleTypeEnum.Guest;
            LoginToken = string.Empty;
            LoginTimeTicks = DateHelper.UtcNow.Ticks;
            TargetID = string.Empty;
        }

        public void LoginSuccess(string name, string token)
        {
            Name = name;
            LoginToken = token;
            LoginTimeTicks = DateHelper.UtcNow.Ticks;
        }

        public bool IsOnlineMode()
        {
            if (string.IsNullOrEmpty(ID) || string.IsNullOrEmpty(LoginToken))
            {
                return false;
            }
            if (string.Compare(ID, LoginToken) == 0 || string.Compare(Name, LoginToken) == 0)
            {
                return false;
            }
            if (LoginToken.Length < 32)
            {
                return false;
            }
            return true;
        }

        public bool IsLogined()
        {
            if (string.IsNullOrEmpty(ID) || string.IsNullOrEmpty(LoginToken))
            {
                return false;
            }
            if (string.Compare(ID, GUEST_ID) == 0)
            {
                return false;
            }
            if (Roles == UserRoleTypeEnum.Guest)
            {
                return false;
            }
            return true;
        }

        public virtual bool IsGuest()
        {
            if (Roles == UserRoleTypeEnum.Guest)
            {
                return true;
            }
            return false;
        }

        public bool IsSupportRole(UserRoleTypeEnum value)
        {
            if ((Roles & value) == value)
            {
                return true;
            }
            return false;
        }

        public bool IsContainRole(UserRoleTypeEnum value)
        {
            if ((Roles & value) > 0)
            {
                return true;
            }
            return false;
        }

        public bool IsSupportAnyRoles(params UserRoleTypeEnum[] values)
        {
            UserRoleTypeEnum tempData = 0;
            foreach (var item in values)
            {
                tempData |= item;
            }
            tempData = Roles & tempData;

            foreach (UserRoleTypeEnum item in Enum.GetValues(typeof(UserRoleTypeEnum)))
            {
                if ((tempData & item) == item)
                {
                    return true;
                }
            }
            return false;
        }

        public void AddRoles(params UserRoleTypeEnum[] values)
        {
            foreach (var item in values)
            {
                Roles |= item;
            }
        }

        public void RemoveRoles(params UserRoleTypeEnum[] values)
        {
            foreach (var item in values)
            {
                Roles &= ~item;
            }
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (obj is UserInfo)
            {
                if (this.ID == (obj as UserInfo).ID)
                {
                    return true;
                }
                return false;
            }
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return ID == null ? 0 : ID.GetHashCode();
        }

        public bool IsSupportManger(UserRoleTypeEnum userRoleTypeEnum)
        {
            foreach (var item in GetRoleList())
            {
                if (item > userRoleTypeEnum)
                {
                    return true;
                }
            }
            return false;
        }

        public List<UserRoleTypeEnum> GetRoleList()
        {
            List<UserRoleTypeEnum> data = new List<UserRoleTypeEnum>();
            foreach (UserRoleTypeEnum item in Enum.GetValues(typeof(UserRoleTypeEnum)))
            {
                if (IsSupportRole(item))
                {
                    data.Add(item);
                }
            }
            return data;
        }

        public string GetRoleString()
        {
            return string.Join<UserRoleTypeEnum>(",", GetRoleList());
        }

        public UserRoleTypeEnum GetMaxRole()
        {
            UserRoleTypeEnum data = UserRoleTypeEnum.Guest;
            foreach (UserRoleTypeEnum item in Enum.GetValues(typeof(UserRoleTypeEnum)))
            {
                if ((item > data) && IsSupportRole(item))
                {
                    data = item;
                }
            }
            return data;
        }

        public bool IsEngineer()
        {
            if (IsSupportAnyRoles(UserRoleTypeEnum.Engineer, UserRoleTypeEnum.EngineerAoi, UserRoleTypeEnum.EngineerPlc, UserRoleTypeEnum.EngineerSoft))
            {
                return true;
            }
            return false;
        }

        public bool IsAdministrator()
        {
            if (IsSupportAnyRoles(UserRoleTypeEnum.Administrator, UserRoleTypeEnum.Engineer, UserRoleTypeEnum.EngineerAoi,
                UserRoleTypeEnum.EngineerPlc, UserRoleTypeEnum.EngineerSoft))
            {
                return true;
            }
            return false;
        }

        public override string ToString()
        {
            return string.Format("ID:{0}({1}):{2}", ID, Name, GetRoleString());
        }


        public virtual string ToSimpleString()
        {
            return string.Format("ID:{0}({1}):{2}", ID, Name, GetMaxRole());
        }

        public virtual string ToUserName()
        {
            return string.Format("{0}({1})", ID, Name);
        }


        public virtual UserInfo ToUserInfo()
        {
            return this;
        }
    }
}
