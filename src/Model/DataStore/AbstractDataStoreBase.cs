using System;
using System.ComponentModel;
using System.Data;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Base;
using Zenteto.CommonModelLibrary.Components;
using Zenteto.CommonModelLibrary.Model.Args;
using Zenteto.CommonModelLibrary.Utils;
using XmlIgnoreAttribute = System.Xml.Serialization.XmlIgnoreAttribute;

namespace Zenteto.CommonModelLibrary.Model.DataStore
{
    /// <summary>
    /// 数据表记录的基类: 创建时间和更新时间
    /// <para>UpdateTimeTicks 初始为创建时间, ResetUpdateTimeTicks 把它设置为当前时间; 子类可以把它用作变化计数</para>
    /// </summary>
    [Serializable]
    [DataContract]
    public abstract class AbstractDataStoreBase : ZentetoFieldToPropertyTypeDescriptor, INotifyPropertyChanged, IZentetoNotifyPropertyValueChanged
    {
        [field: NonSerialized]
        [field: XmlIgnore]
        [field: IgnoreDataMember]
        private PropertyChangedEventHandler _propertyChanged;

        private long mCreateTimeTicks;
        private long mUpdateTimeTicks;

        protected AbstractDataStoreBase()
            : this(DateHelper.UtcNow.Ticks)
        {
        }

        protected AbstractDataStoreBase(long createtimeticks)
        {
            mCreateTimeTicks = createtimeticks;
            mUpdateTimeTicks = createtimeticks;
        }

        protected AbstractDataStoreBase(AbstractDataStoreBase other)
            : this()
        {
            CopyFrom(other, true);
        }

        /// <summary>
        /// 创建时间(UTC ticks)
        /// </summary>
        [DataMember]
        [XmlAttribute]
        [ColumnType(DbType.Int64)]
        [Browsable(false)]
        public virtual long CreateTimeTicks
        {
            get { return mCreateTimeTicks; }
            set { mCreateTimeTicks = value; }
        }

        /// <summary>
        /// 更新时间(UTC ticks)
        /// </summary>
        [DataMember]
        [XmlAttribute]
        [ColumnType(DbType.Int64)]
        [Browsable(false)]
        public virtual long UpdateTimeTicks
        {
            get { return mUpdateTimeTicks; }
            set { mUpdateTimeTicks = value; }
        }

        /// <summary>
        /// 创建日期(本地时间)
        /// </summary>
        [Browsable(false)]
        public virtual string CreateDate
        {
            get { return DateHelper.ToStringFromTicksEpoch(mCreateTimeTicks, "yyyy-MM-dd"); }
        }

        /// <summary>
        /// 创建时间(本地时间)
        /// </summary>
        [Browsable(false)]
        public virtual string CreateTime
        {
            get { return DateHelper.ToStringFromTicksEpoch(mCreateTimeTicks, "HH:mm:ss.fff"); }
        }

        /// <summary>
        /// 把创建时间设置为当前时间
        /// </summary>
        public void ResetCreateTime()
        {
            this.CreateTimeTicks = DateHelper.UtcNow.Ticks;
        }

        /// <summary>
        /// 把更新时间设置为当前时间
        /// </summary>
        public virtual void ResetUpdateTimeTicks()
        {
            this.UpdateTimeTicks = DateHelper.UtcNow.Ticks;
        }

        /// <summary>
        /// 复制记录
        /// </summary>
        public virtual void CopyFrom(AbstractDataStoreBase other, bool deepclone)
        {
            if (other == null)
            {
                return;
            }
            mCreateTimeTicks = other.mCreateTimeTicks;
            mUpdateTimeTicks = other.mUpdateTimeTicks;
            base.CopyFrom(other);
        }

        /// <summary>
        /// 克隆一个新的记录
        /// </summary>
        public abstract AbstractDataStoreBase Clone();

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected virtual void NotifyPropertyChanged(object oldvalue, object newvalue, [CallerMemberName] string propertyName = "")
        {
            this.NotifyPropertyValueChangedEventHandler(this, new ZentetoPropertyValueChangedEventArgs(propertyName, oldvalue, newvalue));
        }

        public virtual void NotifyPropertyValueChangedEventHandler(object sender, PropertyChangedEventArgs e)
        {
            this._propertyChanged?.Invoke(sender, e);

            var parent = this.GetParentPropertyTypeDescriptor() as IZentetoNotifyPropertyValueChanged;
            if (parent != null)
            {
                parent.NotifyPropertyValueChangedEventHandler(sender, e);
            }
        }
    }
}
