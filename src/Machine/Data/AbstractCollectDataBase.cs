/*
 * Base type for tracked production items that carries a serial number, a creation timestamp,
 * check-in and check-out times, and a Parent link that is never serialized. Subclasses extend
 * CopyFrom by calling this version first and then copying their own fields, and they build Clone
 * on top of it. CopyFrom never copies Parent. Containers therefore call CheckAndInitialize on each
 * child, passing themselves, after they copy or assign children. IsValidSerialNumber rejects an
 * empty serial and the two tray marker strings.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

using Zenteto.CommonModelLibrary.Model;

namespace Zenteto.CommonModelLibrary.Machine.Data
{
    /// <summary>
    /// 集合对象数据属性
    /// </summary>
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public abstract class AbstractCollectDataBase : AbstractNotifyPropertyChanged, INodeCloneAble
    {
        /// <summary>
        /// 获取集合的对象
        /// </summary>
        protected AbstractCollectDataBase() : this(string.Empty)
        {
        }
        /// <summary>
        /// 序列号通过指定字符串创建
        /// </summary>
        /// <param name="sn">序列号(包括:产品序列号或者小车或者夹具编号)等</param>
        protected AbstractCollectDataBase(string sn)
        {
            // Creation time comes from DateTimeHelper.CurrentTimeMillis; CopyFrom later overwrites
            // it with the source's value.
            this.Timestamp = DateTimeHelper.CurrentTimeMillis();
            SerialNumber = sn;
        }

        /// <summary>
        /// 拷贝序列(用备份原始数据)
        /// </summary>
        /// <param name="obj">被拷贝对象</param>
        /// <param name="deepclone">是否需要拷贝(true:深度拷贝，false：复制引用)</param>
        public virtual void CopyFrom(INodeCloneAble obj, bool deepclone)
        {
            // A null source returns at once. A source that is not an AbstractCollectDataBase
            // leaves every field unchanged.
            if (obj == null) return;
            if (obj is AbstractCollectDataBase)
            {
                var other = obj as AbstractCollectDataBase;
                // Only these four values are copied. Parent stays as it was, so the caller must
                // re-link it through CheckAndInitialize.
                this.SerialNumber = other.SerialNumber;
                this.Timestamp = other.Timestamp;
                this.CheckInTimeTicks = other.CheckInTimeTicks;
                this.CheckOutTimeTicks = other.CheckOutTimeTicks;
            }
        }

        public abstract INodeCloneAble Clone();

        /// <summary>
        /// 获取对象串行序列化
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        [XmlAttribute]
        public virtual string SerialNumber
        {
            get;
            // Outside the class hierarchy the serial can only come from a constructor or from
            // CopyFrom.
            protected set;
        }
        /// <summary>
        /// 获取对应时间(ms)
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        [XmlAttribute]
        public virtual long Timestamp
        {
            get;
            set;
        }

        /// <summary>
        /// 记录产品入站时间(ms)
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        [XmlAttribute]
        public virtual long CheckInTimeTicks
        {
            get;
            set;
        }

        /// <summary>
        /// 记录产品出站时间(ms)
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        [XmlAttribute]
        public virtual long CheckOutTimeTicks
        {
            get;
            set;
        }

        /// <summary>
        /// The base version only stamps times; ProductInfo's override also records the station.
        /// </summary>
        public virtual void CheckIn(StationIdentify station)
        {
            this.CheckInTimeTicks = DateTimeHelper.CurrentTimeMillis();
            // Until CheckOut runs, the out time is kept below the in time. For example, in=1000
            // gives out=990, so out < in marks a product that has checked in but not yet out.
            this.CheckOutTimeTicks = CheckInTimeTicks - 10;
        }

        public virtual void CheckOut(ProcessResultCode resultcode, string resultremark)
        {
            // The base version only stamps the out time; ProductInfo's override stores the result
            // code and remark.
            this.CheckOutTimeTicks = DateTimeHelper.CurrentTimeMillis();
        }

        /// <summary>
        /// 根据拷贝场合的需要，初始化本对象内的指针引用关系
        /// </summary>
        public virtual void CheckAndInitialize(object obj_parent)
        {
            // FixtureInfo and TrayInfo call this on each child with themselves as the argument.
            this.Parent = obj_parent;
        }

        /// <summary>
        /// Parent is excluded from binary, XML and designer serialization. After deserializing or
        /// copying, it must be restored through CheckAndInitialize.
        /// </summary>
        [field: NonSerialized]
        [XmlIgnore]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Attr.Ignore]
        public virtual object Parent { get; set; }

        /// <summary>
        /// 判断当前字符串内容当前字符串对象是否为合法序列
        /// </summary>
        /// <returns>true,合法;false 未知</returns>
        public virtual bool IsValidSerialNumber() { return IsValidSerialNumber(this.SerialNumber); }
        /// <summary>
        /// 判断当前字符串内容当前字符串对象是否为合法序列
        /// </summary>
        /// <param name="sn">序列号</param>
        /// <returns>true,合法;false 未知</returns>
        public static bool IsValidSerialNumber(string sn)
        {
            // Null or empty is invalid. So is a serial equal, ignoring case, to TRAY_EMPTY_MARK or
            // TRAY_NG_MARK. Any other string counts as valid.
            if (string.IsNullOrEmpty(sn)) return false;
            if (string.Compare(ConstMachineDefine.TRAY_EMPTY_MARK, sn, true) == 0) return false;
            if (string.Compare(ConstMachineDefine.TRAY_NG_MARK, sn, true) == 0) return false;
            return true;
        }

        /// <summary>
        /// Because of ThreadStatic, each thread sees its own copy, and that copy starts as null.
        /// </summary>
        [NonSerialized, XmlIgnore]
        [ThreadStatic]
        protected static System.Text.RegularExpressions.Regex sRegex = null;
    }
}
