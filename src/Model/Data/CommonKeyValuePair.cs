/*
 * Defines a generic key/value pair whose setters raise change notifications that also bubble to a
 * parent descriptor. The file also holds a few closed versions with fixed key and value types, and
 * empty collection classes built on CollectionBase. Setting Key or Value stores the new value and
 * calls NotifyPropertyChanged. That call raises PropertyChanged and forwards the same event to the
 * parent when the parent implements IZentetoNotifyPropertyValueChanged. Constructors write the
 * backing fields directly, so building or cloning a pair raises no events.
 */
using System;

using System.ComponentModel;
using System.Runtime.Serialization;

using System.Xml.Serialization;
using System.Runtime.InteropServices;
using Zenteto.CommonModelLibrary.Base;
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Communication;
using Zenteto.CommonModelLibrary.Components;
using System.Runtime.CompilerServices;
using Zenteto.CommonModelLibrary.Model.Args;
using DescriptionAttribute = System.ComponentModel.DescriptionAttribute;
using XmlIgnoreAttribute = System.Xml.Serialization.XmlIgnoreAttribute;

namespace Zenteto.CommonModelLibrary.Model.Data
{
    /// <summary>
    /// 自定义主键和数据类型(支持默认property-type-descriptor展开)
    /// </summary>
    /// <typeparam name="TKey"></typeparam>
    /// <typeparam name="TValue"></typeparam>
    [Serializable()]
    [Description("自定义主键和数据类型")]
    [ComVisible(true)]
    [DataContract()]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class CommonKeyValuePair<TKey, TValue> : ZentetoFieldToPropertyTypeDescriptor, ICheckAndInitialize, IZentetoNotifyPropertyValueChanged, INotifyPropertyChanged
    {
        #region 对字段进行装饰
        /// <summary>
        /// Excluded from binary, XML and data-contract serialization, so subscribers are not saved
        /// with the pair.
        /// </summary>
        [NonSerialized]
        [XmlIgnore]
        [IgnoreDataMember]
        private PropertyChangedEventHandler _propertyChanged = null;
        #endregion
        /// <summary>
        /// Key
        /// </summary>
        [DataMember()]
        [XmlAttribute()]
        public virtual TKey Key
        {
            get
            {
                return mKey;
            }
            // No equality check is made, so every assignment raises a notification, even when the
            // new value equals the old one.
            set
            {
                var oldvalue = mKey;
                mKey = value;
                NotifyPropertyChanged(oldvalue, value);
            }
        }
        /// <summary>
        /// Value
        /// </summary>
        [DataMember()]
        [XmlAttribute()]
        public virtual TValue Value
        {
            get
            {
                return mValue;
            }
            // As with Key, a notification is raised on each set, including when the same value is
            // assigned again.
            set
            {
                var oldvalue = mValue;
                mValue = value;
                NotifyPropertyChanged(oldvalue, value);
            }
        }
        
        private TKey mKey;
        private TValue mValue;
        #region 构造函数
        public CommonKeyValuePair():base()
        {
        }
        /// <summary>
        /// Calls the parameterless constructor first, then sets the fields without raising events.
        /// </summary>
        public CommonKeyValuePair(TKey _key, TValue _value) : this()
        {
            this.mKey = _key;
            this.mValue = _value;
        }

        /// <summary>
        /// Reads other through the Key and Value properties, so overrides in a subclass apply. For
        /// reference-type keys or values only the reference is copied, which makes the copy
        /// shallow.
        /// </summary>
        public CommonKeyValuePair(CommonKeyValuePair<TKey,TValue> other) : this()
        {
            this.mKey = other.Key;
            this.mValue = other.Value;
        }

        #endregion

        #region 重载
        /// <summary>
        /// For example, Key 3 and Value true give "3 : True", and a null Key or Value formats as
        /// empty text.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} : {1}", Key, Value);
        }
        #endregion

        #region 克隆
        /// <summary>
        /// The derived classes below do not override this, so cloning a UShortBoolKeyValuePair
        /// returns a plain CommonKeyValuePair&lt;ushort, bool&gt;.
        /// </summary>
        public virtual CommonKeyValuePair<TKey, TValue> Clone()
        {
            return new CommonKeyValuePair<TKey, TValue>(this);
        }
        #endregion

        #region 值变化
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
        /// <summary>
        /// Wraps the old and new values with the property name so listeners can read both values
        /// from the args.
        /// </summary>
        protected virtual void NotifyPropertyChanged(object oldvalue, object newvalue, [CallerMemberName] string propertyName = "")
        {
            ZentetoPropertyValueChangedEventArgs eventargs = new ZentetoPropertyValueChangedEventArgs(propertyName, oldvalue, newvalue);
            NotifyPropertyValueChangedEventHandler(this, eventargs);
        }
        public virtual void NotifyPropertyValueChangedEventHandler(object sender, PropertyChangedEventArgs e)
        {
            _propertyChanged?.Invoke(sender, e);
            // GetParentPropertyTypeDescriptor is called again for the cast. The original sender is
            // passed on, so handlers higher up see the object that changed rather than the
            // intermediate parent.
            if (GetParentPropertyTypeDescriptor() is IZentetoNotifyPropertyValueChanged)
            {
                (GetParentPropertyTypeDescriptor() as IZentetoNotifyPropertyValueChanged).NotifyPropertyValueChangedEventHandler(sender, e);
            }
        }
        #endregion
    }

    /// <summary>
    /// ushort key and bool value(只能是这两种类型，不能是更复杂的！)
    /// </summary>
    [Serializable()]
    [Description("ushort, bool 类型的映射关系")]
    [ComVisible(true)]
    [DataContract()]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class UShortBoolKeyValuePair : CommonKeyValuePair<ushort, bool>
    {
        #region 构造函数
        /// <summary>
        /// Only a parameterless constructor exists, so the key and value are assigned through the
        /// properties afterwards, and each assignment raises a notification.
        /// </summary>
        public UShortBoolKeyValuePair() : base()
        {

        }
        #endregion
    }

    /// <summary>
    /// int key and bool value(只能是这两种类型，不能是更复杂的！)
    /// </summary>
    [Serializable()]
    [Description("int, bool 类型的映射关系")]
    [ComVisible(true)]
    [DataContract()]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class IntegerBoolKeyValuePair : CommonKeyValuePair<int, bool>
    {
        #region 构造函数
        public IntegerBoolKeyValuePair() : base()
        {

        }
        #endregion
    }

    /// <summary>
    /// string key and int value(只能是这两种类型，不能是更复杂的！)
    /// </summary>
    [Serializable()]
    [Description("string, int 类型的映射关系")]
    [ComVisible(true)]
    [DataContract()]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class StringIntKeyValuePair : CommonKeyValuePair<string, int>
    {
        #region 构造函数
        public StringIntKeyValuePair() : base()
        {

        }
        #endregion
    }

    /// <summary>
    /// 支持默认属性描述，需要自定义UITypeEdtor编辑(CollectionEditor)
    /// </summary>
    public class StringKeyValuePairCollection : System.Collections.CollectionBase
    {
        #region 构造函数
        /// <summary>
        /// Adds nothing to CollectionBase, so the collection accepts any object and does not check
        /// element types.
        /// </summary>
        public StringKeyValuePairCollection() : base()
        {

        }
        #endregion
    }

    /// <summary>
    /// 支持默认属性描述，需要自定义UITypeEdtor编辑(CollectionEditor)
    /// </summary>
    public class UShortBoolKeyValuePairCollection : System.Collections.CollectionBase
    {
        #region 构造函数
        public UShortBoolKeyValuePairCollection() : base()
        {

        }
        #endregion
    }
    /// <summary>
    /// 支持默认属性描述，需要自定义UITypeEdtor编辑(CollectionEditor)
    /// </summary>
    public class StringIntKeyValuePairCollection : System.Collections.CollectionBase
    {
        #region 构造函数
        public StringIntKeyValuePairCollection() : base()
        {

        }
        #endregion
    }
    /// <summary>
    /// 支持默认属性描述，需要自定义UITypeEdtor编辑(CollectionEditor)
    /// </summary>
    public class IntegerBoolKeyValuePairCollection : System.Collections.CollectionBase
    {
        #region 构造函数
        public IntegerBoolKeyValuePairCollection() : base()
        {

        }
        #endregion
    }
}
