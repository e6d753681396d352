/*
 * Weekday flags, one bit each, Sunday 1 through Saturday 64, combinable with OR.
 */
using System;

namespace AndoridSyncGuide.Calendar
{
    [Flags]
    public enum DayOfWeekMask
    {
        Sunday = 0x00000001,
        Monday = 0x00000002,
        Tuesday = 0x00000004,
        Wednesday = 0x00000008,
        Thursday = 0x00000010,
        Friday = 0x00000020,
        Saturday = 0x00000040
    }
}
