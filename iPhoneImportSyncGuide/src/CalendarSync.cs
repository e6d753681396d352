/*
 * Imports calendars saved in calendar.dat in the temporary folder into the device's calendar
 * database. Import reads the file with TableToEntity and downloads the device database to a local
 * temp file. It merges the calendars into that file through CalendarDB, raising SyncProgress as it
 * goes, then uploads the merged file and sets its mode to 755. Handlers share one progress
 * arguments object, so setting Interrupt on it stops the merge and skips the upload. EntityToTable
 * writes the same two-table DataSet layout, with tables named calendar and event, that
 * TableToEntity reads back.
 */
using System;
using System.Data;
using System.IO;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using PriviZo.SDK.Utility;
using PriviZo.Mobile.iPhone;
using AndoridSyncGuide;
using CalendarEventEntity = AndoridSyncGuide.Calendar.CalendarEventEntity;
using RepeatTypes = AndoridSyncGuide.Calendar.RepeatTypes;
using Util = AndoridSyncGuide.Common;

namespace iPhoneImportSyncGuide
{
    /// <summary>
    /// Has the same parameters and result as the anonymous method Import passes to
    /// ImportCalendarList, which returns false once a handler has set Interrupt.
    /// </summary>
    public delegate bool CalendarSyncCallback(int total, int current, string title);

    public class CalendarSync:SyncInterface
    {
        /// <summary>
        /// Device connection used to download, upload and set attributes; Import does nothing and
        /// returns false when it is null or not connected.
        /// </summary>
        iPhoneInterface iphone;

        /// <summary>
        /// Device path of the database that is downloaded, merged and uploaded; the constructor may
        /// rewrite it for the device's version.
        /// </summary>
        string Calendar_DB = @"/private/var/root/Library/Calendar/Calendar.sqlitedb";
        string Calendar_Folder = @"/private/var/root/Library/Calendar";

        /// <summary>
        /// Import joins this folder to \calendar.dat by plain string concatenation, so C:\tmp
        /// becomes C:\tmp\calendar.dat.
        /// </summary>
        string tmpFolder = string.Empty;

        public CalendarSync(iPhoneInterface iphone, string tmpFolder)
        {
            this.iphone = iphone;
            this.tmpFolder = tmpFolder;

            // At VersionNumber 113 and above, Replace turns
            // /private/var/root/Library/Calendar/Calendar.sqlitedb into
            // /private/var/mobile/Library/Calendar/Calendar.sqlitedb. VersionNumber is read here
            // without a null check, so iphone must not be null when the object is built.
            if (iphone.VersionNumber >= 113)
            {
                this.Calendar_DB = this.Calendar_DB.Replace("root", "mobile");
                this.Calendar_Folder = this.Calendar_Folder.Replace("root", "mobile");
            }
        }

        /// <summary>
        /// Raised from Import with one shared SyncProgressEventArgs; a handler may set Interrupt on
        /// it to stop the merge and skip the upload.
        /// </summary>
        public event EventHandler<SyncProgressEventArgs> SyncProgress;
        /// <summary>
        /// Raised at the end of Import whenever the device is connected, after a success, an empty
        /// input or a caught failure alike; LastErr carries any caught exception.
        /// </summary>
        public event EventHandler<SyncCompletedEventArgs> SyncCompleted;

        public bool Import()
        {
            // True once the merged database is uploaded; SyncCompleted and LastErr tell the rest.
            bool bResult = false;

            if (this.iphone != null && this.iphone.IsConnected)
            {
                // The callback fills in Total and Step. Every SyncProgress call gets this same
                // object, so an Interrupt flag set by a handler is visible to the callback and to
                // the upload check.
                SyncProgressEventArgs argp = new SyncProgressEventArgs(0, 0, "calendar");
                SyncCompletedEventArgs arge = new SyncCompletedEventArgs("calendar");
                // Declared outside try so finally can delete the downloaded copy; it stays null,
                // and nothing is deleted, when there is no input to import.
                string tmpcalendardb = null;
                
                try
                {
                    // A missing calendar.dat or an empty list skips all device work; SyncCompleted
                    // is still raised and Import returns false.
                    string calendardat = this.tmpFolder + @"\calendar.dat";
                    if (System.IO.File.Exists(calendardat))
                    {
                        List<CalendarEntity> calendarlist = TableToEntity(calendardat);
                        if (calendarlist != null && calendarlist.Count > 0)
                        {
                            // GetTempFileName creates an empty local file that DownFromPhone fills
                            // with the device database; finally removes it even when the download
                            // fails.
                            tmpcalendardb = System.IO.Path.GetTempFileName();
                            if (this.iphone.DownFromPhone(this.Calendar_DB, tmpcalendardb))
                            {
                                // The using block disposes CalendarDB before the upload starts, so
                                // the upload works on the file as the merge left it.
                                using (CalendarDB db = new CalendarDB(tmpcalendardb, this.iphone.VersionNumber))
                                {
                                    // Each time ImportCalendarList calls back, the callback copies
                                    // total, current and title into argp, formats the localized
                                    // text and raises SyncProgress. With the default text, title
                                    // Work, current 3 and total 10 show Work with ( 3/10 ). It
                                    // returns false once Interrupt is set.
                                    db.ImportCalendarList(calendarlist, delegate(int total, int current, string title)
                                    {
                                        argp.Total = total;
                                        argp.Step = current;
                                        argp.Text = string.Format(LanguageManager.GetInstance().GetString("iPhoneSyncGuide.Message.ImportCalendarStyle", "正在导入日历『{0}』...( {1}/{2} )"), title, argp.Step, argp.Total);
                                        if (this.SyncProgress != null)
                                        {
                                            this.SyncProgress(this, argp);
                                        }

                                        if (argp.Interrupt)
                                        {
                                            return false;
                                        }
                                        else
                                        {
                                            return true;
                                        }
                                    });
                                }

                                // An interrupted merge leaves the device database untouched:
                                // finally deletes the merged temp file and Import returns false.
                                if (!argp.Interrupt)
                                {
                                    argp.Text = LanguageManager.GetInstance().GetString("iPhoneSyncGuide.Message.UploadCalendarDB", "正在上传行事历数据库 ...");
                                    if (this.SyncProgress != null)
                                    {
                                        this.SyncProgress(this, argp);
                                    }

                                    // SetAttribute is applied only when the copy succeeds.
                                    bool uploadDB = this.iphone.CopyToPhone(tmpcalendardb, this.Calendar_DB);
                                    bResult = uploadDB;
                                    if (uploadDB)
                                    {
                                        string ret = string.Empty;
                                        // Mode 755 is applied to the uploaded database path; the
                                        // output text returned in ret is not used.
                                        this.iphone.SetAttribute(this.Calendar_DB, "755", out ret);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception err)
                {
                    // Any exception ends the import here, including a parse error from
                    // TableToEntity or a failing device call. bResult keeps its value, which is
                    // true only if the upload had already succeeded, for example when SetAttribute
                    // throws.
                    arge.LastErr = err;
                }
                finally
                {
                    // Runs after success, interruption or an exception, so the downloaded copy is
                    // removed before Import returns.
                    if (tmpcalendardb != null)
                        File.Delete(tmpcalendardb);
                }

                if (this.SyncCompleted != null)
                {
                    this.SyncCompleted(this, arge);
                    // DoEvents lets the Windows Forms message loop process pending messages, such
                    // as UI updates made by the completion handler, before Import returns.
                    Application.DoEvents();
                }
            }
            return bResult;
        }

        /// <summary>
        /// Serializes calendars and their events with Common.Serialize as a DataSet named
        /// CalendarInfo, using the table and column names TableToEntity reads. An event row's
        /// calendarid comes from the event's own CalendarID, and TableToEntity regroups events by
        /// that value, not by the enclosing calendar. repeatstart is always written as
        /// DateTime.MinValue, and interval, byweek, bymonthweek and bymonthday are declared but
        /// never filled. A null or empty list still writes both empty tables.
        /// </summary>
        private void EntityToTable(List<CalendarEntity> calendarList, string tableFile)
        {
            DataTable calendarTable = new DataTable("calendar");
            DataColumn calendarColumn;
            calendarColumn = new DataColumn();
            calendarColumn.DataType = typeof(Int32);
            calendarColumn.ColumnName = "rowid";
            calendarTable.Columns.Add(calendarColumn);

            calendarColumn = new DataColumn();
            calendarColumn.DataType = typeof(string);
            calendarColumn.ColumnName = "title";
            calendarTable.Columns.Add(calendarColumn);

            calendarColumn = new DataColumn();
            calendarColumn.DataType = typeof(bool);
            calendarColumn.ColumnName = "readonly";
            calendarTable.Columns.Add(calendarColumn);

            calendarColumn = new DataColumn();
            calendarColumn.DataType = typeof(bool);
            calendarColumn.ColumnName = "hidden";
            calendarTable.Columns.Add(calendarColumn);

            calendarColumn = new DataColumn();
            calendarColumn.DataType = typeof(bool);
            calendarColumn.ColumnName = "colordisplay";
            calendarTable.Columns.Add(calendarColumn);

            calendarColumn = new DataColumn();
            calendarColumn.DataType = typeof(string);
            calendarColumn.ColumnName = "color";
            calendarTable.Columns.Add(calendarColumn);


            DataTable eventTable = new DataTable("event");
            DataColumn eventColumn;
            eventColumn = new DataColumn();
            eventColumn.DataType = typeof(Int32);
            eventColumn.ColumnName = "rowid";
            eventTable.Columns.Add(eventColumn);

            eventColumn = new DataColumn();
            eventColumn.DataType = typeof(Int32);
            eventColumn.ColumnName = "calendarid";
            eventTable.Columns.Add(eventColumn);

            eventColumn = new DataColumn();
            eventColumn.DataType = typeof(string);
            eventColumn.ColumnName = "title";
            eventTable.Columns.Add(eventColumn);

            eventColumn = new DataColumn();
            eventColumn.DataType = typeof(string);
            eventColumn.ColumnName = "location";
            eventTable.Columns.Add(eventColumn);

            eventColumn = new DataColumn();
            eventColumn.DataType = typeof(string);
            eventColumn.ColumnName = "description";
            eventTable.Columns.Add(eventColumn);

            eventColumn = new DataColumn();
            eventColumn.DataType = typeof(DateTime);
            eventColumn.ColumnName = "start";
            eventTable.Columns.Add(eventColumn);

            eventColumn = new DataColumn();
            eventColumn.DataType = typeof(DateTime);
            eventColumn.ColumnName = "end";
            eventTable.Columns.Add(eventColumn);

            eventColumn = new DataColumn();
            eventColumn.DataType = typeof(string);
            eventColumn.ColumnName = "timezone";
            eventTable.Columns.Add(eventColumn);

            eventColumn = new DataColumn();
            eventColumn.DataType = typeof(int);
            eventColumn.ColumnName = "weekstart";
            eventTable.Columns.Add(eventColumn);

            eventColumn = new DataColumn();
            eventColumn.DataType = typeof(bool);
            eventColumn.ColumnName = "allday";
            eventTable.Columns.Add(eventColumn);

            eventColumn = new DataColumn();
            eventColumn.DataType = typeof(int);
            eventColumn.ColumnName = "repeat";
            eventTable.Columns.Add(eventColumn);

            eventColumn = new DataColumn();
            eventColumn.DataType = typeof(DateTime);
            eventColumn.ColumnName = "repeatstart";
            eventTable.Columns.Add(eventColumn);

            eventColumn = new DataColumn();
            eventColumn.DataType = typeof(DateTime);
            eventColumn.ColumnName = "repeatend";
            eventTable.Columns.Add(eventColumn);

            eventColumn = new DataColumn();
            eventColumn.DataType = typeof(bool);
            eventColumn.ColumnName = "alert";
            eventTable.Columns.Add(eventColumn);

            eventColumn = new DataColumn();
            eventColumn.DataType = typeof(int);
            eventColumn.ColumnName = "alertbefore";
            eventTable.Columns.Add(eventColumn);

            eventColumn = new DataColumn();
            eventColumn.DataType = typeof(int);
            eventColumn.ColumnName = "realertbefore";
            eventTable.Columns.Add(eventColumn);

            eventColumn = new DataColumn();
            eventColumn.DataType = typeof(Int32);
            eventColumn.ColumnName = "orgeventid";
            eventTable.Columns.Add(eventColumn);

            eventColumn = new DataColumn();
            eventColumn.DataType = typeof(string);
            eventColumn.ColumnName = "interval";
            eventTable.Columns.Add(eventColumn);

            eventColumn = new DataColumn();
            eventColumn.DataType = typeof(string);
            eventColumn.ColumnName = "byweek";
            eventTable.Columns.Add(eventColumn);

            eventColumn = new DataColumn();
            eventColumn.DataType = typeof(string);
            eventColumn.ColumnName = "bymonthweek";
            eventTable.Columns.Add(eventColumn);

            eventColumn = new DataColumn();
            eventColumn.DataType = typeof(string);
            eventColumn.ColumnName = "bymonthday";
            eventTable.Columns.Add(eventColumn);

            if (calendarList != null && calendarList.Count > 0)
            {
                foreach (CalendarEntity Calendar in calendarList)
                {
                    DataRow row = calendarTable.NewRow();
                    row["rowid"] = Calendar.ID;
                    row["title"] = Calendar.Title;
                    row["readonly"] = Calendar.ReadOnly;
                    row["hidden"] = Calendar.Hidden;
                    row["colordisplay"] = Calendar.ColorDisplay;

                    // Colour is stored as decimal R,G,B text such as 255,128,0, without alpha;
                    // TableToEntity parses this form back.
                    row["color"] = string.Format("{0},{1},{2}", Calendar.Color.R, Calendar.Color.G, Calendar.Color.B);

                    calendarTable.Rows.Add(row);

                    if (Calendar.EventList != null && Calendar.EventList.Count > 0)
                    {
                        foreach (CalendarEventEntity Event in Calendar.EventList)
                        {
                            DataRow erow = eventTable.NewRow();
                            erow["rowid"] = Event.ID;
                            erow["calendarid"] = Event.CalendarID;
                            erow["title"] = Event.Name;
                            erow["location"] = Event.Location;
                            erow["description"] = Event.Description;
                            erow["start"] = Event.Start;
                            erow["end"] = Event.End;
                            erow["timezone"] = Event.TimeZone;
                            erow["weekstart"] = Event.WeekStart;
                            erow["allday"] = Event.IsAllDay;
                            erow["repeat"] = (int)Event.RepeatType;
                            erow["repeatstart"] = DateTime.MinValue;
                            erow["repeatend"] = Event.EndRepeatDate;
                            erow["alert"] = Event.Alert;
                            erow["alertbefore"] = Event.AlertBefore;
                            erow["realertbefore"] = Event.ReAlertBefore;
                            erow["orgeventid"] = Event.OrigEventID;

                            eventTable.Rows.Add(erow);
                        }
                    }
                }
            }

            DataSet dataSet = new DataSet("CalendarInfo");
            dataSet.Tables.Add(calendarTable);
            dataSet.Tables.Add(eventTable);
            Common.Serialize<DataSet>(tableFile, dataSet);
        }

        /// <summary>
        /// Rebuilds the calendar list, with each calendar's events attached, from a DataSet in
        /// EntityToTable's layout. Returns null when the file is missing or deserializes to null or
        /// to a set with no tables, and an empty list when the calendar table is absent or empty.
        /// Each cell goes through Util.GetValue with a fallback as its second argument, such as 1
        /// for ids, _float for the time zone and -1 for ReAlertBefore.
        /// </summary>
        private List<CalendarEntity> TableToEntity(string calendardat)
        {
            if (System.IO.File.Exists(calendardat))
            {
                DataSet dataSet = Common.Deserialize<DataSet>(calendardat);

                if (dataSet != null && dataSet.Tables.Count > 0)
                {
                    // Tables are looked up by name; a set without an event table still yields
                    // calendars, each with no events.
                    DataTable calendarTable = dataSet.Tables["calendar"];
                    DataTable eventTable = dataSet.Tables["event"];

                    List<CalendarEntity> calendarList = new List<CalendarEntity>();
                    if (calendarTable != null && calendarTable.Rows.Count > 0)
                    {
                        foreach (DataRow calendarRow in calendarTable.Rows)
                        {
                            CalendarEntity calendarEntity = new CalendarEntity();
                            calendarEntity.ID = Util.GetValue<Int32>(calendarRow["rowid"], 1);
                            calendarEntity.Title = Util.GetValue<string>(calendarRow["title"], string.Empty);
                            calendarEntity.ReadOnly = Util.GetValue<bool>(calendarRow["readonly"], false);
                            calendarEntity.Hidden = Util.GetValue<bool>(calendarRow["hidden"], false);
                            calendarEntity.ColorDisplay = Util.GetValue<bool>(calendarRow["colordisplay"], false);

                            string color = Util.GetValue<string>(calendarRow["color"], string.Empty);
                            // Only a value with exactly three comma-separated parts sets Color, so
                            // 12,34,56 gives Color.FromArgb(12,34,56) with full alpha. An empty or
                            // otherwise shaped string leaves the entity's default colour. A
                            // non-integer or out-of-range part makes the parse or FromArgb throw,
                            // and Import catches it.
                            string[] splitResult = color.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                            if (splitResult != null && splitResult.Length == 3)
                            {
                                calendarEntity.Color = Color.FromArgb(int.Parse(splitResult[0]),
                                    int.Parse(splitResult[1]),
                                    int.Parse(splitResult[2]));
                            }

                            if (eventTable != null && eventTable.Rows.Count > 0)
                            {
                                // Events are matched by calendarid, so calendar 3 uses the filter
                                // calendarid = 3. Events whose calendarid matches no calendar row
                                // are dropped, and calendars sharing an id each receive the same
                                // events.
                                DataRow[] eventrows = eventTable.Select(string.Format("calendarid = {0}", calendarEntity.ID));
                                if (eventrows != null && eventrows.Length > 0)
                                {
                                    foreach (DataRow eventRow in eventrows)
                                    {
                                        CalendarEventEntity eventEntity = new CalendarEventEntity();
                                        eventEntity.ID = Util.GetValue<Int32>(eventRow["rowid"], 1);
                                        eventEntity.CalendarID = Util.GetValue<Int32>(eventRow["calendarid"], 1);
                                        eventEntity.Name = Util.GetValue<string>(eventRow["title"], string.Empty);
                                        eventEntity.Location = Util.GetValue<string>(eventRow["location"], string.Empty);
                                        eventEntity.Description = Util.GetValue<string>(eventRow["description"], string.Empty);
                                        eventEntity.Start = Util.GetValue<DateTime>(eventRow["start"], DateTime.MinValue);
                                        eventEntity.End = Util.GetValue<DateTime>(eventRow["end"], DateTime.MinValue);
                                        eventEntity.TimeZone = Util.GetValue<string>(eventRow["timezone"], "_float");
                                        eventEntity.WeekStart = Util.GetValue<int>(eventRow["weekstart"], 0);
                                        eventEntity.IsAllDay = Util.GetValue<bool>(eventRow["allday"], false);
                                        eventEntity.RepeatType = (RepeatTypes)Util.GetValue<int>(eventRow["repeat"], 0);
                                        // An empty or MinValue repeatend marks the event as
                                        // repeating with no end date; the None check below clears
                                        // this so a non-repeating event is never marked as
                                        // repeating forever.
                                        eventEntity.RepeatForever = Util.GetValue<DateTime>(eventRow["repeatend"], DateTime.MinValue) == DateTime.MinValue ? true : false;
                                        eventEntity.EndRepeatDate = Util.GetValue<DateTime>(eventRow["repeatend"], DateTime.MinValue);
                                        if (eventEntity.RepeatType == RepeatTypes.None)
                                            eventEntity.RepeatForever = false;

                                        eventEntity.Alert = Util.GetValue<bool>(eventRow["alert"], false);
                                        eventEntity.AlertBefore = Util.GetValue<int>(eventRow["alertbefore"], 0);
                                        eventEntity.ReAlertBefore = Util.GetValue<int>(eventRow["realertbefore"], -1);
                                        eventEntity.OrigEventID = Util.GetValue<int>(eventRow["orgeventid"], 0);

                                        calendarEntity.EventList.Add(eventEntity);
                                    }
                                }
                            }

                            calendarList.Add(calendarEntity);
                        }
                    }

                    return calendarList;
                }
            }

            return null;
        }
    }
}
