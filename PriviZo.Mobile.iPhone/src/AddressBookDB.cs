/*
 * Keeps local SQLite copies of the phone's address-book and image databases and moves them between
 * the phone and the PC. One shared instance, built by GetInstance around an iPhoneInterface, owns
 * two temp file paths fixed at construction. Reload closes any open connections and downloads both
 * files, creating and uploading a fresh address book for the device version when the phone has
 * none. It then opens the connections that the query helpers use. Sync closes the connections,
 * copies both files back and reopens them, so Reload must succeed before Sync or any helper that
 * uses the connections.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using AndoridSyncGuide;
using PriviZo.SDK.Utility;

namespace PriviZo.Mobile.iPhone
{
    /// <summary>
    /// The core of the address book: the local working copies of the phone's address book and
    /// image databases, their load and upload, and the helpers the other parts call.
    /// </summary>
    public sealed partial class AddressBookDB : IDisposable
    {
        private static AddressBookDB instance = null;
        private static readonly object locker = new object();

        /// <summary>
        /// 通过当前iPhone连接对象来获取<see cref="AddressBookDB"/>类的对象(只有第一次传入的 iphone 被使用)
        /// </summary>
        public static AddressBookDB GetInstance(iPhoneInterface iphone)
        {
            // The unlocked check skips the lock once the instance exists. The second check inside
            // the lock stops a thread that waited on the lock from building a second instance.
            if (instance == null)
            {
                lock (locker)
                {
                    if (instance == null)
                    {
                        instance = new AddressBookDB(iphone);
                    }
                }
            }
            return instance;
        }

        /// <summary>
        /// 导出联系人时触发此事件
        /// </summary>
        public event EventHandler<ImOrExportEventArgs> ExportContact;

        /// <summary>
        /// With no subscriber attached, raising the event does nothing.
        /// </summary>
        private void OnExportContact(ImOrExportEventArgs args)
        {
            if (this.ExportContact != null)
            {
                this.ExportContact(this, args);
            }
        }

        private iPhoneInterface iphone;

        /// <summary>
        /// 地址簿本地副本的连接
        /// </summary>
        private SQLiteConnection addressBookConn;

        /// <summary>
        /// 头像库本地副本的连接
        /// </summary>
        private SQLiteConnection imageConn;

        /// <summary>
        /// Image already has an object before Reload, on a null connection. Reload replaces it with
        /// one on the opened image copy.
        /// </summary>
        private AddressBookImageDB m_image = new AddressBookImageDB(null);

        private AddressBookImageDB Image
        {
            get { return m_image; }
        }

        /// <summary>
        /// Reload reuses these paths, so a later failed download can fall back to the file an
        /// earlier Reload left there.
        /// </summary>
        private string mstrAddressBookTempDB = Folder.TempFolder + Common.GetTempFileName();
        private string mstrImageTempDB = Folder.TempFolder + Common.GetTempFileName();

        private AddressBookDB(iPhoneInterface iphone)
        {
            Folder.CheckFolder();
            this.iphone = iphone;
        }

        private bool isSortByFirst = false;

        /// <summary>
        /// 姓名按名在前排序
        /// </summary>
        public bool IsSortByFirst
        {
            get { return isSortByFirst; }
            set { isSortByFirst = value; }
        }

        /// <summary>
        /// Returns the same flag as IsSortByFirst.
        /// </summary>
        public bool IsOrderbyFirstSort()
        {
            return isSortByFirst;
        }

        /// <summary>
        /// 从iPhone中下载地址簿和头像库到本地。手机上没有地址簿时按版本新建一个并上传。
        /// </summary>
        /// <returns>iPhone未连接或出错时返回false</returns>
        public bool Reload()
        {
            if (this.iphone == null || !iphone.IsConnected)
                return false;
            // Closes the previous connections before the downloads overwrite the temp files.
            this.Dispose();
            try
            {
                bool downloaded = iphone.DownFromPhone(iphone.CommonPath.AddressBook_DB, mstrAddressBookTempDB);
                // Only a phone without an address book gets a new one; after a failed download
                // of an existing one, the copy left by an earlier download is opened. Without
                // such a copy (a first load) false is returned, so Sync cannot upload an empty
                // file over the phone's.
                bool create = !downloaded && !iphone.Exists(iphone.CommonPath.AddressBook_DB);
                if (create)
                    SQLiteConnection.CreateFile(mstrAddressBookTempDB);
                else if (!downloaded && !System.IO.File.Exists(mstrAddressBookTempDB))
                    return false;
                // For the image copy, a failed download falls back to an existing local file. If
                // there is none and the phone does have the image database, Reload fails;
                // otherwise an empty file is created.
                if (!iphone.DownFromPhone(iphone.CommonPath.AddressBookImages_DB, mstrImageTempDB) && !System.IO.File.Exists(mstrImageTempDB))
                {
                    if (iphone.Exists(iphone.CommonPath.AddressBookImages_DB))
                        return false;
                    SQLiteConnection.CreateFile(mstrImageTempDB);
                }

                // Both connections are opened only after both files are in place.
                this.addressBookConn = SQLiteClass.GetSQLiteConnection("Data Source=" + mstrAddressBookTempDB + ";Version=3");
                this.imageConn = SQLiteClass.GetSQLiteConnection("Data Source=" + mstrImageTempDB + ";Version=3");
                this.m_image = new AddressBookImageDB(this.imageConn);
                if (create)
                {
                    if (!CreateDB(this.addressBookConn))
                        return false;
                    // Because && short-circuits, the folder is created only when it is missing.
                    // Chown runs only when that creation succeeded and VersionNumber is above 112.
                    if (!iphone.Exists(iphone.CommonPath.AddressBook_Folder) && iphone.CreateDirectory(iphone.CommonPath.AddressBook_Folder) && iphone.VersionNumber > 112)
                    {
                        iphone.Chown(iphone.CommonPath.AddressBook_Folder, "501");
                    }
                    // The new address book is pushed at once, so the phone and the copy start
                    // out alike; a failed push still leaves the copy to work on.
                    this.Sync();
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 按版本在连接上建立空的地址簿
        /// </summary>
        private bool CreateDB(SQLiteConnection conn)
        {
            // Picks the schema builder from VersionNumber, e.g. 150 gives the first layout, 250
            // the second, and 300 or more CreateDB_For_3X.
            if (iphone.VersionNumber < 200)
                return CreateDB_For_1X(conn);
            if (iphone.VersionNumber < 300)
                return CreateDB_For_2X(conn);
            return CreateDB_For_3X(conn);
        }

        /// <summary>
        /// 将地址簿和头像库写入iPhone
        /// </summary>
        public bool Sync()
        {
            // The null check on addressBookConn makes Sync fail before any Reload has opened the
            // copies.
            if (this.iphone == null || !iphone.IsConnected || this.addressBookConn == null)
                return false;
            try
            {
                // Closed so that the files hold every change while they are copied.
                this.addressBookConn.Close();
                this.imageConn.Close();
                // The image database is copied only after the address book copy succeeded, and
                // ownership is changed only when both copies succeeded.
                bool ok = iphone.CopyToPhone(mstrAddressBookTempDB, iphone.CommonPath.AddressBook_DB)
                    && iphone.CopyToPhone(mstrImageTempDB, iphone.CommonPath.AddressBookImages_DB);
                if (ok && iphone.VersionNumber > 112)
                {
                    iphone.Chown(iphone.CommonPath.AddressBook_DB, "501");
                    iphone.Chown(iphone.CommonPath.AddressBookImages_DB, "501");
                }
                return ok;
            }
            catch
            {
                return false;
            }
            finally
            {
                // Reopening in finally keeps the helpers working after a failed copy as well as a
                // successful one.
                this.addressBookConn.Open();
                this.imageConn.Open();
            }
        }

        /// <summary>
        /// 关闭本地副本的连接
        /// </summary>
        public void Dispose()
        {
            // Dispose closes the connections but leaves the fields set, so Sync can reopen them.
            // An exception from one Close is ignored, so the other connection is still closed.
            foreach (SQLiteConnection conn in new[] { this.addressBookConn, this.imageConn })
            {
                if (conn != null)
                {
                    try
                    {
                        conn.Close();
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// 执行一条语句,返回影响的行数;出错时抛出异常(调用方据此回滚)
        /// </summary>
        private int ExecuteNonQuery(string sql, SQLiteConnection conn)
        {
            using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
            {
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 第一行第一列的整数值,没有行或为空时返回 -1
        /// </summary>
        private int ExecuteAndGetId(string sql, SQLiteConnection conn)
        {
            using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
            {
                return GetValue(cmd.ExecuteScalar(), -1);
            }
        }

        /// <summary>
        /// Returns true when the query yields at least one row; only the first row is read.
        /// </summary>
        private bool CheckHasData(string sql, SQLiteConnection conn)
        {
            using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
            using (SQLiteDataReader reader = cmd.ExecuteReader())
            {
                return reader.Read();
            }
        }

        /// <summary>
        /// 标签(如 _$!&lt;Mobile&gt;!$_)在 ABMultiValueLabel 中的 ROWID,没有时先插入;出错时返回 -1
        /// </summary>
        private int InsertLabel(string label)
        {
            try
            {
                // INSERT OR IGNORE relies on UNIQUE(value): a new label is added, a known one is
                // left alone, and the SELECT returns its ROWID either way, so the same text maps
                // to one id. The query runs on addressBookConn, not on a passed connection.
                using (SQLiteCommand cmd = new SQLiteCommand("INSERT OR IGNORE INTO ABMultiValueLabel (value) VALUES (@label); SELECT ROWID FROM ABMultiValueLabel WHERE value = @label", this.addressBookConn))
                {
                    cmd.Parameters.AddWithValue("@label", label);
                    return GetValue(cmd.ExecuteScalar(), -1);
                }
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// 标签 ROWID 对应的文本,没有时返回空串
        /// </summary>
        private string GetLabelValue(int labelRowId, SQLiteConnection conn)
        {
            using (SQLiteCommand cmd = new SQLiteCommand("SELECT value FROM ABMultiValueLabel WHERE ROWID = @id", conn))
            {
                cmd.Parameters.AddWithValue("@id", labelRowId);
                return GetValue(cmd.ExecuteScalar(), string.Empty);
            }
        }

        private T GetValue<T>(object dbData, T defaultValue)
        {
            return Common.GetValue(dbData, defaultValue);
        }

        private DataTable ExecuteQuery(string sql)
        {
            string err = string.Empty;
            // The error text from SQLiteClass is dropped, and the query runs on the address book
            // copy.
            return SQLiteClass.ExecuteSQL(sql, this.addressBookConn, ref err);
        }

        /// <summary>
        /// 删除联系人记录及其多值属性、地址项和分组关系
        /// </summary>
        private bool DeleteABPerson(int id, SQLiteConnection conn)
        {
            try
            {
                // Entries are deleted first because they are found through the UIDs of this
                // person's ABMultiValue rows, which the next statement removes. Only group
                // memberships with member_type 0 are removed. With either schema built in this
                // class, these deletes fire its triggers, which clear ABPhoneLastFour rows and
                // adjust the section counts.
                using (SQLiteCommand cmd = new SQLiteCommand(
                    "DELETE FROM ABMultiValueEntry WHERE parent_id IN (SELECT UID FROM ABMultiValue WHERE record_id = @id);" +
                    "DELETE FROM ABMultiValue WHERE record_id = @id;" +
                    "DELETE FROM ABGroupMembers WHERE member_type = 0 AND member_id = @id;" +
                    "DELETE FROM ABPerson WHERE ROWID = @id", conn))
                {
                    cmd.Parameters.AddWithValue("@id", id);
                    return cmd.ExecuteNonQuery() > 0;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 与联系人同名(名、中间名、姓都相同)的其他联系人
        /// </summary>
        public List<ContactPerson> GetSimilar(ContactPerson person, bool withImage, bool numfilter, SQLiteConnection conn)
        {
            List<int> ids = new List<int>();
            // IFNULL on the columns and ?? on the parameters make NULL and empty names match; e.g.
            // a person with no middle name matches rows whose Middle is NULL or ''. ROWID <> @id
            // keeps the person out of their own results.
            using (SQLiteCommand cmd = new SQLiteCommand("SELECT ROWID FROM ABPerson WHERE ROWID <> @id AND IFNULL(First, '') = @first AND IFNULL(Middle, '') = @middle AND IFNULL(Last, '') = @last", conn))
            {
                cmd.Parameters.AddWithValue("@id", person.ID);
                cmd.Parameters.AddWithValue("@first", person.FirstName ?? string.Empty);
                cmd.Parameters.AddWithValue("@middle", person.MiddleName ?? string.Empty);
                cmd.Parameters.AddWithValue("@last", person.LastName ?? string.Empty);
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                        ids.Add(reader.GetInt32(0));
                }
            }
            // An empty id list would load every contact.
            return ids.Count == 0 ? new List<ContactPerson>() : this.GetPersonDTOList(ids, withImage, numfilter, conn, this.imageConn);
        }

        /// <summary>
        /// 电话号码对应的联系人姓名,没有时返回空串
        /// </summary>
        public string GetPersonName(string phoneNumber)
        {
            string name;
            // The number goes through Common.PhoneNumberFormat with true before the lookup, and
            // the map from GetABPersonNameWithPhoneNum(true) is requested again on every call.
            return GetABPersonNameWithPhoneNum(true).TryGetValue(Common.PhoneNumberFormat(phoneNumber, true), out name) ? name : string.Empty;
        }
    }
}
