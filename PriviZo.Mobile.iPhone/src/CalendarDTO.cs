using System;

namespace PriviZo.Mobile.iPhone
{
    /// <summary>
    /// 简单日程(Event 表的一行)
    /// </summary>
    public class CalendarDTO
    {
        public int Rowid { get; set; }
        public string Summary { get; set; }
        public string Location { get; set; }
        public string Description { get; set; }
        public DateTime? StartDate { get; set; }
        public string StartTimeZone { get; set; }
        public DateTime? EndDate { get; set; }
        public bool IsAllDay { get; set; }
    }
}
