/*
 * Copies the phone's calendar data, read through CalendarDB, into the DataSet that
 * CalendarDB.BuildCalendarDataSet supplies, and serialises it to calendar.dat in the temporary
 * folder. Export first fills the "calendar" table from every calendar row. It then adds one
 * "event" row per event, translating each repeat rule with byWeek and taking at most two
 * reminders. After each event it raises SyncProgress and pumps the UI message loop, so a handler
 * can set Cancel to stop. A successful run returns true without raising SyncCompleted; an empty,
 * cancelled, failed or thrown run raises SyncCompleted and returns false.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Windows.Forms;

namespace AndoridSyncGuide.Calendar
{
    public class CalendarSync : SyncInterface 
    {
        /// <summary>
        /// Device connection; Export does nothing and returns false when it is null or
        /// CheckConnected reports no device.
        /// </summary>
        private AndroidImplement adb;
        private CalendarDB calendarDB;
        /// <summary>
        /// Folder in which calendar.dat is written, joined to the file name with a backslash.
        /// </summary>
        private string tmpFolder = string.Empty;
        public CalendarSync(AndroidImplement adb, string tmpFolder)
        {
            this.adb = adb;
            this.tmpFolder = tmpFolder;

            // The CalendarDB is obtained once here for this adb and reused by every Export call.
            calendarDB = CalendarDB.GetInstance(this.adb); 
        }

        public event EventHandler<SyncProgressEventArgs> SyncProgress;

        public event EventHandler<SyncCompletedEventArgs> SyncCompleted;

        /// <summary>
        /// Explicit implementation, so callers reach it only through a SyncInterface reference.
        /// </summary>
        bool SyncInterface.Export()
        {
            if (adb != null && adb.CheckConnected())
            {
                // Created before the try so that an exception can be attached to it and still be
                // reported through SyncCompleted below.
                SyncCompletedEventArgs args = new SyncCompletedEventArgs("calendar");
                try
                {
                    List<CalendarEventEntity> events = new List<CalendarEventEntity>();
                    events = calendarDB.GetAllEventList();
                    // An empty event list skips the whole export, including calendars, and ends
                    // with SyncCompleted and a false result.
                    if (events.Count > 0)
                    {
                        DataSet ds = calendarDB.BuildCalendarDataSet();
                        DataTable dtCalendar = ds.Tables["calendar"]; //日历（作用至从Outlook导入的行事历，至少需要1条记录，这条记录是缺省的行事历类别）
                        DataTable dtEvent = ds.Tables["event"];

                        // One progress object is reused for all events: Step counts up from 0 to
                        // Total, and a handler that sets Cancel ends the loop after the current
                        // row.
                        SyncProgressEventArgs e = new SyncProgressEventArgs(0, events.Count, "calendar");

                        //导出日历信息
                        DataTable dtCals = calendarDB.GetAllCalendars();
                        if (dtCals.Rows.Count > 0)
                        {
                            //默认日历
                            foreach (DataRow dr in dtCals.Rows)
                            {
                                DataRow row = dtCalendar.NewRow();
                                row["rowid"] = Convert.ToInt32(dr["rowid"]);
                                row["title"] = Convert.ToString(dr["title"]);
                                row["hidden"] = Convert.ToBoolean(dr["hidden"]);
                                row["color"] = ConvertColor.GetRGB(Convert.ToInt32(dr["color"]));
                                dtCalendar.Rows.Add(row);
                            }
                        }

                        foreach (CalendarEventEntity entity in events)
                        {
                            DataRow drNew = dtEvent.NewRow();
                            int value = 0;
                            // A CalendarID of 0 or less leaves calendarid unset on the row.
                            if (entity.CalendarID > 0)
                            {
                                drNew["calendarid"] = entity.CalendarID;
                            }
                            drNew["rowid"] = entity.ID;
                            drNew["title"] = entity.Name;
                            drNew["location"] = entity.Location; //地点
                            drNew["description"] = entity.Description;
                            // Formatting to minutes and parsing back drops the seconds, so a start
                            // of 09:30:45 is stored as 09:30.
                            drNew["start"] = Convert.ToDateTime(entity.Eventdtstart.ToString("yyyy-MM-dd HH:mm")); //yyyy-MM-dd HH:mm
                            // DateTime.MinValue marks an event with no end, which leaves the end
                            // column unset.
                            if (entity.Eventdtend != DateTime.MinValue)
                            {
                                drNew["end"] = Convert.ToDateTime(entity.Eventdtend.ToString("yyyy-MM-dd HH:mm"));
                            }
                            if (!string.IsNullOrEmpty(entity.TimeZone))
                            {
                                drNew["timezone"] = entity.TimeZone;
                            }
                            drNew["weekstart"] = 1;//一周的每一天将如何被选择；1.星期一；2.星期二；3.星期三；4.星期四；5.星期五；6.星期六；7.星期日。
                            drNew["allday"] = entity.IsAllDay;

                            //Repeate
                            drNew["repeat"] = (int)entity.RepeatType;
                            if (entity.RepeatType != RepeatTypes.None)
                            {
                                // An interval of 1 is left unset, so only intervals of 2 or more
                                // are written.
                                if (entity.RepeatObj.Interval > 1)
                                {
                                    drNew["interval"] = entity.RepeatObj.Interval;
                                }
                                // Every2Weeks enters here, but byWeek returns 0 for it and the
                                // else branch below acts only for EveryMonth, so no weekday data
                                // is written for it.
                                if (entity.RepeatType == RepeatTypes.EveryWeek ||
                                    entity.RepeatType == RepeatTypes.Every2Weeks ||
                                    entity.RepeatType == RepeatTypes.EveryMonth)
                                {
                                    // For weekly repeats this is the sum of the chosen weekday
                                    // flags; for monthly ones it is nonzero only when no month day
                                    // is set.
                                    value = byWeek(entity);
                                    if (value > 0)
                                    {
                                        if (entity.RepeatType == RepeatTypes.EveryWeek)
                                        {
                                            drNew["byweek"] = value;
                                        }
                                        if (entity.RepeatType == RepeatTypes.EveryMonth)
                                        {
                                            drNew["byweek"] = value;

                                            // Monthly by weekday: byweek holds the start's weekday
                                            // bit, and bymonthweek holds which week of the month
                                            // the start falls in, as computed by
                                            // RepeatWays.WeekOfMonth.
                                            int iWeekOfMonth = RepeatWays.WeekOfMonth(entity.Eventdtstart, true);

                                            drNew["bymonthweek"] = iWeekOfMonth;
                                        }
                                    }
                                    else
                                    {
                                        // Monthly by date: byWeek returned 0 because ByMonthday is
                                        // nonzero, so the day number is written instead.
                                        if (entity.RepeatType == RepeatTypes.EveryMonth)
                                        {
                                            drNew["bymonthday"] = entity.RepeatObj.ByMonthday;
                                        }
                                    }
                                }
                                // The repeat always begins at the event start, truncated to
                                // minutes in the same way as start.
                                drNew["repeatstart"] = Convert.ToDateTime(entity.Eventdtstart.ToString("yyyy-MM-dd HH:mm"));
                                if (!string.IsNullOrEmpty(entity.RepeatObj.Until))
                                {
                                    string until = entity.RepeatObj.Until;
                                    // Until must begin with four year digits, then month and day,
                                    // so "YYYYMMDD..." becomes "YYYY-MM-DD". Shorter or unparsable
                                    // text throws, and the outer catch then ends the whole export.
                                    string strEnd = until.Substring(0, 4) + "-" + until.Substring(4, 2) + "-" + until.Substring(6, 2);
                                    drNew["repeatend"] = Convert.ToDateTime(strEnd);
                                }
                            }

                            drNew["alert"] = entity.Alert;

                            //提醒
                            DataTable dt = new DataTable();
                            dt = calendarDB.GetRemindersByEventId(entity.ID);
                            // Reminders are used in the order the query returns them: the first
                            // fills alertbefore, the second fills realertbefore, and any others
                            // are ignored.
                            if (dt.Rows.Count > 0)
                            {
                                for (int i = 0; i < dt.Rows.Count; i++)
                                {
                                    if (i == 0)
                                    {
                                        // Minutes become negative seconds before the start, so a
                                        // 15-minute reminder is stored as -900.
                                        drNew["alertbefore"] = -60 * Convert.ToInt32(dt.Rows[i]["minutes"]);
                                    }
                                    if (i == 1) //目前最多两个提醒
                                    {
                                        drNew["realertbefore"] = -60 * Convert.ToInt32(dt.Rows[i]["minutes"]);
                                        break;
                                    }
                                }
                            }

                            dtEvent.Rows.Add(drNew);

                            e.Step += 1;
                            e.Text = string.Format(LanguageManager.GetInstance().GetString("AndroidSyncGuide.Message.Calendar", "正在导出行事历...( {0}/{1} )"), e.Step, e.Total);
                            if (SyncProgress != null)
                            {
                                SyncProgress(this, e);
                            }
                            // Pumps pending window messages so the UI can repaint and a cancel
                            // request can reach the handler before Cancel is read.
                            Application.DoEvents();
                            if (e.Cancel) break;
                        }

                        if (!e.Cancel)
                        {
                            // Returning here on success bypasses SyncCompleted, which is raised
                            // only when the export fails, throws, is cancelled or finds no events.
                            bool bRet = Common.Serialize<DataSet>(tmpFolder + @"\calendar.dat", ds);
                            if (bRet)
                            {
                                return true;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The exception is not rethrown; it reaches callers only through
                    // SyncCompleted, and Export returns false.
                    args.LastErr = ex;
                }

                if (SyncCompleted != null)
                {
                    SyncCompleted(this, args);
                    Application.DoEvents();
                }
            }
            return false;
        }

        /// <summary>
        /// 一周里的哪几天事件发生 取值0 不重复 ，值为一个整数；比如星期二值是4 （如果是星期三 8），星期一星期二 值是2+4=6 ,依次累加 ；那么中国的周一到周五是62.( 0 1 2 4 8 16 32 64) 7个值可以任意组合，最高127 ； 比如1+4+8就是星期天.星期二.星期三
        /// ByWeek“1”代表周日
        /// </summary>
        private int byWeek(CalendarEventEntity entity)
        {
            // Returns 0 for every repeat type other than EveryWeek and EveryMonth, and also for a
            // monthly repeat that has a month day.
            Days days = entity.RepeatObj.ByDays;
            int value = 0;

            int iDay;
            // EveryWeek adds one flag per selected day, so the result is the combined weekday
            // mask, for example Monday and Friday together.
            if (entity.RepeatType == RepeatTypes.EveryWeek)
            {
                if (days.Sunday)
                {
                    value += (int)DayOfWeekMask.Sunday;
                }
                if (days.Monday)
                {
                    value += (int)DayOfWeekMask.Monday;
                }
                if (days.Tuesday)
                {
                    value += (int)DayOfWeekMask.Tuesday;
                }
                if (days.Wednesday)
                {
                    value += (int)DayOfWeekMask.Wednesday;
                }
                if (days.Thursday)
                {
                    value += (int)DayOfWeekMask.Thursday;
                }
                if (days.Friday)
                {
                    value += (int)DayOfWeekMask.Friday;
                }
                if (days.Saturday)
                {
                    value += (int)DayOfWeekMask.Saturday;
                }
            }
            else if (entity.RepeatType == RepeatTypes.EveryMonth)
            {
                // A zero month day means a monthly repeat by weekday, encoded as 2 raised to the
                // start's DayOfWeek with Sunday as 0, so a Wednesday start gives 2^3 = 8.
                if (entity.RepeatObj.ByMonthday == 0)
                {
                    DayOfWeek day = entity.Eventdtstart.DayOfWeek;

                    //星期日到星期六分别为0到6
                    //需与按周计算值结合
                    //0代表周日
                    iDay = Convert.ToInt32(day);
                    value = Convert.ToInt32(Math.Pow(Convert.ToDouble(2), Convert.ToDouble(iDay)));
                }
            }
						
			//七位组合，值从0到127
            return value;

        }

    }

}
