using System;

namespace AndoridSyncGuide
{
    /// <summary>
    /// Time conversions for the adb sync protocol.
    /// </summary>
    internal static class DateTimeHelper
    {
        /// <summary>
        /// Seconds since 1970-01-01 00:00 UTC; a time that is not marked UTC is taken as local time.
        /// </summary>
        internal static long GetUnixTime(DateTime time)
        {
            return (long)(time.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
        }
    }
}
