/*
 * Lets an object supply its own property list to TypeDescriptor-based consumers through
 * ICustomTypeDescriptor. GetProperties reflects over the public instance properties of
 * GetComponentObject(), builds a ZentetoFieldAttributeDetail for each, drops hidden ones, then
 * sorts the resulting descriptors. The list is cached per login user under a Monitor lock on the
 * instance. Descriptors can be nested through mParent, which decides design mode and the dotted
 * full names. A nested descriptor found as a property value takes over the detail built for that
 * property. The other interface members go straight to TypeDescriptor's default handling.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Resources;
using Zenteto.CommonModelLibrary;
using Zenteto.CommonModelLibrary.Attr;
using System.Runtime.CompilerServices;
using Zenteto.CommonModelLibrary.Users;
using Zenteto.CommonModelLibrary.Utils;
using System.Xml.Serialization;
using XmlIgnoreAttribute = System.Xml.Serialization.XmlIgnoreAttribute;

namespace Zenteto.CommonModelLibrary.Components
{
    /// <summary>
    /// 字段屬性，成員，以及其屬性，字段信息
    /// </summary>
    [Serializable]
    [DataContract]
    public abstract class ZentetoFieldToPropertyTypeDescriptor : ICustomTypeDescriptor
    {
        /// <summary>
        ///在設計模式下和修改連接模式時，修改生產着
        /// </summary>
        [NonSerialized, XmlIgnore, IgnoreDataMember, Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        private ZentetoFieldAttributeDetail mFieldTargetDetail;

        /// <summary>
        /// Set by the constructor or CheckAndInitialize; IsDesignMode and both full-name methods
        /// walk up through it.
        /// </summary>
        [NonSerialized, XmlIgnore, IgnoreDataMember, Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        private ZentetoFieldToPropertyTypeDescriptor mParent;

        public ZentetoFieldToPropertyTypeDescriptor()
        :this(null,string.Empty)
        {
        }
        /// <summary>
        /// mParent is assigned before the target detail is built, so ReProcess can inherit from the
        /// parent's detail. The detail has no PropertyInfo and so describes this object. Because
        /// GetComponentObject is virtual and is reached from here, an override runs before the
        /// derived constructor body.
        /// </summary>
        public ZentetoFieldToPropertyTypeDescriptor(ZentetoFieldToPropertyTypeDescriptor parent,string module_name)
        {
            mCacheCollection = new List<ZentetoPropertyDescriptor>();
            this.mParent = parent;
            this.mModuleName = module_name;
            mFieldTargetDetail = new ZentetoFieldAttributeDetail(this, null, null, SingletonUtils<UserManager>.Instance().LoginUser);
        }

        /// <summary>
        /// Consulted only at the root of a parent chain.
        /// </summary>
        [NonSerialized, XmlIgnore, IgnoreDataMember, Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        private bool mIsDesignMode = true;
        [NonSerialized, XmlIgnore, IgnoreDataMember, Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        private string mModuleName = string.Empty;

        [NonSerialized, XmlIgnore, IgnoreDataMember, Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        private string mLastUserId = string.Empty;


        /// <summary>
        /// 名子屬性轉換成屬性列隊
        /// </summary>
        [NonSerialized, XmlIgnore, IgnoreDataMember, Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        private List<ZentetoPropertyDescriptor> mCacheCollection = new List<ZentetoPropertyDescriptor>();

        #region 狀態函數        
        /// <summary>
        /// 設置設計模式狀態
        /// </summary>
        /// <param name="value"></param>
        public virtual void SetDesignMode(bool value)
        {
            mIsDesignMode = value;
        }
        /// <summary>
        /// 判斷是否設計模式
        /// </summary>
        /// <returns></returns>
        public virtual bool IsDesignMode()
        {
            // The root decides; SetDesignMode on a descriptor that has a parent has no effect on
            // what this returns.
            if(mParent != null)
            {
                return mParent.IsDesignMode();
            }
            return mIsDesignMode; 
        }
        /// <summary>
        /// 檢查有沒有修改的權利
        /// 在非設計模式下
        /// </summary>
        /// <param name="propertyName"></param>
        protected virtual void CheckThrowAccessException([CallerMemberName]string propertyName = "")
        {
            // CallerMemberName fills in the calling member's name for the message; outside design
            // mode every call throws.
            if (!IsDesignMode())
            {
                throw new System.MemberAccessException("you can't allow to modify the member:" + propertyName + "'s value");
            }
        }
        #endregion

        #region 屬性info
        /// <summary>
        /// 檢查，并初始化屬性特征信息
        /// </summary>
        /// <param name="obj_parent">屬性的父成員</param>
        public virtual void CheckAndInitialize(object obj_parent)
        {
            // A descriptor argument becomes the parent, a string becomes the module name, and any
            // other value, or null, changes nothing.
            if (obj_parent != null)
            {
                if (obj_parent is ZentetoFieldToPropertyTypeDescriptor)
                {
                    mParent = obj_parent as ZentetoFieldToPropertyTypeDescriptor;
                }
                else if (obj_parent is string)
                {
                    this.mModuleName = obj_parent.ToString();
                }
            }
        }

        internal ZentetoFieldAttributeDetail GetFieldTargetDetail()
        {
            return mFieldTargetDetail;
        }

        public ZentetoFieldToPropertyTypeDescriptor GetParentPropertyTypeDescriptor()
        {
            return mParent;
        }
        /// <summary>
        /// 得到對應的實例
        /// </summary>
        /// <returns></returns>
        public virtual object GetComponentObject()
        {
            // Subclasses can override this to describe another object; GetProperties, the full
            // names and each detail's component all use it.
            return this;
        }
        /// <summary>
        /// 拷貝相關信息
        /// </summary>
        /// <param name="other"></param>
        protected virtual void CopyFrom(ZentetoFieldToPropertyTypeDescriptor other)
        {
            // Clearing the cache makes the next GetProperties rebuild the descriptors; a null
            // source changes nothing.
            if (other != null)
            {
                this.mModuleName = other.mModuleName;
                if (mCacheCollection != null)
                {
                    mCacheCollection.Clear();
                }
            }
        }
        /// <summary>
        ///设置分辨符并初始化
        /// </summary>
        /// <param name="parent"></param>
        /// <returns></returns>
        public virtual ZentetoFieldToPropertyTypeDescriptor SetParentPropertyTypeDescriptor(ITypeDescriptorContext parent)
        {
            // Reruns ReProcess on this object's own detail with the context's detail as parent, so
            // flags follow the property that holds this object. mParent is not changed, and a
            // context whose descriptor is not a ZentetoPropertyDescriptor leaves everything as is.
            if (parent != null)
            {
                if (parent.PropertyDescriptor is ZentetoPropertyDescriptor)
                {
                    this.mFieldTargetDetail.ReProcess(null,null,(parent.PropertyDescriptor as ZentetoPropertyDescriptor).GetFieldTargetDetail());
                }
            }

            return this;
        }


        /// <summary>
        /// 取得屬性的全名
        /// </summary>
        /// <returns></returns>
        public virtual string ToPropertyFullName()
        {
            // Example: a root with module name "Plant" holding this object in property "Motor"
            // gives "Plant.Motor". Without a module name the root part is the component's full
            // type name.
            if (this.mParent != null)
            {
                return this.mParent.ToPropertyFullName() + "." + mFieldTargetDetail.Name;
            }
            if (!string.IsNullOrEmpty(this.mModuleName))
            {
                return this.mModuleName;
            }
            return GetComponentObject().GetType().FullName;
        }
        
        /// <summary>
        /// 取得該屬性的顯示名
        /// </summary>
        public virtual string ToPropertyFullDisplayName()
        {
            if (this.mParent != null)
            {
                return this.mParent.ToPropertyFullDisplayName() + "." + mFieldTargetDetail.DisplayName;
            }
            if (!string.IsNullOrEmpty(this.mModuleName))
            {
                return this.mModuleName;
            }
            return GetComponentObject().GetType().FullName;
        }


        #endregion

        #region 屬性管理部分

        /// <summary>
        /// 判断是否滿足属性描述器
        /// </summary>
        /// <param name="pi"></param>
        /// <param name="attributes"></param>
        /// <returns></returns>
        protected virtual ZentetoPropertyDescriptor GeneratePropertyDescriptor(System.Reflection.PropertyInfo pi,System.Attribute[] attributes,IUserPermission user_permission)
        {
            // A detail is built for each property, and hidden ones stop here before any descriptor
            // is made.
            var attr = new ZentetoFieldAttributeDetail(this, pi, attributes, user_permission);
            if (attr.Visible == false)
            {
                return null;
            }
            // A nested descriptor held in the property takes this detail as its own, so its full
            // names and flags come from the property that holds it.
            if (attr.Value is ZentetoFieldToPropertyTypeDescriptor)
            {
                var subCollection = attr.Value as ZentetoFieldToPropertyTypeDescriptor;
                if (subCollection != null)
                {
                    //子屬性也拿整個屬性具體信息
                    subCollection.mFieldTargetDetail = attr;
                }
            }
            return GeneratePropertyDescriptor(attr, attributes);        
        }

        protected virtual ZentetoPropertyDescriptor GeneratePropertyDescriptor(ZentetoFieldAttributeDetail attr, Attribute[] attributes)
        {
            if(attr == null)
            {
                return null;
            }
            return attr.GeneratePropertyDescriptor(attributes);
        }


        /// <summary>
        /// 重置property信息
        /// </summary>
        public virtual void ResetPropertyCollection()
        {
            // Takes the same lock as GetProperties, so a reset cannot interleave with the cache
            // check or the final store.
            Monitor.Enter(this);
            try
            {
                if(mCacheCollection == null)
                {
                    mCacheCollection = new List<ZentetoPropertyDescriptor>();
                }
                else
                {
                    mCacheCollection.Clear();
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
        public virtual PropertyDescriptorCollection GetProperties(System.Attribute[] attributes)
        {
            var login_user = SingletonUtils<UserManager>.Instance().LoginUser;
            Monitor.Enter(this);
            try
            {
                if (mCacheCollection == null)
                {
                    mCacheCollection = new List<ZentetoPropertyDescriptor>();
                }
                else
                {
                    // The cache counts as valid when its first descriptor's LoginUserID matches
                    // the current user ID, ignoring case. The attributes argument plays no part in
                    // this check.
                    if (this.mCacheCollection.Count > 0
                        && string.Compare(this.mCacheCollection[0].LoginUserID, login_user.ID, true) == 0
                        )
                    {
                        return new PropertyDescriptorCollection(this.mCacheCollection.ToArray());
                    }
                    mCacheCollection.Clear();
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
            var descriptors = new List<ZentetoPropertyDescriptor>();

            // The list is built outside the lock, so two threads can build at once; whichever
            // stores last leaves its list in the cache.
            foreach (PropertyInfo pi in GetComponentObject().GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                ZentetoPropertyDescriptor propd = GeneratePropertyDescriptor(pi, attributes, login_user);
                if (propd != null)
                {
                    descriptors.Add(propd);
                }
            }

            // Ordering comes from the default comparer of ZentetoPropertyDescriptor.
            descriptors.Sort();
            Monitor.Enter(this);
            try
            {
                mCacheCollection.Clear();
                mCacheCollection.AddRange(descriptors);
            }
            finally
            {
                Monitor.Exit(this);
            }
            return new PropertyDescriptorCollection(descriptors.ToArray());          
        }

        public virtual PropertyDescriptorCollection GetProperties()
        {
            return GetProperties(null);
        }
        #endregion 

        #region Base Interface
        public AttributeCollection  GetAttributes()
        {
            // Passing true for noCustomTypeDesc makes TypeDescriptor use default reflection here
            // instead of calling back into this ICustomTypeDescriptor; the same holds for the
            // members below.
            return TypeDescriptor.GetAttributes(this,true);
        } 
        public string GetClassName()
        {
            return TypeDescriptor.GetClassName(this,true);
        }
        public string GetComponentName()
        {
            return TypeDescriptor.GetComponentName(this,true);
        }
        public TypeConverter GetConverter()
        {
           return TypeDescriptor.GetConverter(this,true);
        }
        public EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this,true);
        }
        public PropertyDescriptor GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty(this,true);
        }        
        public object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this,editorBaseType,true);
        }
        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes,true);
        }
        public EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents(this,true);
        }
        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            // Returns the descriptor itself, even when GetComponentObject is overridden to point
            // at another object.
            return this;
        }
        #endregion
    }
}
