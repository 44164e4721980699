/*
 * Holds one record of an application's running time and machine resource readings: elapsed days,
 * hours and minutes, CPU usage, and text for memory, disk and GPU, plus the update time split into
 * a date string and a time string. Each property setter stores a new value only when it differs
 * and then raises a change notification through the base store class. Setting UpdateTimeTicks has
 * a side effect: the overridden NotifyPropertyChanged rebuilds the UpdateDate and UpdateTime
 * strings from the new ticks. CopyFrom and Clone duplicate a record by copying the base fields
 * first and then this class's own fields.
 */
using System;
using System.Data;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Model.DataStore;
using Zenteto.CommonModelLibrary.Utils;

namespace Zenteto.CommonModelLibrary.Machine.Data
{
    [Serializable]
    public class ApplicationRunningTime : AbstractDataStoreBase
    {
        #region Member Variables

        /// <summary>
        /// Elapsed time is kept as three separate counters that are set independently; nothing here
        /// carries between them, so a caller that stores 90 in DurationMinites keeps 90 rather than
        /// 1 hour and 30 minutes.
        /// </summary>
        private long mDurationDays = 0;
        private long mDurationHours = 0;
        private long mDurationMinites = 0;
        private int mCpuUsage = 0;
        /// <summary>
        /// These text forms of UpdateTimeTicks are empty until the ticks first change, or until a
        /// value is assigned directly or copied in.
        /// </summary>
        private string mUpdateTime = string.Empty;
        private string mUpdateDate = string.Empty;
        private string mMemoryInfo = string.Empty;
        private string mHardDiskInfo = string.Empty;
        private string mGpuInfo = string.Empty;
        #endregion

        #region Constructors
        public ApplicationRunningTime()
            : base()
        {
        }

        /// <summary>
        /// Passes the given creation ticks to the base class; the parameterless constructor leaves
        /// that choice to the base.
        /// </summary>
        public ApplicationRunningTime(long createtimeticks)
            : base(createtimeticks)
        {

        }
        #endregion

        #region Methods
        /// <summary>
        /// Copies the base fields, then this class's fields when the source is also an
        /// ApplicationRunningTime; the same deepclone flag is passed on to the base.
        /// </summary>
        public override void CopyFrom(AbstractDataStoreBase obj, bool deepclone = true)
        {
            base.CopyFrom(obj, deepclone);

            // A source of any other AbstractDataStoreBase type gets only its base fields copied,
            // and this record's own fields keep their current values.
            if (obj is ApplicationRunningTime)
            {
                ApplicationRunningTime rhs = obj as ApplicationRunningTime;

                // These assignments run after base.CopyFrom, so the source's date and time strings
                // are what remain, even if the base copy recomputed them from ticks. Fields are
                // written directly, so no change notifications are raised for them.
                mUpdateDate = rhs.UpdateDate;
                mUpdateTime = rhs.UpdateTime;
                mDurationDays = rhs.DurationDays;
                mDurationHours = rhs.DurationHours;
                mDurationMinites = rhs.DurationMinites;
                mCpuUsage = rhs.mCpuUsage;
                mMemoryInfo = rhs.mMemoryInfo;
                mHardDiskInfo = rhs.mHardDiskInfo;
                mGpuInfo = rhs.mGpuInfo;
            }
        }

        /// <summary>
        /// Builds a new instance with the parameterless constructor, then fills it through CopyFrom
        /// with the default deep clone.
        /// </summary>
        public override AbstractDataStoreBase Clone()
        {
            ApplicationRunningTime info = new ApplicationRunningTime();
            info.CopyFrom(this);
            return info;
        }

        /// <summary>
        /// Extends the base notification so that a change to UpdateTimeTicks also refreshes the
        /// derived date and time text.
        /// </summary>
        protected override void NotifyPropertyChanged(object oldvalue, object newvalue, [CallerMemberName] string propertyName = "")
        {
            base.NotifyPropertyChanged(oldvalue, newvalue, propertyName);

            // The UpdateTimeTicks setter passes no name, so CallerMemberName supplies
            // "UpdateTimeTicks"; the match ignores letter case.
            if (string.Compare(propertyName, "UpdateTimeTicks", true) == 0)
            {
                // Writing the fields directly avoids a second round of notifications. As an
                // example, one tick value produces a time string shaped like "08:15:30.250" and a
                // date string shaped like "2000-01-31".
                mUpdateTime = DateHelper.ToStringFromTicksEpoch(this.UpdateTimeTicks, "HH:mm:ss.fff");
                mUpdateDate = DateHelper.ToStringFromTicksEpoch(this.UpdateTimeTicks, "yyyy-MM-dd");
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Overridden so that assignments go through this class's NotifyPropertyChanged and keep
        /// UpdateDate and UpdateTime in step with the ticks.
        /// </summary>
        [ColumnType(DbType.Int64)]
        [XmlAttribute]
        public override long UpdateTimeTicks
        {
            get
            {
                return base.UpdateTimeTicks;
            }
            set
            {
                // Assigning the same tick value does nothing, so the date and time strings are not
                // rebuilt.
                if (base.UpdateTimeTicks != value)
                {
                    long oldvalue = base.UpdateTimeTicks;

                    base.UpdateTimeTicks = value;

                    NotifyPropertyChanged(oldvalue, value);
                }
            }
        }

        [ColumnType(DbType.String, 20)]
        [XmlAttribute]
        [DataMember(Order = 201)]
        public virtual string UpdateTime
        {
            get
            {
                return mUpdateTime;
            }
            set
            {
                // The comparison ignores case, so assigning a value that differs only in letter
                // case neither stores it nor raises a notification.
                if (string.Compare(mUpdateTime, value, true) != 0)
                {
                    string oldvalue = mUpdateTime;

                    mUpdateTime = value;

                    NotifyPropertyChanged(oldvalue, value);
                }
            }
        }

        [ColumnType(DbType.String, 20)]
        [XmlAttribute]
        [DataMember(Order = 200)]
        public virtual string UpdateDate
        {
            get
            {
                return mUpdateDate;
            }
            set
            {
                // The comparison ignores case, as it does for UpdateTime.
                if (string.Compare(mUpdateDate, value, true) != 0)
                {
                    string oldvalue = mUpdateDate;

                    mUpdateDate = value;

                    NotifyPropertyChanged(oldvalue, value);
                }
            }
        }

        [ColumnType(DbType.String, 20)]
        [XmlAttribute]
        [DataMember(Order = 200)]
        public virtual long DurationDays
        {
            get
            {
                return mDurationDays;
            }
            set
            {
                if (mDurationDays != value)
                {
                    long oldvalue = mDurationDays;

                    mDurationDays = value;

                    NotifyPropertyChanged(oldvalue, value);
                }
            }
        }

        [ColumnType(DbType.String, 20)]
        [XmlAttribute]
        [DataMember(Order = 200)]
        public virtual long DurationHours
        {
            get
            {
                return mDurationHours;
            }
            set
            {
                if (mDurationHours != value)
                {
                    long oldvalue = mDurationHours;

                    mDurationHours = value;

                    NotifyPropertyChanged(oldvalue, value);
                }
            }
        }

        [ColumnType(DbType.String, 20)]
        [XmlAttribute]
        [DataMember(Order = 200)]
        public virtual long DurationMinites
        {
            get
            {
                return mDurationMinites;
            }
            set
            {
                if (mDurationMinites != value)
                {
                    long oldvalue = mDurationMinites;

                    mDurationMinites = value;

                    NotifyPropertyChanged(oldvalue, value);
                }
            }
        }

        [ColumnType(DbType.String, 20)]
        [XmlAttribute]
        [DataMember(Order = 200)]
        public virtual int CpuUsage
        {
            get
            {
                return mCpuUsage;
            }
            set
            {
                if (mCpuUsage != value)
                {
                    int oldvalue = mCpuUsage;

                    mCpuUsage = value;

                    NotifyPropertyChanged(oldvalue, value);
                }
            }
        }

        [ColumnType(DbType.String, 50)]
        [XmlAttribute]
        [DataMember(Order = 200)]
        public virtual string MemoryInfo
        {
            get
            {
                return mMemoryInfo;
            }
            set
            {
                // Uses ordinary string inequality, so a value that differs only in letter case is
                // stored and notified, unlike UpdateDate and UpdateTime.
                if (mMemoryInfo != value)
                {
                    string oldvalue = mMemoryInfo;

                    mMemoryInfo = value;

                    NotifyPropertyChanged(oldvalue, value);
                }
            }
        }

        [ColumnType(DbType.String, 100)]
        [XmlAttribute]
        [DataMember(Order = 200)]
        public virtual string HardDiskInfo
        {
            get
            {
                return mHardDiskInfo;
            }
            set
            {
                if (mHardDiskInfo != value)
                {
                    string oldvalue = mHardDiskInfo;

                    mHardDiskInfo = value;

                    NotifyPropertyChanged(oldvalue, value);
                }
            }
        }

        [ColumnType(DbType.String, 100)]
        [XmlAttribute]
        [DataMember(Order = 200)]
        public virtual string GpuInfo
        {
            get
            {
                return mGpuInfo;
            }
            set
            {
                if (mGpuInfo != value)
                {
                    string oldvalue = mGpuInfo;

                    mGpuInfo = value;

                    NotifyPropertyChanged(oldvalue, value);
                }
            }
        }
        #endregion
    }

}
