/*
 * Provides an abstract base for model objects that raise property-change notifications and pass
 * each one up to a parent descriptor. A derived class calls NotifyPropertyChanged from a property
 * setter. That call builds a ZentetoPropertyValueChangedEventArgs with the old and new values and
 * raises PropertyChanged. It then forwards the same sender and arguments to the parent if the
 * parent implements IZentetoNotifyPropertyValueChanged. Derived classes must also supply CopyFrom
 * and Clone.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

using System.Xml.Serialization;

using System.Runtime.CompilerServices;


using Zenteto.CommonModelLibrary.Common;
using Zenteto.CommonModelLibrary.Communication;
using Zenteto.CommonModelLibrary.Components;
using Zenteto.CommonModelLibrary.Model.Args;

namespace Zenteto.CommonModelLibrary.Model.Data
{
    /// <summary>
    /// 每个参数支持自定义序列化
    /// </summary>
    [Serializable()]
    [DataContract()]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public abstract class AbstractCustomSerialize : ZentetoFieldToPropertyTypeDescriptor, ICheckAndInitialize, Base.IZentetoNotifyPropertyValueChanged, INotifyPropertyChanged, INodeCloneAble
    {
        #region 对字段进行装饰
        /// <summary>
        /// Kept as an explicit field behind the custom event accessors so the serialization-ignore
        /// attributes can apply to it. Subscribers are therefore not written out, and the field
        /// stays null until something subscribes.
        /// </summary>
        [NonSerialized]
        [XmlIgnore]
        [IgnoreDataMember]
        private PropertyChangedEventHandler _propertyChanged = null;
        #endregion

        public abstract void CopyFrom(INodeCloneAble obj,bool deepclone);
        public abstract INodeCloneAble Clone();

        public AbstractCustomSerialize()
        {

        }

        public override void CheckAndInitialize(object obj_parent)
        {
            //先执行父类的初始化属性
            base.CheckAndInitialize(obj_parent);
        }


        public event PropertyChangedEventHandler PropertyChanged
        {
            add{
                _propertyChanged += value;
            }
            remove{
                _propertyChanged -= value;
            }
        }
        /// <summary>
        /// CallerMemberName fills propertyName with the calling property's name when a setter
        /// leaves it out.
        /// </summary>
        protected virtual void NotifyPropertyChanged(object oldvalue,object newvalue,[CallerMemberName] string propertyName = "")
        {
            ZentetoPropertyValueChangedEventArgs eventargs = new ZentetoPropertyValueChangedEventArgs(propertyName,oldvalue,newvalue);
            NotifyPropertyValueChangedEventHandler(this, eventargs);
        }
        public virtual void NotifyPropertyValueChangedEventHandler(object sender, PropertyChangedEventArgs e)
        {
            _propertyChanged?.Invoke(sender, e);
            if (GetParentPropertyTypeDescriptor() is Base.IZentetoNotifyPropertyValueChanged)
            {
                (GetParentPropertyTypeDescriptor() as Base.IZentetoNotifyPropertyValueChanged).NotifyPropertyValueChangedEventHandler(sender, e);
            }
        }
    }
}
