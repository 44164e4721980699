using System;

namespace Zenteto.CommonModelLibrary.Utils
{
    /// <summary>
    /// 日期时间辅助函数
    /// </summary>
    public static class DateHelper
    {
        /// <summary>
        /// 当前UTC时间
        /// </summary>
        public static DateTime UtcNow
        {
            get { return DateTime.UtcNow; }
        }

        /// <summary>
        /// 把UTC时间的ticks格式化为本地时间的字符串
        /// </summary>
        /// <param name="ticks">UTC时间的ticks(DateTime.UtcNow.Ticks)</param>
        /// <param name="format">时间格式</param>
        public static string ToStringFromTicksEpoch(long ticks, string format)
        {
            return new DateTime(ticks, DateTimeKind.Utc).ToLocalTime().ToString(format);
        }
    }
}
