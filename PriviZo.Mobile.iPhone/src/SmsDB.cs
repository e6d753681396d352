/*
 * Keeps a local working copy of a phone's SMS SQLite database and edits it. Reload downloads the
 * phone's database, or builds a fresh one with CreateDB when the phone has none, opens smsConn on
 * the local copy and registers the read() SQL function that the schema's triggers call. Query
 * methods read through GetMessagesBySQL or GetAddressBySQL; the edit methods (DeleteMessage,
 * UpdateMessages, ImportFromTable, RestoreDb) change only the local copy until Sync uploads it.
 * Load-time checks set two repair flags, and Sync runs RecountSms to rebuild the group tables
 * before uploading. One shared instance comes from GetInstance, and every query uses smsConn,
 * which only Reload assigns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Data;
using System.Data.SQLite;
using System.Runtime.CompilerServices;
using PriviZo.SDK.Utility;
using AndoridSyncGuide;
using PriviZo.Mobile;
using PriviZo.Mobile.Comm;
using PriviZo.Mobile.Comm.Data;

namespace PriviZo.Mobile.iPhone
{
    /// <summary>
    /// 消息管理器(新)
    /// </summary>
    public sealed class SmsDB : IDisposable
    {
        /*--------------手机中信息表结构--------------------
        CREATE TABLE message (
            ROWID INTEGER PRIMARY KEY AUTOINCREMENT, 
            address TEXT, 
            date INTEGER, 
            text TEXT, 
            flags INTEGER, 
            replace INTEGER, 
            svc_center TEXT
        )
        */

        /// <summary>
        /// 信息事件委托声明
        /// </summary>
        public delegate void ProgressCallback(int total, int completed, ref bool cancel);

        //当前实例对象
        private static SmsDB instance = null;
        //创建实例对象使用的锁
        private static readonly object locker = new object();

        /// <summary>
        /// Path of the local working copy, computed once per instance. Because the instance is
        /// shared, every Reload downloads into the same file, which lets Reload's last branch
        /// reopen a copy left by an earlier load.
        /// </summary>
        private string mstrSmsTempDB = Folder.TempFolder + Common.GetTempFileName();
        /// <summary>
        /// File name of the backup copy under Folder.BackupFolder; each successful download
        /// overwrites it.
        /// </summary>
        private readonly string SmsDBFileName = "sms.db";
        /// <summary>
        /// Maps a number formatted by PhoneNumberFormat to the nonzero msg_group hash that
        /// CheckSmsGroup read for it, and RecountSms copies that hash into the rebuilt group.
        /// Entries are only ever added, never removed or replaced, so a number keeps the first hash
        /// seen, even across reloads.
        /// </summary>
        private Dictionary<string, long> m_dicHash = new Dictionary<string, long>();

        //iphone操作接口
        private iPhoneInterface iphone;
        //数据操作连接对象
        private SQLiteConnection smsConn;

        //信息修改事件
        private EventHandler smsUpdatedHandler;

        /// <summary>
        /// 当数据库重载时发生
        /// </summary>
        public event EventHandler SmsUpdated
        {
            // Synchronized accessors lock on this instance, so concurrent subscribe and
            // unsubscribe calls are serialized and the += and -= on the backing delegate do not
            // interleave.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.smsUpdatedHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.smsUpdatedHandler -= value;
            }
        }

        /// <summary>
        /// Backing delegates for the transfer events, raised through OnDataTransfer and
        /// OnDataTransferCompleted while files move between the phone and the local copy.
        /// </summary>
        private EventHandler<DataTransferEventArgs> dataTransferHandler;
        private EventHandler<DataTransferCompletedEventArgs> dataTransferCompletedHandler;
        public event EventHandler<DataTransferEventArgs> DataTransfer
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.dataTransferHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.dataTransferHandler -= value;
            }
        }
        public event EventHandler<DataTransferCompletedEventArgs> DataTransferCompleted
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.dataTransferCompletedHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.dataTransferCompletedHandler -= value;
            }
        }

        /// <summary>
        /// Raised by each Reload branch that opens a connection, after RegFunc, so handlers can
        /// query the fresh copy straight away.
        /// </summary>
        private void OnSmsUpdated(EventArgs args)
        {
            if (smsUpdatedHandler != null)
            {
                smsUpdatedHandler(this, args);
            }
        }
        /// <summary>
        /// Passed as the progress callback to DownFromPhone and CopyToPhone. The incoming cancel
        /// value seeds the event args and the handler's Cancel is copied back, so a subscriber can
        /// stop the transfer; with no subscriber, cancel keeps the value it came in with.
        /// </summary>
        private void OnDataTransfer(long totalSize, long completeSize, int speed, string file, ref bool cancel)
        {
            if (dataTransferHandler != null)
            {
                DataTransferEventArgs args = new DataTransferEventArgs(totalSize, completeSize, speed, file, cancel);
                dataTransferHandler(this, args);
                cancel = args.Cancel;
            }
        }

        /// <summary>
        /// Passed beside OnDataTransfer to the same transfer calls and forwarded to subscribers
        /// unchanged.
        /// </summary>
        private void OnDataTransferCompleted(DataTransferCompletedEventArgs e)
        {
            if (dataTransferCompletedHandler != null)
            {
                dataTransferCompletedHandler(this, e);
            }
        }
        #region Constructor and initializers
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="iphone">iphone操作接口</param>
        private SmsDB(iPhoneInterface iphone)
        {
            // Runs before any download or copy writes to the temp or backup paths.
            Folder.CheckFolder();

            // Stored once. Later GetInstance calls with another interface still return this
            // instance bound to the first one.
            this.iphone = iphone;
        }

        /// <summary>
        /// 获取实例对像
        /// </summary>
        /// <param name="iphone">iphone操作接口</param>
        /// <returns></returns>
        public static SmsDB GetInstance(iPhoneInterface iphone)
        {
            // Double-checked creation: the outer test skips the lock once an instance exists, and
            // the inner test stops two threads that both passed the outer test from building two
            // instances. The iphone argument only matters on the first call.
            if (instance == null)
            {
                lock (locker)
                {
                    if (instance == null)
                    {
                        instance = new SmsDB(iphone);
                    }
                }
            }
            return instance;
        }
        #endregion

        /// <summary>
        /// 实例化信息数据库连接对象
        /// </summary>
        public void InstanceSmsConn()
        {
            // Loads only when no connection exists. A Reload that opens nothing leaves smsConn
            // null, so the next call tries again.
            if (smsConn == null)
            {
                Reload();
            }
        }
        /// <summary>
        /// 下载并重新加载数据
        /// </summary>
        /// <returns>无异常标志</returns>
        public bool Reload()
        {
            // Returns true only when one of the three branches opened a connection. A missing or
            // disconnected phone returns false and leaves the current connection untouched.
            bool isOk = false;
            if (iphone != null && iphone.IsConnected)
            {
                // The old connection is released before the download overwrites the file it has
                // open.
                if (smsConn != null)
                {
                    smsConn.Close();
                    smsConn.Dispose();
                    smsConn = null;
                }
                // First branch: the download into the temp file succeeded.
                if (iphone.DownFromPhone(iphone.CommonPath.SMS_DB, mstrSmsTempDB, OnDataTransfer, OnDataTransferCompleted))//本地建立还原信息数据库                   
                {
                    try
                    {
                        // The backup copy is best effort; an exception here is ignored so the load
                        // still goes on.
                        File.Copy(mstrSmsTempDB, Folder.BackupFolder + SmsDBFileName, true);
                    }
                    catch
                    {
                    }

                    // Version=3 selects the SQLite 3 file format in the System.Data.SQLite
                    // connection string.
                    string connStr = "Data Source=" + mstrSmsTempDB + ";Version=3";
                    smsConn = SQLiteClass.GetSQLiteConnection(connStr);
                    // Registers read(), which the message triggers call; it has to be in place
                    // before any insert, update or delete fires them.
                    RegFunc();
                    isOk = true;
                    OnSmsUpdated(new EventArgs());
                }
                else if (!iphone.Exists(iphone.CommonPath.SMS_DB))
                {
                    // Second branch: the download failed and the phone has no database, so a fresh
                    // one is built locally and copied up. Any exception leaves smsConn null and
                    // the result false.
                    try
                    {
                        //配置信息数据库(v1.1.3及以上版本或版本另外判断)
                        if (CreateDB(this.mstrSmsTempDB))
                        {
                            // The phone's folder is created only when missing, and ownership is
                            // changed only when creation succeeds and the version is above 112.
                            if (!iphone.Exists(iphone.CommonPath.SMS_Folder))
                            {
                                if (iphone.CreateDirectory(iphone.CommonPath.SMS_Folder) && iphone.VersionNumber > 112)
                                    iphone.Chown(iphone.CommonPath.SMS_Folder, "501");
                            }
                            // Ownership is changed only after a successful copy. The local copy is
                            // opened next even when the upload fails.
                            if (iphone.CopyToPhone(this.mstrSmsTempDB, iphone.CommonPath.SMS_DB, true) && iphone.VersionNumber > 112)
                                iphone.Chown(iphone.CommonPath.SMS_DB, "501");

                            string connStr = "Data Source=" + mstrSmsTempDB + ";Version=3";
                            smsConn = SQLiteClass.GetSQLiteConnection(connStr);
                            RegFunc();
                            isOk = true;
                            OnSmsUpdated(new EventArgs());
                        }
                    }
                    catch { }
                }
                else if (File.Exists(mstrSmsTempDB))
                {
                    //使用当前数据
                    try
                    {
                        // Reached when the download failed but the phone has a database. This
                        // opens the copy an earlier load left in the local temp file. Without
                        // one (a first load), nothing is opened, so Sync cannot upload an empty
                        // file over the phone's messages.
                        string connStr = "Data Source=" + mstrSmsTempDB + ";Version=3";
                        smsConn = SQLiteClass.GetSQLiteConnection(connStr);
                        RegFunc();
                        isOk = true;
                        OnSmsUpdated(new EventArgs());
                    }
                    catch { }
                }
                // smsConn was cleared at the start, so it is set here only if this load opened it,
                // and both flags describe this load. When nothing opened, the flags keep their
                // values from the previous load.
                if (smsConn != null)
                {
                    m_NeedRepairCount = CheckSmsCount();
                    m_NeedRepairGroup = CheckSmsGroup();
                }
            }
            return isOk;
        }

        /// <summary>
        /// 必要时重载数据库(如当前连接已中断)
        /// </summary>
        /// <returns></returns>
        public bool ReloadIfNecessary()
        {
            // An existing connection is only reopened, with no new download; a failed Open returns
            // false and does not fall back to Reload. A download happens only when no connection
            // exists yet.
            if (smsConn != null)
            {
                if (smsConn.State != ConnectionState.Open)
                {
                    try
                    {
                        smsConn.Open();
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
                return Reload();
            }
        }

        /// <summary>
        /// 创建新样式的数据库
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public bool CreateDB(string path)
        {
            // Starts from an empty file at path, then picks the schema by version. Any exception,
            // including one from CreateFile, returns false.
            try
            {
                SQLiteConnection.CreateFile(path);
                // Below 113 only the single message table is made; from 113 on, the grouped schema
                // with triggers and indexes.
                if (iphone.VersionNumber < 113)
                {
                    return CreateDBV1(path);
                }
                else
                {
                    return CreateDBV2(path);
                }
            }
            catch
            {
                return false;
            }
        }
        private bool CreateDBV1(string path)
        {
            // Dropping first lets the same statement run on a file that already holds the table.
            string sql = "DROP TABLE IF EXISTS [message];CREATE TABLE [message] (ROWID INTEGER PRIMARY KEY AUTOINCREMENT, address TEXT, date INTEGER, text TEXT, flags INTEGER, replace INTEGER, svc_center TEXT)";
            string msg = string.Empty;
            string connString = "Data Source=" + path + ";Version=3";
            // A separate connection to path, not smsConn, because CreateDB runs before smsConn
            // points at the new file.
            SQLiteConnection conn = SQLiteClass.GetSQLiteConnection(connString);
            try
            {
                SQLiteClass.ExecuteNoneQuery(sql, conn, null, null, ref msg);
                //无异常或只包含警告信息
                return string.IsNullOrEmpty(msg);
            }
            catch
            {
            }
            finally
            {
                // Closed in finally, on success and on exception alike.
                conn.Close();
            }
            return false;
        }
        private bool CreateDBV2(string path)
        {
            // Grouped schema: group_member ties each address to a group_id, every message row
            // carries that group_id, and msg_group keeps each group's newest message ROWID and its
            // unread count.
            string sql_table = "DROP TABLE IF EXISTS [group_member];" +
                "CREATE TABLE [group_member] (ROWID INTEGER PRIMARY KEY AUTOINCREMENT, group_id INTEGER, address TEXT);" +
                "DROP TABLE IF EXISTS [message];" +
                "CREATE TABLE [message] (ROWID INTEGER PRIMARY KEY AUTOINCREMENT, address TEXT, date INTEGER, text TEXT, flags INTEGER, replace INTEGER, svc_center TEXT, group_id INTEGER, association_id INTEGER, height INTEGER, UIFlags INTEGER, version INTEGER);" +
                "DROP TABLE IF EXISTS [msg_group];" +
                "CREATE TABLE [msg_group] (ROWID INTEGER PRIMARY KEY AUTOINCREMENT, type INTEGER, newest_message INTEGER, unread_count INTEGER)";
            // Triggers keep msg_group in step with message, using read(flags), which is 0 only for
            // flags 0. Example: inserting a flags-0 message into group 2 whose unread_count is 4
            // makes it 5; updating that row to flags 2 fires mark_message_read and makes it 4
            // again; deleting an unread row takes one off. Conditions are checked after the
            // insert, so the group's maximum ROWID already includes the new row; a row that holds
            // the highest ROWID in its group passes and becomes newest_message. Deleting the
            // newest row moves newest_message to the group's next highest ROWID, or NULL when the
            // group is empty.
            string sql_trigger = "Drop Trigger IF EXISTS [delete_message];" +
                "Create  Trigger [delete_message] AFTER DELETE On [message] when not read(old.flags) " +
                "begin" +
                "  update msg_group set unread_count = (select unread_count from msg_group where rowid = old.group_id) - 1 where rowid = old.group_id; " +
                "end;" +
                "Drop Trigger IF EXISTS [delete_newest_message];" +
                "Create  Trigger [delete_newest_message] AFTER DELETE On [message] WHEN old.ROWID = (SELECT newest_message FROM msg_group WHERE ROWID = old.group_id) " +
                "BEGIN " +
                "UPDATE msg_group SET newest_message = (SELECT ROWID FROM message WHERE group_id = old.group_id AND ROWID = (SELECT max(ROWID) FROM message WHERE group_id = old.group_id)) WHERE ROWID = old.group_id; " +
                "END;" +
                "Drop Trigger IF EXISTS [insert_newest_message];" +
                "Create  Trigger [insert_newest_message] AFTER INSERT On [message] WHEN new.ROWID >= IFNULL((SELECT MAX(ROWID) FROM message WHERE message.group_id = new.group_id), 0) " +
                "BEGIN " +
                "UPDATE msg_group SET newest_message = new.ROWID WHERE ROWID = new.group_id; " +
                "END;" +
                "Drop Trigger IF EXISTS [insert_unread_message];" +
                "Create Trigger [insert_unread_message] AFTER INSERT On [message] WHEN NOT read(new.flags) " +
                "BEGIN " +
                "UPDATE msg_group SET unread_count = (SELECT unread_count FROM msg_group WHERE ROWID = new.group_id) + 1 WHERE ROWID = new.group_id; " +
                "END;" +
                "Drop Trigger IF EXISTS [mark_message_read];" +
                "Create  Trigger [mark_message_read] AFTER UPDATE On [message] WHEN NOT read(old.flags) AND read(new.flags) " +
                "BEGIN " +
                " UPDATE msg_group SET unread_count = (SELECT unread_count FROM msg_group WHERE ROWID = new.group_id) - 1 WHERE ROWID = new.group_id; " +
                "END;" +
                "Drop Trigger IF EXISTS [mark_message_unread];" +
                "Create  Trigger [mark_message_unread] AFTER UPDATE On [message] WHEN read(old.flags) AND NOT read(new.flags) " +
                "BEGIN " +
                " UPDATE msg_group SET unread_count = (SELECT unread_count FROM msg_group WHERE ROWID = new.group_id) + 1 WHERE ROWID = new.group_id; " +
                " END;";
            // The (group_id, ROWID) index matches the per-group max(ROWID) lookups that the
            // newest_message triggers run, and the flags index serves the flags filters.
            string sql_index = "Drop Index If Exists [message_flags_index];" +
                "CREATE  INDEX [message_flags_index] On [message] ([flags] ) ;" +
                "Drop Index If Exists [message_group_index];" +
                "CREATE  INDEX [message_group_index] On [message] ([group_id] ,[ROWID] );";
            string msg = string.Empty;
            string connString = "Data Source=" + path + ";Version=3";
            SQLiteConnection conn = SQLiteClass.GetSQLiteConnection(connString);
            // All three batches share one transaction, so an exception from any of them rolls back
            // the tables, triggers and indexes together.
            SQLiteTransaction transaction = conn.BeginTransaction();
            try
            {
                SQLiteClass.ExecuteNoneQuery(sql_table, conn, null, transaction, ref msg);
                SQLiteClass.ExecuteNoneQuery(sql_trigger, conn, null, transaction, ref msg);
                SQLiteClass.ExecuteNoneQuery(sql_index, conn, null, transaction, ref msg);
                transaction.Commit();
                return true;
            }
            catch
            {
                transaction.Rollback();
            }
            finally
            {
                conn.Close();
            }
            return false;
        }

        /// <summary>
        /// 将数据库的数据导出到另一数据库(只包含共通数据段)
        /// </summary>
        /// <param name="file">另一数据库的文件名路径</param>
        /// <returns>操作是否成功</returns>
        [Obsolete]
        public bool ImportFromDb(string file)
        {
            // Reads all three tables of another file into memory, then inserts them into smsConn
            // with their original ROWIDs, so group_id links keep pointing at the same rows. The
            // column count of each INSERT is picked by device version and by the source table's
            // column count. There is no transaction, so rows inserted before an exception stay,
            // and the method then returns false.
            string msg = string.Empty;
            string connString = "Data Source=" + file + ";Version=3";
            SQLiteConnection conn = SQLiteClass.GetSQLiteConnection(connString);
            try
            {
                DataTable groupTb = SQLiteClass.ExecuteSQL("select * from [group_member]", conn, ref msg);
                DataTable messageTb = SQLiteClass.ExecuteSQL("select * from [message]", conn, ref msg);
                DataTable msg_groupTb = SQLiteClass.ExecuteSQL("select * from [msg_group]", conn, ref msg);

                #region insert sql
                // The source is closed before the insert loops, so only smsConn is in use while
                // writing.
                conn.Close();
                if (groupTb != null && groupTb.Rows.Count > 0)
                {
                    // From version 300 the target group_member takes four values: a four-column
                    // source copies its country, other sources get the constant 'cn'. Below 300
                    // only three values are written.
                    if (iphone.VersionNumber >= 300)
                    {
                        if (groupTb.Columns.Count == 4)
                        {
                            foreach (DataRow dr in groupTb.Rows)
                            {
                                // INSERT without a column list, so the number of values must equal
                                // the target table's column count or the statement fails.
                                string sql = "Insert Into [group_member] Values(";
                                sql += string.Format("{0}", Common.DBConvertToInt32(dr["ROWID"]));
                                sql += string.Format(",{0}", Common.DBConvertToInt32(dr["group_id"]));
                                sql += string.Format(",'{0}'", EscapeSql(dr["address"] as string));
                                sql += string.Format(",'{0}'", EscapeSql(dr["country"] as string));
                                sql += ");";
                                SQLiteClass.ExecuteNoneQuery(sql, smsConn);
                            }
                        }
                        else
                        {
                            foreach (DataRow dr in groupTb.Rows)
                            {
                                string sql = "Insert Into [group_member] Values(";
                                sql += string.Format("{0}", Common.DBConvertToInt32(dr["ROWID"]));
                                sql += string.Format(",{0}", Common.DBConvertToInt32(dr["group_id"]));
                                sql += string.Format(",'{0}'", EscapeSql(dr["address"] as string));
                                sql += ",'cn'";
                                sql += ");";
                                SQLiteClass.ExecuteNoneQuery(sql, smsConn);
                            }
                        }
                    }
                    else
                    {
                        foreach (DataRow dr in groupTb.Rows)
                        {
                            string sql = "Insert Into [group_member] Values(";
                            sql += string.Format("{0}", Common.DBConvertToInt32(dr["ROWID"]));
                            sql += string.Format(",{0}", Common.DBConvertToInt32(dr["group_id"]));
                            sql += string.Format(",'{0}'", EscapeSql(dr["address"] as string));
                            sql += ");";
                            SQLiteClass.ExecuteNoneQuery(sql, smsConn);
                        }
                    }
                }
                // Same version rule for msg_group: from 300 a fifth value, the source hash when
                // the source has five columns and null otherwise; below 300 four values.
                if (msg_groupTb != null && msg_groupTb.Rows.Count > 0)
                {
                    if (iphone.VersionNumber >= 300)
                    {
                        if (msg_groupTb.Columns.Count == 5)
                        {
                            foreach (DataRow dr in msg_groupTb.Rows)
                            {
                                string sql = "Insert Into [msg_group] Values(";
                                sql += string.Format("{0}", Common.DBConvertToInt32(dr["ROWID"]));
                                sql += string.Format(",{0}", Common.DBConvertToInt32(dr["type"]));
                                sql += string.Format(",{0}", Common.DBConvertToInt32(dr["newest_message"]));
                                sql += string.Format(",{0}", Common.DBConvertToInt32(dr["unread_count"]));
                                sql += string.Format(",{0}", Common.DBConvertToInt32(dr["hash"]));
                                sql += ");";

                                SQLiteClass.ExecuteNoneQuery(sql, smsConn);
                            }
                        }
                        else
                        {
                            foreach (DataRow dr in msg_groupTb.Rows)
                            {
                                string sql = "Insert Into [msg_group] Values(";
                                sql += string.Format("{0}", Common.DBConvertToInt32(dr["ROWID"]));
                                sql += string.Format(",{0}", Common.DBConvertToInt32(dr["type"]));
                                sql += string.Format(",{0}", Common.DBConvertToInt32(dr["newest_message"]));
                                sql += string.Format(",{0}", Common.DBConvertToInt32(dr["unread_count"]));
                                sql += ",null";
                                sql += ");";
                                SQLiteClass.ExecuteNoneQuery(sql, smsConn);
                            }
                        }
                    }
                    else
                    {
                        foreach (DataRow dr in msg_groupTb.Rows)
                        {
                            string sql = "Insert Into [msg_group] Values(";
                            sql += string.Format("{0}", Common.DBConvertToInt32(dr["ROWID"]));
                            sql += string.Format(",{0}", Common.DBConvertToInt32(dr["type"]));
                            sql += string.Format(",{0}", Common.DBConvertToInt32(dr["newest_message"]));
                            sql += string.Format(",{0}", Common.DBConvertToInt32(dr["unread_count"]));
                            sql += ");";
                            SQLiteClass.ExecuteNoneQuery(sql, smsConn);
                        }
                    }
                }
                // Message rows are copied by position 0 to 11, quoting positions 1, 3 and 6 as
                // text. This follows the CreateDBV2 message layout, so a source with fewer than
                // twelve columns throws on the first row and the method returns false.
                if (messageTb != null && messageTb.Rows.Count > 0)
                {
                    foreach (DataRow dr in messageTb.Rows)
                    {
                        string sql = "Insert Into [message] Values(";
                        sql += string.Format("{0}", Common.DBConvertToInt32(dr[0]));
                        sql += string.Format(",'{0}'", EscapeSql(dr[1] as string));
                        sql += string.Format(",{0}", Common.DBConvertToInt32(dr[2]));
                        sql += string.Format(",'{0}'", EscapeSql(dr[3] as string));
                        sql += string.Format(",{0}", Common.DBConvertToInt32(dr[4]));
                        sql += string.Format(",{0}", Common.DBConvertToInt32(dr[5]));
                        sql += string.Format(",'{0}'", EscapeSql(dr[6] as string));
                        sql += string.Format(",{0}", Common.DBConvertToInt32(dr[7]));
                        sql += string.Format(",{0}", Common.DBConvertToInt32(dr[8]));
                        sql += string.Format(",{0}", Common.DBConvertToInt32(dr[9]));
                        sql += string.Format(",{0}", Common.DBConvertToInt32(dr[10]));
                        sql += string.Format(",{0}", Common.DBConvertToInt32(dr[11]));
                        sql += ");";

                        SQLiteClass.ExecuteNoneQuery(sql, smsConn);
                    }
                }
                #endregion

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 导出到数据表
        /// </summary>
        /// <param name="callback"></param>
        /// <returns></returns>
        public DataTable ExportToTable(ProgressCallback callback)
        {
            // Builds a four-column table (phone, date, text, flags) from every message row. The
            // stored integer date becomes a DateTime through GetPcTime with the fixed base time,
            // and ImportFromTable reads the same shape back.
            DataTable smsTable = new DataTable("SMS");
            smsTable.Columns.Add("phone", typeof(string));
            smsTable.Columns.Add("date", typeof(DateTime));
            smsTable.Columns.Add("text", typeof(string));
            smsTable.Columns.Add("flags", typeof(int));

            string msg = "";
            string sql = "select * from [message]";
            // A failed or empty query returns the table with its columns and no rows.
            DataTable dt = SQLiteClass.ExecuteSQL(sql, smsConn, ref msg);
            if (dt != null && dt.Rows.Count > 0)
            {
                int total_count = dt.Rows.Count;
                int completed_count = 0;
                bool cancel = false;
                foreach (DataRow dr in dt.Rows)
                {
                    // A null date converts to 0 and a null flags to 0 before conversion, so such
                    // rows are still exported.
                    smsTable.Rows.Add(dr["address"],
                                        Common.GetPcTime(Common.DBConvertToInt64(dr["date"], 0), DateTime.Parse("1970-01-01 08:00")),
                                        dr["text"],
                                        Common.DBConvertToInt32(dr["flags"], 0)
                                        );

                    if (callback != null)
                    {
                        // With 3 rows the callback sees 1, 2 and 3 of 3. Cancelling returns the
                        // rows collected so far.
                        callback(total_count, ++completed_count, ref cancel);
                        if (cancel)
                            break;
                    }
                }
            }
            return smsTable;
        }
        /// <summary>
        /// 从数据表中导入
        /// </summary>
        /// <param name="smsTable"></param>
        /// <param name="callback"></param>
        public void ImportFromTable(DataTable smsTable, ProgressCallback callback)
        {
            // Expects the ExportToTable shape (phone, date, text, flags). A null or empty table
            // does nothing. All inserts share one transaction, and each row's exceptions are
            // swallowed, so a bad row is skipped but still counted in the progress report.
            if (smsTable != null && smsTable.Rows.Count > 0)
            {
                int total_count = smsTable.Rows.Count;
                int completed_count = 0;
                bool cancel = false;
                SQLiteTransaction transaction = smsConn.BeginTransaction();
                try
                {
                    string sql = "";
                    string msg = "";
                    string address = "";
                    // From 113 the insert also fills group_id with a subquery on group_member for
                    // the same address. An address with no group gets a NULL group_id, and
                    // RecountSms assigns the real one after the commit.
                    if (iphone.VersionNumber >= 113)
                    {
                        sql = "Insert Into [message]([address],[date],[text],[flags],[replace],[svc_center],[group_id],[association_id],[height],[UIFlags],[version]) Values('{0}',{1},'{2}',{3},0,null,(select group_id from [group_member] where address = '{0}'),0,0,0,0);";
                    }
                    else
                    {
                        // Placeholders: {0} address, {1} phone-format date, {2} text, {3} flags;
                        // replace is 0 and svc_center null in both forms.
                        sql = "Insert Into [message]([address],[date],[text],[flags],[replace],[svc_center]) Values('{0}',{1},'{2}',{3},0,null);";
                    }
                    foreach (DataRow dr in smsTable.Rows)
                    {
                        try
                        {
                            // A DBNull phone becomes an empty address; Sync later deletes rows
                            // whose trimmed address is empty.
                            address = dr["phone"] is DBNull ? "" : dr["phone"].ToString();
                            // The date goes through GetPhoneTime with the same base time that
                            // ExportToTable passes to GetPcTime.
                            SQLiteClass.ExecuteNoneQuery(string.Format(sql,
                                EscapeSql(address),
                                Common.GetPhoneTime(Convert.ToDateTime(dr["date"]), DateTime.Parse("1970-01-01 08:00")),
                                EscapeSql(dr["text"] is DBNull ? "" : dr["text"].ToString()),
                                Common.DBConvertToInt32(dr["flags"], 0)
                                ), smsConn, null, transaction, ref msg);
                        }
                        catch { }
                        if (callback != null)
                        {
                            // Cancelling stops the loop, yet the commit after it still keeps the
                            // rows inserted so far.
                            callback(total_count, ++completed_count, ref cancel);
                            if (cancel)
                                break;
                        }
                    }
                    // Committed before RecountSms, which reads the new rows and rebuilds every
                    // group, replacing the counts the insert triggers kept.
                    transaction.Commit();
                    if (iphone.VersionNumber >= 113)
                    {
                        RecountSms();
                    }
                }
                catch
                {
                    transaction.Rollback();
                }
            }
        }
        /// <summary>
        /// 获取组的编号(如无则插入一条置0)
        /// </summary>
        /// <param name="address">短信地址</param>
        /// <returns>组的编号</returns>
        private int GetGroupId(string address)
        {
            // Returns the address's group_id, creating a group_member row when none exists. The
            // new group_id is max(rowid)+1 of group_member, read back in the same batch: with rows
            // up to rowid 7 the new address gets 8. On an empty table max(rowid) is NULL, the
            // stored group_id is NULL, and the conversion falls back to -1.
            int groupId = -1;
            string msg = "";
            string sql = "select group_id from [group_member] where address = '{0}'";
            DataTable dt = SQLiteClass.ExecuteSQL(string.Format(sql, SQLiteClass.ReplaceSQL(address)), smsConn, ref msg);
            if (dt != null && dt.Rows.Count > 0)
            {
                groupId = Common.DBConvertToInt32(dt.Rows[0][0], -1);
            }
            else
            {
                sql = "insert into [group_member](group_id,address) values((select max(rowid)+1 from [group_member]),'{0}');select group_id from [group_member] where address = '{0}';";
                dt = SQLiteClass.ExecuteSQL(string.Format(sql, SQLiteClass.ReplaceSQL(address)), smsConn, ref msg);
                if (dt != null && dt.Rows.Count > 0)
                {
                    groupId = Common.DBConvertToInt32(dt.Rows[0][0], -1);
                }
            }
            return groupId;
        }

        /// <summary>
        /// 删除一条短信 
        /// </summary>
        /// <param name="rowid">短信在数据库中的Rowid号</param>
        public bool DeleteMessage(int rowid)
        {
            // Wraps the single ROWID and goes through the batch overload.
            int[] rowids = new int[] { rowid };
            return DeleteMessage(rowids);
        }
        /// <summary>
        /// 批量删除短信
        /// </summary>
        /// <param name="rowids">短信Rowid集合</param>
        public bool DeleteMessage(int[] rowids)
        {
            // Builds one IN list: ROWIDs 21, 35 and 37 give "(21,35,37)". A null or empty array
            // returns false without touching the database. Success means SQLiteClass left msg
            // empty. On the grouped schema the delete triggers adjust the affected groups.
            if (rowids != null && rowids.Length > 0)
            {
                String ids = String.Empty;
                foreach (int rowid in rowids)
                {
                    ids += rowid.ToString() + ",";//21,35,37,
                }
                ids = "(" + ids.TrimEnd(',') + ")";
                string msg = "";
                string sql = "Delete From [message] where ROWID in " + ids;
                SQLiteClass.ExecuteNoneQuery(sql, smsConn, null, null, ref msg);
                if (!String.IsNullOrEmpty(msg))
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// 删除与指定电话回话短信(不包含指定电话发送的群发短信)
        /// </summary>
        /// <param name="tel">电话</param>
        public bool DeleteMessage(string tel)
        {
            List<string> tels = new List<string> { tel };
            return DeleteMessage(tels);
        }

        /// <summary>
        /// 批量删除与一组指定电话回话短信(不包含指定电话发送的群发短信)
        /// </summary>
        /// <param name="tels">电话集合</param>
        public bool DeleteMessage(List<string> tels)
        {
            // Each number becomes a suffix match, address like '%tel', and the clauses are joined
            // by OR after trimming the last " or ". EscapeSql only doubles quotes, so % or _ in a
            // number still act as LIKE wildcards. A null or empty list returns false.
            if (tels != null && tels.Count > 0)
            {
                string condition = String.Empty;
                foreach (string tel in tels)
                {
                    condition += "address like '%" + EscapeSql(tel) + "' or ";
                }
                if (condition.EndsWith(" or "))
                    condition = condition.Substring(0, condition.Length - 4);
                string msg = "";
                string sql = "Delete From [message] where " + condition;
                SQLiteClass.ExecuteNoneQuery(sql, smsConn, null, null, ref msg);
                if (!String.IsNullOrEmpty(msg))
                {
                    return false;
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// 获取所有短信息
        /// </summary>
        /// <returns>SmsData对象集合</returns>
        public DataTable GetMessages()
        {
            // Every message, newest ROWID first, with a contact name looked up per row in
            // GetMessagesBySQL.
            return GetMessagesBySQL("select ROWID,address,date,text,flags from [message] order by ROWID desc ");
        }

        /// <summary>
        /// 不读取短信内容，用于读取号码，快速显示
        /// </summary>
        /// <returns></returns>
        public DataTable GetMsgAddress()
        {
            // Returns ExecuteSQL's table of ROWID and address only, with no per-row contact
            // lookup, which keeps it quicker than the GetMessagesBySQL path.
            return GetAddressBySQL("select ROWID,address from [message] order by ROWID desc ");
        }

        /// <summary>
        /// 根据短信所属手机号读取,目前用于缓存短信
        /// </summary>
        /// <returns></returns>
        public DataTable GetMessages(string tel)
        {
            // Suffix match on the number, so a number without its country prefix still matches
            // addresses stored with one.
            return GetMessagesBySQL("select * from [message] where address like '%" + EscapeSql(tel) + "' order by ROWID desc");
        }

        /// <summary>
        /// 根据短信所属手机号读取,只获取号码，不获取短信内容
        /// </summary>
        /// <returns></returns>
        public DataTable GetMsgAddress(string tel)
        {
            // Unlike the other number filters, this one matches the number anywhere in the address
            // ('%tel%'), not only at its end.
            return GetAddressBySQL("select  ROWID,address from [message] where address like '%" + EscapeSql(tel) + "%' order by ROWID desc");
        }
        /// <summary>
        /// 按短信中间查询短信(主要用于"广告"海量的搜索)
        /// </summary>
        /// <param name="tel"></param>
        /// <param name="text"></param>
        /// <returns></returns>
        public DataTable GetMessages(string tel, string text)
        {
            // Both conditions must hold: the address ends with tel and the text contains text.
            return GetMessagesBySQL("select * from [message] where address like '%" + EscapeSql(tel) + "' and text like '%" + EscapeSql(text) + "%' order by ROWID desc");
        }

        /// <summary>
        /// 按短信中间查询短信，不读取短信内容
        /// </summary>
        /// <param name="tel"></param>
        /// <param name="text"></param>
        /// <returns></returns>
        public DataTable GetMsgAddress(string tel, string text)
        {
            return GetAddressBySQL("select ROWID,address from [message] where address like '%" + EscapeSql(tel) + "' and text like '%" + EscapeSql(text) + "%' order by ROWID desc");
        }

        /// <summary>
        /// 根据所选择的发件人队列，读取短信内容，进行处理
        /// </summary>
        /// <param name="lstAddress"></param>
        /// <returns></returns>
        public DataTable GetMsgListAddress(List<string> lstAddress)
        {
            // An empty list leaves " where 0", which selects no message.
            string sql = " where 0 OR ";
            // Each address appends a suffix clause followed by " OR "; the trimming step then
            // removes the last three characters, "OR ". Example: ["123"] gives " where 0 OR
            // address like '%123' ". A null list throws in the foreach.
            foreach (string address in lstAddress)
                sql += string.Format(" address like '%{0}' OR ", EscapeSql(address));
            if (sql.Length > 3)
                sql = sql.Substring(0, sql.Length - 3);
            return GetMessagesBySQL(string.Format("select * from [message] {0} order by ROWID desc", sql));
        }
        /// <summary>
        /// 根据所选择的发件人队列，读取短信内容，进行处理
        /// </summary>
        /// <param name="lstAddress"></param>
        /// <returns></returns>
        public DataTable GetMsgListAddress(List<string> lstAddress, string text)
        {
            // An empty list leaves " where 0", which selects no message.
            string sql = " where 0 OR ";
            // AND binds tighter than OR in SQL, so each address forms its own (address and text)
            // pair, and every pair uses the same text.
            foreach (string address in lstAddress)
                sql += string.Format(" address like '%{0}' and text like '%{1}%' OR ", EscapeSql(address), EscapeSql(text));
            if (sql.Length > 3)
                sql = sql.Substring(0, sql.Length - 3);
            return GetMessagesBySQL(string.Format("select * from [message] {0} order by ROWID desc", sql));
        }

        /// <summary>
        /// 模糊短信描述，用于查找，不加载SMS的完整内容，仅查找号码
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public DataTable GetLikeText(string text)
        {
            // Text-contains search that returns only ROWID and address.
            return GetAddressBySQL("select ROWID,address from [message] where text like '%" + EscapeSql(text) + "%' order by ROWID desc");
        }

        /// <summary>
        /// 修改短信内容
        /// </summary>
        /// <param name="RowID"></param>
        /// <param name="Msg"></param>
        /// <returns></returns>
        public bool UpdateMessages(int RowID, string Msg)
        {
            string msg = "";
            string sql;
            // From 113 the update also sets height to 0. A ROWID that matches no row updates
            // nothing and still returns true unless msg is set.
            if (iphone.VersionNumber >= 113)
            {
                sql = "update [message] set text='" + SQLiteClass.ReplaceSQL(Msg) + "' , height = 0 where ROWID=" + RowID;
            }
            else
            {
                sql = "update [message] set text='" + SQLiteClass.ReplaceSQL(Msg) + "' where ROWID=" + RowID;

            }
            SQLiteClass.ExecuteNoneQuery(sql, smsConn, null, null, ref msg);
            if (!String.IsNullOrEmpty(msg))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 获取指定类型的短信集合
        /// </summary>
        /// <param name="flags">短信类型(>=0时按类型过滤)</param>
        /// <returns>SmsData对象集合</returns>
        public DataTable GetSMS(int flags)
        {
            // A negative flags value returns every message. This list is ordered by date
            // ascending, unlike the other lists, which put the highest ROWID first.
            string sql = "select ROWID,address,date,text,flags from [message]";
            if (flags >= 0)
            {
                sql += " where flags = " + flags;
            }
            sql += " order by date";
            return GetMessagesBySQL(sql);
        }

        /// <summary>
        /// 按名称进行模糊查找
        /// </summary>
        /// <param name="strName"></param>
        /// <param name="AddressDB"></param>
        /// <returns></returns>
        public DataTable GetMsgByName(string strName, AddressBookDB AddressDB)
        {
            // Finds contacts by name through AddressBookDB. When none match, that null or empty
            // contact result itself is returned, not a message table.
            DataTable dt = new DataTable();
            dt = AddressDB.GetPersonWithPhoneNum(-1, 1, strName, "", AddressDB.IsSortByFirst, false);

            if (dt == null || dt.Rows.Count == 0)
                return dt;

            string sql = "select ROWID,address from [message]";

            // Contacts without numbers leave " where 0", which selects no message.
            string strText = " where 0 or ";

            foreach (DataRow row in dt.Rows)
            {
                string strMobile = string.Empty;
                string strHome = string.Empty;
                string strWork = string.Empty;
                string strMain = string.Empty;
                // Any non-DBNull value is taken; a DBNull fails both tests because its ToString is
                // empty, so the field stays empty.
                if (!(row["Mobile"] is DBNull) || row["Mobile"].ToString().Trim().Length > 0)
                {
                    strMobile = row["Mobile"].ToString();
                }
                if (!(row["Home"] is DBNull) || row["Home"].ToString().Trim().Length > 0)
                {
                    strHome = row["Home"].ToString();
                }
                if (!(row["Work"] is DBNull) || row["Work"].ToString().Trim().Length > 0)
                {
                    strWork = row["Work"].ToString();
                }
                if (!(row["Main"] is DBNull) || row["Main"].ToString().Trim().Length > 0)
                {
                    strMain = row["Main"].ToString();
                }

                // Numbers are formatted before matching, so each suffix clause uses the formatted
                // form of the contact's number.
                strMobile = Common.PhoneNumberFormat(strMobile, true);
                strHome = Common.PhoneNumberFormat(strHome, true);
                strWork = Common.PhoneNumberFormat(strWork, true);
                strMain = Common.PhoneNumberFormat(strMain, true);

                // A contact with all four numbers empty adds no clause.
                if (strMobile.Length != 0 || strHome.Length != 0 || strWork.Length != 0 ||
                    strMain.Length != 0)
                {
                    if (strMobile.Length > 0)
                    {
                        strText += "address like '%" + EscapeSql(strMobile) + "' or ";
                    }
                    if (strHome.Length > 0)
                    {
                        strText += "address like '%" + EscapeSql(strHome) + "' or ";
                    }
                    if (strWork.Length > 0)
                    {
                        strText += "address like '%" + EscapeSql(strWork) + "' or ";
                    }
                    if (strMain.Length > 0)
                    {
                        strText += "address like '%" + EscapeSql(strMain) + "' or ";
                    }
                }
            }

            // Removes the trailing " or "; when no contact had a number, the query keeps " where 0
            // " and selects nothing.
            if (strText.EndsWith(" or "))
                strText = strText.Substring(0, strText.Length - 4);

            sql += strText + " order by ROWID desc";
            return GetAddressBySQL(sql);
        }
        /// <summary>
        /// 查找与指定电话回话的短信息
        /// </summary>
        /// <param name="tel">电话</param>
        /// <returns>SmsData对象集合</returns>
        public DataTable GetLikeSMS(string tel)
        {
            // Same suffix filter as GetMessages(string), returned through GetMessagesBySQL.
            string sql = "select * from [message] where address like '%" + EscapeSql(tel) + "' order by ROWID desc";
            return GetMessagesBySQL(sql);
        }

        /// <summary>
        /// 收件箱查询
        /// </summary>
        /// <returns>SmsData对象集合</returns>
        public DataTable GetIncomingBox()
        {
            // Every message whose flags is not 3.
            string sql = "select ROWID,address,date,text,flags from [message] where flags <> 3";
            return GetMessagesBySQL(sql);
        }
        /// <summary>
        /// 发件箱查询
        /// </summary>
        /// <returns>SmsData对象集合</returns>
        public DataTable GetOutcomingBox()
        {
            // flags 3 marks a sent message (2 a received one).
            string sql = "select ROWID,address,date,text,flags from [message] where flags = 3";
            return GetMessagesBySQL(sql);
        }
        /// <summary>
        /// 通过RawID取回Message信息
        /// </summary>
        /// <param name="rowid"></param>
        /// <returns></returns>
        public DataTable GetMessages(int rowid)
        {
            // Zero or one row, since ROWID is the primary key.
            string sql = "select ROWID,address,date,text,flags from [message] where ROWID = " + rowid;
            return GetMessagesBySQL(sql);
        }
        /// <summary>
        /// 获取短信集合
        /// </summary>
        /// <param name="sql">SQL查找语句</param>
        /// <returns>SmsData对象集合</returns>
        internal DataTable GetMessagesBySQL(string sql)
        {
            // Copies rows into a fixed six-column table. Date becomes text in "yyyy/MM/dd HH:mm"
            // form, and ContactPersonName comes from an AddressBookDB lookup for each row. The
            // query must return ROWID, address, date, text and flags; every caller selects those
            // columns or uses select *. Any exception stops reading and returns the rows gathered
            // so far.
            DataTable dt = new DataTable("sms");
            dt.Columns.Add("ROWID", typeof(int));
            dt.Columns.Add("ContactPersonName");
            dt.Columns.Add("address");
            dt.Columns.Add("Date");
            dt.Columns.Add("Text");
            dt.Columns.Add("flags", typeof(int));
            IDataReader reader = null;
            try
            {
                string msg = "";
                reader = SQLiteClass.ExecuteReader(sql, smsConn, ref msg);
                while (reader != null && reader.Read())
                {
                    // Converted before the row is built, so a row whose date cannot become an
                    // Int64 ends the read before it is added.
                    DateTime dateTime = Common.GetPcTime(Convert.ToInt64(reader["date"]), DateTime.Parse("1970-01-01 08:00"));
                    DataRow row = dt.NewRow();
                    row["ROWID"] = Common.DBConvertToInt32(reader["ROWID"]);
                    row["ContactPersonName"] = GetCallMan(reader["address"].ToString());
                    row["address"] = reader["address"].ToString();
                    row["Date"] = dateTime.ToString("yyyy/MM/dd HH:mm");
                    row["Text"] = reader["text"];
                    row["flags"] = reader["flags"];
                    dt.Rows.Add(row);
                }
            }
            catch
            { }
            finally
            {
                // The reader is closed and disposed on every path, including after an exception.
                if (reader != null)
                {
                    if (!reader.IsClosed)
                        reader.Close();
                    reader.Dispose();
                }
            }
            return dt;
        }

        /// <summary>
        /// Returns ExecuteSQL's table as it comes, with whatever columns the query selects; any
        /// error text left in msg is dropped.
        /// </summary>
        internal DataTable GetAddressBySQL(string sql)
        {
            string msg = "";

            return SQLiteClass.ExecuteSQL(sql, smsConn, ref msg);
        }

        /// <summary>
        /// Doubles single quotes for use inside a quoted literal: "O'Neil" becomes "O''Neil". Null
        /// stays null, which string.Format and concatenation render as an empty string.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Registers the Read class with the SQLite provider; it runs on every successful load,
        /// after the connection is set.
        /// </summary>
        private void RegFunc()
        {
            SQLiteFunction.RegisterFunction(typeof(Read));
        }
        /// <summary>
        /// Exposes read(x) to SQL with one argument. Any nonzero value gives 1 and zero gives 0, so
        /// read(2) is 1 and read(0) is 0, and the triggers' NOT read(flags) picks out flags 0.
        /// </summary>
        [SQLiteFunctionAttribute(Name = "read", Arguments = 1)]
        class Read : SQLiteFunction
        {
            /// <summary>
            /// flags 0 marks an unread message (as CheckSmsCount and RecountSms count them).
            /// </summary>
            public override object Invoke(object[] args)
            {
                return Common.DBConvertToInt64(args[0]) != 0 ? 1 : 0;
            }
        }

        #region 短信数据组校验和自动修复
        /// <summary>
        /// 是否需要修复组
        /// </summary>
        public bool NeedRepairCount
        {
            // Set by Reload's CheckSmsCount and cleared by Sync after its repair.
            get
            {
                return m_NeedRepairCount;
            }
        }
        /// <summary>
        /// 是否需要重组
        /// </summary>
        public bool NeedRepairGroup
        {
            // Set by Reload's CheckSmsGroup and cleared together with NeedRepairCount in Sync.
            get
            {
                return m_NeedRepairGroup;
            }
        }

        private bool m_NeedRepairCount = false;
        private bool m_NeedRepairGroup = false;
        /// <summary>
        /// 检查未读数是否出错
        /// </summary>
        /// <returns></returns>
        private bool CheckSmsCount()
        {
            // Below 113 the database has no group tables, so there is nothing to check. From 113
            // the four checks run in order and the first that finds a problem returns true.
            if (iphone.VersionNumber < 113)
            {
                return false;
            }
            string msg = "";
            //检查未读数是否出错
            string sql = string.Empty;
            // Check 1: any group whose unread_count has gone below zero.
            sql = "SELECT ifnull( sum( CASE WHEN unread_count < 0 THEN 1 ELSE 0 END ) , 0 ) AS unread_count FROM [msg_group] ;";
            DataTable dt = SQLiteClass.ExecuteSQL(sql, smsConn, ref msg);
            if (dt != null  && dt.Rows.Count > 0 && Common.DBConvertToInt32(dt.Rows[0][0], 0) > 0)
            {
                return true;
            }
            // Check 2: group_member rows that point at a group missing from msg_group.
            sql = "select count(group_id) as no_group from [group_member] where group_id not in (select rowid from [msg_group]) ;";
            dt = SQLiteClass.ExecuteSQL(sql, smsConn, ref msg);
            if (dt != null && dt.Rows.Count > 0 && Common.DBConvertToInt32(dt.Rows[0][0], 0) > 0)
            {
                return true;
            }
            // Check 3: message group_ids missing from msg_group. A NULL group_id is not counted,
            // since both count(group_id) and NOT IN skip NULL.
            sql = " SELECT count(group_id) as grp_count " +
                " FROM (SELECT DISTINCT [message].group_id AS group_id FROM [message] ) t1 " +
                " WHERE t1.group_id NOT IN ( SELECT ROWID AS group_id FROM [msg_group] ) ;";
            dt = SQLiteClass.ExecuteSQL(sql, smsConn, ref msg);
            if (dt != null && dt.Rows.Count > 0 && Common.DBConvertToInt32(dt.Rows[0][0], 0) > 0)
            {
                return true;
            }

            // Check 4: the total of all unread_count values minus the number of flags-0 messages.
            // Example: counts summing to 5 against 4 unread messages leave 1, which is nonzero, so
            // the result is true.
            sql = " SELECT t1.unread_count - t2.unread_count AS unread_count " +
                " FROM ( SELECT IFNULL( sum( unread_count ) , 0 ) AS unread_count FROM [msg_group] ) t1 , " +
                "      ( SELECT IFNULL( sum( CASE WHEN [message].flags = 0 THEN 1 ELSE 0 END ) , 0 ) AS unread_count FROM [message] ) t2 ;";
            dt = SQLiteClass.ExecuteSQL(sql, smsConn, ref msg);
            if (dt != null && dt.Rows.Count > 0 && Common.DBConvertToInt32(dt.Rows[0][0], 0) != 0)
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// 检查手机号分组情况
        /// </summary>
        /// <returns></returns>
        private bool CheckSmsGroup()
        {
            // Returns true when a group needs rebuilding, and from version 300 also loads
            // m_dicHash for RecountSms.
            if (iphone.VersionNumber < 113)
            {
                return false;
            }
            string msg = string.Empty;
            string sql = string.Empty;
            bool need = false;
            DataTable dt = null;
            // ifnull(type,1) counts every group whose type is nonzero or NULL, so any group not
            // typed 0 sets need.
            sql = "select count(type) from [msg_group] where ifnull(type,1)";
            dt = SQLiteClass.ExecuteSQL(sql, smsConn, ref msg);
            if (dt != null && dt.Rows.Count == 1 && Convert.ToInt64(dt.Rows[0][0]) > 0)
            {
                need = true;
            }

            if (iphone.VersionNumber >= 300)
            {
                // The left join keeps groups without members; their address comes back as DBNull
                // and is turned into an empty string before formatting.
                sql = "Select [msg_group].hash, [group_member].address From [msg_group] Left Join [group_member] On [msg_group].ROWID = [group_member].group_id";
                DataTable dtTemp = SQLiteClass.ExecuteSQL(sql, smsConn, ref msg);
                if (dtTemp != null)
                {
                    foreach (DataRow drTemp in dtTemp.Rows)
                    {
                        long hash = Common.DBConvertTo(drTemp["hash"], 0L);
                        string num = Common.DBConvertTo(drTemp["address"], string.Empty);
                        num = Common.PhoneNumberFormat(num);
                        // The first row with a nonzero hash stores it for its number. A later row
                        // for a stored number with hash 0 sets need, while a hash-0 row met before
                        // any stored hash does not. Because m_dicHash keeps entries from earlier
                        // loads, a number stored then and now showing hash 0 also sets need.
                        if (hash > 0 && !m_dicHash.ContainsKey(num))
                        {
                            m_dicHash.Add(num, hash);
                        }
                        else if (hash == 0 && m_dicHash.ContainsKey(num))
                        {
                            need = true;
                        }
                    }
                }
            }

            return need;
        }
        /// <summary>
        /// 重新修复数据
        /// </summary>
        public void RecountSms()
        {
            // Rebuilds group_member and msg_group from the message table, then points every
            // message at its group. Does nothing below 113.
            if (iphone.VersionNumber >= 113)
            {
                string msg = "";
                // One batch reads the messages in ascending ROWID order and also deletes both
                // group tables, outside the later transaction. When there are no messages, the
                // tables are left empty.
                DataTable dt = SQLiteClass.ExecuteSQL("Select rowid,address,flags from [message] order by rowid asc;" +
                    "delete from [msg_group];" +
                    "delete from [group_member];", smsConn, ref msg);
                Dictionary<string, SMSInfoClass> addrGroup = new Dictionary<string, SMSInfoClass>();
                if (dt != null && dt.Rows.Count > 0)
                {
                    int rowid;
                    int flags;
                    int groupId = 1;
                    string address;
                    // Grouping key is the address formatted by PhoneNumberFormat, so spellings
                    // that format alike share a group. Group ids are 1, 2, 3 in order of each
                    // key's first message. Since ROWIDs ascend, MaxROWID ends on the group's last
                    // row. Example: rows 4 (unread), 6 (read) and 9 (unread) under one key give
                    // MaxROWID 9 and UnreadCount 2. Rows with an empty address, or rowid or flags
                    // that do not convert, get no group.
                    foreach (DataRow dr in dt.Rows)
                    {
                        rowid = Common.DBConvertToInt32(dr["rowid"], -1);
                        flags = Common.DBConvertToInt32(dr["flags"], -1);
                        address = Common.DBConvertToString(dr["address"], string.Empty);
                        if (!string.IsNullOrEmpty(address) && rowid != -1 && flags != -1)
                        {
                            string addrNum = Common.PhoneNumberFormat(address);
                            if (!addrGroup.ContainsKey(addrNum))
                            {
                                //新组号(当前组号)、最新短信、未读数
                                SMSInfoClass sic = new SMSInfoClass();
                                sic.GroupID = groupId;
                                sic.MaxROWID = rowid;
                                sic.UnreadCount = flags == 0 ? 1 : 0;
                                if (m_dicHash.ContainsKey(addrNum))
                                {
                                    sic.Hash = m_dicHash[addrNum];
                                }
                                sic.AddressList = new List<string>();
                                sic.AddressList.Add(address);
                                addrGroup.Add(addrNum, sic);
                                groupId++;
                            }
                            else
                            {
                                if (!addrGroup[addrNum].AddressList.Contains(address))
                                {
                                    addrGroup[addrNum].AddressList.Add(address);
                                }
                                addrGroup[addrNum].MaxROWID = rowid;
                                addrGroup[addrNum].UnreadCount += flags == 0 ? 1 : 0;
                            }
                        }
                    }
                    // All inserts and updates share one transaction, and an exception rolls them
                    // back. The group tables were already emptied, so they then stay empty.
                    SQLiteTransaction transaction = smsConn.BeginTransaction();
                    try
                    {
                        foreach (string key in addrGroup.Keys)
                        {
                            // group_member stores the formatted key, not the original spellings.
                            SQLiteClass.ExecuteNoneQuery(string.Format("insert into [group_member](group_id,address) values({0},'{1}');",
                                addrGroup[key].GroupID,
                                EscapeSql(key)
                                ), smsConn, null, transaction, ref msg);
                            // From version 300 msg_group also gets the hash; a key missing from
                            // m_dicHash writes 0, the field's default.
                            if (iphone.VersionNumber >= 300)
                            {
                                SQLiteClass.ExecuteNoneQuery(string.Format("insert into [msg_group](rowid,type,newest_message,unread_count,hash) values({0},0,{1},{2},{3});",
                                    addrGroup[key].GroupID,
                                    addrGroup[key].MaxROWID,
                                    addrGroup[key].UnreadCount,
                                    addrGroup[key].Hash
                                    ), smsConn, null, transaction, ref msg);
                            }
                            else
                            {
                                SQLiteClass.ExecuteNoneQuery(string.Format("insert into [msg_group](rowid,type,newest_message,unread_count) values({0},0,{1},{2});",
                                    addrGroup[key].GroupID,
                                    addrGroup[key].MaxROWID,
                                    addrGroup[key].UnreadCount
                                    ), smsConn, null, transaction, ref msg);
                            }
                            // Every original spelling is updated, so all its messages join the
                            // group. Only group_id changes and flags stays the same, so the read
                            // and unread update triggers, which compare old and new read(flags),
                            // do not fire, and the counts written above stand.
                            foreach (string addr in addrGroup[key].AddressList)
                            {
                                SQLiteClass.ExecuteNoneQuery(string.Format("update [message] set group_id = {0} where address = '{1}';",
                                    addrGroup[key].GroupID,
                                    EscapeSql(addr)
                                    ), smsConn, null, transaction, ref msg);
                            }
                        }

                        transaction.Commit();
                    }
                    catch
                    {
                        transaction.Rollback();
                    }
                }
            }
        }

        /// <summary>
        /// 根据电话号码获取联系人姓名
        /// </summary>
        /// <param name="phoneNumber">电话号码</param>
        /// <returns>联系人姓名</returns>
        public string GetCallMan(string phoneNumber)
        {
            // Delegates to the shared AddressBookDB instance for the same phone; GetMessagesBySQL
            // calls this once per row.
            return AddressBookDB.GetInstance(iphone).GetPersonName(phoneNumber);
        }

        /// <summary>
        /// 重建[msg_group]中的未读数
        /// </summary>
        /// <returns></returns>
        [Obsolete]
        private bool UpdateUnreadCount()
        {
            // Deletes groups no message refers to, then recomputes each group's unread count and
            // writes the updates 200 statements per execute: 450 groups go out as 200, 200 and 50.
            // When any message has a NULL group_id, NOT IN against that list is never true, so
            // neither delete removes a row. A NULL group from GROUP BY converts to -1 and is
            // skipped.
            bool ret = false;
            if (iphone.VersionNumber >= 113)
            {
                string msg = "";
                string sql = "";
                //清理多余组数据
                sql = "DELETE FROM [msg_group] WHERE [msg_group].ROWID NOT IN (SELECT DISTINCT [message].group_id FROM [message]);" +
                "DELETE FROM [group_member] WHERE [group_member].group_id NOT IN (SELECT DISTINCT [message].group_id FROM [message]);";
                SQLiteClass.ExecuteNoneQuery(sql, smsConn, null, null, ref msg);
                //批量更新未读数
                sql = "SELECT sum( CASE WHEN [message].flags = 0 THEN 1 ELSE 0 END ) AS unread_count " +
                ",[message].group_id AS group_id FROM [message] GROUP BY [message].group_id ;";
                DataTable dt = SQLiteClass.ExecuteSQL(sql, smsConn, ref msg);
                int c = 0;
                if (dt != null && dt.Rows.Count > 0)
                {
                    sql = string.Empty;
                    int groupId = -1;
                    int unReadCount = 0;
                    foreach (DataRow dr in dt.Rows)
                    {
                        unReadCount = Common.DBConvertToInt32(dr["unread_count"], 0);
                        groupId = Common.DBConvertToInt32(dr["group_id"], -1);
                        if (groupId != -1)
                        {
                            sql += string.Format("update [msg_group] set unread_count ={0} where rowid ={1};",
                                unReadCount,
                                groupId
                                );
                            c++;
                        }
                        if (c == 200)
                        {
                            SQLiteClass.ExecuteNoneQuery(sql, smsConn, null, null, ref msg);
                            c = 0;
                            sql = string.Empty;
                        }
                    }
                    if (c > 0)
                    {
                        SQLiteClass.ExecuteNoneQuery(sql, smsConn, null, null, ref msg);
                    }
                }
                ret = true;
            }
            return ret;
        }
        #endregion



        /// <summary>
        /// 对数据库的数据按照现有数据写入手机
        /// </summary>
        /// <returns></returns>
        public bool Sync()
        {
            // Returns false at once when the phone is missing or disconnected. The repair flags
            // are cleared after RecountSms, which handles its own errors.
            if (iphone != null && iphone.IsConnected)
            {
                try
                {
                    if (m_NeedRepairCount || m_NeedRepairGroup)
                    {
                        RecountSms();
                        m_NeedRepairGroup = false;
                        m_NeedRepairCount = false;
                    }
                    string msg = string.Empty;
                    //删除无效的那些数据
                    string sql = "Delete From [message] where trim(address)='' OR address is null";
                    // Removes messages with a blank or null address before upload;
                    // ImportFromTable's DBNull phones end up here.
                    SQLiteClass.ExecuteNoneQuery(sql, smsConn, null, null, ref msg);
                    if (smsConn != null)
                    {
                        // The connection is closed so the file is fully written before it is
                        // copied to the phone.
                        smsConn.Close();
                    }
                    // The result is the upload's; progress goes out through the DataTransfer
                    // events.
                    if (iphone.CopyToPhone(mstrSmsTempDB, iphone.CommonPath.SMS_DB, OnDataTransfer, OnDataTransferCompleted))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                catch
                {
                    return false;
                }
                finally
                {
                    // Reopened whether the upload succeeded or threw, so later queries can keep
                    // using the same connection.
                    if (smsConn != null && smsConn.State == ConnectionState.Closed)
                        smsConn.Open();
                }
            }
            return false;
        }
        #region 兼容性代码
        /// <summary>
        /// 重建短信相关触发器
        /// </summary>
        /// <param name="deleteable">是否去掉触发器的已读判断条件</param>
        /// <returns>操作是否成功</returns>
        [Obsolete]
        private bool FixSmsDb(bool deleteable)
        {
            // Drops and recreates the six grouped-schema triggers. With deleteable true, the four
            // unread triggers lose their read() conditions, so every insert adds 1 and every
            // delete or update subtracts or adds 1 whatever the flags: inserting a read message
            // still raises unread_count. Below 113 nothing runs and the result is true; an
            // exception gives false.
            bool ret = true;
            try
            {
                if (iphone.VersionNumber >= 113)
                {
                    string msg = string.Empty;
                    string sql = "DROP TRIGGER IF EXISTS insert_unread_message;" +
                        "CREATE TRIGGER insert_unread_message AFTER INSERT ON message " +
                        (deleteable ? string.Empty : "WHEN NOT read(new.flags)") +
                        " BEGIN UPDATE msg_group SET unread_count = (SELECT unread_count FROM msg_group WHERE ROWID = new.group_id) + 1 WHERE ROWID = new.group_id; END;" +
                        "DROP TRIGGER IF EXISTS mark_message_unread;" +
                        "CREATE TRIGGER mark_message_unread AFTER UPDATE ON message " +
                        (deleteable ? string.Empty : "WHEN read(old.flags) AND NOT read(new.flags)") +
                        " BEGIN UPDATE msg_group SET unread_count = (SELECT unread_count FROM msg_group WHERE ROWID = new.group_id) + 1 WHERE ROWID = new.group_id; END;" +
                        "DROP TRIGGER IF EXISTS mark_message_read;" +
                        "CREATE TRIGGER mark_message_read AFTER UPDATE ON message " +
                        (deleteable ? string.Empty : "WHEN NOT read(old.flags) AND read(new.flags)") +
                        " BEGIN UPDATE msg_group SET unread_count = (SELECT unread_count FROM msg_group WHERE ROWID = new.group_id) - 1 WHERE ROWID = new.group_id; END;" +
                        "DROP TRIGGER IF EXISTS delete_message;" +
                        "CREATE TRIGGER delete_message AFTER DELETE ON message " +
                        (deleteable ? string.Empty : "WHEN NOT read(old.flags)") +
                        " BEGIN UPDATE msg_group SET unread_count = (SELECT unread_count FROM msg_group WHERE ROWID = old.group_id) - 1 WHERE ROWID = old.group_id; END;" +
                        "DROP TRIGGER IF EXISTS insert_newest_message;" +
                        "CREATE TRIGGER insert_newest_message AFTER INSERT ON message " +
                        "WHEN new.ROWID >= IFNULL((SELECT MAX(ROWID) FROM message WHERE message.group_id = new.group_id), 0) " +
                        "BEGIN UPDATE msg_group SET newest_message = new.ROWID WHERE ROWID = new.group_id; END;" +
                        "DROP TRIGGER IF EXISTS delete_newest_message;" +
                        "CREATE TRIGGER delete_newest_message AFTER DELETE ON message " +
                        "WHEN old.ROWID = (SELECT newest_message FROM msg_group WHERE ROWID = old.group_id) " +
                        "BEGIN UPDATE msg_group SET newest_message = (SELECT ROWID FROM message WHERE group_id = old.group_id AND ROWID = (SELECT max(ROWID) FROM message WHERE group_id = old.group_id)) WHERE ROWID = old.group_id; END;";
                    // Opens the connection when Sync or a failed Open left it closed.
                    if (smsConn.State != ConnectionState.Open)
                    {
                        smsConn.Open();
                    }
                    SQLiteClass.ExecuteNoneQuery(sql, smsConn, null, null, ref msg);
                }
            }
            catch
            {
                ret = false;
            }
            return ret;
        }


        /// <summary>
        /// 批量恢复短信时禁用相应触发器
        /// </summary>
        /// <returns></returns>
        [Obsolete]
        private bool DisableSmsTriggers()
        {
            // Drops all six triggers. After this, inserts and deletes no longer change msg_group
            // until something rebuilds it, such as RecountSms. Below 113 nothing runs and the
            // result is true.
            bool ret = true;
            try
            {
                if (iphone.VersionNumber >= 113)
                {
                    string msg = string.Empty;
                    string sql = "DROP TRIGGER IF EXISTS [delete_message]; " +
                        "DROP TRIGGER IF EXISTS [insert_unread_message]; " +
                        "DROP TRIGGER IF EXISTS [mark_message_unread]; " +
                        "DROP TRIGGER IF EXISTS [mark_message_read]; " +
                        "DROP TRIGGER IF EXISTS [insert_newest_message]; " +
                        "DROP TRIGGER IF EXISTS [delete_newest_message];";
                    if (smsConn.State != ConnectionState.Open)
                    {
                        smsConn.Open();
                    }
                    SQLiteClass.ExecuteNoneQuery(sql, smsConn, null, null, ref msg);
                }
            }
            catch
            {
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Runs the same four checks as CheckSmsCount with the opposite meaning: true means the
        /// counts are consistent, and below 113 it returns true.
        /// </summary>
        [Obsolete]
        public bool CheckSmsCount_Obsolete()
        {
            if (iphone.VersionNumber < 113)
            {
                return true;
            }
            string msg = "";
            //检查未读数是否出错
            string sql = "";
            sql = "SELECT ifnull( sum( CASE WHEN unread_count < 0 THEN 1 ELSE 0 END ) , 0 ) AS unread_count FROM [msg_group] ;";
            DataTable dt = SQLiteClass.ExecuteSQL(sql, smsConn, ref msg);
            if (dt != null && dt.Rows.Count > 0 && Common.DBConvertToInt32(dt.Rows[0][0], 0) > 0)
            {
                return false;
            }
            sql = "select count(group_id) as no_group from [group_member] where group_id not in (select rowid from [msg_group]) ;";
            dt = SQLiteClass.ExecuteSQL(sql, smsConn, ref msg);
            if (dt != null && dt.Rows.Count > 0 && Common.DBConvertToInt32(dt.Rows[0][0], 0) > 0)
            {
                return false;
            }
            sql = "SELECT count(group_id) as grp_count " +
                "FROM (SELECT DISTINCT [message].group_id AS group_id FROM [message] ) t1 " +
                "WHERE t1.group_id NOT IN ( SELECT ROWID AS group_id FROM [msg_group] ) ;";
            dt = SQLiteClass.ExecuteSQL(sql, smsConn, ref msg);
            if (dt != null && dt.Rows.Count > 0 && Common.DBConvertToInt32(dt.Rows[0][0], 0) > 0)
            {
                return false;
            }

            sql = "SELECT t1.unread_count - t2.unread_count AS unread_count " +
                "FROM ( SELECT IFNULL( sum( unread_count ) , 0 ) AS unread_count FROM [msg_group] ) t1 , " +
                "( SELECT IFNULL( sum( CASE WHEN [message].flags = 0 THEN 1 ELSE 0 END ) , 0 ) AS unread_count FROM [message] ) t2 ;";
            dt = SQLiteClass.ExecuteSQL(sql, smsConn, ref msg);
            if (dt != null && dt.Rows.Count > 0 && Common.DBConvertToInt32(dt.Rows[0][0], 0) != 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Like RecountSms, but the grouping key is the raw address string, so each spelling gets
        /// its own group. No hash is written, and each group's messages are updated by that single
        /// address.
        /// </summary>
        [Obsolete]
        public void RecountSms_Obsolete()
        {
            if (iphone.VersionNumber >= 113)
            {
                string msg = "";
                DataTable dt = SQLiteClass.ExecuteSQL("Select rowid,address,flags from [message] order by rowid asc;" +
                    "delete from [msg_group];" +
                    "delete from [group_member];", smsConn, ref msg);
                // Per address, an int array of group id, latest ROWID and unread count.
                Dictionary<string, int[]> addrGroup = new Dictionary<string, int[]>();
                if (dt != null && dt.Rows.Count > 0)
                {
                    int rowid;
                    int flags;
                    int[] groupvalue;
                    int groupId = 1;
                    string address;
                    foreach (DataRow dr in dt.Rows)
                    {
                        rowid = Common.DBConvertToInt32(dr["rowid"], -1);
                        flags = Common.DBConvertToInt32(dr["flags"], -1);
                        address = Common.DBConvertToString(dr["address"], string.Empty);
                        if (!string.IsNullOrEmpty(address) && rowid != -1 && flags != -1)
                        {
                            if (!addrGroup.ContainsKey(address))
                            {
                                //组号、最大ROWID、未读数
                                groupvalue = new int[3] { groupId, rowid, flags == 0 ? 1 : 0 };
                                addrGroup.Add(address, groupvalue);
                                groupId++;
                            }
                            else
                            {
                                addrGroup[address][1] = rowid;
                                addrGroup[address][2] += flags == 0 ? 1 : 0;
                            }
                        }
                    }
                    SQLiteTransaction transaction = smsConn.BeginTransaction();
                    try
                    {
                        foreach (string key in addrGroup.Keys)
                        {
                            SQLiteClass.ExecuteNoneQuery(string.Format("insert into [group_member](group_id,address) values({0},'{1}');",
                                addrGroup[key][0],
                                EscapeSql(key)
                                ), smsConn, null, transaction, ref msg);
                            SQLiteClass.ExecuteNoneQuery(string.Format("insert into [msg_group](rowid,type,newest_message,unread_count) values({0},0,{1},{2});",
                                addrGroup[key][0],
                                addrGroup[key][1],
                                addrGroup[key][2]
                                ), smsConn, null, transaction, ref msg);
                            SQLiteClass.ExecuteNoneQuery(string.Format("update [message] set group_id = {0} where address = '{1}';",
                                addrGroup[key][0],
                                EscapeSql(key)
                                ), smsConn, null, transaction, ref msg);
                        }

                        transaction.Commit();
                    }
                    catch
                    {
                        transaction.Rollback();
                    }
                }
            }
        }
        #endregion  
        /// <summary>
        /// 恢复短信数据库
        /// </summary>
        /// <param name="file"></param>
        /// <param name="callback"></param>
        /// <returns></returns>
        public bool RestoreDb(String file, RestoreDbCallback callback)
        {
            // Loads every message of a backup file at once, oldest date first, closes that file,
            // then inserts each row into smsConn, with no transaction. After a full pass on 113
            // and above it regroups with RecountSms, and then uploads through Sync. It returns
            // true even when cancelled or when Sync fails; only an exception returns false.
            string msg = String.Empty;
            string connString = "Data Source=" + file + ";Version=3";
            SQLiteConnection conn = SQLiteClass.GetSQLiteConnection(connString);
            try
            {
                bool cancel = false;
                int total_count = 0;
                int completed_count = 0;
                //一次性加载完数据
                DataTable messageTb = SQLiteClass.ExecuteSQL("select * from [message] order by date ASC", conn, ref msg);
                //数据加载完毕
                conn.Close();

                #region insert sql
                if (messageTb != null && messageTb.Rows.Count > 0
                    && !cancel)
                {
                    total_count = messageTb.Rows.Count;
                    completed_count = 0;
                    string str_ins = string.Empty;
                    //新版本的插入语句
                    str_ins = "address,date,text,flags,replace,svc_center";
                    // Each CheckField call names a column the insert list needs, with a default
                    // value and type, so backups from older layouts can fill it.
                    SQLiteOperator.CheckField(0, messageTb, "replace", typeof(long));
                    if (iphone.VersionNumber >= 113)
                    {
                        str_ins += ",group_id,association_id,height,UIFlags,version";
                        SQLiteOperator.CheckField(0, messageTb, "association_id", typeof(long));
                        SQLiteOperator.CheckField(0, messageTb, "height", typeof(long));
                        SQLiteOperator.CheckField(0, messageTb, "UIFlags", typeof(long));
                        SQLiteOperator.CheckField(0, messageTb, "version", typeof(long));
                    }
                    if (iphone.VersionNumber >= 300)
                    {
                        str_ins += ",subject,country,headers,recipients,read";
                        SQLiteOperator.CheckField("cn", messageTb, "country", typeof(string));
                        SQLiteOperator.CheckField(1, messageTb, "read", typeof(long));
                    }

                    // Built once from the column list, target table, source columns and the fixed
                    // base time, then reused for every row.
                    InsertParameter insParams = new InsertParameter(str_ins, "[message]", messageTb.Columns, DateTime.Parse("1970-01-01 08:00"));
                    foreach (DataRow dr in messageTb.Rows)
                    {
                        // The count is raised before the callback, so the first report is 1 of
                        // total, as in ExportToTable.
                        completed_count++;
                        if (callback != null)
                        {
                            callback(total_count, completed_count, string.Empty, ref cancel);
                        }
                        // Checked before the insert, so cancelling on report n keeps rows 1 to
                        // n-1. Example: with 100 rows and a cancel on report 3, rows 1 and 2 are
                        // inserted, then RecountSms and Sync are both skipped.
                        if (cancel)
                        {
                            break;
                        }

                        // The address is normalized with PhoneNumberFormat and written back into
                        // the source row before the insert reads it.
                        dr["address"] = Common.PhoneNumberFormat(dr["address"].ToString(), true);

                        SQLiteOperator.InsertExecuteNonQuery(
                            insParams,
                            messageTb.Columns,
                            dr,
                            smsConn);
                    }
                    if (!cancel && iphone.VersionNumber >= 113)
                    {
                        RecountSms();
                    }
                }
                #endregion
                if (!cancel)
                {
                    Sync();
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 群发短信组
        /// </summary>
        private class SMSInfoClass
        {
            public List<string> AddressList;        //不同格式的电话号码
            public int GroupID;                     //当前组ID
            public int MaxROWID;                    //当前组内短信最大Rowid
            public int UnreadCount;                 //当前组内的短信未读数量
            /// <summary>
            /// Stays 0 when m_dicHash has no entry for the group's key.
            /// </summary>
            public Int64 Hash;                      //Hash值，用于区分不同的群发组
        }

        /// <summary>
        /// Closes the connection and ignores errors. It neither disposes smsConn nor clears the
        /// shared instance, so GetInstance keeps returning this object and ReloadIfNecessary will
        /// reopen the closed connection.
        /// </summary>
        public void Dispose()
        {
            if (smsConn != null)
            {
                try
                {
                    this.smsConn.Close();
                }
                catch
                { }
            }
        }
    }
}
