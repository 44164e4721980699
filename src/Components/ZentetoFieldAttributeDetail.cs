/*
 * Builds the display and editing metadata for one property of a component, or for the component
 * itself when no PropertyInfo is given, and turns it into a ZentetoPropertyDescriptor. The
 * constructors call ReProcess, which works in order. It first inherits read-only and visible state
 * from a parent detail. It then reads the property's current value and accessor visibility. Last,
 * it applies the caller's attributes and then the property's own attributes through doProcessAttr.
 * Display strings can be resource keys, resolved through a ResourceManager cache shared by all
 * instances. The Value setter validates, keeps any error as the description and writes accepted
 * values back to the component.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Text;
using System.ComponentModel;
using System.Reflection;
using System.Xml.Serialization;
using System.Security.Permissions;
using Zenteto.CommonModelLibrary;
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Communication.Content;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Resources;
using Zenteto.CommonModelLibrary.Users;
using Zenteto.CommonModelLibrary.Utils;
using DescriptionAttribute = System.ComponentModel.DescriptionAttribute;
using XmlIgnoreAttribute = System.Xml.Serialization.XmlIgnoreAttribute;

namespace Zenteto.CommonModelLibrary.Components
{
    /// <summary>
    /// 字段/属性標簽的基礎信息
    /// </summary>
    [Serializable]
    public class ZentetoFieldAttributeDetail : IComparable<ZentetoFieldAttributeDetail>
    {
        #region Member
        /// <summary>
        /// When this is null the detail stands for the component object itself, and Name,
        /// PropertyType and ReProcess use the component's runtime type instead.
        /// </summary>
        [NonSerialized, XmlIgnore, IgnoreDataMember]
        private PropertyInfo PropInfo;

        [NonSerialized, XmlIgnore, IgnoreDataMember]
        private string _categoryAttr = string.Empty;

        [NonSerialized, XmlIgnore, IgnoreDataMember]
        private string _displayNameAttr = string.Empty;

        [NonSerialized, XmlIgnore, IgnoreDataMember]
        private string _descriptionAttr = string.Empty;

        [NonSerialized, XmlIgnore, IgnoreDataMember]
        private string _descriptionWarning = string.Empty;

        /// <summary>
        /// Snapshot taken when ReProcess runs; afterwards only the Value setter changes it, and
        /// only for values that pass validation.
        /// </summary>
        [NonSerialized, XmlIgnore, IgnoreDataMember]
        private object _myValue = null;

        /// <summary>
        /// Owning descriptor, used as the source of the component, the parent chain and the
        /// design-mode flag; GetComponent, GetParent and the full-name methods dereference it
        /// without a null check.
        /// </summary>
        [NonSerialized, XmlIgnore, IgnoreDataMember]
        private ZentetoFieldToPropertyTypeDescriptor mPropertyContext;

        [NonSerialized, XmlIgnore, IgnoreDataMember]
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        private string mAliasName = string.Empty;

        internal IUserPermission GetLoginUser()
        {
            return mLoginUser;
        }
        /// <summary>
        /// The base descriptor's GetComponentObject returns the descriptor itself, so this is the
        /// owner unless a subclass overrides it.
        /// </summary>
        internal object GetComponent()
        {
            return mPropertyContext.GetComponentObject();
        }

        /// <summary>
        /// Holds the last BaseValidateAttribute met while attributes are processed; while it is
        /// null, Value and Validate accept every value.
        /// </summary>
        [NonSerialized, XmlIgnore, IgnoreDataMember]
        private Zenteto.CommonModelLibrary.Attr.BaseValidateAttribute mValidateFunc = null;

        [NonSerialized, XmlIgnore, IgnoreDataMember]
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        private string mRemark = string.Empty;

        /// <summary>
        /// 擁有的特征屬性
        /// </summary>
        [NonSerialized, XmlIgnore]
        public List<System.Attribute> CustomAttributes = null;

        public PropertyInfo GetPropertyInfo()
        {
            return PropInfo;
        }

        /// <summary>
        /// True for value types and for string, false for other classes and whenever PropInfo is
        /// null; for example int and string give true, List&lt;int&gt; gives false.
        /// </summary>
        public bool IsValueType()
        {
            if (PropInfo != null)
            {
                if (PropInfo.PropertyType.IsValueType)
                {
                    return true;
                }
                else
                {
                    if (PropInfo.PropertyType.IsClass
                        && PropInfo.PropertyType.Equals(typeof(string))
                        )
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Goes one level up through the owning descriptor's parent and returns that parent's own
        /// target detail, or null at the root.
        /// </summary>
        internal ZentetoFieldAttributeDetail GetParent()
        {
            ZentetoFieldToPropertyTypeDescriptor parent = mPropertyContext.GetParentPropertyTypeDescriptor();
            if (parent != null)
            {
                return parent.GetFieldTargetDetail();
            }
            return null;
        }
        #endregion


        #region Public Properties
        /// <summary>
        /// ReProcess checks this on a parent detail, so a parent with no PropInfo never passes its
        /// flags to children.
        /// </summary>
        public virtual bool IsSerializable
        {
            get
            {
                return (PropInfo != null) && (PropInfo.PropertyType.IsSerializable);
            }            
        }
        public virtual Type PropertyType
        {
            get
            {
                if(PropInfo != null)
                {
                    return PropInfo.PropertyType;
                }
                else
                {
                    // With no PropInfo, the component's runtime type is used, which doProcessAttr
                    // then needs for its DefaultSize fallback.
                    return GetComponent().GetType();
                }
            }
        }
        public virtual bool IsDesignMode()
        {
            // Design mode is decided by the owning descriptor chain; with no owner this reports
            // false.
            return mPropertyContext != null && mPropertyContext.IsDesignMode();
        }
        /// <summary>
        ///TargetDetail和Detail同步
        /// </summary>
        /// <param name="other"></param>
        internal void CopyFrom(ZentetoFieldAttributeDetail other)
        {
            // A null source leaves this instance unchanged.
            if (other == null)
            {
                return;
            }
            this.mOrderIndex = other.mOrderIndex;
            this.Visible = other.Visible;
            this.PropInfo = other.PropInfo;
            this.DesignOnly = other.DesignOnly;
            this.Ignore = other.Ignore;
            this.mAliasName = other.mAliasName;
            this.mRemark = other.mRemark;
            this.DefaultSize = other.DefaultSize;
            this.BitOffset = other.BitOffset;
            this.ReadOnly = other.ReadOnly;
            this.ReadOnlyWithChild = other.ReadOnlyWithChild;
            this._categoryAttr = other._categoryAttr;
            this._displayNameAttr = other._displayNameAttr;
            this._descriptionAttr = other._descriptionAttr;
            this._myValue = other._myValue;
            this.mPropertyContext = other.mPropertyContext;
            // The attribute list is copied into a new list so later Add calls on either detail do
            // not touch the other; other.CustomAttributes must be non-null or the List constructor
            // throws. Every other field, including the validator, context and value, is copied by
            // reference.
            this.CustomAttributes = new List<System.Attribute>(other.CustomAttributes);
            this.mValidateFunc = other.mValidateFunc;
            this._descriptionWarning = other._descriptionWarning;
            this.mLoginUser = other.mLoginUser;
        }

        /// <summary>
        /// Both constructors overwrite this placeholder; doProcessAttr uses it to test
        /// PermissionAttribute roles.
        /// </summary>
        [NonSerialized, XmlIgnore, IgnoreDataMember]
        private IUserPermission mLoginUser = new UserInfo();

        public virtual bool ReadOnly
        {
            get;
            internal set;
        } = false;
        /// <summary>
        /// Decides whether a read-only state passes down to child details in ReProcess; it defaults
        /// to true, so a read-only parent makes its children read-only unless an attribute clears
        /// this.
        /// </summary>
        public virtual bool ReadOnlyWithChild
        {
            get;
            internal set;
        } = true;
        public virtual bool Visible
        {
            get;
            internal set;
        } = true;
        public virtual bool DesignOnly
        {
            get;
            private set;
        } = false;
        /// <summary>
        /// Set only by an IgnoreAttribute in doProcessAttr or by CopyFrom, and always together with
        /// Visible = false.
        /// </summary>
        public virtual bool Ignore
        {
            get;
            private set;
        } = false;
        public virtual int DefaultSize
        {
            get;
            set;
        } = 0;
        /// <summary>
        /// An empty or null alias falls back to Name, so this never returns empty while Name has a
        /// value.
        /// </summary>
        public virtual string AliasName
        {
            get
            {
                if (string.IsNullOrEmpty(mAliasName))
                {
                    return Name;
                }
                return mAliasName;
            }
            set
            {
                mAliasName = value;
            }
        }

        /// <summary>
        /// Falls back to Description, which may be a pending validation error rather than the
        /// attribute text.
        /// </summary>
        public virtual string Remark
        {
            get
            {
                if (string.IsNullOrEmpty(mRemark))
                {
                    return Description;
                }
                return mRemark;
            }
            set
            {
                mRemark = value;
            }
        }
        public virtual int BitOffset
        {
            get;
            set;
        } = 0;

        [NonSerialized, XmlIgnore]
        int mOrderIndex = 0;
        /// <summary>
        /// Sort key used by CompareTo; doProcessAttr sets it from an OrderIndexAttribute.
        /// </summary>
        public virtual int OrderIndex
        {
            get
            {
                return mOrderIndex;
            }
            set
            {
                mOrderIndex = value;
            }
        }
        public virtual string Category
        {
            get
            {

                return _categoryAttr;
            }
        }
        public virtual string DisplayName
        {
            get
            {
                return _displayNameAttr;
            }
            set
            {
                _displayNameAttr = value;
            }
        }
        public virtual string Name
        {
            get
            {
                if (PropInfo != null)
                {
                    return PropInfo.Name;
                }
                else
                {
                    return GetComponent().GetType().Name;
                }
            }
        }
        /// <summary>
        /// 說明欄
        /// </summary>
        public virtual string Description
        {
            // A validation error from the Value setter takes precedence over the
            // DescriptionAttribute text until a later valid assignment clears it.
            get
            {
                if (!string.IsNullOrEmpty(this._descriptionWarning))
                {
                    return this._descriptionWarning;
                }
                return _descriptionAttr;
            }
        }

        public virtual object Value
        {
            get
            {
                return _myValue;
            }
            // A value the validator rejects leaves both the cached value and the component
            // untouched; only the error text is stored. An accepted value clears the warning, is
            // cached, and is written to the component by reflection when both a component and a
            // PropInfo exist.
            set
            {
                if(mValidateFunc != null)
                {
                    if(!mValidateFunc.Validate(value))
                    {
                        _descriptionWarning = mValidateFunc.error;
                        return;
                    }
                }
                _descriptionWarning = "";
                _myValue = value;
                if (GetComponent() != null && PropInfo != null)
                {
                    PropInfo.SetValue(GetComponent(), value, null);
                }
            }
        }
        #endregion

        #region Method Func

        /// <summary>
        /// Runs the same check as the Value setter without side effects; error is assigned only on
        /// failure, so on success the caller's string keeps its prior content.
        /// </summary>
        public virtual bool Validate(object value,ref string error)
        {
            if(mValidateFunc != null)
            {
                if(!mValidateFunc.Validate(value))
                {
                    error = mValidateFunc.error; 
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 取得其全名
        /// </summary>
        /// <returns></returns>
        public virtual string ToPropertyFullName()
        {
            // Appends this detail's Name to the owner's full name; for example, an owner with
            // module name "M" and property "Speed" gives "M.Speed".
            return mPropertyContext.ToPropertyFullName() + "." + Name;
        }

        public virtual string ToPropertyFullDisplayName()
        {
            return mPropertyContext.ToPropertyFullDisplayName() + "." + DisplayName;
        }
        /// <summary>
        /// Gives ascending order by order index; for example, indexes 1 and 3 give -2, so the first
        /// sorts ahead.
        /// </summary>
        public virtual int CompareTo(ZentetoFieldAttributeDetail other)
        {
            return this.mOrderIndex - other.mOrderIndex;
        }
        #endregion

        #region Init
        /// <summary>
        /// Sets the baseline flags and takes the login user from the UserManager singleton; obj is
        /// only stored here, not checked.
        /// </summary>
        public ZentetoFieldAttributeDetail(ZentetoFieldToPropertyTypeDescriptor obj)
        {
            OrderIndex = 0;
            Visible = true;
            ReadOnly = false;
            ReadOnlyWithChild = true;
            _categoryAttr = string.Empty;
            _displayNameAttr = string.Empty;
            _descriptionAttr = string.Empty;
            _myValue = null;
            mPropertyContext = obj;
            CustomAttributes = new List<System.Attribute>();
            mLoginUser = SingletonUtils<UserManager>.Instance().LoginUser;
        }

        /// <summary>
        /// 分析屬性，得到field info
        /// </summary>
        public ZentetoFieldAttributeDetail(ZentetoFieldToPropertyTypeDescriptor obj, PropertyInfo pi, System.Attribute[] parent_attr,IUserPermission user_permission)
            :this(obj)
        {
            // The chained constructor only stores obj, so this check still runs before anything
            // dereferences it.
            if (obj == null)
            {
                throw new ArgumentNullException("target can't be null");
            }
            mLoginUser = user_permission;
            mPropertyContext = obj;
            // Passing the parent descriptor's target detail lets ReProcess inherit that detail's
            // read-only and visible state.
            if (obj.GetParentPropertyTypeDescriptor() != null)
            {
                ReProcess(pi, parent_attr, obj.GetParentPropertyTypeDescriptor().GetFieldTargetDetail());
            }
            else
            {
                ReProcess(pi, parent_attr, null);
            }
        }
        public void ReProcess(PropertyInfo pi, System.Attribute[] parent_attr, ZentetoFieldAttributeDetail parent)
        {
            // PropInfo is replaced first, so a call with a null pi turns the detail into a
            // component-level one.
            PropInfo = pi; 
            if (parent != null )
            {
                // Flags pass down only from a parent whose property type is serializable. For
                // example, a parent with ReadOnly true and ReadOnlyWithChild false yields ReadOnly
                // false here, and Visible is copied as it stands.
                if(parent.IsSerializable == true)
                {
                    if (parent.ReadOnly && parent.ReadOnlyWithChild)
                    {
                        ReadOnly = true;
                    }
                    else
                    {
                        ReadOnly = false;
                    }
                    this.Visible = parent.Visible;
                }
            }
            var CurrentObject = this.GetComponent();
            // Without a component no value, name or attribute can be read, so the detail keeps
            // only the inherited flags.
            if(CurrentObject == null)
            {
                return;
            }
            IUserPermission login_user = this.mLoginUser;
            if (pi == null)
            {
                // For a component-level detail the display name comes from a DisplayNameAttribute
                // declared directly on the type (inherit is false), otherwise from the type name.
                object[] addtionalAttrs = CurrentObject.GetType().GetCustomAttributes(typeof(System.ComponentModel.DisplayNameAttribute), false);
                if (addtionalAttrs == null || addtionalAttrs.Length == 0)
                {
                    _displayNameAttr = CurrentObject.GetType().Name;
                }
                else
                {
                    System.ComponentModel.DisplayNameAttribute displayNameAttr = addtionalAttrs[0] as System.ComponentModel.DisplayNameAttribute;
                    _displayNameAttr = displayNameAttr.DisplayName;
                }
            }

            if (pi != null)
            {
                // Write-only properties get a null value here instead of a getter call.
                _myValue = pi.CanRead ? pi.GetValue(CurrentObject, null) : null;
                _displayNameAttr = pi.Name;
                // Properties that cannot be read, or whose type is not serializable, start hidden;
                // later attributes such as Browsable cannot make them visible again.
                if ((pi.CanRead == false) ||
                    (!pi.PropertyType.IsSerializable))
                {
                    Visible = false;
                }
                // Only value types and strings become read-only for lacking a public setter, and
                // that read-only state is not passed to children.
                if (pi.PropertyType.IsValueType || pi.PropertyType.Equals(typeof(string)))
                {
                    if (pi.CanWrite == false)
                    {
                        ReadOnly = true;
                        ReadOnlyWithChild = false;
                    }
                    else
                    {
                        MethodInfo minfo = pi.GetSetMethod();
                        if (minfo == null)
                        {
                            ReadOnly = true;
                            ReadOnlyWithChild = false;
                        }
                        else
                        {
                            if (!minfo.IsPublic)
                            {
                                ReadOnly = true;
                                ReadOnlyWithChild = false;
                            }
                        }
                    }
                }
            }

            System.Attribute[] source_attributes = parent_attr;

            // The caller's attributes are applied first and the property's own attributes second,
            // with inherited ones included, so property-level attributes win. Only the second pass
            // records attributes in CustomAttributes.
            doProcessAttr(source_attributes, login_user);
            if (pi != null)
            {
                doProcessAttr(pi.GetCustomAttributes(true), login_user, true);
            }
        }

        /// <summary>
        /// Shared by every instance and keyed by resource base name; it is a concurrent dictionary
        /// because lookups may come from several threads.
        /// </summary>
        private static ConcurrentDictionary<string, ResourceManager> gResourceManagerCache = new ConcurrentDictionary<string, ResourceManager>();
        /// <summary>
        /// Each attribute is handled by the first matching branch of the chain below, so the order
        /// of the branches decides which flag an attribute can change. Empty or null input returns
        /// before the DefaultSize fallback runs.
        /// </summary>
        private void doProcessAttr(System.Object[] attributes, IUserPermission user_permission, bool localclz = false)
        {
            if (attributes == null || attributes.Length == 0)
            {
                return;
            }
            Type clztype = GetComponent().GetType();
            ComponentResourceManager resources = new ComponentResourceManager(clztype);
            foreach (System.Attribute attrgot in attributes)
            {
                // Ignore and Invisible attributes hide the property and skip the rest of the
                // chain; when localclz is true they are still recorded.
                if (attrgot is Zenteto.CommonModelLibrary.Attr.IgnoreAttribute || attrgot is Zenteto.CommonModelLibrary.Attr.InvisibleAttribute)
                {
                    this.Visible = false;
                    if(attrgot is Zenteto.CommonModelLibrary.Attr.IgnoreAttribute)
                    {
                        this.Ignore = true;
                    }
                    if (localclz)
                    {
                        CustomAttributes.Add(attrgot);
                    }
                    continue;
                }
                // XmlIgnore and NonSerialized force read-only; ReadOnlyWithChild is left as it
                // was.
                if (attrgot is XmlIgnoreAttribute || attrgot is NonSerializedAttribute)
                {
                    this.ReadOnly = true;
                }
                else if (attrgot is Zenteto.CommonModelLibrary.Attr.BaseValidateAttribute)
                {
                    this.mValidateFunc = attrgot as Zenteto.CommonModelLibrary.Attr.BaseValidateAttribute;
                }
                else
                if (attrgot is System.ComponentModel.ReadOnlyAttribute)
                {
                    // The ComponentModel ReadOnlyAttribute can only add read-only state, never
                    // clear it. ReadOnlyWithChild follows the resulting value.
                    if (!this.ReadOnly)
                    {
                        this.ReadOnly = (attrgot as System.ComponentModel.ReadOnlyAttribute).IsReadOnly;
                        this.ReadOnlyWithChild = ReadOnly;
                    }
                }
                else if (attrgot is BrowsableAttribute)
                {
                    // Browsable can hide a visible property but never shows a hidden one.
                    if (this.Visible)
                    {
                        Visible = (attrgot as BrowsableAttribute).Browsable;
                    }
                }
                else if (attrgot is Zenteto.CommonModelLibrary.Attr.ReadOnlyAttribute)
                {
                    // This library's ReadOnlyAttribute applies unconditionally, so unlike the
                    // ComponentModel one it can clear read-only state and set ReadOnlyWithChild
                    // separately.
                    this.ReadOnly = (attrgot as Zenteto.CommonModelLibrary.Attr.ReadOnlyAttribute).Value;
                    this.ReadOnlyWithChild = (attrgot as Zenteto.CommonModelLibrary.Attr.ReadOnlyAttribute).WithChild;
                }
                else if (this.Visible && attrgot is Zenteto.CommonModelLibrary.Attr.PermissionAttribute)
                {
                    // With no user the role check is skipped and the property stays visible; once
                    // hidden, a PermissionAttribute falls through to the later branches.
                    if (user_permission != null)
                    {
                        if (!user_permission.IsSupportAnyRoles((attrgot as Zenteto.CommonModelLibrary.Attr.PermissionAttribute).Value))
                        {
                            Visible = false;
                        }
                    }
                }
                else
                if (this.Visible && attrgot is DesignerSerializationVisibilityAttribute)
                {
                    DesignerSerializationVisibilityAttribute attr = attrgot as DesignerSerializationVisibilityAttribute;
                    if (attr.Visibility == DesignerSerializationVisibility.Hidden)
                    {
                        Visible = false;
                    }
                }
                else if(attrgot is Zenteto.CommonModelLibrary.Attr.DesignOnlyAttribute)
                {
                    this.DesignOnly = (attrgot as Zenteto.CommonModelLibrary.Attr.DesignOnlyAttribute).Value;
                }
                else 
                if (attrgot is System.ComponentModel.DesignOnlyAttribute)
                {
                    DesignOnly = (attrgot as System.ComponentModel.DesignOnlyAttribute).IsDesignOnly;
                }
                else if (attrgot is DisplayNameAttribute)
                    _displayNameAttr = GetSystemResourceString((attrgot as DisplayNameAttribute).DisplayName);
                else if (attrgot is DescriptionAttribute)
                    _descriptionAttr = GetSystemResourceString((attrgot as DescriptionAttribute).Description);
                else if (attrgot is CategoryAttribute)
                    _categoryAttr = GetSystemResourceString((attrgot as CategoryAttribute).Category);
                else
                if (attrgot is Zenteto.CommonModelLibrary.Attr.OrderIndexAttribute)
                {
                    mOrderIndex = (attrgot as Zenteto.CommonModelLibrary.Attr.OrderIndexAttribute).Value;
                }
                else
                if (attrgot is Zenteto.CommonModelLibrary.Attr.DefaultSizeAttribute)
                {
                    this.DefaultSize = (attrgot as Zenteto.CommonModelLibrary.Attr.DefaultSizeAttribute).Value;
                }
               
                // When localclz is true, every attribute is recorded, including ones no branch
                // recognised, so GeneratePropertyDescriptor can pass them on later.
                if (localclz)
                {
                    CustomAttributes.Add(attrgot);
                }
            }
            // Runs only while no attribute has set a nonzero size. Non-enum value types use their
            // marshalled size (for example int gives 4), and types Marshal cannot size stay 0.
            // Message content types take ContentByteCount from the current value; enums and other
            // classes stay 0.
            if (this.DefaultSize == 0)
            {
                if (PropertyType.IsEnum == false)
                {
                    if (PropertyType.IsValueType)
                    {
                        try
                        {
                            this.DefaultSize = System.Runtime.InteropServices.Marshal.SizeOf(this.PropertyType);
                        }
                        catch (ArgumentException)
                        {
                            this.DefaultSize = 0;
                        }
                    }
                    else if (typeof(AbstractMessageContentBase).IsAssignableFrom(this.PropertyType))
                    {
                        var obj = Value as AbstractMessageContentBase;
                        if (obj != null)
                        {
                            DefaultSize = obj.ContentByteCount;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 從資源文件里取得字符串。特別的，本對象的名字是Resources
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        protected virtual string GetSystemResourceString(string value)
        {
            // Returns the input unchanged unless it has a dot after the first character and
            // matches one of the two key forms below.
            string strret = value;
            if (!string.IsNullOrEmpty(value))
            {
                int _dotIndex = value.LastIndexOf('.');
                if (_dotIndex > 0)
                {
                    try
                    {
                        // Example: "App.Properties.Resources.Title" splits at the last dot into
                        // class "App.Properties.Resources" and id "Title", looked up in the
                        // component type's assembly; a missing id returns whatever GetString
                        // gives.
                        var isResourceKey = value.Contains(".Properties.Resources.");
                        if (isResourceKey)
                        {
                            var id = strret.Substring(_dotIndex + 1);
                            var classname = strret.Substring(0, _dotIndex);
                            ResourceManager rm = null;
                            if (gResourceManagerCache.TryGetValue(classname, out rm) == false)
                            {
                                rm = new ResourceManager(classname, GetComponent().GetType().Assembly);
                                // TryAdd may lose to another thread that added the same key; the
                                // manager created here is still used for this call.
                                gResourceManagerCache.TryAdd(classname, rm);
                            }
                            strret = rm.GetString(id);

                        }
                        else if (value.Contains("StringResources.Language."))
                        {
                            // The text after the last dot is matched case-insensitively against
                            // the public instance property names of the Language object. The first
                            // match's value is used; with no match the input is returned.
                            var key = value.Substring(_dotIndex + 1);
                            var pis = Zenteto.CommonModelLibrary.Language.StringResources.Language.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
                            foreach (var pi in pis)
                            {
                                if (string.Compare(pi.Name, key, true) == 0)
                                {
                                    strret = pi.GetValue(Zenteto.CommonModelLibrary.Language.StringResources.Language, null).ToString();
                                    break;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception is logged as a warning, and the string as it stood is
                        // returned, which is the input unless a lookup had already assigned it.
                        Zenteto.Logging.LoggerFactory.GetLogger("GetSystemResourceString").Warnf("LoadPropertyString {0} exception:{1}", value, ex.ToString());
                    }
                }
            }
            return strret;
        }

        /// <summary>
        /// 判断是否满足属性描述器
        /// </summary>
        /// <param name="attributes"></param>
        /// <returns></returns>
        public virtual ZentetoPropertyDescriptor GeneratePropertyDescriptor(Attribute[] attributes)
        {
            // Hidden properties produce no descriptor at all.
            if (Visible == false)
            {
                return null;
            }
            var customInfo = new List<System.Attribute>();
            if (attributes == null || attributes.Length == 0)
            {
                customInfo = new List<System.Attribute>();
            }
            else
            {
                // The caller's array is copied, so attributes added below never change it.
                customInfo = new List<System.Attribute>(attributes);
            }
            PropDescriptorAttribute _attr = null;
            var _propinfo = this.GetPropertyInfo();
            // Read-only arrays and IList properties produce no descriptor.
            if (this.ReadOnly && _propinfo != null)
            {
                //隻讀情況下，數組和list不顯示
                if (_propinfo.PropertyType.IsArray || typeof(IList).IsAssignableFrom(_propinfo.PropertyType))
                {
                    return null;
                }
            }
            // The last PropDescriptorAttribute found selects the descriptor factory; validators
            // and System.ComponentModel attributes are carried over to the descriptor.
            foreach (var attrgot in this.CustomAttributes)
            {
                if (attrgot is PropDescriptorAttribute)
                {
                    _attr = attrgot as PropDescriptorAttribute;
                }
                if (attrgot is Zenteto.CommonModelLibrary.Attr.BaseValidateAttribute)
                {
                    customInfo.Add(attrgot);
                }
                else if (attrgot.GetType().FullName.StartsWith("System.ComponentModel."))
                {
                    customInfo.Add(attrgot);
                }
            }

            // The read-only state reaches the descriptor as a standard ReadOnlyAttribute appended
            // after the others.
            if (this.ReadOnly)
            {
                customInfo.Add(new System.ComponentModel.ReadOnlyAttribute(true));
            }
            // A factory that returns null or an object that is not a ZentetoPropertyDescriptor
            // falls back to the default descriptor.
            if (_attr != null)
            {
                ZentetoPropertyDescriptor _result = _attr.CreateInstance(this, customInfo.ToArray()) as ZentetoPropertyDescriptor;
                if (_result != null)
                {
                    return _result;
                }
            }
            return new ZentetoPropertyDescriptor(this, customInfo.ToArray());
        }
        #endregion
    }
}
