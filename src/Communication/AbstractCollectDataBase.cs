/*
 * Keeps a carrier's serial number and its check-in and check-out tick counts, and raises a change
 * notification whenever one of the setters actually changes a value. Each setter calls
 * NotifyPropertyChanged. That method wraps the old value, the new value and the property name in a
 * ZentetoPropertyValueChangedEventArgs and passes it to NotifyPropertyValueChangedEventHandler.
 * The handler raises PropertyChanged and then forwards the same sender and args to the parent
 * descriptor, if that parent implements IZentetoNotifyPropertyValueChanged. The processing state
 * is read only from the two tick fields, where zero means the stamp has not happened: CheckIn and
 * CheckOut write them, and IsProcessing, IsProcessCompleted and ProcessTimeDuration read them.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Xml.Serialization;

using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Machine;
using Zenteto.CommonModelLibrary.Machine.Data;
using Zenteto.CommonModelLibrary.Model.Args;
using Zenteto.CommonModelLibrary.Model.Vision;
using Zenteto.CommonModelLibrary.Components;
using Zenteto.CommonModelLibrary.Base;

// ReSharper disable once CheckNamespace
namespace Zenteto.CommonModelLibrary.Communication
{
    /// <summary>
    /// 工序数据基础抽象类，包括反序化和序列化
    /// </summary>
    [Serializable]
    [DataContract]
    [TypeConverter(typeof(ExpandableObjectConverter))]  // ExpandableObjectConverter
    public abstract class AbstractCollectDataBase : ZentetoFieldToPropertyTypeDescriptor, INodeCloneAble, ICheckAndInitialize, IZentetoNotifyPropertyValueChanged, INotifyPropertyChanged
    {
        /// <summary>
        /// Backing delegate for the PropertyChanged event. It is excluded from binary,
        /// data-contract and XML serialization, so subscribers are never written out with the data.
        /// </summary>
        [NonSerialized]
        [IgnoreDataMember]
        [XmlIgnore]
        private PropertyChangedEventHandler _propertyChanged;

        /// <summary>
        /// Zero means not yet checked in. IsProcessing and ProcessTimeDuration rely on that
        /// meaning.
        /// </summary>
        private long mCheckInTimeTicks;          //!<产品入站时间
        private long mCheckOutTimeTicks;         //!<产品出站时间

        public abstract INodeCloneAble Clone();

        [DataMember]
        [XmlAttribute]
        public virtual string SerialNumber
        {
            get
            {
                return mSerialNumber;
            }
            set
            {
                // The comparison ignores case, so changing "ab12" to "AB12" stores nothing and
                // raises no notification.
                if (string.Compare(mSerialNumber, value, true) != 0)
                {
                    string oldvalue = mSerialNumber;
                    mSerialNumber = value;
                    // CallerMemberName fills in "SerialNumber" as the property name for the
                    // notification.
                    NotifyPropertyChanged(oldvalue, value);
                }
            }
        }
        #region 工程相关     

        /// <summary>
        /// 入站时间
        /// </summary>
        [DataMember]
        [XmlAttribute]
        public virtual long CheckInTimeTicks
        {
            get
            {
                return mCheckInTimeTicks;
            }
            set
            {
                // Uses the same compare, store, then notify pattern as SerialNumber, but compares
                // numerically.
                if (mCheckInTimeTicks != value)
                {
                    long oldvalue = mCheckInTimeTicks;
                    mCheckInTimeTicks = value;
                    NotifyPropertyChanged(oldvalue, value);
                }
            }
        }     

        /// <summary>
        /// 出站时间
        /// </summary>
        [DataMember]
        [XmlAttribute]
        public virtual long CheckOutTimeTicks
        {
            get
            {
                return mCheckOutTimeTicks;
            }

            set
            {
                if (mCheckOutTimeTicks != value)
                {
                    long oldvalue = mCheckOutTimeTicks;
                    mCheckOutTimeTicks = value;
                    NotifyPropertyChanged(oldvalue, value);
                }
            }
        }

        #endregion

        /// <summary>
        /// Default Ctor
        /// </summary>
        public AbstractCollectDataBase() : this(string.Empty)
        {
        }

        /// <summary>
        /// The initializer runs before every constructor body, and the string constructor then
        /// overwrites it with its argument.
        /// </summary>
        private string mSerialNumber = string.Empty;

        /// <summary>
        /// Ctor with Serial Number
        /// </summary>
        /// <param name="sn">数据载体Serial Number</param>
        public AbstractCollectDataBase(string sn)
        {
            // Both ticks start at zero, so a new instance reports neither processing nor
            // completed.
            mCheckInTimeTicks = 0;
            mCheckOutTimeTicks = 0;
            mSerialNumber = sn;
        }


        #region ICloneAble Members
        /// <summary>
        /// Copy ctor to create a new instance copied from other instance.
        /// </summary>
        /// <param name="other">the instance which will be copied from!</param>
        /// <returns>the new instance</returns>
        public AbstractCollectDataBase(AbstractCollectDataBase other) : this()
        {
            // this() runs first, so the fields start as empty and zero before the copy overwrites
            // them.
            CopyFrom(other, true);
        }

        /// <summary>
        /// 从指定的实例进行复制，如果是深表复制的话，需要连同指向的实体数据也复制
        /// </summary>
        /// <param name="obj">源实例</param>
        /// <param name="deepclone">True：深表复制，False：浅表复制</param>
        /// <returns></returns>
        public virtual void CopyFrom(INodeCloneAble obj, bool deepclone)
        {
            // A null source leaves this instance unchanged.
            if (obj == null)
            {
                return;
            }
            // A source of any other type is ignored completely, including the base-class part.
            if (obj is AbstractCollectDataBase)
            {
                AbstractCollectDataBase m = obj as AbstractCollectDataBase;

                // The serial number is copied through the field and raises no notification. The
                // two tick values go through their setters and notify only if they differ.
                mSerialNumber = m.mSerialNumber;
                CheckInTimeTicks = m.CheckInTimeTicks;
                CheckOutTimeTicks = m.CheckOutTimeTicks;
                // Passes the same source to the base type's CopyFrom after the fields of this
                // level are set.
                base.CopyFrom(m);
            }
        }
        #endregion
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (obj is AbstractCollectDataBase)
            {
                // Serial numbers that match while ignoring case count as equal only when this one
                // is non-empty. Two instances with empty serials fall through to base.Equals.
                if (string.Compare(SerialNumber, (obj as AbstractCollectDataBase).SerialNumber, true) == 0 &&
                    !string.IsNullOrEmpty(SerialNumber))
                {
                    return true;
                }
            }

            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }


        /// <summary>
        /// 检查产品缓存编号是否有效
        /// </summary>
        /// <returns></returns>
        public bool IsValidSerialNumber()
        {
            // Whether the serial number is valid is decided entirely by ConstMachineDefine.
            return ConstMachineDefine.IsValidSerialNumber(mSerialNumber);
        }

        /// <summary>
        /// 检查产品是否是虚拟的SerialNumber
        /// 用于没有实际RFID读卡器，产品连线流入的时候，系统随机分配的
        /// </summary>
        /// <returns></returns>
        public bool IsVisualSerialNumber()
        {
            // A null serial number counts as not virtual. A match needs the VSN prefix at the
            // start.
            if (mSerialNumber != null && mSerialNumber.StartsWith(ConstMachineDefine.VSN_PREFIX_STRING))
            {
                return true;
            }
            return false;
        }

        #region Common Interface
        /// <summary>
        /// 设置数据上料处理
        /// </summary>
        public virtual void CheckIn(StationIdentify station)
        {
            // The tick is written straight to the field, so no change notification is raised,
            // unlike CheckOut.
            mCheckInTimeTicks = ConstMachineDefine.GetTimeTicks();
        }

        /// <summary>
        /// 设置数据下料处理(流式生产方式)
        /// </summary>
        public virtual void CheckOut(ProcessResultCode resultcode, string resultremark)
        {
            // Stamps only the check-out time, through the parameterless overload.
            CheckOut();
        }

        /// <summary>
        /// 设置数据下料处理
        /// </summary>
        public virtual void CheckOut()
        {
            // Goes through the property setter, so listeners and parents are notified of the new
            // out-ticks.
            CheckOutTimeTicks = ConstMachineDefine.GetTimeTicks();
        }

        /// <summary>
        /// 是否正在处理中
        /// </summary>
        /// <returns></returns>
        public virtual bool IsProcessing()
        {
            // Example: in = 5000 and out = 0 gives true. in = 0 gives false whatever out is.
            if (CheckOutTimeTicks == 0 && mCheckInTimeTicks != 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 是否处理完成，不区分OK或者NG
        /// </summary>
        /// <returns></returns>
        public virtual bool IsProcessCompleted()
        {
            // Only the out-ticks are checked, so a record stamped out without ever being stamped
            // in still counts as completed.
            if (CheckOutTimeTicks != 0)
            {
                return true;
            }
            return false;
        }
        #endregion

        #region 数据处理完成时间点       
        /// <summary>
        /// 获取处理时间长度
        /// </summary>
        /// <returns></returns>
        public virtual long ProcessTimeDuration()
        {
            // Example: in = 1,000,000 and out = 26,000,000 gives 25,000,000 / 10,000 = 2500 ms.
            // Integer division drops partial milliseconds.
            long duration = (CheckOutTimeTicks - mCheckInTimeTicks) / TimeSpan.TicksPerMillisecond;

            // Clamps negative results to zero, for example when out is still 0 and in is positive.
            return Math.Max(0, duration);
        }
        #endregion

        #region INotifyPropertyChanged Members
        /// <summary>
        /// Explicit accessors keep the handlers in the non-serialized field declared above.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                _propertyChanged += value;
            }
            remove
            {
                _propertyChanged -= value;
            }
        }
        #endregion
        #region NotifyPropertyChanged
        protected virtual void NotifyPropertyChanged(object oldvalue, object newvalue, [CallerMemberName] string propertyName = "")
        {

            // Derived classes can override this method to act before the args are built and
            // dispatched.
            this.NotifyPropertyValueChangedEventHandler(this, new ZentetoPropertyValueChangedEventArgs(propertyName, oldvalue, newvalue));
        }
        #endregion
        #region IZentetoNotifyPropertyValueChanged 接口实现

        /// <summary>
        /// 激活PropertyChanged事件处理中的事件，如果ParentNode,将会调用ParentNode.NotifyPropertyValueChangedEventHandler()
        /// </summary>
        /// <param name="e"></param>
        public virtual void NotifyPropertyValueChangedEventHandler(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
           // Local subscribers are raised first, then the parent. The original sender is passed
           // up, so parent listeners see which object changed.
           this._propertyChanged?.Invoke(sender, e);

            if (GetParentPropertyTypeDescriptor() is IZentetoNotifyPropertyValueChanged)
            {
                (GetParentPropertyTypeDescriptor() as IZentetoNotifyPropertyValueChanged).NotifyPropertyValueChangedEventHandler(sender, e);
            }
        }
        #endregion

    }
}
