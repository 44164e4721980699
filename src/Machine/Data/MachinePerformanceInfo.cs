/*
 * Collects one machine's processing statistics, plus a priority, as plain auto-properties with no
 * change notification. CopyFrom and Clone copy all six values. Reset clears the five statistics.
 * CheckAndCopy copies field by field and reports whether anything differed.
 */
using System;

namespace Zenteto.CommonModelLibrary.Machine.Data
{
    /// <summary>
    /// 机台性能评价模块收集信息
    /// </summary>
    [Serializable]
    public class MachinePerformanceInfo
    {
        /// <summary>
        /// 最大处理时间
        /// </summary>
        public virtual long MaxProcessTime { get; set; }

        /// <summary>
        /// 最小处理时间
        /// </summary>
        public virtual long MinProcessTime { get; set; }

        /// <summary>
        /// 平均处理时间
        /// </summary>
        public virtual long AverageProcessTime { get; set; }

        /// <summary>
        /// 处理的队列数量
        /// </summary>
        public virtual long ProcessQueueCount { get; set; }

        /// <summary>
        /// 处理累计次数
        /// </summary>
        public virtual long TotalProcessedCount { get; set; }

        /// <summary>
        /// 优先级，优先级小的先处理，优先级相同的，先到先处理
        /// </summary>
        public virtual int Priority { get; set; }

        public  MachinePerformanceInfo() : base() { }

        public virtual void CopyFrom(MachinePerformanceInfo other)
        {
            // A null source is ignored and every value stays unchanged.
            if (other == null)
            {
                return;
            }

            MaxProcessTime = other.MaxProcessTime;
            MinProcessTime = other.MinProcessTime;
            AverageProcessTime = other.AverageProcessTime;
            ProcessQueueCount = other.ProcessQueueCount;
            TotalProcessedCount = other.TotalProcessedCount;
            Priority = other.Priority;

        }

        /// <summary>
        /// Returns an independent object with the same six values; all are value types, so later
        /// changes to either object don't affect the other.
        /// </summary>
        public virtual MachinePerformanceInfo Clone()
        {
            var obj = new MachinePerformanceInfo();
            obj.CopyFrom(this);

            return obj;
        }

        /// <summary>
        /// Zeroes the five statistics but keeps Priority: an object with Priority 3 still has
        /// Priority 3 after Reset.
        /// </summary>
        public virtual void Reset()
        {
            MaxProcessTime = 0;
            MinProcessTime = 0;
            AverageProcessTime = 0;
            ProcessQueueCount = 0;
            TotalProcessedCount = 0;
        }

        /// <summary>
        /// Returns true when at least one of the six values differed and was overwritten, and false
        /// when all matched or other is null. For example, if only TotalProcessedCount differs (10
        /// against 12), the result is true and the other five values stay as they were.
        /// </summary>
        public virtual bool CheckAndCopy(MachinePerformanceInfo other)
        {
            if (other == null)
            {
                return false;
            }
            bool bchange = false;

            // Each field is compared separately, so every differing value gets copied, not only
            // the first one found.
            if (MaxProcessTime != other.MaxProcessTime)
            {
                MaxProcessTime = other.MaxProcessTime;
                bchange = true;
            }
            if (MinProcessTime != other.MinProcessTime)
            {
                MinProcessTime = other.MinProcessTime;
                bchange = true;

            }
            if (AverageProcessTime != other.AverageProcessTime)
            {
                AverageProcessTime = other.AverageProcessTime;
                bchange = true;
            }
            if (ProcessQueueCount != other.ProcessQueueCount)
            {
                ProcessQueueCount = other.ProcessQueueCount;
                bchange = true;
            }
            if (TotalProcessedCount != other.TotalProcessedCount)
            {
                TotalProcessedCount = other.TotalProcessedCount;
                bchange = true;
            }
            if(Priority != other.Priority)
            {
                Priority = other.Priority;
                bchange = true;
            }

            return bchange;
        }
    }
}
