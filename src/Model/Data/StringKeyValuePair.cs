/*
 * Defines a string key/value pair whose setters raise change notifications that propagate to a
 * parent descriptor. A setter stores a value only if it differs from the current one under
 * case-insensitive comparison. It then calls NotifyPropertyChanged, which raises PropertyChanged
 * and passes the event on to the parent when the parent implements
 * IZentetoNotifyPropertyValueChanged. Constructors and Clone write the fields directly, so they
 * raise no events.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Zenteto.CommonModelLibrary.Attr;
using System.ComponentModel;
using Zenteto.CommonModelLibrary.Communication;
using Zenteto.CommonModelLibrary.Base;
using Zenteto.CommonModelLibrary.Components;
using System.Runtime.CompilerServices;
using Zenteto.CommonModelLibrary.Model.Args;
using System.Runtime.InteropServices;
using DescriptionAttribute = System.ComponentModel.DescriptionAttribute;
using XmlIgnoreAttribute = System.Xml.Serialization.XmlIgnoreAttribute;

namespace Zenteto.CommonModelLibrary.Model.Data
{
    /// <summary>
    /// string  string  键值对(支持默认property-type-descriptor展开)
    /// </summary>
    [Serializable()]
    [Description("string,string键值对")]
    [ComVisible(true)]
    [DataContract()]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class StringKeyValuePair : ZentetoFieldToPropertyTypeDescriptor, ICheckAndInitialize, IZentetoNotifyPropertyValueChanged, INotifyPropertyChanged
    {
        #region 对字段进行装饰
        [NonSerialized]
        [XmlIgnore]
        [IgnoreDataMember]
        private PropertyChangedEventHandler _propertyChanged = null;
        #endregion

        #region 字段相关
        /// <summary>
        /// Key
        /// </summary>
        [DataMember()]
        [XmlAttribute()]
        [OrderIndex(10)]
        public string Key
        {
            get
            {
                return mKey;
            }
            set
            {
                // string.Compare with ignoreCase true uses the current culture. Changing "abc" to
                // "ABC" compares as equal, so the field keeps "abc" and nothing is raised. A null
                // compares less than any string, so setting null over "" does store and notify.
                if (string.Compare(mKey, value, true) != 0)
                {
                    string oldvalue = mKey;
                    mKey = value;
                    NotifyPropertyChanged(oldvalue, value);
                }
            }
        }
        /// <summary>
        /// Value
        /// </summary>
        [DataMember()]
        [XmlAttribute()]
        [OrderIndex(11)]
        public string Value
        {
            get
            {
                return mValue;
            }
            set
            {
                // Same case-insensitive rule as Key: a value that differs only in letter case is
                // discarded.
                if (string.Compare(mValue, value, true) != 0)
                {
                    string oldvalue = mValue;
                    mValue = value;
                    NotifyPropertyChanged(oldvalue, value);
                }
            }
        }
        /// <summary>
        /// These initializers run first, but both constructors go through the two-argument one,
        /// which overwrites them. A null passed in is therefore stored.
        /// </summary>
        private string mKey = string.Empty;
        private string mValue = string.Empty;
        #endregion
        public StringKeyValuePair() : this(string.Empty, string.Empty)
        {

        }
        #region 构造函数
        public StringKeyValuePair(string _key, string _value)
        {
            this.mKey = _key;
            this.mValue = _value;
        }

        #endregion

        #region 重载
        /// <summary>
        /// Key "port" and Value null give "port : " because string.Format prints null as empty
        /// text.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} : {1}", Key, Value);
        }
        #endregion

        #region 克隆
        /// <summary>
        /// Uses the constructor rather than the setters, so the clone raises no notifications and
        /// starts with no subscribers.
        /// </summary>
        public virtual StringKeyValuePair Clone()
        {
            return new StringKeyValuePair(this.Key, this.Value);
        }
        #endregion
        #region 继承属性变化
        public override void CheckAndInitialize(object obj_parent)
        {
            //先执行父类的初始化属性
            base.CheckAndInitialize(obj_parent);
        }
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                this._propertyChanged += value;
            }
            remove
            {
                this._propertyChanged -= value;
            }
        }
        protected virtual void NotifyPropertyChanged(object oldvalue, object newvalue, [CallerMemberName] string propertyName = "")
        {
            ZentetoPropertyValueChangedEventArgs eventargs = new ZentetoPropertyValueChangedEventArgs(propertyName, oldvalue, newvalue);
            NotifyPropertyValueChangedEventHandler(this, eventargs);
        }
        public virtual void NotifyPropertyValueChangedEventHandler(object sender, PropertyChangedEventArgs e)
        {
            _propertyChanged?.Invoke(sender, e);
            // The parent is looked up twice, and the original sender is forwarded unchanged.
            if (GetParentPropertyTypeDescriptor() is IZentetoNotifyPropertyValueChanged)
            {
                (GetParentPropertyTypeDescriptor() as IZentetoNotifyPropertyValueChanged).NotifyPropertyValueChangedEventHandler(sender, e);
            }
        }
        #endregion
    }
}
