/*
 * Holds one machine alarm record (a numeric code, an on/off status, a detail text and an error
 * code string for Mes) and raises a change notification whenever a setter actually changes a
 * value. Each setter passes the old and new value to NotifyPropertyChanged, which wraps them with
 * the calling property's name and hands them to NotifyPropertyValueChangedEventHandler. That
 * handler invokes local subscribers and then forwards the same sender and arguments to the parent
 * descriptor, if the parent implements IZentetoNotifyPropertyValueChanged. Constructors and
 * CopyFrom write the backing fields directly, so they raise no notifications. Equality and hashing
 * key on AlarmCode when it is nonzero.
 */
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Base;
using Zenteto.CommonModelLibrary.Communication;
using Zenteto.CommonModelLibrary.Components;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Model.Args;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Serialization;
using DescriptionAttribute = System.ComponentModel.DescriptionAttribute;
using XmlIgnoreAttribute = System.Xml.Serialization.XmlIgnoreAttribute;

namespace Zenteto.CommonModelLibrary.Machine.Data
{
    [Serializable]
    [ComVisible(true)]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [DataContract]
    [JsonObject(MemberSerialization.OptOut)]
    public class MachineAlarmDetail : ZentetoFieldToPropertyTypeDescriptor, INodeCloneAble, ICheckAndInitialize, IZentetoNotifyPropertyValueChanged, INotifyPropertyChanged
    {
        private int mAlarmCode;
        private bool mAlarmStatus;

        /// <summary>
        /// Both start empty, but the three-argument constructor overwrites them with whatever it
        /// receives, including null.
        /// </summary>
        private string mMesErrorCode = string.Empty;
        private string mAlarmDetail = string.Empty;
        /// <summary>
        /// Excluded from binary, data-contract and XML serialization so subscribers are not
        /// serialized with the data; after binary deserialization it is null, which the ?.Invoke in
        /// the handler tolerates.
        /// </summary>
        [field: NonSerialized]
        [field: IgnoreDataMember]
        [field: XmlIgnore]
        private PropertyChangedEventHandler _propertyChanged;

        /// <summary>
        /// 报警编码
        /// </summary>
        [DataMember]
        [Category("Data")]
        [Description("报警编码")]
        [DisplayName("报警编码")]
        [XmlAttribute]
        [OrderIndex(200)]
        public virtual int AlarmCode
        {
            get { return mAlarmCode; }
            set 
            {
                // Only a real change notifies; assigning the current code again raises nothing.
                if (mAlarmCode != value)
                {
                    var old_val = mAlarmCode;
                    mAlarmCode = value;
                    NotifyPropertyChanged(old_val, value);
                }
            }
        }

        /// <summary>
        /// 报警状态，1：表示开始报警，0：表示报警解除
        /// </summary>
        [DataMember]
        [Category("Data")]
        [Description("报警状态， 1: 表示开始报警，0：表示报警解除")]
        [DisplayName("报警状态")]
        [XmlAttribute]
        [DefaultSize(2)]
        [OrderIndex(201)]
        public virtual bool AlarmStatus
        {
            get { return mAlarmStatus; }
            set 
            {
                if (mAlarmStatus != value)
                {
                    var old_val = mAlarmStatus;
                    mAlarmStatus = value;
                    NotifyPropertyChanged(old_val, value);
                }
            }
        }

        /// <summary>
        /// 上传给Mes的错误编码，字符串形式
        /// </summary>
        [DataMember]
        [Category("Data")]
        [Description("上传给Mes的错误编码")]
        [DisplayName("Mes错误编码")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [XmlAttribute]
        [OrderIndex(210)]
        public virtual string MesErrorCode
        {
            get { return mMesErrorCode; }
            set
            {
                // String != compares contents, so assigning an equal string does not notify, while
                // null and empty count as different.
                if (mMesErrorCode != value)
                {
                    var old_val = mMesErrorCode;
                    mMesErrorCode = value;
                    NotifyPropertyChanged(old_val, value);
                }
            }
        }

        /// <summary>
        /// 报警详细信息
        /// </summary>
        [DataMember]
        [Category("Data")]
        [Description("报警详细信息说明")]
        [DisplayName("报警信息")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [XmlAttribute]
        [OrderIndex(212)]
        public virtual string AlarmDetail
        {
            get { return mAlarmDetail; }
            set
            {
                if (mAlarmDetail != value)
                {
                    var old_val = mAlarmDetail;
                    mAlarmDetail = value;
                    NotifyPropertyChanged(old_val, value);
                }
            }
        }

        /// <summary>
        /// Chains to (0, "", "") through the two-argument constructor; AlarmStatus stays false.
        /// </summary>
        public MachineAlarmDetail() : this(0, string.Empty)
        {

        }

        public MachineAlarmDetail(int code, string detail) : this(code, detail, string.Empty)
        {

        }

        /// <summary>
        /// Fields are assigned directly, so construction raises no change notification.
        /// </summary>
        public MachineAlarmDetail(int code, string detail, string mes_errorcode)
        {
            mAlarmCode = code;
            mAlarmDetail = detail;
            mMesErrorCode = mes_errorcode;
        }

        /// <summary>
        /// If other is null or not a MachineAlarmDetail, CopyFrom returns without copying and the
        /// defaults from this() remain.
        /// </summary>
        public MachineAlarmDetail(MachineAlarmDetail other) : this()
        {
            CopyFrom(other, true);
        }

        public override bool Equals(object obj)
        {
            if(obj == null)
            {
                return false;
            }
            // Two alarms with the same nonzero code are equal whatever their status, detail or Mes
            // code, e.g. code 1001 active and code 1001 cleared; with code 0 the result comes from
            // base.Equals.
            if (obj is MachineAlarmDetail && AlarmCode != 0 && AlarmCode == (obj as MachineAlarmDetail).AlarmCode)
            {
                return true;
            }
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // Mirrors Equals: a nonzero code hashes by the code alone, so objects that Equals
            // calls equal share a hash; code 0 defers to the base hash.
            if (AlarmCode != 0)
            {
                return AlarmCode.GetHashCode();
            }
            return base.GetHashCode();
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // Example: code 5, active, detail "Jam" gives "MachineAlarmDetail[5,True,Jam,]";
            // MesErrorCode is not included, and subclasses show their own type name.
            sb.Append(GetType().Name).Append("[").Append(AlarmCode).Append(",").Append(AlarmStatus).Append(",").Append(AlarmDetail).Append(",").Append("]");
            return sb.ToString();
        }

        public override void CheckAndInitialize(object obj_parent)
        {
            base.CheckAndInitialize(obj_parent);
        }

        #region ICloneAble Member

        public virtual void CopyFrom(INodeCloneAble obj, bool deepclone)
        {
            if (obj == null)
            {
                return;
            }
            // Input of any other type is ignored. The deepclone flag is not consulted, since every
            // copied field is a value or a string. Fields are copied directly, so no notifications
            // fire.
            if (obj is MachineAlarmDetail)
            {
                var other = obj as MachineAlarmDetail;
                mAlarmCode = other.mAlarmCode;
                mAlarmStatus = other.mAlarmStatus;
                mAlarmDetail = other.mAlarmDetail;
                mMesErrorCode = other.mMesErrorCode;

                base.CopyFrom(other);

            }

        }

        public virtual INodeCloneAble Clone()
        {
            // Always creates a MachineAlarmDetail, so a subclass that does not override Clone gets
            // a base-typed copy.
            var new_obj = new MachineAlarmDetail();
            new_obj.CopyFrom(this, true);
            return new_obj;
        }

        #endregion
        #region INotifyPropertyChanged Member

        public event PropertyChangedEventHandler PropertyChanged
        {
            // Subscribers are stored in the non-serialized backing field declared above.
            add { _propertyChanged += value;}
            remove { _propertyChanged -= value; }
        }


        /// <summary>
        /// 改变属性的值
        /// </summary>
        /// <param name="oldvalue"></param>
        /// <param name="newvalue"></param>
        /// <param name="propertyName"></param>
        protected virtual void NotifyPropertyChanged(object oldvalue, object newvalue, [CallerMemberName] string propertyName = "")
        {
            // CallerMemberName supplies the calling setter's name, e.g. "AlarmCode", so the event
            // reports the property that changed without an explicit string.
            NotifyPropertyValueChangedEventHandler(this, new ZentetoPropertyValueChangedEventArgs(propertyName, oldvalue, newvalue));
        }
        /// <summary>
        /// 通知属性的值有过修改
        /// 本类内部已经调用此函数
        /// </summary>
        /// <param name="sender">修改属性的对象</param>
        /// <param name="e">事件参数结构</param>
        public virtual void NotifyPropertyValueChangedEventHandler(object sender, PropertyChangedEventArgs e)
        {
            // Local subscribers run first. The parent then receives the original sender, so its
            // listeners see which detail object changed.
            _propertyChanged?.Invoke(sender, e);
            if(GetParentPropertyTypeDescriptor() is IZentetoNotifyPropertyValueChanged)
            {
                (GetParentPropertyTypeDescriptor() as IZentetoNotifyPropertyValueChanged).NotifyPropertyValueChangedEventHandler(sender, e);
            }
        }
        #endregion
    }
}
