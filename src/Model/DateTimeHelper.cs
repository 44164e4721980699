using System;

namespace Zenteto.CommonModelLibrary.Model
{
    /// <summary>
    /// 时间辅助函数
    /// </summary>
    public static class DateTimeHelper
    {
        private static readonly DateTime UNIX_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// 当前时间(UTC), 自1970-01-01起的毫秒数
        /// </summary>
        public static long CurrentTimeMillis()
        {
            return (long)(DateTime.UtcNow - UNIX_EPOCH).TotalMilliseconds;
        }
    }
}
