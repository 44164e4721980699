/*
 * Keeps capture statistics for one camera. Each reported capture increments a total, and also a
 * failure count when its result is not Pass. Its duration is appended to a window of at most 100
 * recent times. The last, max, min and average capture times are computed from the window on every
 * read, while Yield comes from the lifetime totals, so the two can describe different numbers of
 * captures. CopyFrom first lets the base copy its part, then copies the camera fields only when
 * the source is also a CameraPerformanceInfo.
 */
using Zenteto.CommonModelLibrary.Model.DataStore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Zenteto.CommonModelLibrary.Dapper.Rainbow;
using Zenteto.CommonModelLibrary.Attr;
using XmlIgnoreAttribute = System.Xml.Serialization.XmlIgnoreAttribute;

namespace Zenteto.CommonModelLibrary.Model.Vision
{
    [Serializable]
    public class CameraPerformanceInfo : AbstractDataStoreBase
    {
        public virtual string CameraName { get; set; } = string.Empty;
        public virtual string CameraRemark { get; set; } = string.Empty;

        public virtual long LastCaptureTime
        {
            get
            {
                // With no captures recorded, every timing property returns 0 instead of calling
                // Last, Max or Min on an empty list.
                if (CacheList.Count <= 0)
                    return 0;
                return CacheList.Last.Value;
            }
        }

        public virtual long MaxCaptureTime
        {
            get
            {
                if (CacheList.Count <= 0)
                    return 0;
                return CacheList.Max();
            }
        }

        public virtual long MinCaptureTime
        {
            get
            {
                if (CacheList.Count <= 0)
                    return 0;
                return CacheList.Min();
            }
        }

        public virtual long AverageCaptureTime
        {
            get
            {
                if (CacheList.Count <= 0)
                    return 0;
                // The double average is rounded to the nearest long: times 4 and 7 average 5.5 and
                // give 6.
                return Convert.ToInt64(CacheList.Average());
            }
        }

        public virtual double Yield
        {
            get
            {
                if (TotalCaptureCount <= 0)
                    return 0;

                // For example, 50 captures with 5 failures give 45 / 50 = 0.9. A zero total
                // returns 0 above, so there is no division by zero.
                return Convert.ToDouble(TotalCaptureCount - TotalCaptureFailCount) / TotalCaptureCount;
            }
        }

        public virtual long TotalCaptureCount { get; set; }
        public virtual long TotalCaptureFailCount { get; set; }

        [Ignore]
        [IgnoreProperty(true)]
        [DataMember]
        [XmlIgnore]
        public virtual LinkedList<long> CacheList { get; private set; } = new LinkedList<long>();
        /// <summary>
        /// 统计工具运行时间缓存列表的最大数量，默认100个时间记录
        /// </summary>
        protected virtual int MaxLimitedCacheCount()
        {
            // This value is checked after each capture is appended; an override in a subclass
            // changes how many recent times are kept.
            return 100;
        }

        public CameraPerformanceInfo() : base()
        {
        }

        public CameraPerformanceInfo(long createtimeticks) : base(createtimeticks)
        {
        }

        public CameraPerformanceInfo(AbstractDataStoreBase other) : base(other)
        {
        }

        public override void CopyFrom(AbstractDataStoreBase obj, bool deepclone)
        {
            if (obj == null)
                return;
            base.CopyFrom(obj, deepclone);

            // A source of a different type still has its base data copied above, but the camera
            // fields here stay as they were.
            if (!(obj is CameraPerformanceInfo))
                return;
            var info = obj as CameraPerformanceInfo;

            CameraName = info.CameraName;
            CameraRemark = info.CameraRemark;
            TotalCaptureCount = info.TotalCaptureCount;
            TotalCaptureFailCount = info.TotalCaptureFailCount;
            // A separate list is built from the source's times, so the copy's window grows
            // independently of the source's.
            CacheList = new LinkedList<long>(info.CacheList);
        }

        public override AbstractDataStoreBase Clone()
        {
            var r = new CameraPerformanceInfo();
            r.CopyFrom(this, true);
            return r;
        }

        public virtual void AddCaptureResult(ProcessResultCode result, long capture_time)
        {
            this.TotalCaptureCount++;
            if (result != ProcessResultCode.Pass)
            {
                this.TotalCaptureFailCount++;
            }

            CacheList.AddLast(capture_time);
            // After the 100th capture the list holds 100 times. The 101st is appended, the count
            // reaches 101, and the oldest time is removed.
            if (CacheList.Count > MaxLimitedCacheCount())
                CacheList.RemoveFirst();

            ResetUpdateTimeTicks();
        }
    }
}
