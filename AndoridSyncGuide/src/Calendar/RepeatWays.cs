using System;
using System.Collections.Generic;

namespace AndoridSyncGuide.Calendar
{
    /// <summary>
    /// Repeat rules (RFC 2445 RRULE text as the phone's Events.rrule holds it) and the date helpers
    /// the calendar export and import use.
    /// </summary>
    public static class RepeatWays
    {
        private static readonly string[] DayCodes = { "SU", "MO", "TU", "WE", "TH", "FR", "SA" };

        /// <summary>
        /// Reads a rule such as "FREQ=WEEKLY;UNTIL=20100301T000000Z;WKST=SU;BYDAY=MO,WE;INTERVAL=2"
        /// into repeatRlue. Until keeps only the date, as yyyyMMdd.
        /// </summary>
        public static void SplitRrule(RepeatRlue repeatRlue, string rrule)
        {
            Days days = new Days();
            foreach (string part in rrule.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = part.IndexOf('=');
                if (eq < 0)
                {
                    continue;
                }
                string value = part.Substring(eq + 1).Trim();
                switch (part.Substring(0, eq).Trim().ToUpper())
                {
                    case "FREQ":
                        repeatRlue.Frequency = value;
                        break;
                    case "WKST":
                        repeatRlue.WeekStart = value;
                        break;
                    case "INTERVAL":
                        repeatRlue.Interval = Convert.ToInt32(value);
                        break;
                    case "BYMONTHDAY":
                        repeatRlue.ByMonthday = Convert.ToInt32(value.Split(',')[0]);
                        break;
                    case "UNTIL":
                        repeatRlue.Until = value.Substring(0, 8);
                        repeatRlue.RepeatEnd = DateTime.ParseExact(repeatRlue.Until, "yyyyMMdd", null);
                        break;
                    case "BYDAY":
                        repeatRlue.StrByDay = value;
                        foreach (string day in value.Split(','))
                        {
                            // A day may carry a week number in front, as in 2TU or -1FR.
                            switch (day.Length < 2 ? day : day.Substring(day.Length - 2))
                            {
                                case "SU": days.Sunday = true; break;
                                case "MO": days.Monday = true; break;
                                case "TU": days.Tuesday = true; break;
                                case "WE": days.Wednesday = true; break;
                                case "TH": days.Thursday = true; break;
                                case "FR": days.Friday = true; break;
                                case "SA": days.Saturday = true; break;
                            }
                        }
                        break;
                }
            }
            repeatRlue.ByDays = days;
        }

        /// <summary>
        /// Builds the rule text from repeatRlue, the reverse of SplitRrule.
        /// </summary>
        public static string Rrule(RepeatRlue repeatRlue)
        {
            string rule = "FREQ=" + repeatRlue.Frequency;
            if (!string.IsNullOrEmpty(repeatRlue.Until))
            {
                rule += ";UNTIL=" + repeatRlue.Until;
            }
            if (!string.IsNullOrEmpty(repeatRlue.WeekStart))
            {
                rule += ";WKST=" + repeatRlue.WeekStart;
            }
            if (repeatRlue.Interval > 1)
            {
                rule += ";INTERVAL=" + repeatRlue.Interval;
            }
            if (!string.IsNullOrEmpty(repeatRlue.StrByDay))
            {
                rule += ";BYDAY=" + repeatRlue.StrByDay;
            }
            if (repeatRlue.ByMonthday > 0)
            {
                rule += ";BYMONTHDAY=" + repeatRlue.ByMonthday;
            }
            return rule;
        }

        public static string ConvertFrequency(RepeatTypes repeatType)
        {
            switch (repeatType)
            {
                case RepeatTypes.EveryDay:
                    return "DAILY";
                case RepeatTypes.EveryWeek:
                case RepeatTypes.Every2Weeks:
                    return "WEEKLY";
                case RepeatTypes.EveryMonth:
                    return "MONTHLY";
                case RepeatTypes.EveryYear:
                    return "YEARLY";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Turns a yyyyMMdd date into an UNTIL value that takes in the whole of that day.
        /// </summary>
        public static string ConvertUntil(string date)
        {
            return date + "T235959Z";
        }

        /// <summary>
        /// The BYDAY text for a repeat: the days in byMask for a weekly repeat; for a monthly one
        /// the single day with its week of the month in front (byMonthWeek, or weekOfMonth when that
        /// is 0), as in 2TU.
        /// </summary>
        public static string GetByDay(RepeatTypes repeatType, DayOfWeekMask byMask, int byMonthWeek, int weekOfMonth)
        {
            List<string> days = new List<string>();
            for (int i = 0; i < 7; i++)
            {
                if (((int)byMask & (1 << i)) != 0)
                {
                    days.Add(DayCodes[i]);
                }
            }
            if (repeatType == RepeatTypes.EveryMonth)
            {
                return days.Count == 0 ? string.Empty : (byMonthWeek > 0 ? byMonthWeek : weekOfMonth) + days[0];
            }
            return string.Join(",", days.ToArray());
        }

        /// <summary>
        /// The week of the month date falls in: with byWeekday, the how-manieth of its weekday it is
        /// (the 9th is always the 2nd), else the row of a Sunday-first month sheet.
        /// </summary>
        public static int WeekOfMonth(DateTime date, bool byWeekday)
        {
            if (byWeekday)
            {
                return (date.Day - 1) / 7 + 1;
            }
            return (date.Day - 1 + (int)new DateTime(date.Year, date.Month, 1).DayOfWeek) / 7 + 1;
        }

        public static DateTime CurrentMonthFifteen(DateTime date)
        {
            return new DateTime(date.Year, date.Month, 15);
        }

        public static DateTime CurrentMonthSixteen(DateTime date)
        {
            return new DateTime(date.Year, date.Month, 16);
        }

        public static DateTime NextMonthFifteen(DateTime date)
        {
            return CurrentMonthFifteen(date).AddMonths(1);
        }

        public static DateTime NextMonthSixteen(DateTime date)
        {
            return CurrentMonthSixteen(date).AddMonths(1);
        }

        /// <summary>
        /// Days in the month of date.
        /// </summary>
        public static int DaysInMonth(DateTime date)
        {
            return DateTime.DaysInMonth(date.Year, date.Month);
        }

        /// <summary>
        /// The Julian day number of date, as Instances.startDay and endDay hold it.
        /// </summary>
        public static int InstanceDay(DateTime date)
        {
            return (int)(date.Date - new DateTime(1970, 1, 1)).TotalDays + 2440588;
        }

        /// <summary>
        /// The Sunday that starts the week of date.
        /// </summary>
        public static DateTime StartOfWeek(DateTime date)
        {
            return date.Date.AddDays(-(int)date.DayOfWeek);
        }

        /// <summary>
        /// The two-letter day code of date, SU to SA.
        /// </summary>
        public static string GetDay(DateTime date)
        {
            return DayCodes[(int)date.DayOfWeek];
        }

        /// <summary>
        /// Whether the week starting weekMore is a repeat week of a series that starts in the week
        /// weekStart and repeats every interval weeks.
        /// </summary>
        public static bool ExistOnDays(DateTime weekStart, DateTime weekMore, int interval)
        {
            return ((int)(weekMore.Date - weekStart.Date).TotalDays / 7) % interval == 0;
        }

        /// <summary>
        /// The same weekday of the same week in the next month, as the 2nd Tuesday after the 2nd
        /// Tuesday; a 5th weekday that the next month lacks becomes its last one.
        /// </summary>
        public static DateTime GetByWeekDate(DateTime date)
        {
            DateTime first = new DateTime(date.Year, date.Month, 1).AddMonths(1);
            DateTime result = first.AddDays(((int)date.DayOfWeek - (int)first.DayOfWeek + 7) % 7 + (WeekOfMonth(date, true) - 1) * 7);
            if (result.Month != first.Month)
            {
                result = result.AddDays(-7);
            }
            return result + date.TimeOfDay;
        }
    }
}
