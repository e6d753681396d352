/*
 * Keeps a local SQLite copy of the device calendar database. The code downloads that file, reads
 * and edits it with SQL text built from entity values, and uploads it back. GetInstance holds one
 * shared object tied to the first device passed in, while the public constructor works on a file
 * already on disk. Reload or ReloadIfNecessary must run before the query and edit methods so that
 * calendarConn exists and is open; Sync then closes it, copies the file to the device and reopens
 * it. The schema used for writes depends on iphone.VersionNumber, with thresholds at 200 and 300,
 * and progress and cancellation pass through the transfer, import and export events.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using PriviZo.SDK.Utility;
using AndoridSyncGuide;
using AndoridSyncGuide.Calendar;
using System.Drawing;

namespace PriviZo.Mobile.iPhone
{
    /// <summary>
    /// iPhone日历本对象。
    /// </summary>
    public sealed class CalendarDB : IDisposable
    {
        /// <summary>
        /// The shared object that GetInstance creates. Dispose only closes its connection and never
        /// clears this field, so every later GetInstance call returns the same object, still bound
        /// to the same device.
        /// </summary>
        private static CalendarDB instance = null;
        private static readonly object locker = new object();

        /// <summary>
        /// 通过当前iPhone连接对象来获取<see cref="CalendarDB"/>类的对象。
        /// </summary>
        /// <remarks>
        /// 调用这个之前需要确保<see cref="PhoneConnect.iPhone"/>属性已经设置成功。否则不能进行以后的操作。
        /// </remarks>
        /// <param name="iphone"></param>
        /// <returns></returns>
        public static CalendarDB GetInstance(iPhoneInterface iphone)
        {
            // The outer test skips the lock once the object exists. The inner test, under the
            // lock, stops two threads that both saw null from building two objects. Only the
            // iphone from the first call that creates the object is kept; a later call that passes
            // another device still gets the first object.
            if (instance == null)
            {
                lock (locker)
                {
                    if (instance == null)
                    {
                        instance = new CalendarDB(iphone);
                    }
                }
            }

            return instance;
        }

        /// <summary>
        /// Raised through OnDataTransfer while Reload downloads the file and while Sync uploads it.
        /// A handler can set Cancel on the args to ask the transfer to stop.
        /// </summary>
        public event EventHandler<DataTransferEventArgs> DataTransfer;

        /// <summary>
        /// Raised through OnDataTransferCompleted when a download or upload started by Reload or
        /// Sync reports completion. The args are passed through unchanged.
        /// </summary>
        public event EventHandler<DataTransferCompletedEventArgs> DataTransferCompleted;

        /// <summary>
        /// 导入日历时触发此事件
        /// </summary>
        public event EventHandler<ImOrExportEventArgs> ImportCalendar;

        /// <summary>
        /// 导出日历时触发此事件
        /// </summary>
        public event EventHandler<ImOrExportEventArgs> ExportCalendar;

        /// <summary>
        /// 当日历发生更新时触发此事件
        /// </summary>
        public event EventHandler CalendarUpdated;

        /// <summary>
        /// Passed as the progress delegate to DownFromPhone and CopyToPhone. The caller's cancel
        /// value seeds the args, and the handler's Cancel is copied back through the ref parameter,
        /// so the transfer routine receives whatever the handler decided. With no handler attached,
        /// cancel keeps its incoming value.
        /// </summary>
        private void OnDataTransfer(long totalSize, long completeSize, int speed, string file,ref bool cancel)
        {
            if (this.DataTransfer != null)
            {
                DataTransferEventArgs args=new DataTransferEventArgs(totalSize, completeSize, speed, file,cancel);
                this.DataTransfer(this, args);
                cancel = args.Cancel;
            }
        }

        /// <summary>
        /// This helper and the others like it raise their event only when a handler is attached.
        /// With none attached, the call does nothing.
        /// </summary>
        private void OnDataTransferCompleted(DataTransferCompletedEventArgs e)
        {
            if (this.DataTransferCompleted != null)
            {
                this.DataTransferCompleted(this, e);
            }
        }

        private void OnCalendarUpdated(EventArgs args)
        {
            if (this.CalendarUpdated != null)
            {
                this.CalendarUpdated(this, args);
            }
        }

        /// <summary>
        /// ImportFromDto and ImportCalendarList raise this and read args.Cancel right after the
        /// call, so a handler stops an import by setting Cancel on the same args object.
        /// </summary>
        private void OnImportCalendar(ImOrExportEventArgs args)
        {
            if (this.ImportCalendar != null)
            {
                this.ImportCalendar(this, args);
            }
        }

        /// <summary>
        /// ExportToDto raises this once per row before converting that row, and checks Cancel
        /// straight afterwards.
        /// </summary>
        private void OnExportCalendar(ImOrExportEventArgs args)
        {
            if (this.ExportCalendar != null)
            {
                this.ExportCalendar(this, args);
            }
        }

        /// <summary>
        /// 执行用于资源清理、释放或重置非托管资源相关的应用程序定义的任务。
        /// </summary>
        public void Dispose()
        {
            // Only the connection is closed. The shared instance stays, and ReloadIfNecessary
            // reopens the same connection object on its next use. Close errors are ignored.
            if (this.calendarConn != null)
            {
                try
                {
                    this.calendarConn.Close();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Local path of the working copy. Each object built by the private constructor gets its
        /// own temp name: Reload downloads into it, Reload's fallback writes the template into it,
        /// and Sync uploads it. The public constructor overwrites it with dbPath after this
        /// initializer has run.
        /// </summary>
        private string mstrCalendarTempDB = Folder.TempFolder + Common.GetTempFileName();
        /// <summary>
        /// 从iPhone中将日历本下载到本地后使用这个类进行操作
        /// </summary>
        /// <param name="iphone">要进行操作的 iPhone</param>
        private CalendarDB(iPhoneInterface iphone)
        {
            // No connection is opened here. calendarConn stays null until Reload assigns it, so
            // the first ReloadIfNecessary call on the shared object always goes through Reload.
            Folder.CheckFolder();// 检查必要的文件夹是否存在，如果不存在则创建
            this.iphone = iphone;
        }

        /// <summary>
        /// 直接操作一个本地的日历本文件(如已从iPhone下载的副本)
        /// </summary>
        /// <param name="dbPath">日历本文件</param>
        /// <param name="versionNumber">该日历本所属iPhone的版本</param>
        public CalendarDB(string dbPath, int versionNumber)
        {
            // The phone object only carries the version; it is not connected, so Reload and Sync
            // leave the file alone.
            this.iphone = new iPhoneInterface(null, versionNumber);
            // The working path becomes dbPath, so a later Sync would refer to this file. The
            // connection is made at once instead of waiting for Reload.
            this.mstrCalendarTempDB = dbPath;
            this.calendarConn = SQLiteClass.GetSQLiteConnection("Data Source=" + dbPath + ";Version=3");
        }

        /// <summary>
        /// 此对象集成的iPhone
        /// </summary>
        private iPhoneInterface iphone;

        /// <summary>
        /// SQLite数据库连接，用于操作SQLite数据库
        /// </summary>
        private SQLiteConnection calendarConn;

        /// <summary>
        /// 从iPhone中下载日历本信息到本地。
        /// </summary>
        /// <remarks>
        /// 如果在下载过程中连接关闭将会抛出异常。
        /// </remarks>
        /// <returns>如果下载失败返回False，iPhone未连接时返回Flase，否则返回true。</returns>
        public bool Reload()
        {
            bool returnValue = false;
            // Without a device object or a live connection nothing changes: the current
            // calendarConn stays as it was and false is returned.
            if (this.iphone != null && iphone.IsConnected)
            {
                string strConnectString = "Data Source=" + mstrCalendarTempDB + ";Version=3";
                // The old connection is closed and disposed before the download, since the
                // download writes over the same local file. From here calendarConn is null until
                // one of the branches below assigns it, so a failed Reload leaves no connection,
                // and the next ReloadIfNecessary calls Reload again.
                if (this.calendarConn != null)
                {
                    this.calendarConn.Close();
                    this.calendarConn.Dispose();
                    this.calendarConn = null;
                }

                // After a successful download the local copy is opened and CalendarUpdated is
                // raised. Progress goes through OnDataTransfer, so a handler can cancel the
                // download, which then takes the failure branch below.
                if (iphone.DownFromPhone(iphone.CommonPath.Calendar_DB, mstrCalendarTempDB, new DataTransferDelegate(OnDataTransfer), new DataTransferCompletedDelegate(OnDataTransferCompleted)))
                {
                    this.calendarConn = SQLiteClass.GetSQLiteConnection(strConnectString);
                    returnValue = true;
                    OnCalendarUpdated(new EventArgs());
                }
                else
                {
                    // The download failed. The code now checks whether the device has a calendar
                    // file at all. Only when the file is missing is a new database built from a
                    // template and pushed to the device; an existing device file takes the
                    // fallback branch further down.
                    if (!iphone.Exists(iphone.CommonPath.Calendar_DB))
                    {
                        // Short-circuit order matters here. The folder is created only when it is
                        // missing, and Chown runs only when that creation succeeded and the
                        // version is above 112. An existing folder is left as it is.
                        if (!iphone.Exists(iphone.CommonPath.Calendar_Folder) && iphone.CreateDirectory(iphone.CommonPath.Calendar_Folder) && iphone.VersionNumber>112)
                        {
                            iphone.Chown(iphone.CommonPath.Calendar_Folder, "501");
                        }
                        // The template for this version is written over the local working path. If
                        // that write fails, nothing is opened and Reload returns false.
                        if (CreateDB(mstrCalendarTempDB))
                        {
                            // The local file is opened even when the copy to the device fails;
                            // only Chown depends on the copy, and only above version 112. In that
                            // case the new database reaches the device at the next Sync that
                            // succeeds.
                            if (iphone.CopyToPhone(mstrCalendarTempDB, iphone.CommonPath.Calendar_DB)&&iphone.VersionNumber>112)
                            {
                                iphone.Chown(iphone.CommonPath.Calendar_DB,"501");
                            }
                            this.calendarConn = SQLiteClass.GetSQLiteConnection(strConnectString);
                            returnValue = true;
                            OnCalendarUpdated(new EventArgs());
                        }
                    }
                    else if (File.Exists(mstrCalendarTempDB))
                    {
                        // The download failed although the device has a file. The local file left
                        // by an earlier download is opened instead; without one nothing is opened,
                        // so Sync cannot upload an empty file over the device's. An error here
                        // leaves the method returning false.
                        try
                        {
                            this.calendarConn = SQLiteClass.GetSQLiteConnection(strConnectString);
                            returnValue = true;
                            OnCalendarUpdated(new EventArgs());
                        }
                        catch
                        {
                        }
                    }
                }
            }

            return returnValue;
        }
        /// <summary>
        /// 这个方法将进行判断如果必要则重新下载日历本，如果日历本没有发生变化则不进行任何操作。
        /// </summary>
        /// <returns></returns>
        public bool ReloadIfNecessary()
        {
            // Despite the name, the device is never checked for changes. With an existing
            // connection, the method only reopens it when closed and returns true. Reload runs
            // only when there is no connection (none made yet, or the last Reload failed). A
            // failed reopen returns false.
            if (this.calendarConn != null)
            {
                if (this.calendarConn.State != ConnectionState.Open)
                { 
                    try
                    {
                        this.calendarConn.Open();
                    }
                    catch
                    {
                        return false;
                    }
                }
                return true;
            }
            else
            {
                return this.Reload();
            }
        }
        /// <summary>
        /// 将日历本创建在一个文件中
        /// </summary>
        /// <param name="path">要创建的文件路径</param>
        /// <returns>创建成功返回true，失败返回false</returns>
        public bool CreateDB(string path)
        {
            byte[] template = null;
            try
            {
                // Picks the template by version: below 200 the 1.x resource, 200 to 299 the 2.x
                // resource, 300 and above the 3.x resource. For example, VersionNumber 212 selects
                // _2xCalendar and 300 selects _3xCalendar.
                if (iphone.VersionNumber < 200)
                    template = PriviZo.Mobile.iPhone.Properties.Resources._1xCalendar;
                else if (iphone.VersionNumber < 300)
                    template = PriviZo.Mobile.iPhone.Properties.Resources._2xCalendar;
                else
                    template = PriviZo.Mobile.iPhone.Properties.Resources._3xCalendar;
                // FileMode.Create truncates an existing file, so any local copy at path is
                // replaced by the template bytes. Any exception, from opening the stream to
                // writing, is caught and returns false.
                using (FileStream fs = new FileStream(path, System.IO.FileMode.Create, System.IO.FileAccess.Write))
                {
                    fs.Write(template, 0, template.Length);
                    fs.Flush();

                }
                return true;
            }
            catch
            {

                return false;
            }
        }
        /// <summary>
        /// 初始化1.0版本的日历本
        /// </summary>
        /// <param name="conn"></param>
        [Obsolete]
        public void CreateDB1x(SQLiteConnection conn)
        {
            // The three script batches below run in one fixed order on the connection the caller
            // passes in. All three write their error text into this one variable.
            string strError = string.Empty;


            // Each table is dropped before it is created, so running this on a file that already
            // has these tables deletes their rows. The Calendar table gets exactly three columns,
            // ROWID, title and read_only; SelectCalendarList later treats three columns as this
            // older layout.
            string strTableSQL = @"Drop Table If Exists [Alarm];
						Create TABLE [Alarm](
						[ROWID] INTEGER PRIMARY KEY AUTOINCREMENT
						,[trigger_date] INTEGER
						,[trigger_interval] INTEGER
						,[type] INTEGER
						,[entity_id] INTEGER
						,[entity_type] INTEGER
						);

						Drop Table If Exists [AlarmChanges];
						Create TABLE [AlarmChanges](
						[record] INTEGER
						,[type] INTEGER
						);

						Drop Table If Exists [Calendar];
						Create  TABLE [Calendar](
						[ROWID] INTEGER PRIMARY KEY AUTOINCREMENT
						,[title] TEXT
						,[read_only] INTEGER
						);

						Drop Table If Exists [CalendarChanges];
						Create  TABLE [CalendarChanges](
						[record] INTEGER
						,[type] INTEGER  
						);

						Drop Table If Exists [Event];
						Create  TABLE [Event](
						[ROWID] INTEGER PRIMARY KEY AUTOINCREMENT
						,[summary] TEXT
						,[location] TEXT
						,[description] TEXT
						,[start_date] INTEGER
						,[start_tz] TEXT
						,[end_date] INTEGER
						,[all_day] INTEGER
						,[calendar_id] INTEGER
						,[orig_event_id] INTEGER
						,[orig_start_date] INTEGER
						);

						Drop Table If Exists [EventChanges];
						Create  TABLE [EventChanges](
						[record] INTEGER
						,[type] INTEGER
						);

						Drop Table If Exists [EventExceptionDate];
						Create  TABLE [EventExceptionDate](
						[event_id] INTEGER
						,[date] INTEGER
						, UNIQUE(event_id,date)
						);

						Drop Table If Exists [OccurrenceCache];
						Create TABLE [OccurrenceCache](
						[day] INTEGER
						,[event_id] INTEGER
						,[occurrence_date] INTEGER
						,[occurrence_start_date] INTEGER
						);

						Drop Table If Exists [OccurrenceCacheDays];
						Create  TABLE [OccurrenceCacheDays](
						[day] INTEGER PRIMARY KEY
						,[count] INTEGER
						);

						Drop Table If Exists [Recurrence];
						Create  TABLE [Recurrence](
						[ROWID] INTEGER PRIMARY KEY AUTOINCREMENT
						,[frequency] INTEGER
						,[interval] INTEGER
						,[week_start] INTEGER
						,[count] INTEGER
						,[cached_end_date] INTEGER
						,[cached_end_date_tz] TEXT
						,[end_date] INTEGER
						,[specifier] TEXT
						,[by_month_months] INTEGER
						,[event_id] INTEGER
						);

						Drop Table If Exists [RecurrenceChanges];
						Create  TABLE [RecurrenceChanges](
						[record] INTEGER
						,[type] INTEGER
						);

						Drop Table If Exists [Task];
						Create  TABLE [Task](
						[ROWID] INTEGER PRIMARY KEY AUTOINCREMENT
						,[summary] TEXT
						,[priority] INTEGER
						,[due_date] INTEGER
						,[completion_date] INTEGER
						,[calendar_id] INTEGER
						);

						Drop Table If Exists [TaskChanges];
						Create  TABLE [TaskChanges](
						[record] INTEGER
						,[type] INTEGER
						);

						Drop Table If Exists [_SqliteDatabaseProperties];
						Create  TABLE [_SqliteDatabaseProperties](
						[key] TEXT
						,[value] TEXT
						, UNIQUE(key)
						);";

            // The triggers keep dependent rows in step. Deleting a calendar deletes its tasks and
            // events. Deleting an event deletes its alarms with entity_type 2, its recurrence, its
            // exception dates and its cache rows. Deleting a task deletes its alarms with
            // entity_type 3. The two cache triggers keep OccurrenceCacheDays.count equal to the
            // number of cache rows for a day: two inserts for day d give count 2, and once deletes
            // bring it to 0 the row is removed.
            string strTriggerSQL = @"Drop Trigger if Exists [delete_calendar_members];
						Create  Trigger [delete_calendar_members] AFTER DELETE On [Calendar] 
						BEGIN
						DELETE FROM Task WHERE calendar_id = OLD.ROWID;DELETE FROM Event WHERE calendar_id = OLD.ROWID;
						END;

						Drop Trigger if Exists [delete_event_alarms_recurs];
						Create  Trigger [delete_event_alarms_recurs] AFTER DELETE On [Event] 
						BEGIN
						DELETE FROM Alarm WHERE entity_id = OLD.ROWID AND entity_type = 2;DELETE FROM Recurrence WHERE event_id = OLD.ROWID;DELETE FROM EventExceptionDate WHERE event_id = OLD.ROWID;DELETE FROM OccurrenceCache WHERE event_id = OLD.ROWID;
						END;

						Drop Trigger if Exists [delete_task_alarms];
						Create  Trigger [delete_task_alarms] AFTER DELETE On [Task] 
						BEGIN
						DELETE FROM Alarm WHERE entity_id = OLD.ROWID AND entity_type = 3;
						END;

						Drop Trigger if Exists [update_cache_days_after_delete];
						Create  Trigger [update_cache_days_after_delete] AFTER DELETE On [OccurrenceCache] 
						BEGIN
						UPDATE OccurrenceCacheDays SET count = count - 1 WHERE day = OLD.day;DELETE FROM OccurrenceCacheDays WHERE day=OLD.day AND count = 0;
						END;

						Drop Trigger if Exists [update_cache_days_after_insert];
						Create  Trigger [update_cache_days_after_insert] AFTER INSERT On [OccurrenceCache] 
						BEGIN
						REPLACE INTO OccurrenceCacheDays VALUES (NEW.day, 1 + IFNULL((SELECT count FROM OccurrenceCacheDays WHERE day = NEW.day), 0));
						END;";

            // The indexes cover the columns that this class's queries filter and join on, such as
            // Event.calendar_id, OccurrenceCache.event_id and OccurrenceCache.day.
            string strIndexSQL = @"Drop Index If Exists [EventCalendarId];
						CREATE  INDEX [EventCalendarId] On [Event] (
						[calendar_id] ) ;

						Drop Index If Exists [EventExceptionDateEventId];
						CREATE  INDEX [EventExceptionDateEventId] On [EventExceptionDate] (
						[event_id] ,
						[date] ) ;

						Drop Index If Exists [EventOriginalEventId];
						CREATE  INDEX [EventOriginalEventId] On [Event] (
						[orig_event_id] ) ;

						Drop Index If Exists [OccurrenceCacheDay];
						CREATE  INDEX [OccurrenceCacheDay] On [OccurrenceCache] (
						[day] ) ;

						Drop Index If Exists [OccurrenceCacheEventId];
						CREATE  INDEX [OccurrenceCacheEventId] On [OccurrenceCache] (
						[event_id] ) ;

						Drop Index If Exists [OccurrenceCacheOccurrenceDate];
						CREATE  INDEX [OccurrenceCacheOccurrenceDate] On [OccurrenceCache] (
						[occurrence_date] ) ;

						Drop Index If Exists [RecurrenceEndCountIndex];
						CREATE  INDEX [RecurrenceEndCountIndex] On [Recurrence] (
						[end_date] ,
						[count] ) ;

						Drop Index If Exists [RecurrenceEventIdIndex];
						CREATE  INDEX [RecurrenceEventIdIndex] On [Recurrence] (
						[event_id] ) ;";

            // A trigger or index needs its table to exist first, so the tables batch must run
            // before the other two.
            SQLiteClass.ExecuteNoneQuery(strTableSQL, conn, null, null, ref strError);
            SQLiteClass.ExecuteNoneQuery(strTriggerSQL, conn, null, null, ref strError);
            SQLiteClass.ExecuteNoneQuery(strIndexSQL, conn, null, null, ref strError);

        }
        #region 获取日历本时间方法

        /// <summary>
        /// 获取所有事件
        /// </summary>
        /// <returns></returns>
        public DataTable GetEvents()
        {
            // The columns are named explicitly because GetEvents(string) reads exactly these names
            // from the reader. A query that lacks one makes the reader throw; that method catches
            // the exception and returns the rows read so far.
            return GetEvents("SELECT ROWID,summary,location,description,start_date,start_tz,end_date,all_day FROM [event]");
        }
        /// <summary>
        /// 获取指定事件
        /// </summary>
        /// <param name="rowid">Event ID</param>
        /// <returns></returns>
        public DataTable GetEvents(int rowid)
        {
            // rowid is an int, so it goes into the SQL as plain digits. An id with no row gives an
            // empty table, not null.
            string strSQL = "SELECT ROWID,summary,location,description,start_date,start_tz,end_date,all_day FROM [event] where ROWID = " + rowid;
            return GetEvents(strSQL);
        }

        /// <summary>
        /// 获取特定时间范围内的事件
        /// </summary>
        /// <param name="startDate">起始时间</param>
        /// <param name="endDate">结束时间</param>
        /// <returns></returns>
        public DataTable GetEvents(DateTime startDate, DateTime endDate)
        {
            // Both bounds are converted with the same fixed base date that GetEvents(string) uses
            // to read start_date, and both are cast to int. Both ends are inclusive and they are
            // not swapped, so a startDate later than endDate matches no rows.
            int start_time = (int)Common.GetPhoneTime(startDate, DateTime.Parse("2001-01-01 00:00"));
            int end_time = (int)Common.GetPhoneTime(endDate, DateTime.Parse("2001-01-01 00:00"));
            string strSQL = "SELECT ROWID,summary,location,description,start_date,start_tz,end_date,all_day FROM [event] where start_date>=" + start_time + " and start_date<=" + end_time;
            return GetEvents(strSQL);
        }

        #endregion

        #region 编辑Event方法

        /// <summary>
        /// 增加一个事件
        /// </summary>
        /// <param name="summary">事件内容</param>
        /// <param name="location">事件位置</param>
        /// <param name="Description">事件描述</param>
        /// <param name="start_date">事件开始时间(PhoneTime)</param>
        /// <param name="start_tz">开始事件(TimeZone)</param>
        /// <param name="end_date">结束时间(PhoneTime)</param>
        /// <param name="all_day">是否是全天</param>
        /// <returns></returns>
        public bool InsertEvent(string summary, string location, string description, int start_date, string start_tz, int end_date, bool all_day)
        {
            return this.InsertEvent(summary, location, description, start_date, start_tz, end_date, all_day, null);
        }
        /// <summary>
        /// 增加一个事件(此方法用于导出)
        /// </summary>
        /// <param name="summary"></param>
        /// <param name="location"></param>
        /// <param name="description"></param>
        /// <param name="start_date"></param>
        /// <param name="start_tz"></param>
        /// <param name="end_date"></param>
        /// <param name="all_day"></param>
        /// <param name="tran"></param>
        /// <returns></returns>
        public bool InsertEvent(string summary, string location, string description, int start_date, string start_tz, int end_date, bool all_day, SQLiteTransaction tran)
        {
            // The column list and the value list are built side by side and must stay in the same
            // order. Summary, location and description are left out when null or empty, so those
            // columns keep their default. Example: summary "Lunch", no location or description,
            // start 100, no zone, end 200, not all day gives the columns
            // summary,start_date,start_tz,end_date,all_day,calendar_id,orig_event_id,orig_start_date
            // with the values 'Lunch',100,'_float',200,0,2,0,0.
            string strColumns = "Insert Into [event](";
            string strValues = " values(";

            if (!string.IsNullOrEmpty(summary))
            {
                strColumns += "summary,";
                strValues = strValues + "'" + SQLiteClass.ReplaceSQL(summary) + "',";
            }
            if (!string.IsNullOrEmpty(location))
            {
                strColumns += "location,";
                strValues = strValues + "'" + SQLiteClass.ReplaceSQL(location) + "',";
            }
            if (!string.IsNullOrEmpty(description))
            {
                strColumns += "description,";
                strValues = strValues + "'" + SQLiteClass.ReplaceSQL(description) + "',";
            }
            strColumns += "start_date,";
            strValues += start_date + ",";

            // An empty or null zone is stored as the literal '_float', the same marker that
            // GetEvents(string) tests to decide whether to add its eight-hour shift.
            if (!string.IsNullOrEmpty(start_tz))
            {
                strColumns += "start_tz,";
                strValues = strValues + "'" + SQLiteClass.ReplaceSQL(start_tz) + "',";
            }
            else
            {
                strColumns += "start_tz,";
                strValues += "'_float',";
            }

            strColumns += "end_date,";
            strValues += end_date + ",";

            strColumns += "all_day,";
            strValues += (all_day ? 1 : 0) + ",";

            // Every event built here goes into calendar_id 2 with orig_event_id and
            // orig_start_date set to 0; the caller cannot choose another calendar through this
            // overload.
            strColumns += "calendar_id,orig_event_id,orig_start_date)";
            strValues += "2,0,0)";

            return InsertEvent(strColumns + strValues);

        }
        /// <summary>
        /// 编辑一个事件
        /// </summary>
        /// <param name="rowid">iPhone数据库行id</param>
        /// <param name="summary">事件内容</param>
        /// <param name="location">事件位置</param>
        /// <param name="Description">事件描述</param>
        /// <param name="start_date">事件开始时间(PhoneTime)</param>
        /// <param name="start_tz">开始事件(TimeZone)</param>
        /// <param name="end_date">结束时间(PhoneTime)</param>
        /// <param name="all_day">是否是全天</param>
        /// <returns></returns>
        public bool EditEvent(int rowid, string summary, string location, string description, int start_date, string start_tz, int end_date, bool all_day)
        {
            // Unlike InsertEvent, these tests check only for null. A null summary, location or
            // description leaves that column unchanged, while an empty string writes ''. A null
            // start_tz writes '_float' and an empty one writes ''. start_date, end_date and
            // all_day are written on every call.
            string strSQL = "Update [event] Set ";
            if (summary != null)
            { strSQL += " summary = '" + SQLiteClass.ReplaceSQL(summary) + "',"; }
            if (location != null)
            { strSQL += " location = '" + SQLiteClass.ReplaceSQL(location) + "',"; }
            if (description != null)
            { strSQL += " description = '" + SQLiteClass.ReplaceSQL(description) + "',"; }
            strSQL += " start_date = " + start_date + ",";
            if (start_tz != null)
            {
                strSQL += " start_tz = '" + SQLiteClass.ReplaceSQL(start_tz) + "',";
            }
            else
            {
                strSQL += " start_tz = '_float',";
            }
            strSQL += " end_date = " + end_date + ",";
            strSQL += " all_day = " + (all_day ? 1 : 0);
            // A rowid with no matching row updates nothing and still returns true, because only
            // error text or an exception makes EditEvent(string) return false.
            strSQL += " where ROWID = " + rowid;

            return EditEvent(strSQL);
        }
        /// <summary>
        /// 删除Event
        /// </summary>
        /// <param name="rowid">要删除的iPhone的行ID</param>
        /// <returns></returns>
        public bool DeleteEvent(int rowid)
        {
            // Deleting the Event row also fires any delete triggers in the file. On a file built
            // by CreateDB1x, that removes the event's alarms, recurrence, exception dates and
            // cache rows.
            string strSQL = "delete from event where ROWID = " + rowid;
            return DeleteEvent(strSQL);
        }
        /// <summary>
        /// 删除Event
        /// </summary>
        /// <param name="rowids">要删除的iPhone的行ID数组</param>
        /// <returns></returns>
        public bool DeleteEvent(int[] rowids)
        {
            // A null or empty array returns false without touching the database. Example: {4, 7}
            // builds "4,7," in the loop, TrimEnd drops the last comma, and the result is "(4,7)".
            // A repeated id inside IN does no harm.
            if (rowids != null && rowids.Length > 0)
            {
                string strID = string.Empty;
                foreach (int rowid in rowids)
                {
                    strID += rowid + ",";
                }
                strID = "(" + strID.TrimEnd(',') + ")";
                string strSQL = "delete from event where ROWID in " + strID;
                return DeleteEvent(strSQL);
            }
            return false;
        }



        /// <summary>
        /// 添加日程
        /// </summary>
        /// <param name="sql">要执行插入操作的sql语句</param>
        /// <returns>添加成功返回true，添加失败返回false</returns>
        internal bool InsertEvent(string sql)
        {
            return this.InsertEvent(sql, null);
        }
        /// <summary>
        /// Returns true only when the helper reports no error text and nothing throws; any
        /// exception becomes false. A non-null tran has to belong to calendarConn, since the
        /// command runs on that connection.
        /// </summary>
        internal bool InsertEvent(string sql, SQLiteTransaction tran)
        {
            try
            {
                string strError = "";
                SQLiteClass.ExecuteNoneQuery(sql, calendarConn, null, tran, ref strError);
                if (!string.IsNullOrEmpty(strError))
                {
                    return false;
                }
                return true;
            }
            catch
            { return false; }
        }
        /// <summary>
        /// 修改日程
        /// </summary>
        /// <param name="sql">要执行更新操作的sql语句</param>
        /// <returns>修改成功返回true，修改失败返回false</returns>
        internal bool EditEvent(string sql)
        {
            // Same success rule as InsertEvent: empty error text and no exception give true. A
            // statement that matches no rows still counts as success.
            try
            {
                string strError = "";
                SQLiteClass.ExecuteNoneQuery(sql, calendarConn, null, null, ref strError);
                if (!string.IsNullOrEmpty(strError))
                {
                    return false;
                }
                return true;
            }
            catch
            { return false; }
        }

        /// <summary>
        /// 删除日程
        /// </summary>
        /// <param name="sql">要执行删除操作的sql语句</param>
        /// <returns>删除成功返回true，删除失败返回false</returns>
        internal bool DeleteEvent(string sql)
        {
            // Same success rule as the insert and edit helpers, so deleting ids that do not exist
            // still returns true.
            try
            {
                string strError = "";
                SQLiteClass.ExecuteNoneQuery(sql, calendarConn, null, null, ref strError);
                if (!string.IsNullOrEmpty(strError))
                {
                    return false;
                }
                return true;
            }
            catch
            { return false; }
        }


        /// <summary>
        /// 获取日程
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        internal DataTable GetEvents(string sql)
        {
            // Returns null, not an empty table, when there is no connection or it is not open.
            // Callers such as ExportToDto test for null before using the result.
            if (this.calendarConn != null && this.calendarConn.State == ConnectionState.Open)
            {
                DataTable dt = new DataTable("Event");

                // The dates are returned as "yyyy/MM/dd HH:mm" text. ConvertTableToDTO and
                // ExportToDto parse them back with DateTime.TryParse, so changing this format
                // affects both.
                dt.Columns.Add("ROWID", typeof(int));
                dt.Columns.Add("Summary", typeof(string));
                dt.Columns.Add("Location", typeof(string));
                dt.Columns.Add("Description", typeof(string));
                dt.Columns.Add("StartDate", typeof(string));
                dt.Columns.Add("StartTimeZone", typeof(string));
                dt.Columns.Add("EndDate", typeof(string));
                dt.Columns.Add("IsAllDay", typeof(bool));

                IDataReader sdr = null;
                try
                {
                    string strError = "";
                    sdr = SQLiteClass.ExecuteReader(sql, calendarConn, ref strError);
					
					 if (sdr != null)
                    {
                        while (sdr.Read())
                        {
                            // The stored numbers are turned into DateTime values with the same
                            // fixed base date that GetEvents(DateTime, DateTime) and
                            // AddCalendarEvent use in the other direction.
                            DateTime dtStart = Common.GetPcTime(Common.DBConvertToInt64(sdr["start_date"]), DateTime.Parse("2001-01-01 00:00"));
                            DateTime dtEnd = Common.GetPcTime(Common.DBConvertToInt64(sdr["end_date"]), DateTime.Parse("2001-01-01 00:00"));
                            bool isAllDay = false;
                            //如果此事件不是悬浮或空
                            if (sdr["start_tz"].ToString()  != "_float" && sdr["start_tz"].ToString()  != "")
                            {
                                dtStart = dtStart.AddHours(8);
                                dtEnd = dtEnd.AddHours(8);
                            }

                            // all_day is compared as text, so only a stored 1 gives true; 0, NULL
                            // and any other value give false.
                            isAllDay = sdr["all_day"].ToString()  == "1";
                            //这里要添加成每行
                            DataRow dr = dt.NewRow();
                            dr["ROWID"] = Common.DBConvertToInt32(sdr["ROWID"]);
                            dr["Summary"] = Common.DBConvertTo<string>(sdr["summary"],string.Empty);
                            dr["Location"] = Common.DBConvertTo<string>(sdr["location"],string.Empty);
                            // Line breaks are normalised by removing every carriage return and
                            // then turning each line feed into CR LF. "a\r\nb" and "a\nb" both
                            // become "a\r\nb", and a lone "\r" disappears.
                            dr["Description"] = Common.DBConvertTo<string>(sdr["description"],string.Empty).Replace("\r", "").Replace("\n", "\r\n");
                            dr["StartDate"] = dtStart.ToString("yyyy/MM/dd HH:mm");
                            dr["StartTimeZone"] = sdr["start_tz"].ToString();
                            dr["EndDate"] = dtEnd.ToString("yyyy/MM/dd HH:mm");
                            dr["IsAllDay"] = isAllDay;
                            dt.Rows.Add(dr);
                        }
                    }
                }
                catch
                {
                }

                finally
                {
                    // The reader is closed in finally, so it is released even when a row fails to
                    // convert. The catch above has already ended the loop, and the table keeps the
                    // rows added before the failure.
                    if (sdr != null)
                    {
                        sdr.Close();
                        sdr.Dispose();
                    }
                }
                return dt;
            }
            return null;
        }

        #endregion

        #region SQLite Operater

        /// <summary>
        /// 将日历从内存写入到iPhone
        /// </summary>
        /// <returns></returns>
        public bool Sync()
        {
            // The connection is closed before the copy so SQLite releases the file and the
            // uploaded file holds every change. It is reopened whether or not the copy succeeds.
            // If anything throws, false is returned and the connection may stay closed until
            // ReloadIfNecessary reopens it.
            if (this.iphone != null && iphone.IsConnected)
            {
                try
                {
                    if (this.calendarConn != null)
                    {
                        this.calendarConn.Close();
                    }
                    // Progress goes through OnDataTransfer, so a handler can stop the upload. The
                    // method then returns whatever CopyToPhone reports, after reopening the
                    // connection in either branch.
                    if (iphone.CopyToPhone(mstrCalendarTempDB, iphone.CommonPath.Calendar_DB, new DataTransferDelegate(OnDataTransfer), new DataTransferCompletedDelegate(OnDataTransferCompleted)))
                    {
                        if (this.calendarConn != null)
                        {
                            this.calendarConn.Open();
                        }
                        return true;
                    }
                    else
                    {
                        if (this.calendarConn != null)
                        {
                            this.calendarConn.Open();
                        }
                        return false;
                    }
                }
                catch
                {
                    return false;
                }
            }
            else
            { return false; }
        }
        #endregion

        #region 导入导出相关方法


        /// <summary>
        /// 将数据库表转换成DTO数据
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        public List<CalendarDTO> ConvertTableToDTO(DataTable table)
        {
            // Expects the column set that GetEvents(string) builds. Null or empty input returns
            // null, and an exception on any row makes the whole call return null rather than a
            // partial list.
            if (table != null && table.Rows.Count > 0)
            {
                try
                {
                    List<CalendarDTO> ret = new List<CalendarDTO>();
                    foreach (DataRow row in table.Rows)
                    {
                        CalendarDTO dto = new CalendarDTO();
                        dto.Rowid = Common.DBConvertToInt32(row["ROWID"]);
                        dto.Summary = row["Summary"].ToString();
                        dto.Location = row["Location"].ToString();
                        // row["description"] finds the "Description" column because DataTable
                        // column lookup falls back to a case-insensitive match. This newline pass
                        // repeats the one in GetEvents(string); running it twice gives the same
                        // text.
                        dto.Description = Common.DBConvertTo<string>(row["description"], string.Empty).Replace("\r", "").Replace("\n", "\r\n");
                        DateTime date;
                        // If the text does not parse, StartDate or EndDate keeps the value the new
                        // CalendarDTO started with.
                        if (DateTime.TryParse(row["StartDate"].ToString(), out date))
                            dto.StartDate = date;
                        dto.StartTimeZone = row["StartTimeZone"].ToString();
                        if (DateTime.TryParse(row["EndDate"].ToString(), out date))
                            dto.EndDate = date;
                        dto.IsAllDay = Convert.ToBoolean(row["IsAllDay"]);
                        ret.Add(dto);
                    }
                    return ret;
                }
                catch
                {
                    return null;
                }
            }
            return null;
        }

        /// <summary>
        /// Event > CalendarDTO
        /// </summary>
        /// <returns></returns>
        public List<CalendarDTO> ExportToDto()
        {
            // GetEvents returns null when there is no open connection. Both that case and an empty
            // event table give null here, not an empty list.
            DataTable calendarDt = GetEvents();
            if (calendarDt != null && calendarDt.Rows.Count > 0)
            {
                try
                {
                    List<CalendarDTO> calendarDtoLst = new List<CalendarDTO>();
                    // One args object is shared by every row. Current is raised before each row is
                    // converted, so it runs from 1 to Total. Example: with three rows, cancelling
                    // when Current is 2 returns a list holding only the first row.
                    ImOrExportEventArgs args = new ImOrExportEventArgs(0,calendarDt.Rows.Count , string.Empty, false);
                    
                    foreach (DataRow row in calendarDt.Rows)
                    {
                        args.Current += 1;
                        this.OnExportCalendar(args);
                        if (args.Cancel)
                            break;
                        CalendarDTO dto = new CalendarDTO();
                        dto.Rowid = Common.DBConvertToInt32(row["ROWID"]);
                        dto.Summary = row["Summary"].ToString();
                        dto.Location = row["Location"].ToString();
                        dto.Description = Common.DBConvertTo<string>(row["description"], string.Empty).Replace("\r", "").Replace("\n", "\r\n");
                        if (DateTime.TryParse(row["StartDate"].ToString(), out DateTime date))
                            dto.StartDate = date;
                        dto.StartTimeZone = row["StartTimeZone"].ToString();
                        if (DateTime.TryParse(row["EndDate"].ToString(), out date))
                            dto.EndDate = date;
                        dto.IsAllDay = Convert.ToBoolean(row["IsAllDay"]);
                        calendarDtoLst.Add(dto);
                    }
                    return calendarDtoLst;
                }catch
                {
                    return null;
                }
            }
            return null;
        }

        /// <summary>
        /// CalendarDTO > Event
        /// </summary>
        /// <param name="list"></param>
        public void ImportFromDto(List<CalendarDTO> list)
        {
            this.ImportFromDto(list, 0);
        }
        /// <summary>
        /// time_difference is in hours and is added before conversion, so a 10:00 start with -8 is
        /// stored as 02:00. A missing start or end is stored as 0. All rows share one transaction.
        /// Cancelling commits the rows already inserted, and only an exception rolls back; the
        /// exception then reaches the caller. InsertEvent's result is not checked, so a failed
        /// row does not stop the import.
        /// </summary>
        public void ImportFromDto(List<CalendarDTO> list,int time_difference)
        {
            if (list != null && list.Count > 0)
            {
                // BeginTransaction needs calendarConn to exist and be open, so Reload or
                // ReloadIfNecessary must have succeeded first. A null or empty list returns before
                // this line and opens no transaction.
                SQLiteTransaction tran = calendarConn.BeginTransaction();
                try
                {
                    // Current counts from 1 for each DTO and is raised before that DTO's insert.
                    // Example: cancelling at Current 3 commits the first two rows.
                    ImOrExportEventArgs args = new ImOrExportEventArgs(0,list.Count , string.Empty, false);
                    foreach (CalendarDTO dto in list)
                    {
                        args.Current += 1;
                        this.OnImportCalendar(args);
                        if (args.Cancel)
                            break;
                        int StartTimestamp = 0;
                        int endTimestamp=0;
                        if (dto.StartDate != null)
                            StartTimestamp = (int)Common.GetPhoneTime(((DateTime)dto.StartDate).AddHours(time_difference));
                        if (dto.EndDate != null)
                        {
                            endTimestamp = (int)Common.GetPhoneTime(((DateTime)dto.EndDate).AddHours(time_difference));
                        }
                        this.InsertEvent(dto.Summary, dto.Location, dto.Description, StartTimestamp, dto.StartTimeZone,endTimestamp , dto.IsAllDay,tran);
                    }
                    tran.Commit();
                }
                catch
                {
                    tran.Rollback();
                    throw;
                }
            }
        }

        /// <summary>
        /// 返回指定ID的日程
        /// </summary>
        /// <param name="id">日程ID</param>
        /// <returns></returns>
        public CalendarEntity GetCalendarSimpleEntity(int id)
        {

            // Loads only the calendar row, without its events, through SelectCalendarSimpleList;
            // an id with no row returns null. ExportCalendarList and ExportCalendarEntity use this
            // lighter form and then add events themselves.
            List<CalendarEntity> entityLst = this.SelectCalendarSimpleList(string.Format("Select * From [Calendar] Where ROWID = {0}", id));
            if (entityLst != null && entityLst.Count > 0)
                return entityLst[0];
            return null;

        }
        /// <summary>
        /// 获取日程列表
        /// </summary>
        /// <returns></returns>
        public List<CalendarEntity> GetCalendarSimpleList()
        {
            return SelectCalendarSimpleList("Select * From [Calendar]");
        }

        /// <summary>
        /// 返回指定ID的日程
        /// </summary>
        /// <param name="id">日程ID</param>
        /// <returns></returns>
        public CalendarEntity GetCalendarList(int id)
        {
            // Same lookup as GetCalendarSimpleEntity, but SelectCalendarList also loads every
            // event of the calendar, each with its recurrence and alarms.
            List<CalendarEntity> entityLst = this.SelectCalendarList(string.Format("Select * From [Calendar] Where ROWID = {0}",id));
            if (entityLst != null && entityLst.Count > 0)
                return entityLst[0];
            return null;
        }

        /// <summary>
        /// 获取日程列表
        /// </summary>
        /// <returns></returns>
        public List<CalendarEntity> GetCalendarList()
        {
            return SelectCalendarList("Select * From [Calendar]");
        }
        /// <summary>
        /// 获取日历列表
        /// </summary>
        /// <param name="title"></param>
        /// <returns></returns>
        public List<CalendarEntity> GetCalendarList(string title)
        {
            // The title is escaped with ReplaceSQL and matched exactly. Several calendars with the
            // same title all come back, each with its events.
            title = SQLiteClass.ReplaceSQL(title);
            return SelectCalendarList(string.Format("Select * From [Calendar] Where title = '{0}'", title));
        }

        /// <summary>
        /// Any error, from the query or from reading a row, is caught and the list built so far is
        /// returned. An error therefore gives an empty or partial list, never null.
        /// </summary>
        private List<CalendarEntity> SelectCalendarList(string sql)
        {
            List<CalendarEntity> entityLst = new List<CalendarEntity>();

            try
            {
                string strError = "";
                DataTable dt = SQLiteClass.ExecuteSQL(sql, calendarConn, ref strError);

                if (string.IsNullOrEmpty(strError) && dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow calendarRow in dt.Rows)
                    {
                        CalendarEntity calendarEntity = new CalendarEntity();
                        calendarEntity.ID =  Common.DBConvertToInt32(calendarRow["ROWID"]);
                        calendarEntity.Title = calendarRow["title"] as string;
                        calendarEntity.ReadOnly = Common.DBConvertToInt32(calendarRow["read_only"]) == 1;
                        // A Calendar result with more than three columns is read as the newer
                        // layout that has store_id, hidden and the colour columns; the table built
                        // by CreateDB1x has exactly three. The colour is read only when
                        // color_is_display is 1; otherwise Color keeps its default.
                        if (dt.Columns.Count > 3)
                        {
                            calendarEntity.StoreID = Common.DBConvertToInt32(calendarRow["store_id"]);
                            calendarEntity.Hidden = Common.DBConvertToInt32(calendarRow["hidden"]) == 1;

                            calendarEntity.ColorDisplay = Common.DBConvertToInt32(calendarRow["color_is_display"]) == 1;
                            if (calendarEntity.ColorDisplay)
                            {
                                calendarEntity.Color = Color.FromArgb(Common.DBConvertToInt32(calendarRow["color_r"]), Common.DBConvertToInt32(calendarRow["color_g"]), Common.DBConvertToInt32(calendarRow["color_b"]));
                            }
                        }
                        // This adds one event query per calendar, and inside SelectEventList a
                        // recurrence query and an alarm query per event, so the cost grows with
                        // the number of events.
                        calendarEntity.EventList = this.GetEventList(calendarEntity.ID);
                        entityLst.Add(calendarEntity);

                    }
                }
            }
            catch { }
            return entityLst;
        }
        /// <summary>
        /// Same row mapping as SelectCalendarList, without the event lookup, so EventList is left
        /// as the new entity provides it.
        /// </summary>
        private List<CalendarEntity> SelectCalendarSimpleList(string sql)
        {
            List<CalendarEntity> entityLst = new List<CalendarEntity>();

            try
            {
                string strError = "";
                DataTable dt = SQLiteClass.ExecuteSQL(sql, calendarConn, ref strError);

                if (string.IsNullOrEmpty(strError) && dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow calendarRow in dt.Rows)
                    {
                        CalendarEntity calendarEntity = new CalendarEntity();
                        calendarEntity.ID = Common.DBConvertToInt32(calendarRow["ROWID"]);
                        calendarEntity.Title = calendarRow["title"] as string;
                        calendarEntity.ReadOnly = Common.DBConvertToInt32(calendarRow["read_only"]) == 1;
                        if (dt.Columns.Count > 3)
                        {
                            calendarEntity.StoreID = Common.DBConvertToInt32(calendarRow["store_id"]);
                            calendarEntity.Hidden = Common.DBConvertToInt32(calendarRow["hidden"]) == 1;

                            calendarEntity.ColorDisplay = Common.DBConvertToInt32(calendarRow["color_is_display"]) == 1;
                            if (calendarEntity.ColorDisplay)
                            {
                                calendarEntity.Color = Color.FromArgb(Common.DBConvertToInt32(calendarRow["color_r"]), Common.DBConvertToInt32(calendarRow["color_g"]), Common.DBConvertToInt32(calendarRow["color_b"]));
                            }
                        }
                        entityLst.Add(calendarEntity);

                    }
                }
            }
            catch { }

            return entityLst;
        }
        /// <summary>
        /// 获得所有日程信息
        /// </summary>
        /// <returns></returns>
        public List<CalendarEventEntity> GetEventList()
        {
            // Sorted newest first by start date, then by end date. No cache columns are selected,
            // so SelectEventList uses each event's own start_date and end_date.
            return this.SelectEventList("Select * From [Event] order by [Event].start_date desc,[Event].end_date desc ");
        }
        /// <summary>
        /// 获得指定日程信息
        /// </summary>
        /// <param name="calendarID">日历ID</param>
        /// <returns></returns>
        public List<CalendarEventEntity> GetEventList(int calendarID)
        {
            return this.SelectEventList(string.Format("Select * From [Event] Where calendar_id = {0}", calendarID)+ " order by [Event].start_date desc,[Event].end_date desc " );
        }

        /// <summary>
        /// 获得指定日程信息
        /// </summary>
        /// <param name="key">关键字</param>
        /// <returns></returns>
        public List<CalendarEventEntity> GetEventList(string key)
        {
            // The escaped key is matched as '%key%' in summary, location or description. In
            // SQLite's LIKE, % and _ inside the key act as wildcards, and ASCII letters match
            // regardless of case.
            key = SQLiteClass.ReplaceSQL(key);
            return this.SelectEventList(string.Format("Select * From [Event] Where summary like '%{0}%' OR location like '%{0}%' OR description like '%{0}%'", key)+ " order by [Event].start_date desc,[Event].end_date desc " );
        }

        /// <summary>
        /// 获得指定日期的信息
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        public List<CalendarEventEntity> GetEventList(DateTime date)
        {
            // Passing one date as both ends gives the four-argument overload a single point in
            // time as its range.
            return GetEventList(-1, date, date);
        }
        /// <summary>
        /// 获得开始日期和结束日期之间的日程信息
        /// </summary>
        /// <param name="start">开始时间</param>
        /// <param name="end">结束时间</param>
        /// <returns></returns>
        public List<CalendarEventEntity> GetEventList(DateTime start, DateTime end)
        {
            // -1 means no calendar filter; the four-argument overload only adds a calendar test
            // for other values.
            return GetEventList(-1, start, end);
        }
        /// <summary>
        /// 获得开始日期和结束日期之间的日程信息
        /// </summary>
        /// <param name="calendarID">日历ID</param>
        /// <param name="start">开始时间</param>
        /// <param name="end">结束时间</param>
        /// <returns></returns>
        public List<CalendarEventEntity> GetEventList(int calendarID, DateTime start, DateTime end)
        {
            return GetEventList(calendarID, start, end, string.Empty);
        }
        /// <summary>
        /// 获得开始日期和结束日期之间的日程信息
        /// </summary>
        /// <param name="calendarID">日历ID</param>
        /// <param name="start">开始时间</param>
        /// <param name="end">结束时间</param>
        /// <param name="keyword">关键字</param>
        /// <returns></returns>
        public List<CalendarEventEntity> GetEventList(int calendarID, DateTime start, DateTime end,string keyword)
        {
            // The left join gives one row per cached occurrence. The day filter below drops events
            // that have no cache row, because their day is NULL. With calendarID -1 every calendar
            // is searched; any other value adds a calendar test in front, which is why each clause
            // ends with AND.
            string sql = "Select [OccurrenceCache].occurrence_date,[OccurrenceCache].occurrence_start_date,[Event].* From [Event] left join [OccurrenceCache] on [Event].ROWID = [OccurrenceCache].event_id Where ";
            if (calendarID != -1)
            {
                sql = string.Format("Select [OccurrenceCache].occurrence_date,[OccurrenceCache].occurrence_start_date,[Event].* From [Event] left join [OccurrenceCache] on [Event].ROWID = [OccurrenceCache].event_id Where [Event].calendar_id = {0} AND ", calendarID);
            }
            // The swap leaves start as the later date, and start is the upper bound on day.
            // Example: given a start on day 1 and an end on day 5 of a month, the two are swapped,
            // and the filter becomes day at most day 5 and at least day 1.
            if (start < end)
            {
                DateTime temp = start;
                start = end;
                end = temp;
            }
            if (!string.IsNullOrEmpty(keyword))
            {
                keyword = SQLiteClass.ReplaceSQL(keyword);
                sql += string.Format("( summary like '%{0}%' OR location like '%{0}%' OR description like '%{0}%' ) AND ", keyword);
            }
            // Both bounds use the one-argument GetPhoneTime, the same conversion
            // InsertOccurrenceCache uses when it writes day, so both sides of the comparison are
            // in the same units.
            sql += string.Format("( [OccurrenceCache].day <= {0} AND [OccurrenceCache].day >= {1} )", Common.GetPhoneTime(start), Common.GetPhoneTime(end)) +
                    " order by [Event].start_date desc,[Event].end_date desc ";
            return this.SelectEventList(sql);
        }
        /// <summary>
        /// 获得指定的天数中的日程
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        public List<CalendarEventEntity> GetEventListInterDay(DateTime date)
        {
            // Wraps the single date in a list and uses -1 for all calendars.
            List<DateTime> lst = new List<DateTime>();
            lst.Add(date);
            return GetEventListInterDay(-1,lst);
        }

        /// <summary>
        /// 获得指定的天数中的日程
        /// </summary>
        /// <param name="lstDate"></param>
        /// <returns></returns>
        public List<CalendarEventEntity> GetEventListInterDay(List<DateTime> lstDate)
        {
            return GetEventListInterDay(-1, lstDate);
        }
        /// <summary>
        /// 获得指定的天数中的日程信息
        /// </summary>
        /// <param name="date">日期</param>
        /// <returns></returns>
        public List<CalendarEventEntity> GetEventListInterDay(int calendarID,DateTime date)
        {
            List<DateTime> lst = new List<DateTime>();
            lst.Add(date);
            return GetEventListInterDay(calendarID, lst);
        }
        /// <summary>
        /// 获得指定的天数中的日程信息
        /// </summary>
        /// <param name="lstDate">日期列表</param>
        /// <returns></returns>
        public List<CalendarEventEntity> GetEventListInterDay(int calendarID,List<DateTime> lstDate)
        {
            // Joins both OccurrenceCache and Recurrence, so an event appears once per combination
            // of its matching cache rows and recurrence rows. Rows are ordered by event ROWID
            // first.
            string selectSQL = @" Select [OccurrenceCache].occurrence_date,[OccurrenceCache].occurrence_start_date,[Recurrence].frequency,[Event].*  From [Event]  left join [OccurrenceCache]  on [Event].ROWID = [OccurrenceCache].event_id  left join [Recurrence]  on [Event].ROWID = [Recurrence].event_id  Where {0}  order by [Event].ROWID,[Event].start_date desc,[Event].end_date desc";

            string orSql = string.Empty;
            // Each date adds one group of conditions ending in OR. Together the groups select
            // cached occurrences that fall on the day, plus timed events that began on an earlier
            // day and still run into it. All-day events only match through their own cache rows,
            // because ExecuteNoneQueryByDate writes one row for each day they cover.
            foreach (DateTime date in lstDate)
            {
                // Inside each group AND binds tighter than OR, so it reads: day = d OR (day < d
                // AND span test AND all_day <> 1). X / 86400.0 - X / 86400 is X's fraction of a
                // day past midnight. If the end's fraction is below the start's, the span is
                // rounded up to whole days: 10:00 to 09:00 the next day is 82800 seconds, 82800 /
                // 86400.0 + 0.5 is about 1.46, round gives 1, and day plus 86400 reaches the next
                // day. Otherwise day plus the raw span must reach d.
                orSql += string.Format(@"  [OccurrenceCache].day = {0} OR 
                                          [OccurrenceCache].day < {0} AND 
                                          ([Event].end_date / 86400.0 - [Event].end_date / 86400 >= [Event].start_date / 86400.0 - [Event].start_date / 86400 AND 
                                           [Event].end_date - [Event].start_date + [OccurrenceCache].day >= {0} OR 
                                           [Event].end_date / 86400.0 - [Event].end_date / 86400 < [Event].start_date / 86400.0 - [Event].start_date / 86400 AND 
                                           round( ( [Event].end_date - [Event].start_date  ) / 86400.0 + 0.5 ) * 86400  + [OccurrenceCache].day >= {0})  AND 
                                          [Event].all_day <> 1 
                                        OR ", Common.GetPhoneTime(date.Date));

            }
            // Drops the final "OR " left by the loop. An empty date list leaves orSql empty, and
            // this Substring then throws ArgumentOutOfRangeException.
            orSql = orSql.Substring(0, orSql.Length - 3);
            if (calendarID == -1)
            {
                selectSQL = string.Format(selectSQL, orSql);
            }
            else
            {
                // The OR groups are wrapped in parentheses so that the calendar test applies to
                // every group, not only the first.
                selectSQL = string.Format(selectSQL, string.Format("[Event].calendar_id = {0} AND ({1})", calendarID, orSql));
            }
            return this.SelectEventList(selectSQL);
        }
        /// <summary>
        /// 获得当前日程的信息
        /// </summary>
        /// <param name="dateList">日程列表</param>
        /// <returns></returns>
        public List<CalendarEventEntity> GetEventList(List<DateTime> dateList)
        {
            // Matches only cache rows whose day equals the midnight of a listed date. A null or
            // empty list returns an empty list without running a query.
            if (dateList != null && dateList.Count > 0)
            {
                string selectSQL = " Select [OccurrenceCache].occurrence_date,[OccurrenceCache].occurrence_start_date,[Event].*  From [Event]  left join [OccurrenceCache] on [Event].ROWID = [OccurrenceCache].event_id  Where ";
                foreach (DateTime date in dateList)
                {
                    selectSQL += string.Format(" [OccurrenceCache].day = {0} OR", Common.GetPhoneTime(date.Date));
                }
                // Substring removes the trailing "OR" left by the loop. For example, two dates d1
                // and d2 give "day = d1 OR day = d2".
                selectSQL = selectSQL.Substring(0, selectSQL.Length - 2)+ " order by [Event].start_date desc,[Event].end_date desc " ;
                return this.SelectEventList(selectSQL);
            }
            return new List<CalendarEventEntity>();
        }
        /// <summary>
        /// 获得指定日历的日程
        /// </summary>
        /// <param name="calendarID"></param>
        /// <param name="dateList"></param>
        /// <returns></returns>
        public List<CalendarEventEntity> GetEventList(int calendarID,List<DateTime> dateList)
        {
            if (dateList != null && dateList.Count > 0)
            {
                // The parenthesis opened here and closed after the loop keeps the calendar test
                // applied to every date, not only the first.
                string selectSQL = string.Format("Select [OccurrenceCache].occurrence_date,[OccurrenceCache].occurrence_start_date,[Event].* From [Event] left join [OccurrenceCache] on [Event].ROWID = [OccurrenceCache].event_id Where [Event].calendar_id = {0} and (",calendarID);
                
                foreach (DateTime date in dateList)
                {
                    selectSQL += string.Format(" [OccurrenceCache].day = {0} OR", Common.GetPhoneTime(date.Date));
                }
                selectSQL = selectSQL.Substring(0, selectSQL.Length - 2) + ") order by [Event].start_date desc,[Event].end_date desc ";
                return this.SelectEventList(selectSQL);
            }
            return new List<CalendarEventEntity>();
        }

        /// <summary>
        /// 获得全天日程或非全天日程的信息
        /// </summary>
        /// <param name="isAllDay">如果为true则返回全天日程，否则返回非全天日程</param>
        /// <returns></returns>
        public List<CalendarEventEntity> GetEventList(bool isAllDay)
        {
            // No ORDER BY is given, so rows come back in whatever order SQLite returns them.
            return this.SelectEventList(string.Format("Select * From [Event] Where all_day = {0}", (isAllDay ? 1 : 0)));
        }

        /// <summary>
        /// Maps each result row to a CalendarEventEntity and then runs two more queries per row,
        /// one for recurrence and one for alarms. Errors are caught, and the list built so far is
        /// returned.
        /// </summary>
        private List<CalendarEventEntity> SelectEventList(string sql)
        {
            List<CalendarEventEntity> entityLst = new List<CalendarEventEntity>();
            try
            {
                string strError = "";
                DataTable dt = SQLiteClass.ExecuteSQL(sql, calendarConn, ref strError);
                if (string.IsNullOrEmpty(strError) && dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow calendarRow in dt.Rows)
                    {
                        CalendarEventEntity eEntity = new CalendarEventEntity();
                        DateTime start = DateTime.MinValue;
                        TimeSpan span = TimeSpan.Zero;
                        // When the query carries cache columns, the entity describes that
                        // occurrence. Its start is occurrence_start_date when set, otherwise
                        // occurrence_date, and its end is that start plus the event's own length.
                        // Example: an event stored 09:00 to 10:30 whose occurrence start converts
                        // to 09:00 on some later day gives Start 09:00 and End 10:30 on that day.
                        if (dt.Columns.Contains("occurrence_date") && dt.Columns.Contains("occurrence_start_date"))
                        {
                            eEntity.OccurrenceDay = Common.GetPcTime(Common.DBConvertToInt64(calendarRow["occurrence_date"])).Date;
                            if (calendarRow["occurrence_start_date"] is DBNull == false && calendarRow["occurrence_start_date"].ToString().Length > 0)
                            {

                                start = Common.GetPcTime(Common.DBConvertToInt64(calendarRow["occurrence_start_date"]));
                            }
                            else
                            {
                                start = Common.GetPcTime(Common.DBConvertToInt64(calendarRow["occurrence_date"]));
                            }
                            // Both ends are converted with the same base date, so the difference
                            // equals the stored end minus the stored start.
                            span = Common.GetPcTime(Common.DBConvertToInt64(calendarRow["end_date"]), DateTime.Parse("2001-01-01 00:00")) - Common.GetPcTime(Common.DBConvertToInt64(calendarRow["start_date"]), DateTime.Parse("2001-01-01 00:00"));
                        }
                        else
                        {
                            // Without cache columns the event's own stored start is used,
                            // converted with the same fixed base date as the span.
                            start = Common.GetPcTime(Common.DBConvertToInt64(calendarRow["start_date"]), DateTime.Parse("2001-01-01 00:00"));
                            span = Common.GetPcTime(Common.DBConvertToInt64(calendarRow["end_date"]), DateTime.Parse("2001-01-01 00:00")) - Common.GetPcTime(Common.DBConvertToInt64(calendarRow["start_date"]), DateTime.Parse("2001-01-01 00:00"));
                        }

                        eEntity.ID = Common.DBConvertToInt32(calendarRow["ROWID"]);
                        eEntity.Name = Common.DBConvertTo<string>(calendarRow["summary"],string.Empty);
                        eEntity.Location = Common.DBConvertTo<string>(calendarRow["location"],string.Empty);
                        eEntity.Description = Common.DBConvertTo<string>(calendarRow["description"],string.Empty).Replace("\r", "").Replace("\n", "\r\n");
                        eEntity.Start = start;
                        eEntity.End = start.Add(span);
                        // A NULL start_tz is returned as '_float', the same value the insert
                        // methods store when no zone is given.
                        eEntity.TimeZone = Common.DBConvertTo<string>(calendarRow["start_tz"],"_float");
                        eEntity.IsAllDay = Common.DBConvertToInt32(calendarRow["all_day"]) == 1;
                        eEntity.CalendarID = Common.DBConvertToInt32(calendarRow["calendar_id"]);
                        eEntity.OrigEventID = Common.DBConvertToInt32(calendarRow["orig_event_id"]);
                        eEntity.OrigStartDate = Common.DBConvertToInt64(calendarRow["orig_start_date"]);

                        // SelectRepeat and SelectAlert run for every row. A query returning many
                        // occurrences of one event repeats both lookups once per occurrence.
                        this.SelectRepeat(eEntity);
                        this.SelectAlert(eEntity);

                        entityLst.Add(eEntity);
                    }
                }
            }
            catch { }
            return entityLst;
        }

        /// <summary>
        /// Reads only the first Recurrence row for the event. A query error leaves the entity as it
        /// was; no row sets RepeatType to None.
        /// </summary>
        private void SelectRepeat(CalendarEventEntity eEntity)
        {
            try
            {
                string strError = "";
                string sql = string.Format("Select * from [Recurrence] Where event_id = {0}", eEntity.ID);
                DataTable dt = SQLiteClass.ExecuteSQL(sql, calendarConn, ref strError);
                if (string.IsNullOrEmpty(strError))
                {
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        DataRow dr = dt.Rows[0];
                        // Frequencies 1 to 4 map to daily, weekly, monthly and yearly. For
                        // frequency 2, interval 1 gives EveryWeek and any other interval gives
                        // Every2Weeks, so interval 3 also shows as Every2Weeks. Any other
                        // frequency leaves RepeatType unchanged.
                        switch (Common.DBConvertToInt32(dr["frequency"]))
                        {
                            case 1: eEntity.RepeatType = RepeatTypes.EveryDay; break;
                            case 2: eEntity.RepeatType = Common.DBConvertToInt32(dr["interval"]) == 1 ? RepeatTypes.EveryWeek : RepeatTypes.Every2Weeks; break;
                            case 3: eEntity.RepeatType = RepeatTypes.EveryMonth; break;
                            case 4: eEntity.RepeatType = RepeatTypes.EveryYear; break;
                        }
                        // An end_date of 0 is the marker InsertRepeat writes for a series without
                        // end. A real end is moved back one day because InsertRepeat stores the
                        // day after EndRepeatDate: an EndRepeatDate of day 10 is stored as
                        // midnight of day 11 and read back here as day 10.
                        long endDate = Common.DBConvertToInt64(dr["end_date"]);

                        if (endDate == 0)
                        {
                            eEntity.RepeatForever = true;
                        }
                        else
                        {
                            eEntity.RepeatForever = false;
                            eEntity.EndRepeatDate = Common.GetPcTime(endDate).AddDays(-1);
                        }
                        // week_start, count, specifier and by_month_months are read for every
                        // series, forever ones included.
                        eEntity.WeekStart = Common.DBConvertToInt32(dr["week_start"]);
                        eEntity.RepeatCount = Common.DBConvertToInt32(dr["count"]);
                        eEntity.Specifier = dr["specifier"] as string;
                        eEntity.By_month_months = Common.DBConvertToInt32(dr["by_month_months"]);
                    }
                    else {
                        eEntity.RepeatType = RepeatTypes.None;
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Reads alarms by entity_id alone, without testing entity_type. The first row gives
        /// AlertBefore and the second ReAlertBefore, which matches the one or two rows InsertAlert
        /// writes; any further rows are ignored. No rows set Alert to false, and a query error
        /// leaves the entity as it was.
        /// </summary>
        public void SelectAlert(CalendarEventEntity eEntity)
        {
            try
            {
                string strError = "";
                string sql = string.Format("Select * from [Alarm] Where entity_id = {0}", eEntity.ID);
                DataTable dt = SQLiteClass.ExecuteSQL(sql, calendarConn, ref strError);
                if (strError.Length == 0)
                {
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        eEntity.Alert = true;
                        eEntity.AlertBefore = Common.DBConvertToInt32(dt.Rows[0]["trigger_interval"]);
                        if (dt.Rows.Count > 1)
                            eEntity.ReAlertBefore = Common.DBConvertToInt32(dt.Rows[1]["trigger_interval"]);
                    }
                    else
                        eEntity.Alert = false;
                }
            }
            catch { }
        }


        /// <summary>
        /// 获得所有详细的日历信息(性能低)
        /// </summary>
        /// <returns></returns>
        public List<CalendarEventEntity> GetAllEventList()
        {
            // Select * over the join includes occurrence_date and occurrence_start_date, so
            // SelectEventList builds one entity per cache row. Through the left join, an event
            // without cache rows still yields one row, with those columns NULL.
            return SelectEventList("Select * From [Event]  left join [OccurrenceCache] on [Event].ROWID = [OccurrenceCache].event_id  order by [Event].start_date desc,[Event].end_date desc ");
        }

        /// <summary>
        /// 获取指定日历的所有详细信息(性能低)
        /// </summary>
        /// <returns></returns>
        public List<CalendarEventEntity> GetAllEventList(int calendarID)
        {
            return SelectEventList(string.Format("Select * From [Event] left join [OccurrenceCache] on [Event].ROWID = [OccurrenceCache].event_id  where  [Event].calendar_id = {0} order by [Event].start_date desc,[Event].end_date desc ", calendarID));
        }
        #endregion

        #region Calendar Edit
        /// <summary>
        /// 添加一个日历本，同时将日历本中带的日程信息插入到数据库中(编辑器中使用)
        /// </summary>
        /// <param name="cEntity">日历本对象</param>
        /// <param name="newId">插入新创建出来的ID,是日历的ID</param>
        /// <returns></returns>
        public bool AddCalendar(CalendarEntity cEntity,out int newId)
        {
            // newId stays -1 when the insert fails. sqlite_sequence holds the highest ROWID handed
            // out for Calendar, which right after the insert is the new row's id.
            // AddCalendar(cEntity) has already set cEntity.ID; this reads it again, and if the
            // read finds no row the method still returns true with newId -1.
            newId = -1;
            if (AddCalendar(cEntity))
            {
                string sql = "select seq from [sqlite_sequence] where name = 'Calendar'";
                string strError = string.Empty;
                DataTable dt = SQLiteClass.ExecuteSQL(sql, calendarConn, ref strError);
                if (dt != null && dt.Rows.Count > 0)
                {
                    newId = Convert.ToInt32(dt.Rows[0]["seq"]);
                    cEntity.ID = newId;
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// 添加一个日历本，同时将日历本中带的日程信息插入到数据库中(向导中使用)
        /// </summary>
        /// <param name="cEntity">日历本对象</param>
        /// <returns></returns>
        public bool AddCalendar(CalendarEntity cEntity)
        {
            // Below version 200, Calendar has only title and read_only. From 200 on, store_id,
            // hidden and the colour columns are written too. The new calendar's id is read back
            // into cEntity.ID and given to its events. The result reflects only the calendar
            // insert.
            bool isSucceed = false;
            if (cEntity != null)
            {
                string strError = string.Empty;
                string sql;
                if (iphone.VersionNumber < 200)
                {
                    sql = string.Format("Insert Into [Calendar](title,read_only) Values('{0}',{1})", SQLiteClass.ReplaceSQL(cEntity.Title), cEntity.ReadOnly ? 1 : 0);
                }
                else
                {
                    sql = string.Format("Insert Into [Calendar](store_id,title,read_only,hidden,color_r,color_g,color_b,color_is_display) Values({0},'{1}',{2},{3},{4},{5},{6},{7})", cEntity.StoreID, SQLiteClass.ReplaceSQL(cEntity.Title), cEntity.ReadOnly ? 1 : 0, cEntity.Hidden ? 1 : 0, cEntity.Color.R, cEntity.Color.G, cEntity.Color.B, cEntity.ColorDisplay ? 1 : 0);
                }
                SQLiteClass.ExecuteNoneQuery(sql, calendarConn, null, null, ref strError);
                if (string.IsNullOrEmpty(strError))
                {
                    DataTable dt = SQLiteClass.ExecuteSQL("select seq from [sqlite_sequence] where name = 'Calendar'", calendarConn, ref strError);
                    if (dt != null && dt.Rows.Count > 0)
                        cEntity.ID = Convert.ToInt32(dt.Rows[0]["seq"]);
                }
                // This loop runs whether or not the calendar insert succeeded; each event is given
                // cEntity.ID as it stands, which is the new id only when the sequence read above
                // found a row.
                if (cEntity.EventList != null && cEntity.EventList.Count > 0)
                {
                    foreach (CalendarEventEntity eEntity in cEntity.EventList)
                    {
                        eEntity.CalendarID = cEntity.ID;
                        this.AddCalendarEvent(eEntity);
                    }
                }
                isSucceed = string.IsNullOrEmpty(strError);
            }
            return isSucceed;
        }

        /// <summary>
        /// 添加一个日程
        /// </summary>
        /// <param name="eEntity">日程对象</param>
        /// <returns></returns>
        public bool AddCalendarEvent(CalendarEventEntity eEntity)
        {
            bool isSucceed = false;
            if (eEntity != null)
            {
                string strError = string.Empty;
                string sql;
                // Below version 200 only the ten 1.x Event columns are written. From 200 on,
                // organizer_id, organizer_is_self, status and external_status are added as 0.
                // Times are converted with the fixed base date, and text goes through ReplaceSQL.
                if (iphone.VersionNumber < 200)
                {
                    sql = string.Format("Insert Into [Event](summary,location,description,start_date,start_tz,end_date,all_day,calendar_id,orig_event_id,orig_start_date) Values('{0}','{1}','{2}',{3},'{4}',{5},{6},{7},{8},{9})", SQLiteClass.ReplaceSQL(eEntity.Name), SQLiteClass.ReplaceSQL(eEntity.Location), SQLiteClass.ReplaceSQL(eEntity.Description), Common.GetPhoneTime(eEntity.Start, DateTime.Parse("2001-01-01 00:00")), SQLiteClass.ReplaceSQL(eEntity.TimeZone), Common.GetPhoneTime(eEntity.End, DateTime.Parse("2001-01-01 00:00")), eEntity.IsAllDay ? 1 : 0, eEntity.CalendarID, eEntity.OrigEventID, eEntity.OrigStartDate);
                }
                else
                {
                    sql = string.Format("Insert Into [Event](summary,location,description,start_date,start_tz,end_date,all_day,calendar_id,orig_event_id,orig_start_date,organizer_id,organizer_is_self,status,external_status) Values('{0}','{1}','{2}',{3},'{4}',{5},{6},{7},{8},{9},0,0,0,0)", SQLiteClass.ReplaceSQL(eEntity.Name), SQLiteClass.ReplaceSQL(eEntity.Location), SQLiteClass.ReplaceSQL(eEntity.Description), Common.GetPhoneTime(eEntity.Start, DateTime.Parse("2001-01-01 00:00")), SQLiteClass.ReplaceSQL(eEntity.TimeZone), Common.GetPhoneTime(eEntity.End, DateTime.Parse("2001-01-01 00:00")), eEntity.IsAllDay ? 1 : 0, eEntity.CalendarID, eEntity.OrigEventID, eEntity.OrigStartDate);
                }
                SQLiteClass.ExecuteNoneQuery(sql, calendarConn, null, null, ref strError);
                if (string.IsNullOrEmpty(strError))
                {
                    // The new ROWID is read from sqlite_sequence into eEntity.ID, so after
                    // DeleteCalendarEvent followed by this method the entity carries a new id.
                    // Recurrence, cache and alarms are written only when this read finds a row.
                    sql = "select seq from [sqlite_sequence] where name = 'Event'";
                    DataTable dt = SQLiteClass.ExecuteSQL(sql, calendarConn, ref strError);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        eEntity.ID = Convert.ToInt32(dt.Rows[0]["seq"]);

                        // For an event that is not a detached occurrence (OrigEventID 0), cache
                        // rows under the new id are cleared before InsertRepeat writes the
                        // recurrence and rebuilds the cache. Alarms are cleared and rewritten in
                        // the same way.
                        if (eEntity.OrigEventID == 0) DeleteRepeat(eEntity.ID);
                        InsertRepeat(eEntity);

                        DeleteAlert(eEntity.ID);
                        InsertAlert(eEntity);
                    }
                }
                isSucceed = string.IsNullOrEmpty(strError);
            }
            return isSucceed;
        }

        private void InsertRepeat(CalendarEventEntity eEntity)
        {
            // RepeatType None writes no Recurrence row, but the cache is still written at the end
            // for every event.
            if (eEntity.RepeatType != RepeatTypes.None)
            {
                string strError = "";
                string sql = "Insert Into [Recurrence](frequency,interval,week_start,count,cached_end_date,cached_end_date_tz,end_date,specifier,by_month_months,event_id) Values({0},{1},{2},{3},0,null,{4},{5},{6},{7})";
                // The enum's number is split into tens and units. For example, a value of 22 would
                // give frequency 2 and interval 2. This must agree with SelectRepeat, which maps
                // frequency 2 with interval 1 back to EveryWeek.
                int frequency = (int)eEntity.RepeatType / 10;
                int interval = (int)eEntity.RepeatType % 10;

                long end_date = 0;
                // 0 marks a series without end. Otherwise the stored end is midnight of the day
                // after EndRepeatDate, which SelectRepeat undoes by subtracting one day.
                if (!eEntity.RepeatForever)
                {
                    end_date = Common.GetPhoneTime(eEntity.EndRepeatDate.Date.AddDays(1));
                }

                // A null Specifier becomes SQL null rather than the text 'null'. cached_end_date
                // is written as 0 and cached_end_date_tz as null on every row made here.
                sql = string.Format(sql, frequency, interval, eEntity.WeekStart, eEntity.RepeatCount, end_date,
                    eEntity.Specifier == null ? "null" : "'" + SQLiteClass.ReplaceSQL(eEntity.Specifier) + "'", eEntity.By_month_months, eEntity.ID);
                SQLiteClass.ExecuteNoneQuery(sql, calendarConn, null, null, ref strError);
            }
            InsertOccurrenceCache(eEntity);
        }

        private void InsertOccurrenceCache(CalendarEventEntity eEntity)
        {

            // start is the midnight of the first occurrence and spanTime is its time of day, which
            // is added back to each generated date. Example: a start at 14:30 gives start at 00:00
            // of that day and a spanTime of 14:30.
            DateTime start = eEntity.Start.Date;
            TimeSpan spanTime = eEntity.Start - start;

            DateTime end;
            // A series without end is cached for two years from its start; otherwise the cache
            // runs up to EndRepeatDate. spanDay counts whole days in between, so the 1st to the
            // 29th of a month gives 28.
            if (eEntity.RepeatForever)
            {
                end = start.AddYears(2);
            }
            else
            {
                end = eEntity.EndRepeatDate.Date;
            }
            int spanDay = (int)(end - start).TotalDays;
            string sql;
            // Below version 200 a row has four values. From 200 on, calendar_id and store_id sit
            // between event_id and occurrence_date, and store_id falls back to 1 when the calendar
            // has no row. In both forms the placeholders {0} to {3} stay day, event id, occurrence
            // date and occurrence start.
            if (iphone.VersionNumber < 200)
            {
                sql = "Insert Into [OccurrenceCache] values({0},{1},{2},{3});";
            }
            else
            {
                sql = "Insert Into [OccurrenceCache] values({0},{1}, " + eEntity.CalendarID + ", (IFNULL((Select store_id From [Calendar] Where ROWID = " + eEntity.CalendarID + "),1)),{2},{3});";
            }


            // All rows for one event go into one transaction. Any exception rolls them all back
            // and is not rethrown, so the method returns normally either way.
            SQLiteTransaction tran = this.calendarConn.BeginTransaction();
            try
            {
                switch (eEntity.RepeatType)
                {
                    // A non-repeating event gets one row for its start day, with its start time
                    // passed as the occurrence date.
                    case RepeatTypes.None: ExecuteNoneQueryByDate(eEntity, sql, Common.GetPhoneTime(eEntity.Start.Date), Common.GetPhoneTime(eEntity.Start), tran);
                        break;
                    case RepeatTypes.EveryDay:
                        // Daily: spanDay + 1 rows, one per day from start to end inclusive, so the
                        // 1st to the 29th gives 29 rows.
                        for (int i = 0; i <= spanDay; i++)
                            ExecuteNoneQueryByDate(eEntity, sql, Common.GetPhoneTime(start.AddDays(i)), Common.GetPhoneTime(start.AddDays(i).Add(spanTime)), tran);
                        break;
                    case RepeatTypes.EveryWeek:
                        // Weekly: k runs from 0 to spanDay / 7 with integer division, in 7-day
                        // steps. The 1st to the 29th gives spanDay 28, k from 0 to 4 and rows on
                        // the 1st, 8th, 15th, 22nd and 29th; ending on the 28th gives 27 / 7 = 3,
                        // so four rows.
                        for (int k = 0; k <= (spanDay / 7) && (eEntity.Start.Date.AddDays(k)) <= end.Date; k++)
                            ExecuteNoneQueryByDate(eEntity, sql, Common.GetPhoneTime(start.AddDays(k * 7)), Common.GetPhoneTime(start.AddDays(k * 7).Add(spanTime)), tran);
                        break;
                    case RepeatTypes.Every2Weeks:
                        // Every two weeks: the same pattern with 14-day steps. The 1st to the 29th
                        // gives k from 0 to 2 and rows on the 1st, 15th and 29th.
                        for (int k = 0; k <= (spanDay / 14) && (eEntity.Start.Date.AddDays(k)) <= end.Date; k++)
                            ExecuteNoneQueryByDate(eEntity, sql, Common.GetPhoneTime(start.AddDays(k * 14)), Common.GetPhoneTime(start.AddDays(k * 14).Add(spanTime)), tran);
                        break;
                    case RepeatTypes.EveryMonth:
                        // Monthly: AddMonths keeps the day of the month when it exists and
                        // otherwise uses the month's last day. Starting on the 31st of a month and
                        // ending three months later on a 30th gives spanMonth 3 and four rows, the
                        // shorter months falling on their last day.
                        int spanMonth = (end.Year - start.Year) * 12 + Math.Abs(end.Month - start.Month);
                        for (int k = 0; k <= spanMonth && (eEntity.Start.Date.AddMonths(k)) <= end.Date; k++)
                            ExecuteNoneQueryByDate(eEntity, sql, Common.GetPhoneTime(start.AddMonths(k)), Common.GetPhoneTime(start.AddMonths(k).Add(spanTime)), tran);
                        break;
                    case RepeatTypes.EveryYear:
                        // One row per year from the start year up to the end date, both included.
                        // AddYears moves 29 February to 28 February in other years.
                        int spanYear = end.Year - start.Year;
                        for (int k = 0; k <= spanYear && start.AddYears(k) <= end; k++)
                            ExecuteNoneQueryByDate(eEntity, sql, Common.GetPhoneTime(start.AddYears(k)), Common.GetPhoneTime(start.AddYears(k).Add(spanTime)), tran);
                        break;
                }

                tran.Commit();
            }
            catch
            {
                tran.Rollback();
            }
        }

        /// <summary>
        /// Fills the four placeholders of the cache insert. For an all-day event, one row is
        /// written per covered day: allDays is the number of whole days between the start and end
        /// dates, so the 1st to the 3rd gives 2 and three rows. Each row's day and occurrence date
        /// advance 86400 per step. The first row's occurrence start is null and later rows carry
        /// occurrence_dateField. A timed event gets a single row with a null occurrence start.
        /// </summary>
        private void ExecuteNoneQueryByDate(CalendarEventEntity eEntity, string sql, long dayField, long occurrence_dateField, SQLiteTransaction tran)
        {
            string error = string.Empty;

            if (eEntity.IsAllDay)
            {
                long allDays = Convert.ToInt64(new TimeSpan(eEntity.End.Date.Ticks - eEntity.Start.Date.Ticks).TotalDays);
                for (long i = 0; i <= allDays; i++)
                {
                    long tempDayField = dayField + 24 * 60 * 60 * i;
                    SQLiteClass.ExecuteNoneQuery(string.Format(sql, tempDayField, eEntity.ID, tempDayField,
                        i == 0 ? "null" : occurrence_dateField.ToString()), calendarConn, null, tran, ref error);
                }
            }
            else
            {
                SQLiteClass.ExecuteNoneQuery(string.Format(sql, dayField, eEntity.ID, occurrence_dateField,
                        "null"), calendarConn, null, tran, ref error);
            }
        }

        private void InsertAlert(CalendarEventEntity eEntity)
        {
            // Nothing is written when Alert is false. Each row gets entity_type 2, the type that
            // the 1.x delete trigger on Event removes, and trigger_date -2147483648. A second row
            // is added unless ReAlertBefore is -1.
            if (eEntity.Alert)
            {
                string strError = "";
                string sql = "Insert Into [Alarm](trigger_date,trigger_interval,type,entity_id,entity_type) Values(-2147483648,{0},0,{1},{2})";
                SQLiteClass.ExecuteNoneQuery(string.Format(sql, eEntity.AlertBefore, eEntity.ID, 2), calendarConn, null, null, ref strError);
                if (eEntity.ReAlertBefore != -1)
                {
                    SQLiteClass.ExecuteNoneQuery(string.Format(sql, eEntity.ReAlertBefore, eEntity.ID, 2), calendarConn, null, null, ref strError);
                }
            }
        }

        /// <summary>
        /// 删除一个日历本(编辑器)
        /// </summary>
        /// <param name="calendarID">日历的ID(注:不是行ID)</param>
        /// <returns></returns>
        public bool DeleteCalendar(int calendarID)
        {
            // Dependent rows go first: the alarms, cache rows and recurrences of the calendar's
            // events are removed through subqueries before the events themselves, then the tasks
            // and finally the calendar row. calendarID is compared with Calendar.ROWID and
            // Event.calendar_id. All six statements are sent in one call, and the result is true
            // when no error text comes back.
            string strError = "";
            string sql = @"Delete From [Alarm] Where entity_id in (Select ROWID From [Event] Where calendar_id = {0});
						  Delete From [OccurrenceCache] Where event_id in (Select ROWID From [Event] Where calendar_id = {0});
						  Delete From [Recurrence] Where event_id in (Select ROWID From [Event] Where calendar_id = {0});
						  Delete From [Event] Where calendar_id = {0};
						  Delete From [Task] Where calendar_id = {0};
						  Delete From [Calendar] Where ROWID = {0}";
            SQLiteClass.ExecuteNoneQuery(string.Format(sql, calendarID), calendarConn, null, null, ref strError);

            return string.IsNullOrEmpty(strError);
        }

        /// <summary>
        /// 删除一个日程(编辑器)
        /// </summary>
        /// <param name="EventID">日历的ID(注:不是行ID)</param>
        /// <returns></returns>
        public bool DeleteCalendarEvent(int EventID)
        {
            string strError = "";
            // Removes the event's alarms, cache rows and recurrence before the event row itself,
            // all matched on the event's ROWID.
            string sql = @"Delete From [Alarm] Where entity_id = {0};
			              Delete From [OccurrenceCache] Where event_id = {0};
                          Delete From [Recurrence] Where event_id = {0};
						  Delete From [Event] Where ROWID = {0}";
            SQLiteClass.ExecuteNoneQuery(string.Format(sql, EventID), calendarConn, null, null, ref strError);
            return string.IsNullOrEmpty(strError);
        }

        /// <summary>
        /// 删除一个时间段的日程
        /// </summary>
        /// <param name="EventID"></param>
        /// <param name="date"></param>
        /// <returns></returns>
        public bool DeleteCalendarEvent(int EventID, DateTime date)
        {
            string strError = "";
            // Removes only the cache row for one occurrence, matched exactly on occurrence_date,
            // so date must convert to the value that was stored. The event and its other
            // occurrences stay.
            string sql = @"Delete From [OccurrenceCache] Where event_id = {0} and occurrence_date = {1};";
            SQLiteClass.ExecuteNoneQuery(string.Format(sql, EventID, Common.GetPhoneTime(date)), calendarConn, null, null, ref strError);
            return string.IsNullOrEmpty(strError);
        }

        private bool DeleteRepeat(int eventID)
        {
            string strError = "";
            // Clears only the OccurrenceCache rows for the event; Recurrence rows are left
            // untouched.
            string sql = @"Delete From [OccurrenceCache] Where event_id = {0}";
            SQLiteClass.ExecuteNoneQuery(string.Format(sql, eventID), calendarConn, null, null, ref strError);
            return string.IsNullOrEmpty(strError);
        }

        private bool DeleteAlert(int eventID)
        {
            string strError = "";
            string sql = @"Delete From [Alarm] Where entity_id = {0}";
            SQLiteClass.ExecuteNoneQuery(string.Format(sql, eventID), calendarConn, null, null, ref strError);
            return string.IsNullOrEmpty(strError);
        }
        /// <summary>
        /// 修改指定日历的名称
        /// </summary>
        /// <param name="oldName">原日历名称</param>
        /// <param name="newName">新日历名称</param>
        /// <returns></returns>
        public bool RenameCalendar(string oldName, string newName)
        {
            string strError = "";
            // Every calendar whose title equals oldName is renamed. No match changes nothing and
            // still returns true.
            string sql = string.Format("Update [Calendar] set title='{0}' Where title='{1}'", SQLiteClass.ReplaceSQL(newName), SQLiteClass.ReplaceSQL(oldName));
            SQLiteClass.ExecuteNoneQuery(sql, calendarConn, null, null, ref strError);
            return string.IsNullOrEmpty(strError);
        }
        /// <summary>
        /// 编辑日历本信息
        /// </summary>
        /// <param name="cEntity">日历本对象</param>
        /// <returns></returns>
        public bool EditCalendar(CalendarEntity cEntity)
        {
            string strError = "";
            string sql;
            // Below version 200 only title and read_only change. From 200 on, hidden and the
            // colour columns are written too. store_id is never changed by this method.
            if (iphone.VersionNumber < 200)
            {
                sql = string.Format("Update [Calendar] set title='{0}', read_only={1} Where ROWID={2}", SQLiteClass.ReplaceSQL(cEntity.Title), (cEntity.ReadOnly ? 1 : 0), cEntity.ID);
            }
            else
            {
                sql = string.Format("Update [Calendar] set title='{0}', read_only={1}, hidden={2}, color_r={3}, color_g={4}, color_b={5}, color_is_display={6} Where ROWID={7}", SQLiteClass.ReplaceSQL(cEntity.Title), (cEntity.ReadOnly ? 1 : 0), cEntity.Hidden ? 1 : 0, cEntity.Color.R, cEntity.Color.G, cEntity.Color.B, cEntity.ColorDisplay ? 1 : 0, cEntity.ID);
            }
            SQLiteClass.ExecuteNoneQuery(sql, calendarConn, null, null, ref strError);
            return string.IsNullOrEmpty(strError);
        }


        /// <summary>
        /// 编辑对应日历事件
        /// </summary>
        /// <param name="eEntity">事件对象</param>
        /// <returns></returns>
        public bool EditCalendarEvent(CalendarEventEntity eEntity)
        {
            // Passing the entity's own start with applyToFuture false makes this a delete followed
            // by a re-add, so eEntity.ID changes to the new row's id.
            return this.EditCalendarEvent(eEntity, eEntity.Start, false);
        }

        /// <summary>
        /// 编辑对应日历事件
        /// </summary>
        /// <param name="eEntity">事件对象</param>
        /// <param name="applyToFuture">是否应用到将来</param> 
        /// <returns></returns>
        public bool EditCalendarEvent(CalendarEventEntity eEntity, DateTime oldStartDate, bool applyToFuture)
        {
            // For future edits, a stored start equal to oldStartDate means the edit begins at the
            // first occurrence, so the whole event is replaced. Otherwise the cache rows from
            // oldStartDate onward are removed, the earlier occurrences stay with the old row, and
            // eEntity is added as a new event.
            if (applyToFuture)
            {
                DateTime start = oldStartDate;
                string strError = string.Empty;
                string sql = "Select * From [Event] Where ROWID = {0} and start_date = {1}";
                // The lookup converts oldStartDate with the fixed base date, the same conversion
                // used when start_date is written.
                DataTable dtEvent = SQLiteClass.ExecuteSQL(string.Format(sql, eEntity.ID, Common.GetPhoneTime(start, DateTime.Parse("2001-01-01 00:00"))), calendarConn, ref strError);
                if (dtEvent != null && dtEvent.Rows.Count > 0)
                {
                    return this.DeleteCalendarEvent(eEntity.ID) && this.AddCalendarEvent(eEntity);
                }
                // This comparison uses the one-argument GetPhoneTime, matching how
                // InsertOccurrenceCache writes occurrence_date.
                sql = "Delete From [OccurrenceCache] Where event_id = {0} and occurrence_date >= {1};";
                SQLiteClass.ExecuteNoneQuery(string.Format(sql, eEntity.ID, Common.GetPhoneTime(start)), calendarConn, null, null, ref strError);
                return this.AddCalendarEvent(eEntity);
            }
            // Edits to the whole series delete the event together with its alarms, cache and
            // recurrence, then add it back. The add runs only when the delete reports success.
            return this.DeleteCalendarEvent(eEntity.ID) && this.AddCalendarEvent(eEntity);
        }
        /// <summary>
        /// 编辑对应日历事件一个事件(循环事件中的一个)
        /// </summary>
        /// <param name="eEntity">调用EditCalendarEvent方法的事件对象</param>
        /// <param name="date">指定的一个循环事件的DateTime</param>
        /// <returns></returns>
        public bool EditCalendarEvent(CalendarEventEntity eEntity, DateTime date)
        {
            // An entity from a series (OrigEventID 0) becomes a detached single occurrence. It
            // records the series id and its own start, loses its repeat, the series' cache row for
            // date is removed, and it is added as a new event. Example: editing one occurrence of
            // event 12 gives a new non-repeating row with orig_event_id 12, and event 12 no longer
            // lists that day.
            if (eEntity.OrigEventID == 0)
            {
                eEntity.OrigEventID = eEntity.ID;
                eEntity.OrigStartDate = Common.GetPhoneTime(eEntity.Start, DateTime.Parse("2001-01-01 00:00"));

                eEntity.RepeatType = RepeatTypes.None;
                return DeleteCalendarEvent(eEntity.ID, date) && AddCalendarEvent(eEntity);
            }

            // An entity that is already detached keeps its links and goes through UpdateEvent,
            // with its repeat cleared.
            eEntity.RepeatType = RepeatTypes.None;
            return UpdateEvent(eEntity);
        }

        /// <summary>
        /// Looks for a row that matches every stored field, including calendar_id and
        /// orig_event_id. A match means only the alarms differ, so only they are replaced under
        /// eEntity.ID. No match replaces the earlier row with a new event row. A query error
        /// returns false with nothing changed.
        /// </summary>
        private bool UpdateEvent(CalendarEventEntity eEntity)
        {
            bool isSucceed = false;
            string strError = "";
            string sql = "Select ROWID FROM [Event] Where summary='{0}' AND location='{1}' AND description='{2}' AND start_date = {3} AND start_tz = '{4}' AND end_date = {5} AND all_day = {6} AND calendar_id = {7} AND orig_event_id = {8}";
            DataTable dt = SQLiteClass.ExecuteSQL(string.Format(sql, SQLiteClass.ReplaceSQL(eEntity.Name), SQLiteClass.ReplaceSQL(eEntity.Location), SQLiteClass.ReplaceSQL(eEntity.Description), Common.GetPhoneTime(eEntity.Start, DateTime.Parse("2001-01-01 00:00")), SQLiteClass.ReplaceSQL(eEntity.TimeZone), Common.GetPhoneTime(eEntity.End, DateTime.Parse("2001-01-01 00:00")), eEntity.IsAllDay ? 1 : 0, eEntity.CalendarID, eEntity.OrigEventID), calendarConn, ref strError);
            if (string.IsNullOrEmpty(strError))
            {
                //已有记录则更新提醒
                if (dt != null && dt.Rows.Count > 0)
                {
                    DeleteAlert(eEntity.ID);
                    InsertAlert(eEntity);
                    isSucceed = true;
                }
                else
                {
                    isSucceed = this.DeleteCalendarEvent(eEntity.ID) && this.AddCalendarEvent(eEntity);
                }
            }
            return isSucceed;
        }

        /// <summary>
        /// 导入日历对象,callback 收到(总数,当前,标题),返回 false 时停止导入
        /// </summary>
        public void ImportCalendarList(List<CalendarEntity> calendarList, CalendarSyncCallback callback)
        {
            // The callback receives the total, the current count and the state text. Returning
            // false sets Cancel, which ImportCalendarList checks after each time it raises the
            // event.
            EventHandler<ImOrExportEventArgs> handler = delegate(object sender, ImOrExportEventArgs e)
            {
                if (!callback(e.Total, e.Current, e.StateText))
                    e.Cancel = true;
            };
            // The handler is removed in finally, even when the import throws, so the shared object
            // does not keep calling this callback during later imports.
            this.ImportCalendar += handler;
            try
            {
                this.ImportCalendarList(calendarList);
            }
            finally
            {
                this.ImportCalendar -= handler;
            }
        }

        /// <summary>
        /// 导入日历对象
        /// </summary>
        /// <param name="calendarList"></param>
        public void ImportCalendarList(List<CalendarEntity> calendarList)
        {
            if (calendarList != null && calendarList.Count > 0)
            {
                foreach (CalendarEntity cEntity in calendarList)
                {
                    // Each calendar gets new args with Current 0 and its title as the state text.
                    // Cancelling at this point stops the whole import.
                    ImOrExportEventArgs args = new ImOrExportEventArgs(0, calendarList.Count, cEntity.Title, false);
                    this.OnImportCalendar(args);
                    if (args.Cancel)
                        break;
                    try
                    {
                        string strError = "";
                        // An existing calendar with the same title is reused, and the new events
                        // are added to it. Only the first match is used.
                        string sql = string.Format("Select ROWID From [Calendar] Where title = '{0}';", SQLiteClass.ReplaceSQL(cEntity.Title));
                        int calendarID = -1;
                        DataTable dtCalendar = SQLiteClass.ExecuteSQL(sql, calendarConn, ref strError);
                        if (dtCalendar != null && dtCalendar.Rows.Count > 0)
                        {
                            calendarID = Convert.ToInt32(dtCalendar.Rows[0][0]);
                        }
                        // No match was found, so the calendar is inserted with the column set for
                        // this version. If the insert or the id read fails, continue skips this
                        // calendar and the loop moves to the next.
                        if (calendarID == -1)
                        {
                            if (iphone.VersionNumber < 200)
                            {
                                sql = string.Format("Insert Into [Calendar](title,read_only) Values('{0}',{1})", SQLiteClass.ReplaceSQL(cEntity.Title), cEntity.ReadOnly ? 1 : 0);
                            }
                            else
                            {
                                sql = string.Format("Insert Into [Calendar](store_id,title,read_only,hidden,color_r,color_g,color_b,color_is_display) Values({0},'{1}',{2},{3},{4},{5},{6},{7})", cEntity.StoreID, SQLiteClass.ReplaceSQL(cEntity.Title), cEntity.ReadOnly ? 1 : 0, cEntity.Hidden ? 1 : 0, cEntity.Color.R, cEntity.Color.G, cEntity.Color.B, cEntity.ColorDisplay ? 1 : 0);
                            }
                            SQLiteClass.ExecuteNoneQuery(sql, calendarConn, null, null, ref strError);
                            if (string.IsNullOrEmpty(strError))
                            {
                                sql = "Select seq from [sqlite_sequence] where name = 'Calendar'";
                                DataTable dtCalendarNew = SQLiteClass.ExecuteSQL(sql, calendarConn, ref strError);
                                if (dtCalendarNew != null && dtCalendarNew.Rows.Count > 0)
                                {
                                    calendarID = Convert.ToInt32(dtCalendarNew.Rows[0][0]);
                                    cEntity.ID = calendarID;
                                }
                                else continue;
                            }
                            else continue;
                        }
                        //添加calendar中的event
                        if (cEntity.EventList != null && cEntity.EventList.Count > 0)
                        {
                            // The events of one calendar share a transaction. A cancel breaks the
                            // loop and commits the events already written; an exception rolls them
                            // back and is caught, so the next calendar still runs.
                            SQLiteTransaction tran = this.calendarConn.BeginTransaction();
                            try
                            {
                                int count = 0;
                                foreach (CalendarEventEntity eEntity in cEntity.EventList)
                                {
                                    if (args.Cancel)
                                        break;
                                    // The same args are reused, with Total set to this calendar's
                                    // event count and Current counting from 1. A cancel here ends
                                    // only this calendar's events; the next calendar builds new
                                    // args and raises the event again.
                                    args.Total = cEntity.EventList.Count;
                                    args.Current = ++count;
                                    args.StateText = eEntity.Name;
                                    this.OnImportCalendar(args);
                                    if (args.Cancel)
                                        break;
                                    eEntity.CalendarID = calendarID;
                                    // The insert uses the same column sets as AddCalendarEvent but
                                    // passes tran, so the row belongs to this calendar's
                                    // transaction.
                                    if (iphone.VersionNumber < 200)
                                    {
                                        sql = string.Format("Insert Into [Event](summary,location,description,start_date,start_tz,end_date,all_day,calendar_id,orig_event_id,orig_start_date) Values('{0}','{1}','{2}',{3},'{4}',{5},{6},{7},{8},{9})", SQLiteClass.ReplaceSQL(eEntity.Name), SQLiteClass.ReplaceSQL(eEntity.Location), SQLiteClass.ReplaceSQL(eEntity.Description), Common.GetPhoneTime(eEntity.Start, DateTime.Parse("2001-01-01 00:00")), SQLiteClass.ReplaceSQL(eEntity.TimeZone), Common.GetPhoneTime(eEntity.End, DateTime.Parse("2001-01-01 00:00")), eEntity.IsAllDay ? 1 : 0, eEntity.CalendarID, eEntity.OrigEventID, eEntity.OrigStartDate);
                                    }
                                    else
                                    {
                                        sql = string.Format("Insert Into [Event](summary,location,description,start_date,start_tz,end_date,all_day,calendar_id,orig_event_id,orig_start_date,organizer_id,organizer_is_self,status,external_status) Values('{0}','{1}','{2}',{3},'{4}',{5},{6},{7},{8},{9},0,0,0,0)", SQLiteClass.ReplaceSQL(eEntity.Name), SQLiteClass.ReplaceSQL(eEntity.Location), SQLiteClass.ReplaceSQL(eEntity.Description), Common.GetPhoneTime(eEntity.Start, DateTime.Parse("2001-01-01 00:00")), SQLiteClass.ReplaceSQL(eEntity.TimeZone), Common.GetPhoneTime(eEntity.End, DateTime.Parse("2001-01-01 00:00")), eEntity.IsAllDay ? 1 : 0, eEntity.CalendarID, eEntity.OrigEventID, eEntity.OrigStartDate);
                                    }
                                    SQLiteClass.ExecuteNoneQuery(sql, calendarConn, null, tran, ref strError);
                                    if (string.IsNullOrEmpty(strError))
                                    {
                                        sql = "Select seq from [sqlite_sequence] where name = 'Event'";
                                        DataTable dtEvent = SQLiteClass.ExecuteSQL(sql, calendarConn, ref strError);
                                        if (dtEvent != null && dtEvent.Rows.Count > 0)
                                        {
                                            eEntity.ID = Convert.ToInt32(dtEvent.Rows[0][0]);

                                            // The recurrence is written inline with the same
                                            // tens-and-units split as InsertRepeat, inside tran;
                                            // the cache is then built through
                                            // InsertOccurrenceCache.
                                            if (eEntity.RepeatType != RepeatTypes.None)
                                            {
                                                sql = "Insert Into [Recurrence](frequency,interval,week_start,count,cached_end_date,cached_end_date_tz,end_date,specifier,by_month_months,event_id) Values({0},{1},{2},{3},0,null,{4},{5},{6},{7})";
                                                int frequency = (int)eEntity.RepeatType / 10;
                                                int interval = (int)eEntity.RepeatType % 10;

                                                long end_date = 0;
                                                if (!eEntity.RepeatForever)
                                                {
                                                    end_date = Common.GetPhoneTime(eEntity.EndRepeatDate.Date.AddDays(1));
                                                }

                                                sql = string.Format(sql, frequency, interval, eEntity.WeekStart, eEntity.RepeatCount, end_date,
                                                    eEntity.Specifier == null ? "null" : "'" + SQLiteClass.ReplaceSQL(eEntity.Specifier) + "'", eEntity.By_month_months, eEntity.ID);
                                                SQLiteClass.ExecuteNoneQuery(sql, calendarConn, null, tran, ref strError);
                                            }
                                            this.InsertOccurrenceCache(eEntity);
                                            // Alarms are written as in InsertAlert, with
                                            // entity_type 2, but inside tran; a second row is
                                            // added unless ReAlertBefore is -1.
                                            if (eEntity.Alert)
                                            {
                                                sql = "Insert Into [Alarm](trigger_date,trigger_interval,type,entity_id,entity_type) Values(-2147483648,{0},0,{1},{2})";
                                                SQLiteClass.ExecuteNoneQuery(string.Format(sql, eEntity.AlertBefore, eEntity.ID, 2), calendarConn, null, tran, ref strError);
                                                if (eEntity.ReAlertBefore != -1)
                                                {
                                                    SQLiteClass.ExecuteNoneQuery(string.Format(sql, eEntity.ReAlertBefore, eEntity.ID, 2), calendarConn, null, tran, ref strError);
                                                }

                                            }
                                        }
                                    }
                                }

                                tran.Commit();
                            }
                            catch
                            {
                                tran.Rollback();
                            }
                        }
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// 导出当前数据库中的日历事件 
        /// </summary>      
        /// <returns></returns>
        public List<CalendarEntity> ExportCalendarList(List<int> eventIdList)
        {
            // A null or empty id list returns an empty list without running a query.
            List<CalendarEntity> lst = new List<CalendarEntity>();
            CalendarEntity cEntity = null;
            string ids = string.Empty;
            if (eventIdList != null && eventIdList.Count > 0)
            {
                //获取所有的事件
                foreach (int id in eventIdList)
                {
                    // The ids are joined with commas and the last comma is trimmed, so {3, 5}
                    // becomes "3,5" inside IN.
                    ids += id + ",";
                }
                ids = ids.TrimEnd(',');
                string strError = string.Empty;
                string sql = string.Format("Select [Event].* From [Event] where [Event].ROWID in ({0})", ids);
                Dictionary<int, CalendarEntity> dic = new Dictionary<int, CalendarEntity>();
                DataTable dt = SQLiteClass.ExecuteSQL(sql, calendarConn, ref strError);
                if (string.IsNullOrEmpty(strError) && dt != null && dt.Rows.Count > 0)
                {
                    CalendarEventEntity eEntity = null;
                    //建立每个Calendar中的Events
                    foreach (DataRow eventRow in dt.Rows)
                    {
                        eEntity = new CalendarEventEntity();
                        eEntity.ID = Common.DBConvertToInt32(eventRow["ROWID"]);
                        eEntity.Name = Common.DBConvertTo<string>(eventRow["summary"],string.Empty);
                        eEntity.Location = Common.DBConvertTo<string>(eventRow["location"],string.Empty);
                        eEntity.Description = Common.DBConvertTo<string>(eventRow["description"],string.Empty).Replace("\r", "").Replace("\n", "\r\n");
                        eEntity.Start = Common.GetPcTime(Common.DBConvertToInt64(eventRow["start_date"]), DateTime.Parse("2001-01-01 00:00"));
                        eEntity.End = Common.GetPcTime(Common.DBConvertToInt64(eventRow["end_date"]), DateTime.Parse("2001-01-01 00:00"));
                        eEntity.TimeZone = Common.DBConvertTo<string>(eventRow["start_tz"],"_float");
                        eEntity.IsAllDay = Common.DBConvertToInt32(eventRow["all_day"]) == 1;
                        eEntity.CalendarID = Common.DBConvertToInt32(eventRow["calendar_id"]);
                        eEntity.OrigEventID = Common.DBConvertToInt32(eventRow["orig_event_id"]);
                        eEntity.OrigStartDate = Common.DBConvertToInt64(eventRow["orig_start_date"]);
                        eEntity.CalendarID = Common.DBConvertToInt32(eventRow["calendar_id"]);
                        this.SelectRepeat(eEntity);
                        this.SelectAlert(eEntity);
                        // Each calendar is loaded once per calendar_id and kept in dic. An event
                        // whose calendar row cannot be found is dropped. Only the calendar rows
                        // are loaded, so the EventList filled here holds just the requested
                        // events.
                        if (!dic.ContainsKey(eEntity.CalendarID))
                        {
                            cEntity = this.GetCalendarSimpleEntity(eEntity.CalendarID);
                            if (cEntity != null)
                                dic.Add(eEntity.CalendarID, cEntity);

                        }
                        else
                        {
                            cEntity = dic[eEntity.CalendarID];

                        }
                        if (cEntity != null)
                            cEntity.EventList.Add(eEntity);
                    }
                    // The result holds one entity for each calendar that had at least one
                    // requested event.
                    foreach (CalendarEntity entity in dic.Values)
                    {
                        lst.Add(entity);
                    }
                }
            }
            return lst;
        }
        /// <summary>
        /// 导出的日历数据
        /// </summary>
        /// <param name="start">开始时间</param>
        /// <param name="end">结束时间</param>
        /// <param name="calendarId">日历ID</param>
        /// <param name="key">关键字</param>
        /// <returns></returns>
        public CalendarEntity ExportCalendarEntity(DateTime start, DateTime end, int calendarId, string key)
        {
            // calendarId must name an existing calendar: the id used in the query below is read
            // from the loaded entity.
            CalendarEntity cEntity = this.GetCalendarSimpleEntity(calendarId);
            // The same swap as in GetEventList leaves start as the later date, which is used as
            // the upper bound on day.
            if (start < end)
            {
                DateTime temp = start;
                start = end;
                end = temp;
            }
            string strError = "";
            // distinct keeps one row per event even when several of its cache days fall in the
            // range; only Event columns are selected, so the duplicates are identical and merge.
            string sql = string.Format("Select distinct [Event].* From [Event] left join [OccurrenceCache] on [Event].ROWID = [OccurrenceCache].event_id Where calendar_id = {0} AND ", cEntity.ID);
            if (!string.IsNullOrEmpty(key))
            {
                key = SQLiteClass.ReplaceSQL(key);
                sql += string.Format("( summary like '%{0}%' OR location like '%{0}%' OR description like '%{0}%' ) AND ", key);
            }
            sql += string.Format("( [OccurrenceCache].day <= {0} AND [OccurrenceCache].day >= {1} )", Common.GetPhoneTime(start), Common.GetPhoneTime(end));
            DataTable dt = SQLiteClass.ExecuteSQL(sql, calendarConn, ref strError);
            if (string.IsNullOrEmpty(strError) && dt != null && dt.Rows.Count > 0)
            {
                CalendarEventEntity eEntity = null;
                foreach (DataRow eventRow in dt.Rows)
                {
                    eEntity = new CalendarEventEntity();
                    eEntity.ID = Common.DBConvertToInt32(eventRow["ROWID"]);
                    eEntity.Name = Common.DBConvertTo<string>(eventRow["summary"],string.Empty);
                    eEntity.Location = Common.DBConvertTo<string>(eventRow["location"],string.Empty);
                    eEntity.Description = Common.DBConvertTo<string>(eventRow["description"],string.Empty).Replace("\r", "").Replace("\n", "\r\n");
                    eEntity.Start = Common.GetPcTime(Common.DBConvertToInt64(eventRow["start_date"]), DateTime.Parse("2001-01-01 00:00"));
                    eEntity.End = Common.GetPcTime(Common.DBConvertToInt64(eventRow["end_date"]), DateTime.Parse("2001-01-01 00:00"));
                    eEntity.TimeZone = Common.DBConvertTo<string>(eventRow["start_tz"],"_float");
                    eEntity.IsAllDay = Common.DBConvertToInt32(eventRow["all_day"]) == 1;
                    eEntity.CalendarID = Common.DBConvertToInt32(eventRow["calendar_id"]);
                    eEntity.OrigEventID = Common.DBConvertToInt32(eventRow["orig_event_id"]);
                    eEntity.OrigStartDate = Common.DBConvertToInt64(eventRow["orig_start_date"]);

                    this.SelectRepeat(eEntity);
                    this.SelectAlert(eEntity);
                    // Matching events are appended to the loaded calendar's EventList. With no
                    // matches, the calendar comes back with the list it was loaded with.
                    cEntity.EventList.Add(eEntity);
                }
            }


            return cEntity;
        }

        public Dictionary<int, CalendarEntity> ExportCalendarEntity()
        {
            // The callee swaps MinValue and MaxValue, so the range covers every day. Only events
            // with at least one cache row are returned, because the day filter drops NULL days.
            return ExportCalendarEntity(DateTime.MinValue, DateTime.MaxValue, string.Empty);
        }
        /// <summary>
        /// 导出数据
        /// </summary>
        /// <param name="start">开始时间</param>
        /// <param name="end">结束时间</param>        
        /// <param name="key">关键字</param>
        /// <returns></returns>
        public Dictionary<int, CalendarEntity> ExportCalendarEntity(DateTime start, DateTime end, string key)
        {
            Dictionary<int, CalendarEntity> dic = new Dictionary<int, CalendarEntity>();
            if (start < end)
            {
                DateTime temp = start;
                start = end;
                end = temp;
            }
            string strError = "";
            // Joins Calendar for the title and OccurrenceCache for the day filter; distinct
            // collapses repeated cache rows of the same event. Ordering by calendar_id keeps each
            // calendar's events together.
            string sql = @"Select distinct [Event].* ,[Calendar].title as title
                           From [Event]                            
                           left join [Calendar] 
                           on [Calendar].ROWID =[Event].calendar_id  
                           left join [OccurrenceCache] 
                           on [Event].ROWID = [OccurrenceCache].event_id 
                           Where ";
            if (!string.IsNullOrEmpty(key))
            {
                key = SQLiteClass.ReplaceSQL(key);
                sql += string.Format("( summary like '%{0}%' OR location like '%{0}%' OR description like '%{0}%' ) AND ", key);
            }
            sql += string.Format("( [OccurrenceCache].day <= {0} AND [OccurrenceCache].day >= {1} )", Common.GetPhoneTime(start), Common.GetPhoneTime(end));
            sql += " order by [Event].calendar_id ";
            DataTable dt = SQLiteClass.ExecuteSQL(sql, calendarConn, ref strError);
            if (string.IsNullOrEmpty(strError) && dt != null && dt.Rows.Count > 0)
            {

                int calendarID;
                CalendarEventEntity eEntity;
                foreach (DataRow eventRow in dt.Rows)
                {
                    // Events are grouped by calendar_id, using -1 as the fallback given to
                    // DBConvertTo. The first row of each group creates the entity, titled from the
                    // join or with the fixed default text when the title is missing.
                    calendarID = Common.DBConvertTo<int>(eventRow["calendar_id"], -1);
                    if (!dic.ContainsKey(calendarID))
                    {
                        dic.Add(calendarID, new CalendarEntity());
                        dic[calendarID].ID = calendarID;
                        dic[calendarID].Title = Common.DBConvertTo<string>(eventRow["title"], "iPhone Export Calendar");
                    }
                    eEntity = new CalendarEventEntity();
                    eEntity.ID = Common.DBConvertToInt32(eventRow["ROWID"]);
                    eEntity.Name = Common.DBConvertTo<string>(eventRow["summary"], string.Empty);
                    eEntity.Location = Common.DBConvertTo<string>(eventRow["location"], string.Empty);
                    eEntity.Description = Common.DBConvertTo<string>(eventRow["description"], string.Empty).Replace("\r", "").Replace("\n", "\r\n");
                    eEntity.Start = Common.GetPcTime(Common.DBConvertToInt64(eventRow["start_date"]), DateTime.Parse("2001-01-01 00:00"));
                    eEntity.End = Common.GetPcTime(Common.DBConvertToInt64(eventRow["end_date"]), DateTime.Parse("2001-01-01 00:00"));
                    eEntity.TimeZone = Common.DBConvertTo<string>(eventRow["start_tz"], "_float");
                    eEntity.IsAllDay = Common.DBConvertToInt32(eventRow["all_day"]) == 1;
                    eEntity.CalendarID = Common.DBConvertToInt32(eventRow["calendar_id"]);
                    eEntity.OrigEventID = Common.DBConvertToInt32(eventRow["orig_event_id"]);
                    eEntity.OrigStartDate = Common.DBConvertToInt64(eventRow["orig_start_date"]);

                    this.SelectRepeat(eEntity);
                    this.SelectAlert(eEntity);
                    dic[calendarID].EventList.Add(eEntity);
                }
            }

            return dic;
        }
        #endregion

        #region 恢复/备份
		/// <summary>
        /// 恢复日历
        /// </summary>
        /// <param name="file"></param>
        /// <param name="callback"></param>
        /// <returns></returns>
        public bool RestoreDb(string file, RestoreDbCallback callback)
        {
            // file is opened on its own connection, read table by table into memory, and closed
            // before any write; all inserts then go to calendarConn.
            string strError = string.Empty;
            string strOpenDbConnection = "Data Source=" + file + ";Version=3";
            SQLiteConnection fileConn = new SQLiteConnection(strOpenDbConnection);
            try
            {
                fileConn.Open();

                bool cancel = false;
                //读取所有要导入的数据
                DataTable alarms = SQLiteClass.ExecuteSQL("select * from [Alarm]", fileConn, ref strError);
                // Every read shares strError. A table that comes back null or with no rows, such
                // as one that an older file lacks, is skipped by its block below.
                DataTable alarmChanges = SQLiteClass.ExecuteSQL("select * from [AlarmChanges]", fileConn, ref strError);
                DataTable calendars = SQLiteClass.ExecuteSQL("select * from [Calendar]", fileConn, ref strError);
                DataTable calendarChanges = SQLiteClass.ExecuteSQL("select * from [CalendarChanges]", fileConn, ref strError);
                DataTable events = SQLiteClass.ExecuteSQL("select * from [Event]", fileConn, ref strError);
                DataTable eventChanges = SQLiteClass.ExecuteSQL("select * from [EventChanges]", fileConn, ref strError);
                DataTable eventExceptionDates = SQLiteClass.ExecuteSQL("select * from [EventExceptionDate]", fileConn, ref strError);
                DataTable occurrenceCache = SQLiteClass.ExecuteSQL("select * from [OccurrenceCache]", fileConn, ref strError);
                DataTable occurrenceCacheDays = SQLiteClass.ExecuteSQL("select * from [OccurrenceCacheDays]", fileConn, ref strError);
                DataTable recurrences = SQLiteClass.ExecuteSQL("select * from [Recurrence]", fileConn, ref strError);
                DataTable recurrenceChanges = SQLiteClass.ExecuteSQL("select * from [RecurrenceChanges]", fileConn, ref strError);
                DataTable tasks = SQLiteClass.ExecuteSQL("select * from [Task]", fileConn, ref strError);
                DataTable taskChanges = SQLiteClass.ExecuteSQL("select * from [TaskChanges]", fileConn, ref strError);
                DataTable properties = SQLiteClass.ExecuteSQL("select * from [_SqliteDatabaseProperties]", fileConn, ref strError);
                DataTable attendees = SQLiteClass.ExecuteSQL("select * from [Attendee]", fileConn, ref strError);
                DataTable attendeeChanges = SQLiteClass.ExecuteSQL("select * from [AttendeeChanges]", fileConn, ref strError);
                DataTable participants = SQLiteClass.ExecuteSQL("select * from [Participant]", fileConn, ref strError);
                DataTable stores = SQLiteClass.ExecuteSQL("select * from [Store]", fileConn, ref strError);

                // Closing here ends all use of the source file before anything is written to the
                // working copy.
                fileConn.Close();
                //插入所有的要导入的数据
                string sql = string.Empty;
                // Each table follows the same steps: build the column list for the device version,
                // adjust the in-memory columns, build the InsertParameter, then insert row by row.
                // callback gets the row count, a 1-based index and empty text. cancel is shared by
                // all tables: once set, each later block still calls callback once and then stops
                // at its first row unless the callback clears it.
                if (alarms != null && alarms.Rows.Count > 0)
                {
                    string strTemp = string.Empty;
                    strTemp += "ROWID,trigger_date,trigger_interval,type,entity_id,entity_type";
                    // For versions 200 to 299, external_rep ends as converted from bytes to
                    // string. From 300 on, the bytes-to-string step runs first and the
                    // string-to-bytes step after it.
                    if (this.iphone.VersionNumber >= 200)
                    {
                        strTemp += ",external_id,external_mod_tag,external_id_tag,external_rep";
                        SQLiteOperator.ChangeFieldTypeBytesToString(null, alarms, "external_rep");
                    }
                    if (this.iphone.VersionNumber >= 300)
                    {
                        SQLiteOperator.ChangeFieldTypeStringToBytes(null, alarms, "external_rep");
                    }
                    InsertParameter insert = new InsertParameter(strTemp, "[Alarm]", alarms.Columns);

                    int count = alarms.Rows.Count;
                    int index = 0;
                    foreach (DataRow row in alarms.Rows)
                    {
                        index++;
                        if (callback != null)
                            callback(count, index, string.Empty, ref cancel);
                        if (cancel)
                            break;
                        SQLiteOperator.InsertExecuteNonQuery(insert, alarms.Columns, row, calendarConn);
                    }
                }
                if (alarmChanges != null && alarmChanges.Rows.Count > 0)
                {
                    string strTemp = string.Empty;
                    strTemp += "record,type";
                    if (this.iphone.VersionNumber >= 200)
                    {
                        strTemp += ",entity_id,entity_type,external_id,store_id,calendar_id";

                        // CheckField runs before the InsertParameter is built from alarmChanges.Columns, so
                        // any column it changes is already part of that parameter. The other
                        // blocks keep the same order.
                        SQLiteOperator.CheckField(2, alarmChanges, "entity_type", typeof(long));
                        SQLiteOperator.CheckField(1, alarmChanges, "store_id", typeof(long));
                        SQLiteOperator.CheckField(1, alarmChanges, "calendar_id", typeof(long));
                    }
                    InsertParameter insert = new InsertParameter(strTemp, "[AlarmChanges]", alarmChanges.Columns);

                    int count = alarmChanges.Rows.Count;
                    int index = 0;
                    foreach (DataRow row in alarmChanges.Rows)
                    {
                        index++;
                        if (callback != null)
                            callback(count, index, string.Empty, ref cancel);
                        if (cancel)
                            break;
                        SQLiteOperator.InsertExecuteNonQuery(insert, alarmChanges.Columns, row, calendarConn);
                    }
                }
                // The Calendar column list grows with the version: store_id, hidden, colour and
                // external fields from 200, then immutable and supported_entity_types from 300,
                // each preceded by the matching CheckField calls.
                if (calendars != null && calendars.Rows.Count > 0)
                {
                    string strTemp = string.Empty;
                    strTemp += "ROWID,title,read_only";
                    if (this.iphone.VersionNumber >= 200)
                    {
                        strTemp += ",store_id,hidden,color_r,color_g,color_b,color_is_display,type,external_id,external_mod_tag,external_id_tag,external_rep";
                        SQLiteOperator.ChangeFieldTypeBytesToString(null, calendars, "external_rep");
                        SQLiteOperator.CheckField(1, calendars, "store_id", typeof(long));
                        SQLiteOperator.CheckField(0, calendars, "hidden", typeof(long));
                        SQLiteOperator.CheckField(-1, calendars, "color_r", typeof(long));
                        SQLiteOperator.CheckField(-1, calendars, "color_g", typeof(long));
                        SQLiteOperator.CheckField(-1, calendars, "color_b", typeof(long));
                        SQLiteOperator.CheckField(0, calendars, "color_is_display", typeof(long));
                    }
                    if (this.iphone.VersionNumber >= 300)
                    {
                        strTemp += ",immutable,supported_entity_types";

                        SQLiteOperator.ChangeFieldTypeStringToBytes(null, calendars, "external_rep");
                        SQLiteOperator.CheckField(0, calendars, "immutable", typeof(long));
                        SQLiteOperator.CheckField(0, calendars, "supported_entity_types", typeof(long));
                    }
                    InsertParameter insert = new InsertParameter(strTemp, "[Calendar]", calendars.Columns);

                    int count = calendars.Rows.Count;
                    int index = 0;
                    foreach (DataRow row in calendars.Rows)
                    {
                        index++;
                        if (callback != null)
                            callback(count, index, string.Empty, ref cancel);
                        if (cancel)
                            break;
                        SQLiteOperator.InsertExecuteNonQuery(insert, calendars.Columns, row, calendarConn);
                    }
                }
                if (calendarChanges != null && calendarChanges.Rows.Count > 0)
                {
                    string strTemp = string.Empty;
                    strTemp += "record,type";
                    if (this.iphone.VersionNumber >= 200)
                    {
                        strTemp += ",store_id,external_id";

                        SQLiteOperator.CheckField(1, calendarChanges, "store_id", typeof(long));
                    }
                    InsertParameter insert = new InsertParameter(strTemp, "[CalendarChanges]", calendarChanges.Columns);

                    int count = calendarChanges.Rows.Count;
                    int index = 0;
                    foreach (DataRow row in calendarChanges.Rows)
                    {
                        index++;
                        if (callback != null)
                            callback(count, index, string.Empty, ref cancel);
                        if (cancel)
                            break;
                        SQLiteOperator.InsertExecuteNonQuery(insert, calendarChanges.Columns, row, calendarConn);
                    }
                }
                // From 200 on, organizer, status and external fields are added; from 300 on,
                // availability, privacy_level and external_tracking_status. The CheckField calls
                // run before the InsertParameter is built.
                if (events != null && events.Rows.Count > 0)
                {
                    string strTemp = string.Empty;
                    strTemp += "ROWID,summary,location,description,start_date,start_tz,end_date,all_day,calendar_id,orig_event_id,orig_start_date";
                    if (this.iphone.VersionNumber >= 200)
                    {
                        strTemp += ",organizer_id,organizer_is_self,status,external_status,external_id,external_mod_tag,external_id_tag,external_delivery_source_id,external_delivery_item_id,external_rep,response_comment";
                        SQLiteOperator.ChangeFieldTypeBytesToString(null, events, "external_rep");
                        SQLiteOperator.CheckField(0, events, "organizer_id", typeof(long));
                        SQLiteOperator.CheckField(0, events, "organizer_is_self", typeof(long));
                        SQLiteOperator.CheckField(0, events, "status", typeof(long));
                        SQLiteOperator.CheckField(0, events, "external_status", typeof(long));
                    }
                    if (this.iphone.VersionNumber >= 300)
                    {
                        strTemp += ",availability,privacy_level,external_tracking_status";

                        SQLiteOperator.ChangeFieldTypeStringToBytes(null, events, "external_rep");
                        SQLiteOperator.CheckField(0, events, "availability", typeof(long));
                        SQLiteOperator.CheckField(0, events, "privacy_level", typeof(long));
                        SQLiteOperator.CheckField(0, events, "external_tracking_status", typeof(long));
                    }
                    InsertParameter insert = new InsertParameter(strTemp, "[Event]", events.Columns);

                    int count = events.Rows.Count;
                    int index = 0;
                    foreach (DataRow row in events.Rows)
                    {
                        index++;
                        if (callback != null)
                            callback(count, index, string.Empty, ref cancel);
                        if (cancel)
                            break;
                        SQLiteOperator.InsertExecuteNonQuery(insert, events.Columns, row, calendarConn);
                    }
                }
                if (eventChanges != null && eventChanges.Rows.Count > 0)
                {
                    string strTemp = string.Empty;
                    strTemp += "record,type";
                    if (this.iphone.VersionNumber >= 200)
                    {
                        strTemp += ",calendar_id,external_id,store_id";

                        SQLiteOperator.CheckField(1, eventChanges, "calendar_id", typeof(long));
                        SQLiteOperator.CheckField(1, eventChanges, "store_id", typeof(long));
                    }
                    if (this.iphone.VersionNumber >= 300)
                    {
                        strTemp += ",external_id_tag";
                    }
                    InsertParameter insert = new InsertParameter(strTemp, "[EventChanges]", eventChanges.Columns);

                    int count = eventChanges.Rows.Count;
                    int index = 0;
                    foreach (DataRow row in eventChanges.Rows)
                    {
                        index++;
                        if (callback != null)
                            callback(count, index, string.Empty, ref cancel);
                        if (cancel)
                            break;
                        SQLiteOperator.InsertExecuteNonQuery(insert, eventChanges.Columns, row, calendarConn);
                    }
                }
                if (eventExceptionDates != null && eventExceptionDates.Rows.Count > 0)
                {
                    string strTemp = string.Empty;
                    strTemp += "event_id,date";
                    InsertParameter insert = new InsertParameter(strTemp, "[EventExceptionDate]", eventExceptionDates.Columns);

                    int count = eventExceptionDates.Rows.Count;
                    int index = 0;
                    foreach (DataRow row in eventExceptionDates.Rows)
                    {
                        index++;
                        if (callback != null)
                            callback(count, index, string.Empty, ref cancel);
                        if (cancel)
                            break;
                        SQLiteOperator.InsertExecuteNonQuery(insert, eventExceptionDates.Columns, row, calendarConn);
                    }
                }
                // Cache rows are copied as stored in the file rather than rebuilt from
                // recurrences; from 200 on, calendar_id and store_id go through CheckField first.
                if (occurrenceCache != null && occurrenceCache.Rows.Count > 0)
                {
                    string strTemp = string.Empty;
                    strTemp += "day,event_id,occurrence_date,occurrence_start_date";
                    if (this.iphone.VersionNumber >= 200)
                    {
                        strTemp += ",calendar_id,store_id";

                        SQLiteOperator.CheckField(1, occurrenceCache, "calendar_id", typeof(long));
                        SQLiteOperator.CheckField(1, occurrenceCache, "store_id", typeof(long));
                    }
                    InsertParameter insert = new InsertParameter(strTemp, "[OccurrenceCache]", occurrenceCache.Columns);

                    int count = occurrenceCache.Rows.Count;
                    int index = 0;
                    foreach (DataRow row in occurrenceCache.Rows)
                    {
                        index++;
                        if (callback != null)
                            callback(count, index, string.Empty, ref cancel);
                        if (cancel)
                            break;
                        SQLiteOperator.InsertExecuteNonQuery(insert, occurrenceCache.Columns, row, calendarConn);
                    }
                }
                if (recurrences != null && recurrences.Rows.Count > 0)
                {
                    string strTemp = string.Empty;
                    strTemp += "ROWID,frequency,interval,week_start,count,cached_end_date,cached_end_date_tz,end_date,specifier,by_month_months,event_id";

                    if (this.iphone.VersionNumber >= 200)
                    {
                        strTemp += ",external_id,external_mod_tag,external_id_tag,external_rep";

                        SQLiteOperator.ChangeFieldTypeBytesToString(null, recurrences, "external_rep");
                    }
                    if (this.iphone.VersionNumber >= 300)
                    {
                        SQLiteOperator.ChangeFieldTypeStringToBytes(null, recurrences, "external_rep");
                    }

                    InsertParameter insert = new InsertParameter(strTemp, "[Recurrence]", recurrences.Columns);

                    int count = recurrences.Rows.Count;
                    int index = 0;
                    foreach (DataRow row in recurrences.Rows)
                    {
                        index++;
                        if (callback != null)
                            callback(count, index, string.Empty, ref cancel);
                        if (cancel)
                            break;
                        SQLiteOperator.InsertExecuteNonQuery(insert, recurrences.Columns, row, calendarConn);
                    }
                }
                if (recurrenceChanges != null && recurrenceChanges.Rows.Count > 0)
                {
                    string strTemp = string.Empty;
                    strTemp += "record,type";
                    if (this.iphone.VersionNumber >= 200)
                    {
                        strTemp += ",external_id,store_id,event_id_tomb,calendar_id";
                        SQLiteOperator.CheckField(1, recurrenceChanges, "store_id", typeof(long));
                        SQLiteOperator.CheckField(1, recurrenceChanges, "calendar_id", typeof(long));
                    }
                    InsertParameter insert = new InsertParameter(strTemp, "[RecurrenceChanges]", recurrenceChanges.Columns);

                    int count = recurrenceChanges.Rows.Count;
                    int index = 0;
                    foreach (DataRow row in recurrenceChanges.Rows)
                    {
                        index++;
                        if (callback != null)
                            callback(count, index, string.Empty, ref cancel);
                        if (cancel)
                            break;
                        SQLiteOperator.InsertExecuteNonQuery(insert, recurrenceChanges.Columns, row, calendarConn);
                    }
                }
                if (tasks != null && tasks.Rows.Count > 0)
                {
                    string strTemp = string.Empty;
                    strTemp += "ROWID,summary,priority,due_date,completion_date,calendar_id";
                    if (this.iphone.VersionNumber >= 200)
                    {
                        strTemp += ",external_id,external_mod_tag,external_id_tag,external_rep";

                        SQLiteOperator.ChangeFieldTypeBytesToString(null, tasks, "external_rep");
                    }
                    if (this.iphone.VersionNumber >= 300)
                    {
                        strTemp += ",description,user_mod_date,creation_date,start_date,reminder_date,privacy_level,is_recurring";

                        SQLiteOperator.ChangeFieldTypeStringToBytes(null, tasks, "external_rep");
                    }
                    InsertParameter insert = new InsertParameter(strTemp, "[Task]", tasks.Columns);

                    int count = tasks.Rows.Count;
                    int index = 0;
                    foreach (DataRow row in tasks.Rows)
                    {
                        index++;
                        if (callback != null)
                            callback(count, index, string.Empty, ref cancel);
                        if (cancel)
                            break;
                        SQLiteOperator.InsertExecuteNonQuery(insert, tasks.Columns, row, calendarConn);
                    }
                }
                if (taskChanges != null && taskChanges.Rows.Count > 0)
                {
                    string strTemp = string.Empty;
                    strTemp += "record,type";
                    if (this.iphone.VersionNumber >= 200)
                    {
                        strTemp += ",calendar_id,external_id,store_id";
                        SQLiteOperator.CheckField(1, taskChanges, "calendar_id", typeof(long));
                        SQLiteOperator.CheckField(1, taskChanges, "store_id", typeof(long));
                    }
                    InsertParameter insert = new InsertParameter(strTemp, "[TaskChanges]", taskChanges.Columns);

                    int count = taskChanges.Rows.Count;
                    int index = 0;
                    foreach (DataRow row in taskChanges.Rows)
                    {
                        index++;
                        if (callback != null)
                            callback(count, index, string.Empty, ref cancel);
                        if (cancel)
                            break;
                        SQLiteOperator.InsertExecuteNonQuery(insert, taskChanges.Columns, row, calendarConn);
                    }
                }
                // Properties are written with INSERT OR REPLACE, so a key already in the target
                // takes the file's value. Only the first two columns are used, and a NULL or
                // non-string value is written as empty text.
                if (properties != null && properties.Rows.Count > 0)
                {
                    int count = properties.Rows.Count;
                    int index = 0;
                    foreach (DataRow row in properties.Rows)
                    {
                        sql = string.Format("Insert OR Replace Into [_SqliteDatabaseProperties] Values('{0}','{1}');", SQLiteClass.ReplaceSQL(row[0] as string ?? string.Empty), SQLiteClass.ReplaceSQL(row[1] as string ?? string.Empty));
                        index++;
                        if (callback != null)
                            callback(count, index, string.Empty, ref cancel);
                        if (cancel)
                            break;
                        SQLiteClass.ExecuteNoneQuery(sql, calendarConn);
                    }
                }
                // Attendee, AttendeeChanges, Participant and Store are copied only for version 200
                // and above; for older devices they are read and then ignored.
                if (attendees != null && attendees.Rows.Count > 0 && this.iphone.VersionNumber >= 200)
                {
                    string strTemp = string.Empty;
                    strTemp += "ROWID,type,status,role,participant_id,event_id";
                    if (this.iphone.VersionNumber >= 300)
                    {
                        strTemp += ",external_id";
                    }
                    InsertParameter insert = new InsertParameter(strTemp, "[Attendee]", attendees.Columns);

                    int count = attendees.Rows.Count;
                    int index = 0;
                    foreach (DataRow row in attendees.Rows)
                    {
                        index++;
                        if (callback != null)
                            callback(count, index, string.Empty, ref cancel);
                        if (cancel)
                            break;
                        SQLiteOperator.InsertExecuteNonQuery(insert, attendees.Columns, row, calendarConn);
                    }
                }
                if (attendeeChanges != null && attendeeChanges.Rows.Count > 0 && this.iphone.VersionNumber >= 200)
                {
                    string strTemp = string.Empty;
                    strTemp += "record,type,event_id,store_id,calendar_id";
                    InsertParameter insert = new InsertParameter(strTemp, "[AttendeeChanges]", attendeeChanges.Columns);

                    int count = attendeeChanges.Rows.Count;
                    int index = 0;
                    foreach (DataRow row in attendeeChanges.Rows)
                    {
                        index++;
                        if (callback != null)
                            callback(count, index, string.Empty, ref cancel);
                        if (cancel)
                            break;
                        SQLiteOperator.InsertExecuteNonQuery(insert, attendeeChanges.Columns, row, calendarConn);
                    }
                }
                if (participants != null && participants.Rows.Count > 0 && this.iphone.VersionNumber >= 200)
                {
                    string strTemp = string.Empty;
                    strTemp += "name,email";
                    InsertParameter insert = new InsertParameter(strTemp, "[Participant]", participants.Columns);

                    int count = participants.Rows.Count;
                    int index = 0;
                    foreach (DataRow row in participants.Rows)
                    {
                        index++;
                        if (callback != null)
                            callback(count, index, string.Empty, ref cancel);
                        if (cancel)
                            break;
                        SQLiteOperator.InsertExecuteNonQuery(insert, participants.Columns, row, calendarConn);
                    }
                }
                if (stores != null && stores.Rows.Count > 0 && this.iphone.VersionNumber >= 200)
                {
                    string strTemp = string.Empty;
                    strTemp += "ROWID,name,type,constraint_path,disabled,external_id";
                    InsertParameter insert = new InsertParameter(strTemp, "[Store]", stores.Columns);

                    int count = stores.Rows.Count;
                    int index = 0;
                    foreach (DataRow row in stores.Rows)
                    {
                        index++;
                        if (callback != null)
                            callback(count, index, string.Empty, ref cancel);
                        if (cancel)
                            break;
                        SQLiteOperator.InsertExecuteNonQuery(insert, stores.Columns, row, calendarConn);
                    }
                }
                // The merged file is uploaded only when nothing was cancelled. The method returns
                // true even when Sync fails or the restore was cancelled; only an exception gives
                // false.
                if (!cancel)
                    this.Sync();
                return true;
            }
            catch { return false; }
        }
        #endregion
    }
}
