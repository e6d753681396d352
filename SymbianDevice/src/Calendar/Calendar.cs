/*
 * Declares the enums for calendar items: one lists the item fields, the other the recurrence
 * patterns.
 */
namespace SymbianDevice.Calendar
{
    /// <summary>
    /// Members take implicit values counting up from 0 in order, CalendarOID = 0 through
    /// CalendarRecurrenceIsRecurring = 30, so inserting or reordering one shifts every later value;
    /// CalendarNone is set apart at 65537.
    /// </summary>
    public enum EWMCalendarField
    {
        CalendarOID,
        CalendarCategories,
        CalendarSubject,
        CalendarStart,
        CalendarLocation,
        CalendarDuration,
        CalendarEnd,
        CalendarAllDayEvent,
        CalendarBusyStatus,
        CalendarSensitivity,
        CalendarBody,
        CalendarRecipients,
        CalendarMeetingStatus,
        CalendarReminderSet,
        CalendarReminderSoundFile,
        CalendarReminderMinutesBeforeStart,
        CalendarReminderOptions,
        CalendarRecurrenceType,
        CalendarRecurrenceStartDate,
        CalendarRecurrenceStartTime,
        CalendarRecurrenceEndTime,
        CalendarRecurrenceEndDate,
        CalendarRecurrenceNoEndDate,
        CalendarRecurrenceOccurrences,
        CalendarRecurrenceInterval,
        CalendarRecurrenceDayOfWeekMask,
        CalendarRecurrenceDayOfMonth,
        CalendarRecurrenceInstance,
        CalendarRecurrenceDuration,
        CalendarRecurrenceMonthOfYear,
        CalendarRecurrenceIsRecurring,
        CalendarNone = 65537
    }

    /// <summary>
    /// Values are explicit and not contiguous: 4 is skipped, and olRecursOnce and olRecursCustom
    /// sit outside 0 to 6.
    /// </summary>
    public enum RecurrenceType
    {
        olRecursOnce = -1,
        olRecursDaily = 0,
        olRecursWeekly = 1,
        olRecursMonthly = 2,
        olRecursMonthNth = 3,
        olRecursYearly = 5,
        olRecursYearNth = 6,
        olRecursCustom = 128
    }
}
