/*
 * Holds one calendar event as a plain serializable record. It carries identity, text, timing,
 * recurrence and alert settings, plus a link from a repeat instance back to its original event.
 * Every property reads or writes its backing field directly, with no checks or conversions.
 * Nothing keeps the paired time values, RepeatType and the RepeatRlue object, or the alert fields
 * consistent with each other; the code that fills the entity has to do that. The reminder list and
 * the rule object are created with the entity and have getters only, so callers change them in
 * place.
 */
using System;
using System.Collections.Generic;

namespace AndoridSyncGuide.Calendar
{
    /// <summary>
    /// Serializable covers every instance field, including the reminder list and the rule object,
    /// and both of those types are marked Serializable too.
    /// </summary>
    [Serializable]
    public class CalendarEventEntity
    {
        /// <summary>
        /// ID starts at 1, not 0, for an entity that is never given an id.
        /// </summary>
        private int rowid = 1;
        private int calendarID;
        private string summary;
        private string location;
        private string description;
        /// <summary>
        /// Eventdtstart/Eventdtend and Start/End are independent DateTime pairs, and
        /// StartSecond/EndSecond are stored separately again; no property copies one into another,
        /// so a caller changing one must update the rest itself.
        /// </summary>
        private DateTime eventdtstart;
        private DateTime eventdtend;
        private DateTime start;
        private DateTime end;
        /// <summary>
        /// TimeZone holds the literal "_float" until a caller assigns a zone.
        /// </summary>
        private string timeZone = "_float";
        private bool all_day;
        private RepeatTypes repeatType;
        private bool repeatForever;
        /// <summary>
        /// Stays DateTime.MinValue unless set; RepeatForever is a separate flag and is not derived
        /// from this date.
        /// </summary>
        private DateTime endRepeatDate;
        /// <summary>
        /// Defaults to 1; RepeatRlue keeps its own string WeekStart, which is not derived from this
        /// value.
        /// </summary>
        private int weekStart = 1;
        private int repeatCount;
        private string specifier;
        private int endSecond;
        private int by_month_months;
        private bool alert;
        /// <summary>
        /// Starts at -1, so a lead time that was never set differs from a zero-minute lead;
        /// ReAlertBefore uses -1 the same way.
        /// </summary>
        private int alertBefore = -1;
        private long alarmTime;                    
        private int orig_event_id;        
        /// <summary>
        /// A raw long rather than a DateTime, so its unit is whatever the filling code writes.
        /// </summary>
        private long orig_start_date;
        /// <summary>
        /// Created with the entity and exposed with a getter only, so Reminders is never null and
        /// callers add to this same list.
        /// </summary>
        List<Reminders> reminders = new List<Reminders>();  //存储提醒日程的日期  
        /// <summary>
        /// RepeatObj always returns this one instance, so rule changes are made on it rather than
        /// by replacing it.
        /// </summary>
        RepeatRlue repeatRlue = new RepeatRlue();      //重复日程的规则类
        private int startSecond;        
        /// <summary>
        /// Starts false and nothing in the class changes it; Haschange is only a flag for callers
        /// to set and test.
        /// </summary>
        private bool _hasChange=false;        
        /// <summary>
        /// 事件id
        /// </summary>
        public int ID
        {
            get { return rowid; }
            set { rowid = value; }
        }
        /// <summary>
        /// 标题,日程名称
        /// </summary>
        public string Name
        {
            get { return summary; }
            set { summary = value; }
        }
        /// <summary>
        /// 地点
        /// </summary>
        public string Location
        {
            get { return location; }
            set { location = value; }
        }
        /// <summary>
        /// 描述(备注)
        /// </summary>
        public string Description
        {
            get { return description; }
            set { description = value; }
        }
        /// <summary>
        /// 开始时间(分钟)
        /// </summary>
        public DateTime Eventdtstart 
        {
            get { return eventdtstart; }
            set { eventdtstart = value; }
        }
        /// <summary>
        /// 结束时间(分钟)
        /// </summary>
        public DateTime Eventdtend
        {
            get { return eventdtend; }
            set { eventdtend = value; }
        }
        /// <summary>
        /// 开始时间(秒)
        /// </summary>
        public DateTime Start
        {
            get { return start; }
            set { start = value; }
        }
        /// <summary>
        /// 结束时间(秒)
        /// </summary>
        public DateTime End
        {
            get { return end; }
            set { end = value; }
        }
        /// <summary>
        /// 日程发生的时区
        /// </summary>
        public string TimeZone
        {
            get { return timeZone; }
            set { timeZone = value; }
        }
        /// <summary>
        /// 是否是全天事件
        /// </summary>
        public bool IsAllDay
        {
            get { return all_day; }
            set { all_day = value; }
        }
        /// <summary>
        /// 日历id
        /// </summary>
        public int CalendarID
        {
            get { return calendarID; }
            set { calendarID = value; }
        }
        /// <summary>
        /// 重复类型
        /// </summary>
        public RepeatTypes RepeatType
        {
            get { return repeatType; }
            set { repeatType = value; }
        }
        /// <summary>
        /// 永久重复
        /// </summary>
        public bool RepeatForever
        {
            get { return repeatForever; }
            set { repeatForever = value; }
        }
        /// <summary>
        /// 重复结束日期
        /// </summary>
        public DateTime EndRepeatDate
        {
            get { return endRepeatDate; }
            set { endRepeatDate = value; }
        }
        /// <summary>
        /// 每周开始日期
        /// </summary>
        public int WeekStart
        {
            get { return weekStart; }
            set { weekStart = value; }
        }
        /// <summary>
        /// 重复次数
        /// </summary>
        public int RepeatCount
        {
            get { return repeatCount; }
            set { repeatCount = value; }
        }
        /// <summary>
        /// 按谁重复(周几,几号)
        /// </summary>
        public string Specifier
        {
            get { return specifier; }
            set { specifier = value; }
        }
        public int By_month_months
        {
            get { return by_month_months; }
            set { by_month_months = value; }
        }
        /// <summary>
        /// 是否需要闹钟
        /// </summary>
        public bool Alert
        {
            get { return alert; }
            set { alert = value; }
        }
        /// <summary>
        /// 日程提前提醒时间(分钟单位)
        /// </summary>
        public int AlertBefore
        {
            get { return alertBefore; }
            set { alertBefore = value; }
        }
        /// <summary>
        /// 插入日程到android系统是所需要的字段
        /// </summary>
        public long AlarmTime
        {
            get { return alarmTime; }
            set { alarmTime = value; }
        }
        /// <summary>
        /// 重复日程的原始的日程ID
        /// </summary>
        public int OrigEventID
        {
            get { return orig_event_id; }
            set { orig_event_id = value; }
        }
        /// <summary>
        /// 重复日程的原始的日程的开始时间
        /// </summary>
        public long OrigStartDate
        {
            get { return orig_start_date; }
            set { orig_start_date = value; }
        }
        /// <summary>
        /// 存储提醒日程的日期
        /// </summary>
        public List<Reminders> Reminders
        {
            get { return reminders; }
        }
        /// <summary>
        /// 重复日程的规则类
        /// </summary>
        public RepeatRlue RepeatObj
        {
            get { return repeatRlue; }
        }
        public int StartSecond
        {
            get { return startSecond; }
            set { startSecond = value; }
        }
        public int EndSecond
        {
            get { return endSecond; }
            set { endSecond = value; }
        }

        public bool Haschange
        {
            get { return _hasChange; }
            set { _hasChange = value; }
        }

        /// <summary>
        /// 第二次提醒的提前时间(分钟),-1 表示没有第二次提醒
        /// </summary>
        public int ReAlertBefore { get; set; } = -1;

        /// <summary>
        /// 重复日程中这一次发生的日期
        /// </summary>
        public DateTime OccurrenceDay { get; set; }

    }
}
