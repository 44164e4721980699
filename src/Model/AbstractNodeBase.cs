/*
 * Defines an abstract serializable node holding a name, an enabled flag, a remark and an
 * unserialized tag, and raises change notifications when these values change. Each property setter
 * compares the old and new values and calls NotifyPropertyChanged only on a real change.
 * NotifyPropertyChanged packs the caller's member name and both values into a
 * ZentetoPropertyValueChangedEventArgs. NotifyPropertyValueChangedEventHandler invokes local
 * subscribers and then forwards the same sender and args to the parent descriptor when that parent
 * implements IZentetoNotifyPropertyValueChanged, so a change bubbles up a chain of nodes. CopyFrom
 * writes fields directly and raises no notifications.
 */
namespace Zenteto.CommonModelLibrary.Model
{
    using Zenteto.CommonModelLibrary.Attr;
    using Zenteto.CommonModelLibrary.Base;
    using Zenteto.CommonModelLibrary.Communication;
    using System;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Runtime.Serialization;
    using System.Text;
    using System.Xml.Serialization;

    using Zenteto.CommonModelLibrary.Components;
    using Newtonsoft.Json;
    using Zenteto.CommonModelLibrary.Model.Args;
    using DescriptionAttribute = System.ComponentModel.DescriptionAttribute;
    using JsonIgnoreAttribute = Newtonsoft.Json.JsonIgnoreAttribute;
    using XmlIgnoreAttribute = System.Xml.Serialization.XmlIgnoreAttribute;

    /// <summary>
    /// 数据节点基类
    /// </summary>
    [JsonObject(MemberSerialization.OptOut)]
    [Serializable]
    [ComVisible(true)]
    [DataContract]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public abstract class AbstractNodeBase : ZentetoFieldToPropertyTypeDescriptor, INotifyPropertyChanged, INodeCloneAble, IAbstractNodeBase
    {
        /// <summary>
        /// Backing delegate for PropertyChanged; the field-targeted attributes keep subscribers out
        /// of binary, XML and data-contract serialization, so a deserialized node starts with no
        /// handlers.
        /// </summary>
        [field: NonSerialized]
        [field: XmlIgnore]
        [field: IgnoreDataMember]
        private PropertyChangedEventHandler _propertyChanged;

        // 节点名称
        private string mName = string.Empty;
        // 是否启用
        private bool mEnable = true;
        // 备注
        private string mRemark = string.Empty;

        /// <summary>
        /// 默认构造函数
        /// </summary>
        public AbstractNodeBase() : this(string.Empty)
        {
        }

        /// <summary>
        /// 带名称参数的构造
        /// </summary>
        /// <param name="name"></param>
        public AbstractNodeBase(string name)
        {
            // Fields are assigned directly rather than through the setters, so construction raises
            // no change notification; the name is stored as given, with no null check.
            mName = name;
            mEnable = true;
            mRemark = string.Empty;
            this.Tag = null;
        }

        /// <summary>
        /// 带对象实例化的构造函数
        /// </summary>
        /// <param name="other"></param>
        public AbstractNodeBase(AbstractNodeBase other) : this()
        {
            // Runs after the default constructor has reset every field; because CopyFrom is
            // virtual, a derived override executes here before the derived constructor body has
            // run.
            CopyFrom(other, true);
        }

        /// <summary>
        /// 克隆一个新的对象实例
        /// </summary>
        /// <returns></returns>
        public abstract INodeCloneAble Clone();

        /// <summary>
        /// 节点名称
        /// </summary>
        [Category("Appearance")]
        [DisplayName("StringResources.Language.NodeName")]
        [Attr.OrderIndex(10)]
        [DataMember]
        [XmlAttribute]
        [Required]
        public virtual string Name
        {
            get
            {
                return mName;
            }
            set
            {
                // The comparison is ordinal and case sensitive, so renaming "Pump" to "pump"
                // notifies, while assigning the same value does nothing and raises no event.
                if (mName != value)
                {
                    string old = mName;
                    mName = value;

                    // CallerMemberName inside the setter supplies "Name" as the property name.
                    this.NotifyPropertyChanged(old, value);
                }
            }
        }

        /// <summary>
        /// 节点是否启用
        /// true:表示启用，false：表示禁用
        /// </summary>
        [Category("Appearance")]
        [DisplayName("StringResources.Language.Enable")]
        [Description("true:表示启用，false：表示禁用")]
        [Zenteto.CommonModelLibrary.Attr.OrderIndex(20)]
        [DataMember]
        [XmlAttribute]
        public virtual bool Enable
        {
            get
            {
                return mEnable;
            }
            set
            {
                // Only an actual flip of the flag reaches the notification.
                if (mEnable != value)
                {
                    bool old = mEnable;
                    mEnable = value;
                    this.NotifyPropertyChanged(old, value);
                }
            }
        }

        /// <summary>
        /// 记录备注
        /// </summary>
        [Category("Appearance")]
        [DisplayName("StringResources.Language.NodeRemark")]
        [Attr.OrderIndex(30)]
        [DataMember]
        [XmlAttribute]
        public virtual string Remark
        {
            get
            {
                return mRemark;
            }
            set
            {
                // Same change-only rule as Name: equal remarks raise nothing.
                if (mRemark != value)
                {
                    string old = mRemark;
                    mRemark = value;
                    this.NotifyPropertyChanged(old, value);
                }
            }
        }

        /// <summary>
        /// 节点中用于存放标签对象,该对象不会被序列化
        /// </summary>
        [Category("Appearance")]
        [Browsable(false)]
        [IgnoreDataMember]
        [XmlIgnore]
        [JsonIgnore]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Zenteto.CommonModelLibrary.Attr.OrderIndex(40)]
        public virtual Object Tag { get; set; }

        /// <summary>
        /// 比较对象是否相等
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // A null argument is never equal.
            if (obj == null)
                return false;

            // A node with a null or empty Name falls back to reference identity, so two unnamed
            // nodes are equal only if they are the same instance.
            if (!string.IsNullOrEmpty(Name))
            {
                if (obj is AbstractNodeBase)
                {
                    // Case-insensitive compare, so a node named "Valve1" equals a node named
                    // "VALVE1" and, below, the string "valve1".
                    if (string.Compare(Name, (obj as AbstractNodeBase).Name, true) == 0)
                        return true;
                }
                else if (obj is string)
                {
                    if (string.Compare(Name, obj.ToString(), true) == 0)
                        return true;
                }
            }
            // Reached when names differ or the argument is neither a node nor a string.
            return ReferenceEquals(obj, this);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// 字符串表示对象
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // Yields TypeName[name,enable,remark,]; for example, a node of type Foo named "A",
            // enabled, with an empty remark gives "Foo[A,True,,]".
            sb.Append(GetType().Name).Append("[")
                .Append(Name).Append(",")
                .Append(Enable).Append(",")
                .Append(Remark).Append(",")
                .Append("]");
            return sb.ToString();
        }

        /// <summary>
        /// 检查并初始化对象
        /// </summary>
        /// <param name="obj_parent"></param>
        public override void CheckAndInitialize(object obj_parent)
        {
            // Adds nothing of its own; all checking is done by the base class.
            base.CheckAndInitialize(obj_parent);
        }

        /// <summary>
        /// 复制对象属性
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="deepclone"></param>
        public virtual void CopyFrom(INodeCloneAble obj, bool deepclone)
        {
            if (obj == null)
                return;

            // Any input that is not an AbstractNodeBase is ignored entirely, including the
            // base-class state.
            if (obj is AbstractNodeBase)
            {
                AbstractNodeBase other = obj as AbstractNodeBase;
                // Fields are copied directly, so the target raises no PropertyChanged. Tag is
                // shared by reference rather than cloned. The deepclone flag is not read here.
                this.mName = other.mName;
                this.Tag = other.Tag;
                this.mEnable = other.mEnable;
                this.mRemark = other.mRemark;

                // Base-class state is copied after this class's own fields.
                base.CopyFrom(other);
            }
        }

        /// <summary>
        /// 是否包含接口过期属性
        /// </summary>
        /// <returns></returns>
        public virtual bool IsContainObsoleteAttribute()
        {
            // Inherit is true, so an Obsolete attribute on any ancestor class also counts.
            var atts = GetType().GetCustomAttributes(typeof(ObsoleteAttribute), true);
            if (atts != null && atts.Length > 0)
                return true;
            return false;
        }

        /// <summary>
        /// 复制一个新的对象
        /// </summary>
        /// <returns></returns>
        public virtual string ChangeCopyObjectName()
        {
            string old = this.Name;
            // Goes through the Name setter, so subscribers and parents are notified. For example,
            // "Motor" becomes "Motor_Copy" and "Motor" is returned.
            this.Name = this.Name + "_Copy";
            return old;
        }

        public event PropertyChangedEventHandler PropertyChanged
        {
            // Explicit accessors route subscribers into the non-serialized field, keeping them out
            // of serialized data.
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }
        protected virtual void NotifyPropertyChanged(object oldvalue, object newvalue, [CallerMemberName] string propertyName = "")
        {
            // The args carry both values, so listeners that downcast can see what the property
            // changed from as well as to.
            this.NotifyPropertyValueChangedEventHandler(this, new ZentetoPropertyValueChangedEventArgs(propertyName, oldvalue, newvalue));
        }
        public virtual void NotifyPropertyValueChangedEventHandler(object sender, PropertyChangedEventArgs e)
        {
            // The null-conditional call tolerates having no subscribers; local handlers run before
            // the parent is told.
            this._propertyChanged?.Invoke(sender, e);

            // If the parent is missing or does not implement the interface, propagation stops
            // here. Otherwise the original sender is passed up, so ancestors learn which node
            // changed.
            var parent = this.GetParentPropertyTypeDescriptor() as IZentetoNotifyPropertyValueChanged;
            if (parent != null)
            {
                parent.NotifyPropertyValueChangedEventHandler(sender, e);
            }
        }
    }
}
