/*
 * Holds a recurrence rule as separate settable parts: text fields, an end date, an interval, a
 * month day and a weekday-flag struct. The Days struct builds the comma-separated two-letter day
 * list from its flags and reports whether any flag is set. Nothing in this file validates the
 * parts or links them to each other.
 */
using System;

namespace AndoridSyncGuide.Calendar
{
    [Serializable]
    public class RepeatRlue
    {
        string frem;
        string wkst;
        string until;
        DateTime repeatEnd;
        int interval;
        /// <summary>
        /// Days is a struct, so the ByDays getter returns a copy. Set flags on a local Days and
        /// assign it back, because setting a field through the property does not compile.
        /// </summary>
        Days byDays;  //周，一年中的哪几天
        int byMonthday;
        string strByDay;

        public string Frequency
        {
            get { return frem; }
            set { frem = value; }
        }

        public string WeekStart
        {
            get { return wkst; }
            set { wkst = value; }
        }

        /// <summary>
        /// Until (text) and RepeatEnd (DateTime) are stored independently; setting one does not
        /// update the other.
        /// </summary>
        public string Until
        {
            get { return until; }
            set { until = value; }
        }
        public DateTime RepeatEnd
        {
            get { return repeatEnd; }
            set { repeatEnd = value; }
        }
        public int Interval
        {
            get { return interval; }
            set { interval = value; }
        }
        public Days ByDays
        {
            get { return byDays; }
            set { byDays = value; }
        }
        /// <summary>
        /// A plain stored string that is not filled from the ByDays text of the Days struct.
        /// </summary>
        public string StrByDay
        {
            get { return strByDay; }
            set { strByDay = value; }
        }
        public int ByMonthday
        {
            get { return byMonthday; }
            set { byMonthday = value; }
        }
    }
    /// <summary>
    /// 周几
    /// </summary>
    [Serializable]
    public struct Days
    {
        /// <summary>
        /// 周日
        /// </summary>
        public bool Sunday;

        /// <summary>
        /// 周一
        /// </summary>
        public bool Monday;

        /// <summary>
        /// 周二
        /// </summary>
        public bool Tuesday;

        /// <summary>
        /// 周三
        /// </summary>
        public bool Wednesday;

        /// <summary>
        /// 周四
        /// </summary>
        public bool Thursday;

        /// <summary>
        /// 周五
        /// </summary>
        public bool Friday;

        /// <summary>
        /// 周六
        /// </summary>
        public bool Saturday;

        /// <summary>
        /// 按月算是月份中的哪天
        /// </summary>
        public bool MonthlyByDay;
        /// <summary>
        /// 是否都为空
        /// </summary>
        public bool IsNullOfDays
        {
            get
            {
                // MonthlyByDay counts as a set flag here, so a Days with only MonthlyByDay is not
                // empty even though its ByDays text is.
                if (this.Friday || this.Monday || this.Saturday || this.Sunday || this.Thursday || this.Tuesday || this.Wednesday || this.MonthlyByDay)
                {
                    return false;
                }
                return true;
            }
        }
        public string ByDays
        {
            get
            {
                // Days are appended in fixed Sunday-to-Saturday order, each followed by a comma;
                // Monday and Friday give "MO,FR", and no weekday flags give an empty string.
                string days = string.Empty;
                if (Sunday)
                {
                    days += "SU,";
                }
                if (Monday)
                {
                    days += "MO,";
                }
                if (Tuesday)
                {
                    days += "TU,";
                }
                if (Wednesday)
                {
                    days += "WE,";
                }
                if (Thursday)
                {
                    days += "TH,";
                }
                if (Friday)
                {
                    days += "FR,";
                }
                if (Saturday)
                {
                    days += "SA,";
                }
                if (!string.IsNullOrEmpty(days))
                {
                    // Drops the trailing comma; the guard skips Substring when no day was added.
                    days = days.Substring(0, days.Length - 1);
                }
                return days;
            }
        }
    }
}
