using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Xml.Serialization;

using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Base;
using Zenteto.CommonModelLibrary.Components;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Model.Args;
using DescriptionAttribute = System.ComponentModel.DescriptionAttribute;
using XmlIgnoreAttribute = System.Xml.Serialization.XmlIgnoreAttribute;

namespace Zenteto.CommonModelLibrary.Communication.Profile.MotionCard
{
    /// <summary>
    /// IO端口(位)配置: 序号、功能和有效电平
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    [DataContract]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class IoBitProfile : ZentetoFieldToPropertyTypeDescriptor, ICheckAndInitialize, IZentetoNotifyPropertyValueChanged, INotifyPropertyChanged
    {
        private int mIndex;
        private EnumFunctionCode mFunCode = EnumFunctionCode.None;
        private bool mLowValid;

        /// <summary>
        /// IO序号, 基于0
        /// </summary>
        [DataMember]
        [XmlAttribute]
        [Category("Design")]
        [DisplayName("IO序号")]
        [OrderIndex(10)]
        public virtual int Index
        {
            get { return mIndex; }
            set
            {
                if (mIndex != value)
                {
                    int oldvalue = mIndex;
                    mIndex = value;
                    NotifyPropertyChanged(oldvalue, value);
                }
            }
        }

        /// <summary>
        /// IO功能
        /// </summary>
        [DataMember]
        [XmlAttribute]
        [Category("Design")]
        [DisplayName("IO功能")]
        [OrderIndex(11)]
        public virtual EnumFunctionCode FunCode
        {
            get { return mFunCode; }
            set
            {
                if (mFunCode != value)
                {
                    EnumFunctionCode oldvalue = mFunCode;
                    mFunCode = value;
                    NotifyPropertyChanged(oldvalue, value);
                }
            }
        }

        /// <summary>
        /// 低电平有效
        /// </summary>
        [DataMember]
        [XmlAttribute]
        [Category("Design")]
        [DisplayName("低电平有效")]
        [Description("true: 低电平有效")]
        [OrderIndex(12)]
        public virtual bool LowValid
        {
            get { return mLowValid; }
            set
            {
                if (mLowValid != value)
                {
                    bool oldvalue = mLowValid;
                    mLowValid = value;
                    NotifyPropertyChanged(oldvalue, value);
                }
            }
        }

        public IoBitProfile()
        {
        }

        public IoBitProfile(IoBitProfile other)
        {
            if (other == null)
            {
                return;
            }
            mIndex = other.mIndex;
            mFunCode = other.mFunCode;
            mLowValid = other.mLowValid;
        }

        /// <summary>
        /// 复制克隆
        /// </summary>
        public virtual IoBitProfile Clone()
        {
            return new IoBitProfile(this);
        }

        public override string ToString()
        {
            return string.Format(mLowValid ? "R({0:D02}):{1}" : "{0:D02}:{1}", mIndex, mFunCode);
        }

        #region INotifyPropertyChanged 成员
        [NonSerialized]
        [XmlIgnore]
        [IgnoreDataMember]
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { this._propertyChanged += value; }
            remove { this._propertyChanged -= value; }
        }

        protected virtual void NotifyPropertyChanged(object oldvalue, object newvalue, [CallerMemberName]string propertyName = "")
        {
            this.NotifyPropertyValueChangedEventHandler(this, new ZentetoPropertyValueChangedEventArgs(propertyName, oldvalue, newvalue));
        }
        #endregion

        #region IZentetoNotifyPropertyValueChanged 成员
        public virtual void NotifyPropertyValueChangedEventHandler(object sender, PropertyChangedEventArgs e)
        {
            _propertyChanged?.Invoke(sender, e);

            if (this.GetParentPropertyTypeDescriptor() is IZentetoNotifyPropertyValueChanged)
            {
                (this.GetParentPropertyTypeDescriptor() as IZentetoNotifyPropertyValueChanged).NotifyPropertyValueChangedEventHandler(sender, e);
            }
        }
        #endregion
    }
}
