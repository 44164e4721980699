using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Zenteto.CommonModelLibrary.Model.Args;

namespace Zenteto.CommonModelLibrary.Model
{
    /// <summary>
    /// 属性改变时发出通知的对象基类
    /// </summary>
    [Serializable]
    [DataContract]
    public abstract class AbstractNotifyPropertyChanged : INotifyPropertyChanged
    {
        [field: NonSerialized]
        [field: XmlIgnore]
        [field: IgnoreDataMember]
        private PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        /// <summary>
        /// 发出属性改变的通知
        /// </summary>
        protected virtual void NotifyPropertyChanged(object oldvalue, object newvalue, [CallerMemberName] string propertyName = "")
        {
            this._propertyChanged?.Invoke(this, new ZentetoPropertyValueChangedEventArgs(propertyName, oldvalue, newvalue));
        }
    }
}
