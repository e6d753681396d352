/*
 * Mirrors an Android device's calendar SQLite database on the PC. It pulls the database file over
 * the device connection into a temp file, reads calendars and events from that copy, and writes
 * imported calendars, events, reminders and expanded occurrence rows back into the same local
 * copy. One shared object is created through GetInstance, and its constructor opens the data
 * access object only when the download produced a non-empty file. Reads turn the stored
 * millisecond timestamps into DateTime values. Imports go through ImportCalendarList, which finds
 * or creates a calendar for each source row and then, for each of its event rows, builds an
 * entity, picks the next event id, inserts the event, clears rows left under that id and writes
 * fresh reminder and instance rows. Every query goes through the one dataAccess object and its
 * connection; several methods open that connection on demand, and AddCalendar closes it when it
 * finishes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Data;
using System.Data.Common;
using PriviZo.quaroVel;
using AndoridSyncGuide.AndroidDevice;

namespace AndoridSyncGuide.Calendar
{
    /// <summary>
    /// Wraps the local copy of the device calendar database, with one object shared by all callers
    /// through GetInstance.
    /// </summary>
    public class CalendarDB
    {
        #region constant

        /// <summary>
        /// Local copy in the PC suite temp folder. Every download overwrites this same path, and
        /// the SQLiteDataAccess object is opened on it.
        /// </summary>
        static string localFile = Path.Combine(Common.GetPcSuiteTemp(), "calendar.db");
        /// <summary>
        /// Path of the calendar provider database on the device, pulled by DownloadDBFile.
        /// </summary>
        static string remoteFile = "/data/data/com.android.providers.calendar/databases/calendar.db";

        #endregion

        #region Field

        /// <summary>
        /// Filled once by GetInstance. Later calls return this object even when they pass a
        /// different adb argument.
        /// </summary>
        private static CalendarDB instance = null;
        /// <summary>
        /// Guards the creation of instance so that two threads cannot both build the object, and so
        /// both download the file.
        /// </summary>
        private static readonly object locker = new object();
        /// <summary>
        /// Connection taken from dataAccess. It stays null when the first download fails, and so
        /// does dataAccess.
        /// </summary>
        private DbConnection calendarConn;
        /// <summary>
        /// Device link used by DownloadDBFile. When it is null, a download never succeeds.
        /// </summary>
        private AndroidImplement adb;
        /// <summary>
        /// Runs every query against the local file. The lookup helpers check it for null, but most
        /// other methods use it directly.
        /// </summary>
        private SQLiteDataAccess dataAccess;

        #endregion

        #region constructor

        /// <summary>
        /// Downloads the database once and opens it only on success. After a failed download,
        /// methods that call dataAccess without a null check throw NullReferenceException, while
        /// GetCalendarIdByTitle, GetMaxCalendarId and GetGMailName return their defaults (-1 or an
        /// empty string).
        /// </summary>
        private CalendarDB(AndroidImplement adb)
        {
            this.adb = adb;
            if (DownloadDBFile())
            {
                dataAccess = new SQLiteDataAccess(localFile);
                calendarConn = dataAccess.Connection;
            }
        }

        /// <summary>
        /// Obtains the single calendar DB object.
        /// </summary>
        /// <returns>calendar DB object</returns>
        public static CalendarDB GetInstance(AndroidImplement adb)
        {
            // Double-checked locking: the outer test avoids taking the lock once the object
            // exists, and the inner test stops a second thread that waited on the lock from
            // building a second object.
            if (CalendarDB.instance == null)
            {
                lock (CalendarDB.locker)
                {
                    if (CalendarDB.instance == null)
                    {
                        CalendarDB.instance = new CalendarDB(adb);
                    }
                }
            }
            return CalendarDB.instance;
        }

        #endregion

        #region  DOWNLOAD FROM PHONE
        /// <summary>
        /// Returns true only when the transfer reports Success and the local file then exists with
        /// a length above zero. It can be called again to refresh the copy. It does not build a new
        /// SQLiteDataAccess, so the existing one keeps pointing at the same local path, and the
        /// methods that check the connection state reopen it when they need it.
        /// </summary>
        public bool DownloadDBFile()
        {
            bool ret = false;
            if (adb != null)
            {
                if (dataAccess != null)
                {
                    // Closes the open connection before the pull so that it is not holding the
                    // file while the download replaces it.
                    dataAccess.Connection.Close();
                }
                TransferResult te = adb.DownloadFile(remoteFile, localFile);

                if(te == TransferResult.Success)
                {
                    if(File.Exists(localFile))
                    {
                        FileInfo fileInfo = new FileInfo(localFile);
                        // A zero-length file counts as a failed download, so an empty pull is
                        // never opened as a database.
                        if (fileInfo.Length > 0)
                            ret = true;
                    }
                }
            }

            return ret;
        }
        #endregion

        #region create dataSet

        /// <summary>
        /// Builds an empty two-table schema for callers to fill before they call
        /// ImportCalendarList. The table order is significant, because the import reads Tables[0]
        /// as calendars and Tables[1] as events and joins them on event calendarid equal to
        /// calendar rowid. The column names are the keys that ImportCalendarList and
        /// BuildCalendarEventEntity read.
        /// </summary>
        public DataSet BuildCalendarDataSet()
        {
            DataSet calendarDS = new DataSet("Calendar");
            #region calendar

            DataTable calendarTable = new DataTable("calendar");
            calendarDS.Tables.Add(calendarTable);

            // The source calendar id. Event rows point to it through calendarid. It is not the id
            // the calendar gets on the device.
            calendarTable.Columns.Add(new DataColumn("rowid", typeof(Int32)));
            calendarTable.Columns.Add(new DataColumn("title", typeof(string)));
            calendarTable.Columns.Add(new DataColumn("readonly", typeof(bool)));
            calendarTable.Columns.Add(new DataColumn("hidden", typeof(bool)));
            // The import path reads title, hidden and color from this table. colordisplay and
            // readonly are defined here, but that path never reads them.
            calendarTable.Columns.Add(new DataColumn("colordisplay", typeof(string)));
            calendarTable.Columns.Add(new DataColumn("color", typeof(string)));
            #endregion

            #region event
            DataTable eventTable = new DataTable("event");
            calendarDS.Tables.Add(eventTable);

            eventTable.Columns.Add(new DataColumn("rowid", typeof(Int32)));
            eventTable.Columns.Add(new DataColumn("calendarid", typeof(Int32)));
            eventTable.Columns.Add(new DataColumn("title", typeof(string)));
            eventTable.Columns.Add(new DataColumn("location", typeof(string)));
            eventTable.Columns.Add(new DataColumn("description", typeof(string)));
            // start is required for import, because Convert.ToDateTime on DBNull throws. end may
            // be DBNull; the entity's End then keeps its default value, and InsertEvents takes the
            // shape without dtend.
            eventTable.Columns.Add(new DataColumn("start", typeof(DateTime)));
            eventTable.Columns.Add(new DataColumn("end", typeof(DateTime)));
            eventTable.Columns.Add(new DataColumn("timezone", typeof(string)));
            // weekstart and allday go through Convert without a DBNull check, so an import row
            // must fill them.
            eventTable.Columns.Add(new DataColumn("weekstart", typeof(Int32)));
            eventTable.Columns.Add(new DataColumn("allday", typeof(bool)));

            // Holds the integer value of a RepeatTypes member. BuildCalendarEventEntity casts it
            // straight to the enum.
            eventTable.Columns.Add(new DataColumn("repeat", typeof(Int32)));
            eventTable.Columns.Add(new DataColumn("interval", typeof(Int32)));
            // byweek is cast to DayOfWeekMask and bymonthweek is handed to RepeatWays.GetByDay.
            // Both are read only for weekly, two-weekly and monthly repeats, and a DBNull value
            // counts as 0.
            eventTable.Columns.Add(new DataColumn("byweek", typeof(Int32)));
            eventTable.Columns.Add(new DataColumn("bymonthweek", typeof(Int32)));
            eventTable.Columns.Add(new DataColumn("bymonthday", typeof(Int32)));
            // repeatend sets the last repeat date. A DBNull value or DateTime.MinValue both mean
            // the repeat has no end date.
            eventTable.Columns.Add(new DataColumn("repeatstart", typeof(DateTime)));
            eventTable.Columns.Add(new DataColumn("repeatend", typeof(DateTime)));

            // When alert is true, alertbefore and realertbefore each become a reminder, measured
            // in minutes, if they are not DBNull. That gives zero to two reminders.
            eventTable.Columns.Add(new DataColumn("alert", typeof(bool)));
            eventTable.Columns.Add(new DataColumn("alertbefore", typeof(Int32)));
            eventTable.Columns.Add(new DataColumn("realertbefore", typeof(Int32)));
            eventTable.Columns.Add(new DataColumn("orgeventid", typeof(Int32)));
            #endregion

            return calendarDS;
        }
        #endregion

        #region Dispose

        /// <summary>
        /// Releases the data access object. The static instance is not cleared, so GetInstance
        /// keeps returning this same object afterwards.
        /// </summary>
        public void Dispose()
        {
            if (dataAccess != null)
            {
                dataAccess.Dispose();
            }
        }
        #endregion

        #region Calendar members

        /// <summary>
        /// Column aliases line up with the calendar table built by BuildCalendarDataSet (rowid,
        /// title, hidden, color). selected comes back under its own name, and readonly and
        /// colordisplay are not selected.
        /// </summary>
        public DataTable GetAllCalendars()
        {
            string selectSqlString = @"Select A._id as rowid ,A.name as title ,A.hidden as hidden, A.selected,A.color as color from [Calendars] A";
            return dataAccess.ExecuteDataTable(selectSqlString);
        }
        /// <summary>
        /// Returns only the events that have at least one row in Instances; the EXISTS filter
        /// leaves the rest out. The entities are built by the private overload below.
        /// </summary>
        public List<CalendarEventEntity> GetAllEventList()
        {
            List<CalendarEventEntity> listCalendarEventItem = new List<CalendarEventEntity>();
            #region  get all event with instance             
            string selectSqlString = "Select  B._id,B.dtstart,B.calendar_id,B.dtend,B.title ,B.eventLocation , B.description ,B.eventTimezone ,B.allDay,B.hasAlarm ," +
                                    " B.rrule  From [EVENTS] B where exists(select A.event_id from [INSTANCES] A where B._id =A.event_id)";

            listCalendarEventItem = GetAllEventList(selectSqlString);
            #endregion
            return listCalendarEventItem;
        }
        /// <summary>
        /// Returns the end of the earliest occurrence of the event, or DateTime.MinValue when the
        /// event has no Instances row. GetAllEventList treats MinValue as "not found".
        /// </summary>
        private DateTime GetEndDateByEventIdFromInstance(string id)
        {
            DateTime enddate = new DateTime();
            DataTable dt = new DataTable();
            // Ordering by end in ascending order and taking one row gives the smallest end value.
            // The id is formatted straight into the SQL text.
            string selectSqlString = @"Select A.end  from [Instances] A WHERE A.event_id ={0} order by A.end limit 1 ";
            selectSqlString = string.Format(selectSqlString, id);
            dt = dataAccess.ExecuteDataTable(selectSqlString);
            if (dt.Rows.Count > 0)
            {
                // Instances stores milliseconds, and the integer division drops the sub-second
                // part. For example, 3,600,500 becomes 3,600 seconds, which is the base moment
                // plus one hour.
                Int64 iTimeEnd = Convert.ToInt64(dt.Rows[0]["end"]) / 1000;
                enddate = DateTime.Parse("1970-01-01 08:00").AddSeconds(iTimeEnd);
            }
            return enddate;
        }
        /// <summary>
        /// Runs the given SELECT and maps each row to a CalendarEventEntity. The SQL must return
        /// the columns read below (_id, dtstart, dtend, calendar_id, title, eventLocation,
        /// description, eventTimezone, allDay, hasAlarm, rrule). Any conversion error ends the
        /// whole read, and the caller gets the exception, not a partial list.
        /// </summary>
        private List<CalendarEventEntity> GetAllEventList(string sql)
        {
            List<CalendarEventEntity> listCalendarEventItem = new List<CalendarEventEntity>();
            try
            {
                DataTable dt = dataAccess.ExecuteDataTable(sql);
                if (dt != null && dt.Rows.Count > 0)
                {
                    DateTime dateTimeStart;
                    // Declared outside the loop, but both branches below assign it on every row,
                    // so no end value carries over from one event to the next.
                    DateTime dateTimeEnd = new DateTime();
                    foreach (DataRow dr in dt.Rows)
                    {
                        CalendarEventEntity calendarEventItem = new CalendarEventEntity();
                        // dtstart is in milliseconds. Convert.ToInt64 throws on a DBNull dtstart,
                        // which stops the whole list.
                        Int64 iTimeStart = Convert.ToInt64(dr["dtstart"]) / 1000;
                        dateTimeStart = DateTime.Parse("1970-01-01 08:00").AddSeconds(iTimeStart);
                        // The end time comes from the first source that has one: dtend, then the
                        // earliest Instances end, then start plus one hour. For example, with
                        // dtstart equal to the base plus 10 hours, no dtend and no Instances row,
                        // the end is the base plus 11 hours.
                        if (!Convert.IsDBNull(dr["dtend"]))
                        {
                            Int64 iTimeEnd = Convert.ToInt64(dr["dtend"]) / 1000;
                            dateTimeEnd = DateTime.Parse("1970-01-01 08:00").AddSeconds(iTimeEnd);
                        }
                        else
                        {
                            dateTimeEnd = GetEndDateByEventIdFromInstance(dr["_id"].ToString());
                            if (dateTimeEnd == DateTime.MinValue)
                            {
                                dateTimeEnd = dateTimeStart.AddHours(1);
                            }
                        }
                        calendarEventItem.ID = Convert.ToInt32(dr["_id"]);
                        // The as-casts turn a DBNull title, location, description or time zone
                        // into null rather than throwing.
                        calendarEventItem.Name = dr["title"] as string;
                        calendarEventItem.Location = dr["eventLocation"] as string;
                        calendarEventItem.Description = dr["description"] as string;
                        calendarEventItem.Eventdtstart = dateTimeStart;
                        calendarEventItem.Eventdtend = dateTimeEnd;
                        calendarEventItem.TimeZone = dr["eventTimezone"] as string;
                        // Only a stored 1 counts as all-day. Any other number gives false, and
                        // DBNull throws.
                        calendarEventItem.IsAllDay = Convert.ToInt32(dr["allDay"]) == 1 ? true : false;
                        // When calendar_id is DBNull, CalendarID keeps the entity's default value.
                        if (!Convert.IsDBNull(dr["calendar_id"]))
                        {
                            calendarEventItem.CalendarID = Convert.ToInt32(dr["calendar_id"]);
                        }
                        // hasAlarm follows the same rule as allDay: 1 means true, any other number
                        // means false, and DBNull throws.
                        if (Convert.ToInt32(dr["hasAlarm"]) == 1)
                        {
                            calendarEventItem.Alert = true;
                        }
                        else
                        {
                            calendarEventItem.Alert = false;
                        }
                        // DBNull.ToString() returns an empty string, so an event with no rule
                        // takes the RepeatTypes.None branch below.
                        string rrule = dr["rrule"].ToString();
                        if (!string.IsNullOrEmpty(rrule))
                        {
                            // SplitRrule fills RepeatObj from the rule text. An empty Until
                            // afterwards is what marks the repeat as endless.
                            RepeatWays.SplitRrule(calendarEventItem.RepeatObj, rrule);
                            if (string.IsNullOrEmpty(calendarEventItem.RepeatObj.Until))
                            {
                                calendarEventItem.RepeatForever = true;
                            }
                            else
                            {
                                calendarEventItem.RepeatForever = false;
                            }
                            // The repeat type comes from the parsed frequency alone, so the
                            // interval has no effect on it.
                            calendarEventItem.RepeatType = this.SelectRepeat(calendarEventItem.RepeatObj);
                        }
                        else
                        {
                            calendarEventItem.RepeatType = RepeatTypes.None;
                        }

                        listCalendarEventItem.Add(calendarEventItem);
                    }

                }
            }
            catch (Exception)
            {
                throw;
            }

            return listCalendarEventItem;
        }
        /// <summary>
        /// Maps the rule frequency, compared case-insensitively through ToLower, to a repeat type.
        /// Any value other than the four listed gives None, and this mapping never produces
        /// Every2Weeks. A null Frequency would throw at ToLower.
        /// </summary>
        private RepeatTypes SelectRepeat(RepeatRlue repeatRlue)
        {
            RepeatTypes repeatType = RepeatTypes.None;
            switch (repeatRlue.Frequency.ToLower())
            {
                case "daily":
                    repeatType = RepeatTypes.EveryDay;
                    break;
                case "weekly":
                    repeatType = RepeatTypes.EveryWeek;
                    break;
                case "monthly":
                    repeatType = RepeatTypes.EveryMonth;
                    break;
                case "yearly":
                    repeatType = RepeatTypes.EveryYear;
                    break;
                default:
                    break;
            }
            return repeatType;
        }
        /// <summary>
        /// Returns every reminder row of one event (id, event id, minutes, method). The integer id
        /// is formatted straight into the SQL.
        /// </summary>
        public DataTable GetRemindersByEventId(int eventId)
        {
            string selectSqlString = @"Select A._id, A.event_id ,A.minutes,A.method from [Reminders] A where A.event_id ={0}";
            selectSqlString = string.Format(selectSqlString, eventId);
            return dataAccess.ExecuteDataTable(selectSqlString);
        }

        #region  save

        /// <summary>
        /// Imports each calendar row from the dataset built by BuildCalendarDataSet. A calendar is
        /// matched by title against an existing displayName and created when no match is found.
        /// Then the event rows whose calendarid equals the source rowid are inserted under the
        /// device calendar id. The callback reports progress once for each event.
        /// </summary>
        public void ImportCalendarList(DataSet ds, CalendarSyncCallback callback)
        {
            // The tables are taken by position, so the dataset must list the calendar table first
            // and the event table second.
            DataTable calendarTable = ds.Tables[0];
            DataTable eventTable = ds.Tables[1];

            if (calendarTable != null && calendarTable.Rows.Count > 0)
            {
                int calendarId;
                int sourceCalendarId;
                foreach (DataRow drCalendar in calendarTable.Rows)
                {
                    try
                    {
                        calendarId = -1;
                        // DataRow column lookup falls back to a case-insensitive match, so "Title"
                        // finds the title column. A result of -1 means either no match or no open
                        // database.
                        calendarId = GetCalendarIdByTitle(drCalendar["Title"].ToString());
                        sourceCalendarId = Convert.ToInt32(drCalendar["rowid"]);
                        // This is the id inside the dataset, used only to pick this calendar's
                        // event rows. It is never written to the device.
                        if (calendarId == -1)
                        {
                            string title = Convert.ToString(drCalendar["title"]);
                            bool hidden = Convert.ToBoolean(drCalendar["hidden"]);
                            // The color text is turned into the integer that is stored in
                            // Calendars.color.
                            int color = ConvertColor.GetAndroidColor(Convert.ToString(drCalendar["color"]));
                            // The title is used as both name and displayName, so a later import of
                            // the same title finds this calendar through GetCalendarIdByTitle. The
                            // timezone is left empty.
                            calendarId = AddCalendar(title, title,color , hidden, string.Empty);
                        }
                        // AddCalendar returns -1 on any failure, so the events of a calendar that
                        // could not be created are skipped without an error. An existing calendar
                        // with id 0 is skipped as well.
                        if (calendarId > 0)
                        {
                            // A DataTable.Select filter such as "calendarid=3". Because
                            // sourceCalendarId is an integer, the comparison is numeric.
                            string selectEventStr = "calendarid=" + sourceCalendarId + "";
                            DataRow[] drsEvents = ds.Tables[1].Select(selectEventStr);
                            if (drsEvents != null && drsEvents.Length > 0)
                            {
                                InsertEvents(calendarId, drsEvents, callback);
                            }
                        }
                    }
                    catch (Exception)
                    {

                        // Any error on one calendar ends the whole import and reaches the caller;
                        // the calendars that follow are not processed.
                        throw;
                    }

                }

            }
        }
        /// <summary>
        /// Returns the _id of the first Calendars row whose displayName equals the given text, or
        /// -1. It opens the shared connection when it is closed and leaves it open, closing only
        /// its own reader.
        /// </summary>
        private int GetCalendarIdByTitle(string displayName)
        {
            int calendarId = -1;
            if (dataAccess != null)
            {
                DbDataReader reader = null;
                try
                {
                    if (calendarConn.State != ConnectionState.Open)
                    {
                        calendarConn.Open();
                    }
                    // EscapeSql doubles each single quote, so a title like Team's is sent as
                    // 'Team''s' and the string literal stays intact.
                    string selectCalendarIdSql = "Select _id from [Calendars] where displayName ='" + EscapeSql(displayName) + "'";
                    reader = dataAccess.ExecuteReader(selectCalendarIdSql);
                    if (reader.Read())
                    {
                        calendarId = Convert.ToInt32(reader[0]);
                    }
                }
                finally
                {
                    if (reader != null)
                    {
                        reader.Close();
                    }
                }
            }
            return calendarId;
        }
        /// <summary>
        /// Creates a calendar row whose id is the current highest id plus one. For example, a
        /// highest id of 3 gives 4. Any exception inside, including a failure to read the highest
        /// id, is swallowed and gives -1. The shared connection is always closed when this method
        /// returns.
        /// </summary>
        private int AddCalendar(string name, string displayName, int color, bool hidden, string timezone)
        {
            int calendarId = -1;
            if (dataAccess != null)
            {
                DbTransaction dbTran = null;
                try
                {

                    if (calendarConn.State != ConnectionState.Open)
                    {
                        calendarConn.Open();
                    }
                    // The sync account name is read from _sync_state before the transaction
                    // begins. It is empty when that table has no rows.
                    string accountName = this.GetGMailName();
                    //添加Calendar
                    calendarId = this.GetMaxCalendarId();
                    calendarId = calendarId + 1;
                    // Only name falls back to the account name; displayName is stored exactly as
                    // it was passed in.
                    if (string.IsNullOrEmpty(name))
                    {
                        name = accountName;
                    }
                    // The transaction covers the single INSERT, so a failure leaves no partial
                    // calendar row.
                    dbTran = calendarConn.BeginTransaction();
                    // hidden is written as 0 or 1. access_level and selected are fixed values, and
                    // every text value goes through EscapeSql.
                    string addCalendarSql = @"insert into [Calendars] (_id,_sync_account, name,displayname,hidden,color,access_level,selected,timezone)" +
                                               "values(" + calendarId + ",'" + EscapeSql(accountName) + "', '" + EscapeSql(name) + "','" + EscapeSql(displayName) + "'," + Convert.ToInt32(hidden) + "," + color + ",700,1,'" + EscapeSql(timezone) + "')";
                    dataAccess.ExecuteNonQuery(addCalendarSql);
                    dbTran.Commit();
                }
                catch (Exception)
                {
                    // The id computed above is dropped, so the caller skips this calendar's
                    // events.
                    calendarId = -1;
                    if (dbTran != null)
                    {
                        dbTran.Rollback();
                    }

                }
                finally
                {
                    // Runs on both success and failure. Methods that check the connection state
                    // before use reopen it later.
                    calendarConn.Close();
                }
            }
            return calendarId;
        }
        /// <summary>
        /// Reads the highest _id in Calendars. It returns -1 only when there is no data access
        /// object or no row is read; a NULL maximum on an empty table makes Convert.ToInt32 throw
        /// instead.
        /// </summary>
        private int GetMaxCalendarId()
        {
            int calendarId = -1;
            if (dataAccess != null)
            {
                DbDataReader reader = null;
                try
                {
                    if (calendarConn.State != ConnectionState.Open)
                    {
                        calendarConn.Open();
                    }
                    string selectCalendarIdSql = "Select Max(_id) from [Calendars] ORDER BY _id desc";
                    reader = dataAccess.ExecuteReader(selectCalendarIdSql);
                    if (reader.Read())
                    {
                        calendarId = Convert.ToInt32(reader[0]);
                    }
                }
                finally
                {
                    if (reader != null)
                    {
                        reader.Close();
                    }
                }
            }
            return calendarId;
        }
        /// <summary>
        /// Returns the _sync_account of the first row the query yields, or an empty string when
        /// there is no row or no data access object. The shared connection is left open.
        /// </summary>
        private string GetGMailName()
        {
            string retName = string.Empty;
            if (dataAccess != null)
            {
                DbDataReader reader = null;
                try
                {
                    if (calendarConn.State != ConnectionState.Open)
                    {
                        calendarConn.Open();
                    }
                    string selectAccountNameSql = "Select _sync_account from [_sync_state]  desc limit 1";
                    reader = dataAccess.ExecuteReader(selectAccountNameSql);
                    if (reader.Read())
                    {
                        retName = reader[0].ToString();
                    }
                }
                finally
                {
                    if (reader != null)
                    {
                        reader.Close();
                    }
                }
            }
            return retName;
        }
        /// <summary>
        /// Turns each event row into an entity, reports progress, and inserts it under the target
        /// calendar id. The progress index grows only for rows that produce an entity. With three
        /// rows, the callback receives (3,1,name), (3,2,name) and (3,3,name), each before its event
        /// is written.
        /// </summary>
        private void InsertEvents(int calendarid, DataRow[] rows, CalendarSyncCallback callback)
        {
            #region  save
            int index = 0;
            if (rows != null && rows.Length > 0)
            {

                foreach (DataRow dr in rows)
                {
                    CalendarEventEntity calendarEventEntity = BuildCalendarEventEntity(dr);
                    if (calendarEventEntity != null)
                    {

                        if (callback != null)
                        {
                            callback(rows.Length, ++index, calendarEventEntity.Name);
                        }
                        // Overwrites whatever calendar id the row held with the device calendar id
                        // found or created by ImportCalendarList.
                        calendarEventEntity.CalendarID = calendarid;
                        this.AddCalendarEvent(calendarEventEntity);

                    }
                }

            }
            #endregion

        }
        /// <summary>
        /// Converts one dataset event row into an entity for insertion and returns null only for a
        /// null row. Start and Eventdtstart both take the start column. End is set only when end is
        /// not DBNull, so otherwise it keeps its default, which InsertEvents reads as "no end".
        /// </summary>
        private CalendarEventEntity BuildCalendarEventEntity(DataRow row)
        {
            CalendarEventEntity eEntity = null;
            if (row != null)
            {
                eEntity = new CalendarEventEntity();
                eEntity.Name = Convert.ToString(row["title"]);
                eEntity.Location = Convert.ToString(row["location"]);
                eEntity.Description = Convert.ToString(row["description"]);
                eEntity.Eventdtstart = Convert.ToDateTime(row["start"]);
                eEntity.Start = Convert.ToDateTime(row["start"]);
                if (!Convert.IsDBNull(row["end"]))
                {
                    eEntity.Eventdtend = Convert.ToDateTime(row["end"]);
                    eEntity.End = Convert.ToDateTime(row["end"]);
                }
                eEntity.WeekStart = Convert.ToInt32(row["weekstart"]);
                eEntity.IsAllDay = Convert.ToBoolean(row["allday"]);

                // The cast does not check the value, so an integer with no matching RepeatTypes
                // member passes through unchanged.
                eEntity.RepeatType = (RepeatTypes)Convert.ToInt32(row["repeat"]);
                RepeatTypes rptype = eEntity.RepeatType;

                // Each of the two alert columns adds a Reminders entry built from its minute
                // count, in the order alertbefore then realertbefore. When alert is false, no
                // reminders are added even if those columns hold values.
                eEntity.Alert = Convert.ToBoolean(row["alert"]);
                if (eEntity.Alert)
                {
                    if (!Convert.IsDBNull(row["alertbefore"]))
                    {
                        eEntity.Reminders.Add(new Reminders(Convert.ToInt32(row["alertbefore"])));
                    }
                    if (!Convert.IsDBNull(row["realertbefore"]))
                    {
                        eEntity.Reminders.Add(new Reminders(Convert.ToInt32(row["realertbefore"])));
                    }
                }

                if (!Convert.IsDBNull(row["repeatstart"]))
                {
                    Convert.ToDateTime(row["repeatstart"]);
                }
                DateTime dEndRepeat = new DateTime();
                // Both DBNull and DateTime.MinValue mean the repeat has no end date. dEndRepeat
                // then stays at its default, which the check further down also reads as "no end".
                if (!Convert.IsDBNull(row["repeatend"]) && Convert.ToDateTime(row["repeatend"]) != DateTime.MinValue)
                {
                    dEndRepeat = Convert.ToDateTime(row["repeatend"].ToString());
                }
                // Repeat details are filled only for repeating events, so RepeatObj keeps its
                // defaults when the type is None.
                if (eEntity.RepeatType != RepeatTypes.None)
                {
                    eEntity.RepeatObj.Frequency = RepeatWays.ConvertFrequency(eEntity.RepeatType);
                    if (!Convert.IsDBNull(row["interval"]))
                    {
                        // Every2Weeks always gets an interval of 2, whatever the stored interval
                        // says. This happens only when the interval column is not DBNull, because
                        // the whole block is skipped otherwise.
                        if (rptype == RepeatTypes.Every2Weeks)
                        {
                            eEntity.RepeatObj.Interval = 2;
                        }
                        else
                        {
                            eEntity.RepeatObj.Interval = Convert.ToInt32(row["interval"]);
                        }
                    }
                    // With an end date, the date part formatted as yyyyMMdd goes to ConvertUntil
                    // to build the rule's UNTIL value. Without one, Until stays unset.
                    if (dEndRepeat != DateTime.MinValue)
                    {
                        eEntity.EndRepeatDate = dEndRepeat;
                        eEntity.RepeatObj.Until = RepeatWays.ConvertUntil(eEntity.EndRepeatDate.Date.ToString("yyyyMMdd"));

                    }
                    // A BYDAY value is built only for weekly, two-weekly and monthly repeats.
                    // Daily and yearly repeats keep whatever StrByDay the entity already had.
                    if (rptype == RepeatTypes.EveryWeek || rptype == RepeatTypes.Every2Weeks || rptype == RepeatTypes.EveryMonth)
                    {
                        string byday = string.Empty;
                        int byWeek = 0;
                        if (!Convert.IsDBNull(row["byweek"]))
                        {
                            byWeek = Convert.ToInt32(row["byweek"]);
                        }
                        // A DBNull byweek leaves the mask at 0, which has no day bits set.
                        DayOfWeekMask byMask = (DayOfWeekMask)byWeek;

                        int byMonthWeek = 0;
                        if (!Convert.IsDBNull(row["bymonthweek"]))
                        {
                            byMonthWeek = Convert.ToInt32(row["bymonthweek"]);
                        }
                        if (rptype == RepeatTypes.EveryMonth)
                        {
                            // For monthly repeats, a non-null bymonthday is stored as the day of
                            // the month. InsertInstances later writes monthly rows for it when it
                            // is above 0.
                            if (!Convert.IsDBNull(row["bymonthday"]))
                            {
                                eEntity.RepeatObj.ByMonthday = Convert.ToInt32(row["bymonthday"]);
                            }
                        }

                        // The week of the month of the start date is passed to GetByDay along with
                        // the mask and the month week to build the BYDAY text.
                        int iweek = RepeatWays.WeekOfMonth(eEntity.Eventdtstart, true);
                        byday = RepeatWays.GetByDay(rptype, byMask, byMonthWeek, iweek);
                        eEntity.RepeatObj.StrByDay = byday;
                    }

                }

            }
            return eEntity;
        }
        /// <summary>
        /// Writes one event and its dependent rows in a fixed order: choose the id, insert the
        /// event, delete any alerts, instances and reminders already stored under that id, then
        /// insert reminders and instances. Deleting first means the new event starts with no old
        /// rows under its number. Errors from any step reach the caller.
        /// </summary>
        private bool AddCalendarEvent(CalendarEventEntity calendarEvent)
        {
            bool success = false;
            try
            {
                if (calendarEvent != null)
                {
                    // The id is the current highest event id plus one. The INSERT in InsertEvents
                    // does not list _id, so the database assigns the row id itself, while
                    // reminders and instances use this computed value.
                    calendarEvent.ID = this.GetEventsMaxID() + 1;
                    this.InsertEvents(calendarEvent);
                    this.DeleteAlert(calendarEvent.ID);
                    this.DeleteInstance(calendarEvent.ID);
                    this.DeleteReminders(calendarEvent.ID);
                    this.InsertReminders(calendarEvent);
                    this.InsertInstances(calendarEvent);
                    success = true;
                }
                else
                {
                    success = false;
                }
            }
            catch (Exception)
            {
                throw;
            }

            return success;

        }
        /// <summary>
        /// Returns the highest _id in Events, or 0 when the table is empty because MAX then yields
        /// DBNull. The first event imported into an empty table therefore gets id 1.
        /// </summary>
        private int GetEventsMaxID()
        {
            int maxId = 0;
            string sqlCommText = "select Max([Events]._id) as Rowid from [Events]";
            try
            {
                DbDataReader reader = this.dataAccess.ExecuteReader(sqlCommText);
                while (reader.Read())
                {
                    if (reader["Rowid"] != System.DBNull.Value)
                    {
                        maxId = Convert.ToInt32(reader["Rowid"]);
                    }
                }
                reader.Close();
            }
            catch (Exception)
            {
                throw;
            }
            return maxId;
        }
        /// <summary>
        /// Builds one of four INSERT shapes: repeating or not, and with or without an end time.
        /// Times are milliseconds from the base moment used by changeToUnixTime. Rows are marked
        /// dirty with _sync_dirty and _sync_mark set to 1, and the time zone is a fixed literal. It
        /// returns true whenever no exception is thrown.
        /// </summary>
        private bool InsertEvents(CalendarEventEntity calendarEvent)
        {
            string insertSql;
            bool ret = false;
            bool allday = false;
            string retmessage = "";
            string rrule;
            long unixdtstart;
            long unixdtend = 0;
            // StartSecond is added to the millisecond value exactly as stored in the entity, with
            // no unit conversion.
            unixdtstart = this.changeToUnixTime(calendarEvent.Start) + calendarEvent.StartSecond;
            // An End equal to DateTime.MinValue selects the shapes that leave out dtend and
            // lastDate. The allDay column itself still comes from IsAllDay.
            if (calendarEvent.End == System.DateTime.MinValue)
            {
                allday = true;
            }
            else
            {
                unixdtend = this.changeToUnixTime(calendarEvent.End) + calendarEvent.EndSecond;
            }
            if (calendarEvent.RepeatType != RepeatTypes.None)
            {
                // The rule text is built from RepeatObj only for repeating types. A non-repeating
                // event gets the shapes without an rrule column.
                rrule = RepeatWays.Rrule(calendarEvent.RepeatObj);
            }
            else
            {
                rrule = string.Empty;
            }
            try
            {
                if (string.IsNullOrEmpty(rrule))
                {
                    if (allday)
                    {
                        insertSql = string.Format("Insert Into [Events] (_sync_dirty,_sync_mark,title,eventLocation,description,dtstart,eventTimezone,allDay,hasAlarm,calendar_id) Values (1,1,'{0}','{1}','{2}',{3},'Europe/London',{4},{5},{6})",
                                                    EscapeSql(calendarEvent.Name), EscapeSql(calendarEvent.Location), EscapeSql(calendarEvent.Description), unixdtstart, calendarEvent.IsAllDay ? 1 : 0, calendarEvent.Alert ? 1 : 0, calendarEvent.CalendarID);
                        dataAccess.ExecuteNonQuery(insertSql);
                    }
                    else
                    {
                        // In this branch allday is false, so both conditional arguments give
                        // unixdtend, and lastDate is written equal to dtend.
                        insertSql = string.Format("Insert Into [Events] (_sync_dirty,_sync_mark,title,eventLocation,description,dtstart,dtend,eventTimezone,lastDate,allDay,hasAlarm,calendar_id) Values (1,1,'{0}','{1}','{2}',{3},{4},'Europe/London',{5},{6},{7},{8})",
                                                    EscapeSql(calendarEvent.Name), EscapeSql(calendarEvent.Location), EscapeSql(calendarEvent.Description), unixdtstart, allday ? System.DBNull.Value : (object)unixdtend, allday ? System.DBNull.Value : (object)unixdtend, calendarEvent.IsAllDay ? 1 : 0, calendarEvent.Alert ? 1 : 0, calendarEvent.CalendarID);
                        dataAccess.ExecuteNonQuery(insertSql);
                    }
                }
                else
                {
                    if (allday)
                    {
                        insertSql = string.Format("Insert Into [Events] (_sync_dirty,_sync_mark,title,eventLocation,description,dtstart,eventTimezone,allDay,rrule,hasAlarm,calendar_id) Values (1,1,'{0}','{1}','{2}',{3},'Europe/London',{4},'{5}',{6},{7})",
                                                    EscapeSql(calendarEvent.Name), EscapeSql(calendarEvent.Location), EscapeSql(calendarEvent.Description), unixdtstart, calendarEvent.IsAllDay ? 1 : 0, rrule, calendarEvent.Alert ? 1 : 0, calendarEvent.CalendarID);
                        dataAccess.ExecuteNonQuery(insertSql);
                    }
                    else
                    {
                        // A repeating event with an end writes both dtend and lastDate as the end
                        // of the first occurrence, along with the rule text.
                        insertSql = string.Format("Insert Into [Events] (_sync_dirty,_sync_mark,title,eventLocation,description,dtstart,dtend,eventTimezone,lastDate,allDay,rrule,hasAlarm,calendar_id) Values (1,1,'{0}','{1}','{2}',{3},{4},'Europe/London',{5},{6},'{7}',{8},{9})",
                                                    EscapeSql(calendarEvent.Name), EscapeSql(calendarEvent.Location), EscapeSql(calendarEvent.Description), unixdtstart, unixdtend, unixdtend, calendarEvent.IsAllDay ? 1 : 0, rrule, calendarEvent.Alert ? 1 : 0, calendarEvent.CalendarID);
                        dataAccess.ExecuteNonQuery(insertSql);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }

            if (string.IsNullOrEmpty(retmessage))
            {
                ret = true;
            }
            else
            {
                ret = false;
            }

            return ret;
        }
        /// <summary>
        /// Removes any CalendarAlerts rows of the event. It returns true or throws.
        /// </summary>
        private bool DeleteAlert(int eventID)
        {
            string retmessage = "";
            string deleteSqlFormat = "Delete From [CalendarAlerts] Where event_id = {0}";
            try
            {
                dataAccess.ExecuteNonQuery(string.Format(deleteSqlFormat, eventID));
            }
            catch (Exception)
            {
                throw;
            }

            return string.IsNullOrEmpty(retmessage);
        }
        /// <summary>
        /// Removes any Instances rows of the event. It returns true or throws.
        /// </summary>
        private bool DeleteInstance(int eventID)
        {
            string retmessage = "";
            string deleteSqlFormat = "Delete From [Instances] Where event_id = {0}";
            try
            {
                dataAccess.ExecuteNonQuery(string.Format(deleteSqlFormat, eventID));
            }
            catch (Exception)
            {
                retmessage = "false";
                throw;
            }

            return string.IsNullOrEmpty(retmessage);
        }
        /// <summary>
        /// Removes any Reminders rows of the event. It returns true or throws.
        /// </summary>
        private bool DeleteReminders(int eventID)
        {
            string retmessage = "";
            string deleteSqlFormat = "Delete From [Reminders] Where event_id = {0}";
            try
            {
                dataAccess.ExecuteNonQuery(string.Format(deleteSqlFormat, eventID));
            }
            catch (Exception)
            {
                throw;
            }

            return string.IsNullOrEmpty(retmessage);
        }
        /// <summary>
        /// When the entity has alerts, it joins one INSERT per reminder with semicolons, removes
        /// the last semicolon, and sends everything in a single call. Reminders of 10 and 30
        /// minutes give two statements. The method column is always 1. With no reminders, nothing
        /// is run.
        /// </summary>
        private void InsertReminders(CalendarEventEntity eEntity)
        {
            try
            {
                if (eEntity.Alert)
                {
                    string remindersql = string.Empty;
                    foreach (Reminders r in eEntity.Reminders)
                    {
                        remindersql += string.Format("Insert Into [Reminders](event_id,minutes,method) Values({0},{1},1)", eEntity.ID, r.Minutes)
                                     + ";";
                    }
                    if (remindersql.Length > 0)
                    {
                        remindersql = remindersql.Substring(0, remindersql.Length - 1);
                        dataAccess.ExecuteNonQuery(remindersql);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Doubles single quotes for use inside SQL string literals. A null value stays null, and
        /// string.Format writes it as an empty string, so the column receives ''.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
        /// <summary>
        /// Returns the milliseconds between the given time and the fixed base moment parsed from
        /// the literal. One day after the base gives 86,400,000. The read methods reverse this by
        /// dividing by 1000 and adding seconds to the same base.
        /// </summary>
        private long changeToUnixTime(System.DateTime day)
        {
            return Convert.ToInt64(day.Subtract(System.DateTime.Parse("1970-01-01 08:00")).TotalMilliseconds);
        }
        /// <summary>
        /// Writes the occurrence rows of one event. First it computes iLength, a window length in
        /// days that depends on where Start falls relative to today (in an endless branch and a
        /// bounded branch). Then it derives a count of occurrences and writes rows in a single
        /// transaction according to the repeat type. Month comparisons against today use the month
        /// number alone, without the year.
        /// </summary>
        private void InsertInstances(CalendarEventEntity eEntity)
        {
            System.Collections.Generic.List<InstanceDate> idlist = new System.Collections.Generic.List<InstanceDate>();
            // Only the date part of Start. The weekly writer walks forward from it to find day
            // codes.
            System.DateTime dateStart = eEntity.Start.Date; //开始的日期
            System.DateTime dRepeatEnd = System.DateTime.MinValue;
            int interval = eEntity.RepeatObj.Interval;
            // An interval of 0 becomes 1, which keeps the division and modulo further down from
            // failing.
            if (interval == 0)
            {
                interval = 1;
            }
            int iLength = 0;
            // The endless branch: iLength runs from Start to a cap date returned by RepeatWays,
            // chosen by the month and day rules below. There is no repeat end to clip against.
            if (eEntity.RepeatForever)
            {

                // An event that starts today gets a one-day window.
                if (System.DateTime.Now.Date == eEntity.Start.Date)
                {
                    iLength = 1;
                }
                else
                {
                    if (eEntity.Start.Date < System.DateTime.Now.Date)
                    {
                        if (eEntity.Start.Month == System.DateTime.Now.Month)
                        {
                            // For a past start in the same month number, the window is the number
                            // of days from the start up to today, with today left out. A start on
                            // the 3rd with today the 10th gives 7.
                            iLength = (int)(System.DateTime.Now.Date - eEntity.Start.Date).TotalDays;
                        }
                        else if (eEntity.Start.Month < System.DateTime.Now.Month)
                        {
                            // A past February start on or before the 12th gets a window that runs
                            // to the 12th, counting both ends. A start on the 5th gives 12 - 5 + 1
                            // = 8.
                            if (eEntity.Start.Month == 2)
                            {
                                if (eEntity.Start.Day <= 12)
                                {
                                    int feb = 12;
                                    iLength = feb - eEntity.Start.Day + 1;
                                }
                                else
                                {
                                    // A later February start counts days up to today while today
                                    // is not past the date from NextMonthFifteen. After that, it
                                    // counts up to that date, including it.
                                    if (System.DateTime.Now <= RepeatWays.NextMonthFifteen(eEntity.Start))
                                    {
                                        iLength = (int)(System.DateTime.Now.Date - eEntity.Start.Date).TotalDays;
                                    }
                                    else
                                    {
                                        iLength = (int)(RepeatWays.NextMonthFifteen(eEntity.Start).Date - eEntity.Start.Date).TotalDays + 1;
                                    }
                                }
                            }
                            else if (RepeatWays.DaysInMonth(eEntity.Start.AddMonths(-1)) == 30)
                            {
                                if (eEntity.Start <= RepeatWays.CurrentMonthSixteen(eEntity.Start))
                                {
                                    iLength = (int)(RepeatWays.CurrentMonthSixteen(eEntity.Start).Date - eEntity.Start.Date).TotalDays + 1;
                                }
                                else
                                {
                                    if (RepeatWays.DaysInMonth(eEntity.Start) == 31)
                                    {
                                        iLength = (int)(RepeatWays.NextMonthSixteen(eEntity.Start).Date - eEntity.Start.Date).TotalDays + 1;
                                    }
                                    else
                                    {
                                        iLength = (int)(RepeatWays.NextMonthFifteen(eEntity.Start).Date - eEntity.Start.Date).TotalDays + 1;
                                    }
                                }

                            }
                            else
                            {
                                if (eEntity.Start <= RepeatWays.CurrentMonthFifteen(eEntity.Start))
                                {
                                    iLength = (int)(RepeatWays.CurrentMonthFifteen(eEntity.Start).Date - eEntity.Start.Date).TotalDays + 1;
                                }
                                else
                                {
                                    if (RepeatWays.DaysInMonth(eEntity.Start) == 31)
                                    {
                                        iLength = (int)(RepeatWays.NextMonthSixteen(eEntity.Start).Date - eEntity.Start.Date).TotalDays + 1;
                                    }
                                    else
                                    {
                                        iLength = (int)(RepeatWays.NextMonthFifteen(eEntity.Start).Date - eEntity.Start.Date).TotalDays + 1;

                                    }
                                }
                            }
                        }
                    }
                    else
                    {

                        // The start is after today. In the same month number, an event whose End
                        // is earlier than 22 hours from now gets a one-day window. Otherwise the
                        // window runs to a next-month cap chosen by the length of the start month.
                        if (eEntity.Start.Month == System.DateTime.Now.Month)
                        {
                            if (eEntity.End < System.DateTime.Now.AddDays(1).AddHours(-2))
                            {
                                iLength = 1;
                            }
                            else if (RepeatWays.DaysInMonth(eEntity.Start) == 31)
                            {
                                iLength = (int)(RepeatWays.NextMonthFifteen(eEntity.Start).Date - eEntity.Start.Date).TotalDays + 1;
                            }
                            else
                            {
                                iLength = (int)(RepeatWays.NextMonthSixteen(eEntity.Start).Date - eEntity.Start.Date).TotalDays + 1;
                            }
                        }
                        else if (eEntity.Start.Month > System.DateTime.Now.Month)
                        {
                            // When today is the 31st and the start is one or two months ahead, the
                            // cap comes from the month three months ahead of today. Otherwise the
                            // same cap rules as the past-start case apply, measured from Start.
                            if (System.DateTime.Now.Day == 31)
                            {
                                if ((System.DateTime.Now.AddMonths(1).Month == eEntity.Start.Month) || (System.DateTime.Now.AddMonths(2).Month == eEntity.Start.Month))
                                {
                                    if (RepeatWays.DaysInMonth(System.DateTime.Now.AddMonths(3).AddMonths(-1)) == 30)
                                    {
                                        iLength = (int)(RepeatWays.CurrentMonthSixteen(System.DateTime.Now.AddMonths(3)).Date - eEntity.Start.Date).TotalDays + 1;
                                    }
                                    else
                                    {
                                        iLength = (int)(RepeatWays.CurrentMonthFifteen(System.DateTime.Now.AddMonths(3)).Date - eEntity.Start.Date).TotalDays + 1;
                                    }
                                }
                                else
                                {
                                    if (RepeatWays.DaysInMonth(eEntity.Start.AddMonths(-1)) == 30)
                                    {
                                        if (eEntity.Start <= RepeatWays.CurrentMonthSixteen(eEntity.Start))
                                        {
                                            iLength = (int)(RepeatWays.CurrentMonthSixteen(eEntity.Start).Date - eEntity.Start.Date).TotalDays + 1;
                                        }
                                        else if (RepeatWays.DaysInMonth(eEntity.Start) == 30)
                                        {
                                            iLength = (int)(RepeatWays.NextMonthSixteen(eEntity.Start).Date - eEntity.Start.Date).TotalDays + 1;
                                        }
                                        else
                                        {
                                            iLength = (int)(RepeatWays.NextMonthFifteen(eEntity.Start).Date - eEntity.Start.Date).TotalDays + 1;
                                        }
                                    }
                                    else if (eEntity.Start <= RepeatWays.CurrentMonthFifteen(eEntity.Start))
                                    {
                                        iLength = (int)(RepeatWays.CurrentMonthFifteen(eEntity.Start).Date - eEntity.Start.Date).TotalDays + 1;
                                    }
                                    else if (RepeatWays.DaysInMonth(eEntity.Start) == 30)
                                    {
                                        iLength = (int)(RepeatWays.NextMonthSixteen(eEntity.Start).Date - eEntity.Start.Date).TotalDays + 1;
                                    }
                                    else
                                    {
                                        iLength = (int)(RepeatWays.NextMonthFifteen(eEntity.Start).Date - eEntity.Start.Date).TotalDays + 1;
                                    }
                                }
                            }
                            else
                            {
                                if (RepeatWays.DaysInMonth(eEntity.Start.AddMonths(-1)) == 30)
                                {
                                    if (eEntity.Start <= RepeatWays.CurrentMonthSixteen(eEntity.Start))
                                    {
                                        iLength = (int)(RepeatWays.CurrentMonthSixteen(eEntity.Start).Date - eEntity.Start.Date).TotalDays + 1;
                                    }
                                    else if (RepeatWays.DaysInMonth(eEntity.Start) == 30)
                                    {
                                        iLength = (int)(RepeatWays.NextMonthSixteen(eEntity.Start).Date - eEntity.Start.Date).TotalDays + 1;
                                    }
                                    else
                                    {
                                        iLength = (int)(RepeatWays.NextMonthFifteen(eEntity.Start).Date - eEntity.Start.Date).TotalDays + 1;
                                    }
                                }
                                else if (eEntity.Start <= RepeatWays.CurrentMonthFifteen(eEntity.Start))
                                {
                                    iLength = (int)(RepeatWays.CurrentMonthFifteen(eEntity.Start).Date - eEntity.Start.Date).TotalDays + 1;
                                }
                                else if (RepeatWays.DaysInMonth(eEntity.Start) == 30)
                                {
                                    iLength = (int)(RepeatWays.NextMonthSixteen(eEntity.Start).Date - eEntity.Start.Date).TotalDays + 1;
                                }
                                else
                                {
                                    iLength = (int)(RepeatWays.NextMonthFifteen(eEntity.Start).Date - eEntity.Start.Date).TotalDays + 1;
                                }
                            }
                        }
                    }
                }


            }
            else
            {
                // The bounded branch uses the same case split as the endless branch. In most cases
                // the window ends at the earlier of the cap date and the repeat end date, counting
                // both ends. With a cap 20 days after the start and a repeat end 5 days after it,
                // the window is 6 days.
                dRepeatEnd = eEntity.EndRepeatDate.Date;
                if (System.DateTime.Now.Date == eEntity.Start.Date)
                {
                    iLength = 1;
                }
                else
                {
                    if (eEntity.Start.Date < System.DateTime.Now.Date)
                    {
                        if (eEntity.Start.Month == System.DateTime.Now.Month) //如果开始日期与当前月份相同
                        {
                            if (dRepeatEnd >= System.DateTime.Now.Date)
                            {
                                // While the repeat end is today or later, the window stops before
                                // today, exactly as in the endless case. Once the repeat end has
                                // passed, the window runs to it, including it.
                                iLength = (int)(System.DateTime.Now.Date - eEntity.Start.Date).TotalDays;
                            }
                            else
                            {
                                iLength = (int)(dRepeatEnd.Date - eEntity.Start.Date).TotalDays + 1;
                            }

                        }
                        else if (eEntity.Start.Month < System.DateTime.Now.Month)
                        {
                            if (eEntity.Start.Month == 2)
                            {
                                if (eEntity.Start.Day <= 12)
                                {
                                    // The February cap is the 12th of February in the current
                                    // year, built from a date string.
                                    System.DateTime februaryDate = System.Convert.ToDateTime(System.DateTime.Now.Year + "-02-12");
                                    if (dRepeatEnd > februaryDate)
                                    {
                                        int feb = 12;
                                        iLength = feb - eEntity.Start.Day + 1;
                                    }
                                    else
                                    {
                                        // This count uses day numbers only. A repeat end on the
                                        // 9th with a start on the 5th gives 9 - 5 + 1 = 5.
                                        iLength = dRepeatEnd.Day - eEntity.Start.Day + 1;
                                    }
                                }
                                else
                                {
                                    if (System.DateTime.Now <= RepeatWays.NextMonthFifteen(eEntity.Start))
                                    {

                                        if (dRepeatEnd > System.DateTime.Now.Date)
                                        {
                                            // In this February branch both choices leave out the
                                            // +1, so the end day is not counted.
                                            TimeSpan tts = (System.DateTime.Now.Date - eEntity.Start.Date);
                                            iLength = (int)tts.TotalDays;
                                        }
                                        else
                                        {
                                            TimeSpan tts = (dRepeatEnd.Date - eEntity.Start.Date);
                                            iLength = (int)tts.TotalDays;
                                        }
                                    }
                                    else
                                    {
                                        if (dRepeatEnd > RepeatWays.NextMonthFifteen(eEntity.Start))
                                        {
                                            TimeSpan tts = (RepeatWays.NextMonthFifteen(eEntity.Start).Date - eEntity.Start.Date);
                                            iLength = (int)tts.TotalDays + 1;
                                        }
                                        else
                                        {
                                            TimeSpan tts = (dRepeatEnd.Date - eEntity.Start.Date);
                                            iLength = (int)tts.TotalDays + 1;
                                        }
                                    }
                                }
                            }
                            else if (RepeatWays.DaysInMonth(eEntity.Start.AddMonths(-1)) == 30)
                            {
                                if (eEntity.Start <= RepeatWays.CurrentMonthSixteen(eEntity.Start))
                                {
                                    if (dRepeatEnd > RepeatWays.CurrentMonthSixteen(eEntity.Start))
                                    {
                                        TimeSpan tts = RepeatWays.CurrentMonthSixteen(eEntity.Start).Date - eEntity.Start.Date;
                                        iLength = (int)tts.TotalDays + 1;
                                    }
                                    else
                                    {
                                        TimeSpan tts = dRepeatEnd.Date - eEntity.Start.Date;
                                        iLength = (int)tts.TotalDays + 1;
                                    }
                                }
                                else
                                {
                                    if (RepeatWays.DaysInMonth(eEntity.Start) == 31)
                                    {
                                        if (dRepeatEnd > RepeatWays.NextMonthSixteen(eEntity.Start))
                                        {
                                            TimeSpan tts = RepeatWays.NextMonthSixteen(eEntity.Start).Date - eEntity.Start.Date;
                                            iLength = (int)tts.TotalDays + 1;
                                        }
                                        else
                                        {
                                            TimeSpan tts = dRepeatEnd.Date - eEntity.Start.Date;
                                            iLength = (int)tts.TotalDays + 1;
                                        }
                                    }
                                    else
                                    {
                                        if (dRepeatEnd > RepeatWays.NextMonthFifteen(eEntity.Start))
                                        {
                                            TimeSpan tts = RepeatWays.NextMonthFifteen(eEntity.Start).Date - eEntity.Start.Date;
                                            iLength = (int)tts.TotalDays + 1;
                                        }
                                        else
                                        {
                                            TimeSpan tts = dRepeatEnd.Date - eEntity.Start.Date;
                                            iLength = (int)tts.TotalDays + 1;

                                        }
                                    }
                                }

                            }
                            else
                            {
                                if (eEntity.Start <= RepeatWays.CurrentMonthFifteen(eEntity.Start))
                                {
                                    if (dRepeatEnd > RepeatWays.CurrentMonthFifteen(eEntity.Start))
                                    {
                                        TimeSpan tts = RepeatWays.CurrentMonthFifteen(eEntity.Start).Date - eEntity.Start.Date;
                                        iLength = (int)tts.TotalDays + 1;
                                    }
                                    else
                                    {
                                        TimeSpan tts = dRepeatEnd.Date - eEntity.Start.Date;
                                        iLength = (int)tts.TotalDays + 1;
                                    }
                                }
                                else
                                {
                                    if (RepeatWays.DaysInMonth(eEntity.Start) == 31)
                                    {
                                        if (dRepeatEnd > RepeatWays.NextMonthSixteen(eEntity.Start))
                                        {
                                            TimeSpan tts = RepeatWays.NextMonthSixteen(eEntity.Start).Date - eEntity.Start.Date;
                                            iLength = (int)tts.TotalDays + 1;
                                        }
                                        else
                                        {
                                            TimeSpan tts = dRepeatEnd.Date - eEntity.Start.Date;
                                            iLength = (int)tts.TotalDays + 1;
                                        }
                                    }
                                    else
                                    {
                                        if (dRepeatEnd > RepeatWays.NextMonthFifteen(eEntity.Start))
                                        {
                                            TimeSpan tts = RepeatWays.NextMonthFifteen(eEntity.Start).Date - eEntity.Start.Date;
                                            iLength = (int)tts.TotalDays + 1;
                                        }
                                        else
                                        {
                                            TimeSpan tts = dRepeatEnd.Date - eEntity.Start.Date;
                                            iLength = (int)tts.TotalDays + 1;
                                        }
                                    }
                                }
                            }
                        }

                    }
                    else
                    {

                        if (eEntity.Start.Month == System.DateTime.Now.Month)
                        {
                            if (eEntity.End < System.DateTime.Now.AddDays(1).AddHours(-2))
                            {
                                iLength = 1;
                            }
                            else
                            {
                                // In the future same-month case, the choice of cap depends on
                                // whether Start falls on the 31st, not on the length of the month.
                                if (eEntity.Start.Day == 31)
                                {
                                    if (dRepeatEnd > RepeatWays.NextMonthSixteen(eEntity.Start))
                                    {
                                        TimeSpan tts = RepeatWays.NextMonthSixteen(eEntity.Start).Date - eEntity.Start.Date;
                                        iLength = (int)tts.TotalDays + 1;
                                    }
                                    else
                                    {
                                        TimeSpan tts = dRepeatEnd.Date - eEntity.Start.Date;
                                        iLength = (int)tts.TotalDays + 1;
                                    }
                                }
                                else
                                {
                                    if (dRepeatEnd > RepeatWays.NextMonthFifteen(eEntity.Start))
                                    {
                                        TimeSpan tts = RepeatWays.NextMonthFifteen(eEntity.Start).Date - eEntity.Start.Date;
                                        iLength = (int)tts.TotalDays + 1;
                                    }
                                    else
                                    {
                                        TimeSpan tts = dRepeatEnd.Date - eEntity.Start.Date;
                                        iLength = (int)tts.TotalDays + 1;
                                    }
                                }
                            }

                        }
                        else if (eEntity.Start.Month > System.DateTime.Now.Month)
                        {
                            if (System.DateTime.Now.Day == 31)
                            {
                                if ((System.DateTime.Now.AddMonths(1).Month == eEntity.Start.Month) || (System.DateTime.Now.AddMonths(2).Month == eEntity.Start.Month))
                                {
                                    if (RepeatWays.DaysInMonth(System.DateTime.Now.AddMonths(3).AddMonths(-1)) == 30)
                                    {
                                        if (dRepeatEnd > RepeatWays.CurrentMonthSixteen(System.DateTime.Now.AddMonths(3)))
                                        {
                                            TimeSpan tts = RepeatWays.CurrentMonthSixteen(System.DateTime.Now.AddMonths(3)).Date - eEntity.Start.Date;
                                            iLength = (int)tts.TotalDays + 1;
                                        }
                                        else
                                        {
                                            TimeSpan tts = dRepeatEnd.Date - eEntity.Start.Date;
                                            iLength = (int)tts.TotalDays + 1;
                                        }
                                    }
                                    else
                                    {
                                        if (dRepeatEnd > RepeatWays.CurrentMonthFifteen(System.DateTime.Now.AddMonths(3)))
                                        {
                                            TimeSpan tts = RepeatWays.CurrentMonthFifteen(System.DateTime.Now.AddMonths(3)).Date - eEntity.Start.Date;
                                            iLength = (int)tts.TotalDays + 1;
                                        }
                                        else
                                        {
                                            TimeSpan tts = dRepeatEnd.Date - eEntity.Start.Date;
                                            iLength = (int)tts.TotalDays + 1;
                                        }
                                    }
                                }
                                else
                                {
                                    if (RepeatWays.DaysInMonth(eEntity.Start.AddMonths(-1)) == 30)
                                    {
                                        if (eEntity.Start <= RepeatWays.CurrentMonthSixteen(eEntity.Start))
                                        {

                                            if (dRepeatEnd > RepeatWays.CurrentMonthSixteen(eEntity.Start))
                                            {
                                                TimeSpan tts = RepeatWays.CurrentMonthSixteen(eEntity.Start).Date - eEntity.Start.Date;
                                                iLength = (int)tts.TotalDays + 1;
                                            }
                                            else
                                            {
                                                TimeSpan tts = dRepeatEnd.Date - eEntity.Start.Date;
                                                iLength = (int)tts.TotalDays + 1;
                                            }
                                        }
                                        else if (RepeatWays.DaysInMonth(eEntity.Start) == 30)
                                        {
                                            if (dRepeatEnd > RepeatWays.NextMonthSixteen(eEntity.Start))
                                            {
                                                TimeSpan tts = RepeatWays.NextMonthSixteen(eEntity.Start).Date - eEntity.Start.Date;
                                                iLength = (int)tts.TotalDays + 1;
                                            }
                                            else
                                            {
                                                TimeSpan tts = dRepeatEnd.Date - eEntity.Start.Date;
                                                iLength = (int)tts.TotalDays + 1;
                                            }
                                        }
                                        else
                                        {
                                            if (dRepeatEnd > RepeatWays.NextMonthFifteen(eEntity.Start))
                                            {
                                                TimeSpan tts = RepeatWays.NextMonthFifteen(eEntity.Start).Date - eEntity.Start.Date;
                                                iLength = (int)tts.TotalDays + 1;
                                            }
                                            else
                                            {
                                                TimeSpan tts = dRepeatEnd.Date - eEntity.Start.Date;
                                                iLength = (int)tts.TotalDays + 1;
                                            }
                                        }
                                    }
                                    else if (eEntity.Start <= RepeatWays.CurrentMonthFifteen(eEntity.Start))
                                    {
                                        if (dRepeatEnd > RepeatWays.CurrentMonthFifteen(eEntity.Start))
                                        {
                                            TimeSpan tts = RepeatWays.CurrentMonthFifteen(eEntity.Start).Date - eEntity.Start.Date;
                                            iLength = (int)tts.TotalDays + 1;
                                        }
                                        else
                                        {
                                            TimeSpan tts = dRepeatEnd.Date - eEntity.Start.Date;
                                            iLength = (int)tts.TotalDays + 1;
                                        }
                                    }
                                    else if (RepeatWays.DaysInMonth(eEntity.Start) == 30)
                                    {
                                        if (dRepeatEnd > RepeatWays.NextMonthSixteen(eEntity.Start))
                                        {
                                            TimeSpan tts = RepeatWays.NextMonthSixteen(eEntity.Start).Date - eEntity.Start.Date;
                                            iLength = (int)tts.TotalDays + 1;
                                        }
                                        else
                                        {
                                            TimeSpan tts = dRepeatEnd.Date - eEntity.Start.Date;
                                            iLength = (int)tts.TotalDays + 1;
                                        }
                                    }
                                    else
                                    {
                                        if (dRepeatEnd > RepeatWays.NextMonthFifteen(eEntity.Start))
                                        {
                                            TimeSpan tts = RepeatWays.NextMonthFifteen(eEntity.Start).Date - eEntity.Start.Date;
                                            iLength = (int)tts.TotalDays + 1;
                                        }
                                        else
                                        {
                                            TimeSpan tts = dRepeatEnd.Date - eEntity.Start.Date;
                                            iLength = (int)tts.TotalDays + 1;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                if (RepeatWays.DaysInMonth(eEntity.Start.AddMonths(-1)) == 30)
                                {
                                    if (eEntity.Start <= RepeatWays.CurrentMonthSixteen(eEntity.Start))
                                    {
                                        if (dRepeatEnd > RepeatWays.CurrentMonthSixteen(eEntity.Start))
                                        {
                                            TimeSpan tts = RepeatWays.CurrentMonthSixteen(eEntity.Start).Date - eEntity.Start.Date;
                                            iLength = (int)tts.TotalDays + 1;
                                        }
                                        else
                                        {
                                            TimeSpan tts = dRepeatEnd.Date - eEntity.Start.Date;
                                            iLength = (int)tts.TotalDays + 1;
                                        }
                                    }
                                    else if (RepeatWays.DaysInMonth(eEntity.Start) == 30)
                                    {
                                        if (dRepeatEnd > RepeatWays.NextMonthSixteen(eEntity.Start))
                                        {
                                            TimeSpan tts = RepeatWays.NextMonthSixteen(eEntity.Start).Date - eEntity.Start.Date;
                                            iLength = (int)tts.TotalDays + 1;
                                        }
                                        else
                                        {
                                            TimeSpan tts = dRepeatEnd.Date - eEntity.Start.Date;
                                            iLength = (int)tts.TotalDays + 1;
                                        }
                                    }
                                    else
                                    {
                                        if (dRepeatEnd > RepeatWays.NextMonthFifteen(eEntity.Start))
                                        {
                                            TimeSpan tts = RepeatWays.NextMonthFifteen(eEntity.Start).Date - eEntity.Start.Date;
                                            iLength = (int)tts.TotalDays + 1;
                                        }
                                        else
                                        {
                                            TimeSpan tts = dRepeatEnd.Date - eEntity.Start.Date;
                                            iLength = (int)tts.TotalDays + 1;
                                        }
                                    }
                                }
                                else if (eEntity.Start <= RepeatWays.CurrentMonthFifteen(eEntity.Start))
                                {
                                    if (dRepeatEnd > RepeatWays.CurrentMonthFifteen(eEntity.Start))
                                    {
                                        TimeSpan tts = RepeatWays.CurrentMonthFifteen(eEntity.Start).Date - eEntity.Start.Date;
                                        iLength = (int)tts.TotalDays + 1;
                                    }
                                    else
                                    {
                                        TimeSpan tts = dRepeatEnd.Date - eEntity.Start.Date;
                                        iLength = (int)tts.TotalDays + 1;
                                    }
                                }
                                else if (RepeatWays.DaysInMonth(eEntity.Start) == 30)
                                {
                                    if (dRepeatEnd > RepeatWays.NextMonthSixteen(eEntity.Start))
                                    {
                                        TimeSpan tts = RepeatWays.NextMonthSixteen(eEntity.Start).Date - eEntity.Start.Date;
                                        iLength = (int)tts.TotalDays + 1;
                                    }
                                    else
                                    {
                                        TimeSpan tts = dRepeatEnd.Date - eEntity.Start.Date;
                                        iLength = (int)tts.TotalDays + 1;
                                    }
                                }
                                else
                                {
                                    if (dRepeatEnd > RepeatWays.NextMonthFifteen(eEntity.Start))
                                    {
                                        TimeSpan tts = RepeatWays.NextMonthFifteen(eEntity.Start).Date - eEntity.Start.Date;
                                        iLength = (int)tts.TotalDays + 1;
                                    }
                                    else
                                    {
                                        TimeSpan tts = dRepeatEnd.Date - eEntity.Start.Date;
                                        iLength = (int)tts.TotalDays + 1;
                                    }
                                }
                            }
                        }
                    }

                }
            }

            // Ceiling division turns the day window into an occurrence count. For example, iLength
            // 10 with interval 3 gives 10 / 3 = 3, and the remainder 1 raises it to 4.
            int iInstanceLen = iLength / interval;
            if (iLength % interval != 0)
            {
                iInstanceLen++;
            }

            #region 构建instance
            switch (eEntity.RepeatType)
            {
                //每天
                case RepeatTypes.EveryDay:
                    // For EveryDay, the list holds every interval-th day starting from the first
                    // occurrence. With iLength 5 and interval 2, the count is 3, giving offsets 0,
                    // 2 and 4 days.
                    for (int i = 0; i < iInstanceLen; i++)
                    {
                        int irepeat = i * interval;
                        InstanceDate instdate = new InstanceDate(eEntity.Start.AddDays(irepeat), eEntity.End.AddDays(irepeat));
                        idlist.Add(instdate);
                    }
                    break;
                case RepeatTypes.EveryWeek: 
                    
                    for (int i = 0; i < iLength; i++)
                    {
                       
                        InstanceDate instdate = new InstanceDate(eEntity.Start.AddDays(i), eEntity.End.AddDays(i));
                        idlist.Add(instdate);
                    }
                    break;
                case RepeatTypes.EveryMonth: 
                    
                    for (int i = 0; i < iLength; i++)
                    {
                        InstanceDate instdate = new InstanceDate(eEntity.Start.AddDays(i), eEntity.End.AddDays(i));
                        idlist.Add(instdate);
                    }
                    break;
            }
            #endregion
            // Each row stores the event id, the begin and end in milliseconds, the day numbers
            // from RepeatWays.InstanceDay, and minutes past midnight. An occurrence at 9:30 gives
            // 9 * 60 + 30 = 570.
            string insertSql = "Insert Into [Instances](event_id,begin,end,startDay,endDay,startMinute,endMinute) Values({0},{1},{2},{3},{4},{5},{6})";
            // All Instances rows for one event are written in one transaction. Any failure rolls
            // back the whole set, and the exception is passed on.
            DbTransaction trans = this.calendarConn.BeginTransaction();
            try
            {
                switch (eEntity.RepeatType)
                {
                    // A non-repeating event gets exactly one row, taken from Start and End.
                    case RepeatTypes.None:
                        {
                            this.dataAccess.ExecuteNonQuery(string.Format(insertSql, new object[]
                        {
                         eEntity.ID,
                            this.changeToUnixTime(eEntity.Start),
                            this.changeToUnixTime(eEntity.End),
                            RepeatWays.InstanceDay(eEntity.Start),
                            RepeatWays.InstanceDay(eEntity.End),
                            eEntity.Start.Minute + eEntity.Start.Hour * 60,
                            eEntity.End.Minute + eEntity.End.Hour * 60
                        }));
                            break;
                        }
                    case RepeatTypes.EveryDay:
                        {
                            // Writes one row for each date in the list. The minute columns come
                            // from the original Start and End, which match each occurrence because
                            // AddDays keeps the time of day.
                            foreach (InstanceDate ide in idlist)
                            {
                                this.dataAccess.ExecuteNonQuery(string.Format(insertSql, new object[]
                            {
                             eEntity.ID,
                                this.changeToUnixTime(ide.StartDate),
                                this.changeToUnixTime(ide.EndDate),
                                RepeatWays.InstanceDay(ide.StartDate),
                                RepeatWays.InstanceDay(ide.EndDate),
                                eEntity.Start.Minute + eEntity.Start.Hour * 60,
                                eEntity.End.Minute + eEntity.End.Hour * 60
                            }));
                            }
                            break;
                        }
                    // Two-weekly and weekly events share one writer. The week spacing comes from
                    // interval, which BuildCalendarEventEntity sets to 2 for Every2Weeks.
                    case RepeatTypes.Every2Weeks:
                    case RepeatTypes.EveryWeek:
                        {
                            // Walks each day of the window. A day gets a row when its day code
                            // appears in StrByDay and ExistOnDays accepts its week start against
                            // the first week's start for the interval. The seven case blocks below
                            // have identical bodies, so any day code outside those seven writes
                            // nothing.
                            string byday = eEntity.RepeatObj.StrByDay;
                            System.DateTime dWeekStart = RepeatWays.StartOfWeek(eEntity.Start);
                            System.DateTime dWeekMore = default(System.DateTime);
                            for (int i = 0; i < iLength; i++)
                            {
                                // The day code is taken from the plain date. The row times use
                                // Start.AddDays(i), so every occurrence keeps the event's time of
                                // day.
                                string day = RepeatWays.GetDay(dateStart.AddDays(i));
                                if (byday.Contains(day))
                                {
                                    switch (day)
                                    {
                                        case "SU":
                                            dWeekMore = RepeatWays.StartOfWeek(dateStart.AddDays(i));
                                            if (RepeatWays.ExistOnDays(dWeekStart, dWeekMore, interval))
                                            {
                                                this.dataAccess.ExecuteNonQuery(string.Format(insertSql, new object[]
                                    {
                                     eEntity.ID,
                                        this.changeToUnixTime(eEntity.Start.AddDays(i)),
                                        this.changeToUnixTime(eEntity.End.AddDays(i)),
                                        RepeatWays.InstanceDay(eEntity.Start.AddDays(i)),
                                        RepeatWays.InstanceDay(eEntity.End.AddDays(i)),
                                        eEntity.Start.Minute + eEntity.Start.Hour * 60,
                                        eEntity.End.Minute + eEntity.End.Hour * 60
                                    }));
                                            }
                                            break;
                                        case "MO":
                                            dWeekMore = RepeatWays.StartOfWeek(dateStart.AddDays(i));
                                            if (RepeatWays.ExistOnDays(dWeekStart, dWeekMore, interval))
                                            {
                                                this.dataAccess.ExecuteNonQuery(string.Format(insertSql, new object[]
                                    {
                                     eEntity.ID,
                                        this.changeToUnixTime(eEntity.Start.AddDays(i)),
                                        this.changeToUnixTime(eEntity.End.AddDays(i)),
                                        RepeatWays.InstanceDay(eEntity.Start.AddDays(i)),
                                        RepeatWays.InstanceDay(eEntity.End.AddDays(i)),
                                        eEntity.Start.Minute + eEntity.Start.Hour * 60,
                                        eEntity.End.Minute + eEntity.End.Hour * 60
                                    }));
                                            }
                                            break;
                                        case "TU":
                                            dWeekMore = RepeatWays.StartOfWeek(dateStart.AddDays(i));
                                            if (RepeatWays.ExistOnDays(dWeekStart, dWeekMore, interval))
                                            {
                                                this.dataAccess.ExecuteNonQuery(string.Format(insertSql, new object[]
                                    {
                                     eEntity.ID,
                                        this.changeToUnixTime(eEntity.Start.AddDays(i)),
                                        this.changeToUnixTime(eEntity.End.AddDays(i)),
                                        RepeatWays.InstanceDay(eEntity.Start.AddDays(i)),
                                        RepeatWays.InstanceDay(eEntity.End.AddDays(i)),
                                        eEntity.Start.Minute + eEntity.Start.Hour * 60,
                                        eEntity.End.Minute + eEntity.End.Hour * 60
                                    }));
                                            }
                                            break;
                                        case "WE":
                                            dWeekMore = RepeatWays.StartOfWeek(dateStart.AddDays(i));
                                            if (RepeatWays.ExistOnDays(dWeekStart, dWeekMore, interval))
                                            {
                                                this.dataAccess.ExecuteNonQuery(string.Format(insertSql, new object[]
                                    {
                                     eEntity.ID,
                                        this.changeToUnixTime(eEntity.Start.AddDays(i)),
                                        this.changeToUnixTime(eEntity.End.AddDays(i)),
                                        RepeatWays.InstanceDay(eEntity.Start.AddDays(i)),
                                        RepeatWays.InstanceDay(eEntity.End.AddDays(i)),
                                        eEntity.Start.Minute + eEntity.Start.Hour * 60,
                                        eEntity.End.Minute + eEntity.End.Hour * 60
                                    }));
                                            }
                                            break;
                                        case "TH":
                                            dWeekMore = RepeatWays.StartOfWeek(dateStart.AddDays(i));
                                            if (RepeatWays.ExistOnDays(dWeekStart, dWeekMore, interval))
                                            {
                                                this.dataAccess.ExecuteNonQuery(string.Format(insertSql, new object[]
                                    {
                                     eEntity.ID,
                                        this.changeToUnixTime(eEntity.Start.AddDays(i)),
                                        this.changeToUnixTime(eEntity.End.AddDays(i)),
                                        RepeatWays.InstanceDay(eEntity.Start.AddDays(i)),
                                        RepeatWays.InstanceDay(eEntity.End.AddDays(i)),
                                        eEntity.Start.Minute + eEntity.Start.Hour * 60,
                                        eEntity.End.Minute + eEntity.End.Hour * 60
                                    }));
                                            }
                                            break;
                                        case "FR":
                                            dWeekMore = RepeatWays.StartOfWeek(dateStart.AddDays(i));
                                            if (RepeatWays.ExistOnDays(dWeekStart, dWeekMore, interval))
                                            {
                                                this.dataAccess.ExecuteNonQuery(string.Format(insertSql, new object[]
                                    {
                                     eEntity.ID,
                                        this.changeToUnixTime(eEntity.Start.AddDays(i)),
                                        this.changeToUnixTime(eEntity.End.AddDays(i)),
                                        RepeatWays.InstanceDay(eEntity.Start.AddDays(i)),
                                        RepeatWays.InstanceDay(eEntity.End.AddDays(i)),
                                        eEntity.Start.Minute + eEntity.Start.Hour * 60,
                                        eEntity.End.Minute + eEntity.End.Hour * 60
                                    }));
                                            }
                                            break;
                                        case "SA":
                                            dWeekMore = RepeatWays.StartOfWeek(dateStart.AddDays(i));
                                            if (RepeatWays.ExistOnDays(dWeekStart, dWeekMore, interval))
                                            {
                                                this.dataAccess.ExecuteNonQuery(string.Format(insertSql, new object[]
                                    {
                                     eEntity.ID,
                                        this.changeToUnixTime(eEntity.Start.AddDays(i)),
                                        this.changeToUnixTime(eEntity.End.AddDays(i)),
                                        RepeatWays.InstanceDay(eEntity.Start.AddDays(i)),
                                        RepeatWays.InstanceDay(eEntity.End.AddDays(i)),
                                        eEntity.Start.Minute + eEntity.Start.Hour * 60,
                                        eEntity.End.Minute + eEntity.End.Hour * 60
                                    }));
                                            }
                                            break;
                                    }
                                }
                            }
                            break;
                        }
                    case RepeatTypes.EveryMonth:
                        {
                            // One month after Start. The day-of-month block uses it to decide
                            // whether a second row falls inside the window.
                            System.DateTime dEndEvery = eEntity.Start.AddMonths(1);
                            int interval_new = 0;
                            // With a three-character StrByDay, it writes the first occurrence,
                            // then finds the date returned by GetByWeekDate. If that date is
                            // within iLength days of the start (counting both ends), it writes a
                            // second row at Start plus one month, not at that date.
                            if (eEntity.RepeatObj.StrByDay.Length == 3)
                            {
                                System.DateTime sbyDayDate = RepeatWays.GetByWeekDate(eEntity.Start);
                                this.dataAccess.ExecuteNonQuery(string.Format(insertSql, new object[]
                            {
                                eEntity.ID,
                                this.changeToUnixTime(eEntity.Start),
                                this.changeToUnixTime(eEntity.End),
                                RepeatWays.InstanceDay(eEntity.Start),
                                RepeatWays.InstanceDay(eEntity.End),
                                eEntity.Start.Minute + eEntity.Start.Hour * 60,
                                eEntity.End.Minute + eEntity.End.Hour * 60
                            }));
                                interval_new = (int)sbyDayDate.Date.Subtract(eEntity.Start.Date).TotalDays + 1;
                                if (interval_new <= iLength)
                                {
                                    this.dataAccess.ExecuteNonQuery(string.Format(insertSql, new object[]
                                {
                                    eEntity.ID,
                                    this.changeToUnixTime(eEntity.Start.AddMonths(1)),
                                    this.changeToUnixTime(eEntity.End.AddMonths(1)),
                                    RepeatWays.InstanceDay(eEntity.Start.AddMonths(1)),
                                    RepeatWays.InstanceDay(eEntity.End.AddMonths(1)),
                                    eEntity.Start.Minute + eEntity.Start.Hour * 60,
                                    eEntity.End.Minute + eEntity.End.Hour * 60
                                }));
                                }
                            }
                            // With a positive day of month, it writes the first occurrence and,
                            // when one month after Start still fits within iLength days, a second
                            // one. A start on the 10th of a 30-day month needs a window of at
                            // least 30 + 1 = 31 days. When both monthly conditions hold, both
                            // blocks run, and each writes its own rows.
                            if (eEntity.RepeatObj.ByMonthday > 0)
                            {
                                this.dataAccess.ExecuteNonQuery(string.Format(insertSql, new object[]
                            {
                                eEntity.ID,
                                this.changeToUnixTime(eEntity.Start),
                                this.changeToUnixTime(eEntity.End),
                                RepeatWays.InstanceDay(eEntity.Start),
                                RepeatWays.InstanceDay(eEntity.End),
                                eEntity.Start.Minute + eEntity.Start.Hour * 60,
                                eEntity.End.Minute + eEntity.End.Hour * 60
                            }));
                                interval_new = (int)dEndEvery.Date.Subtract(eEntity.Start.Date).TotalDays + 1;
                                if (interval_new <= iLength)
                                {
                                    this.dataAccess.ExecuteNonQuery(string.Format(insertSql, new object[]
                                {
                                    eEntity.ID,
                                    this.changeToUnixTime(eEntity.Start.AddMonths(1)),
                                    this.changeToUnixTime(eEntity.End.AddMonths(1)),
                                    RepeatWays.InstanceDay(eEntity.Start.AddMonths(1)),
                                    RepeatWays.InstanceDay(eEntity.End.AddMonths(1)),
                                    eEntity.Start.Minute + eEntity.Start.Hour * 60,
                                    eEntity.End.Minute + eEntity.End.Hour * 60
                                }));
                                }
                            }
                            break;
                        }
                    // A yearly event gets only its first occurrence. No later years are written.
                    case RepeatTypes.EveryYear:
                        {
                            this.dataAccess.ExecuteNonQuery(string.Format(insertSql, new object[]
                        {
                            eEntity.ID,
                            this.changeToUnixTime(eEntity.Start),
                            this.changeToUnixTime(eEntity.End),
                            RepeatWays.InstanceDay(eEntity.Start),
                            RepeatWays.InstanceDay(eEntity.End),
                            eEntity.Start.Minute + eEntity.Start.Hour * 60,
                            eEntity.End.Minute + eEntity.End.Hour * 60
                        }));
                            break;
                        }
                }
                // The commit happens only after every row for the repeat type has been written.
                trans.Commit();
            }
            catch
            {
                trans.Rollback();
                throw;
            }
        }
        #endregion
        #endregion


    }
}
