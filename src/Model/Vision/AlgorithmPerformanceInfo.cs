/*
 * Records how an algorithm performs. Every reported run raises a total count, and also a failure
 * count when the result is not Pass. Its run time joins a sliding window of recent times. The time
 * statistics read only that window, while Yield reads the running totals, so the two cover
 * different spans once more runs are recorded than the window holds. Copy and clone build a fresh
 * window, so the copy and the source keep separate histories.
 */
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Dapper.Rainbow;
using Zenteto.CommonModelLibrary.Model.DataStore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using XmlIgnoreAttribute = System.Xml.Serialization.XmlIgnoreAttribute;

namespace Zenteto.CommonModelLibrary.Model.Vision
{
    [Serializable]
    public class AlgorithmPerformanceInfo : AbstractDataStoreBase
    {
        public virtual string AlgorithmName { get; set; } = string.Empty;
        public virtual string AlgorithmRemark { get; set; } = string.Empty;

        public virtual long LastRunTime
        {
            get
            {
                // An empty window returns 0, so a caller cannot tell "no runs yet" from a real
                // zero time.
                if (CacheList.Count <= 0)
                    return 0;
                return CacheList.Last.Value;
            }
        }

        public virtual long MaxRunTime
        {
            get
            {
                if (CacheList.Count <= 0)
                    return 0;
                return CacheList.Max();
            }
        }

        public virtual long MinRunTime
        {
            get
            {
                if (CacheList.Count <= 0)
                    return 0;
                return CacheList.Min();
            }
        }

        public virtual long AverageRunTime
        {
            get
            {
                if (CacheList.Count <= 0)
                    return 0;
                // Convert.ToInt64 rounds the double average to the nearest whole number, with ties
                // going to even: times 2 and 3 average 2.5 and give 2.
                return Convert.ToInt64(CacheList.Average());
            }
        }

        public virtual double Yield
        {
            get
            {
                if (TotalRunCount <= 0)
                    return 0;

                // Converting to double first avoids integer division. For example, 10 runs with 2
                // failures give (10 − 2) / 10 = 0.8 rather than 0.
                return Convert.ToDouble(TotalRunCount - TotalRunFailCount) / TotalRunCount;
            }
        }

        public virtual long TotalRunCount { get; set; }
        public virtual long TotalRunFailCount { get; set; }

        /// <summary>
        /// The window is skipped by XmlSerializer and by the two ignore attributes, yet it is still
        /// a DataMember. The private setter lets CopyFrom swap in a new list.
        /// </summary>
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
            // This value is read after every add, so an override changes the window size. Lowering
            // it below the current count trims only one entry per later add.
            return 100;
        }

        public AlgorithmPerformanceInfo() : base()
        {
        }

        public AlgorithmPerformanceInfo(long createtimeticks) : base(createtimeticks)
        {
        }

        public AlgorithmPerformanceInfo(AbstractDataStoreBase other) : base(other)
        {
        }

        public override void CopyFrom(AbstractDataStoreBase obj, bool deepclone)
        {
            if (obj == null)
                return;
            base.CopyFrom(obj, deepclone);

            if (!(obj is AlgorithmPerformanceInfo))
                return;
            var info = obj as AlgorithmPerformanceInfo;

            AlgorithmName = info.AlgorithmName;
            AlgorithmRemark = info.AlgorithmRemark;
            TotalRunCount = info.TotalRunCount;
            TotalRunFailCount = info.TotalRunFailCount;
            // The new list is copied from the source, so later AddRunResult calls on either object
            // leave the other's window unchanged.
            CacheList = new LinkedList<long>(info.CacheList);
        }

        public override AbstractDataStoreBase Clone()
        {
            var r = new AlgorithmPerformanceInfo();
            r.CopyFrom(this, true);
            return r;
        }

        public virtual void AddRunResult(ProcessResultCode result, long run_time)
        {
            this.TotalRunCount++;
            if (result != ProcessResultCode.Pass)
            {
                this.TotalRunFailCount++;
            }

            CacheList.AddLast(run_time);
            // With the limit at 100, the 101st time pushes the count to 101 and the oldest entry
            // is removed, so the window stays at 100.
            if (CacheList.Count > MaxLimitedCacheCount())
                CacheList.RemoveFirst();

            ResetUpdateTimeTicks();
        }
    }
}
