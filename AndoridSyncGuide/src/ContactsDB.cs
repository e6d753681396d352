using System;
using System.Data;
using System.IO;
using PriviZo.quaroVel;
using AndoridSyncGuide.AndroidDevice;

namespace AndoridSyncGuide
{
    /// <summary>
    /// The phone's contacts database (people, phones, contact_methods, organizations, groups,
    /// groupmembership, photos and the call log in calls), read from a local copy pulled through
    /// AndroidImplement.
    /// </summary>
    public class ContactsDB
    {
        static string localFile = Path.Combine(Common.GetPcSuiteTemp(), "contacts.db");
        static string remoteFile = "/data/data/com.android.providers.contacts/databases/contacts.db";

        /// <summary>
        /// The database created last; the static starred-group helpers work on it.
        /// </summary>
        private static ContactsDB current;
        private SQLiteDataAccess dataAccess;

        private ContactsDB()
        {
        }

        /// <summary>
        /// Pulls the database from the phone; null when that fails.
        /// </summary>
        public static ContactsDB CreateInstance(AndroidImplement android)
        {
            // The local copy is about to be overwritten, so the last one's connection is closed first.
            if (current != null)
            {
                current.dataAccess.Dispose();
            }
            if (android == null || android.DownloadFile(remoteFile, localFile) != TransferResult.Success)
            {
                return null;
            }
            current = new ContactsDB();
            current.dataAccess = new SQLiteDataAccess(localFile);
            return current;
        }

        /// <summary>
        /// Every contact with its phones, contact methods, organizations, group and photo.
        /// </summary>
        public Contacts GetContacts()
        {
            ContactsInfo info = new ContactsInfo();
            info.PeopleTable = dataAccess.ExecuteDataTable("select P._id as PersonId, P.name as PersonName, P.notes as Notes, PH.data as PersonIcon, " +
                "GM.group_id as GroupId, PH._id as PhotoId, GM._id as GroupMemId, P.send_to_voicemail as IsVoicEmail, P.starred as Starred, G.name as GroupName " +
                "from people P left join photos PH on PH.person = P._id left join groupmembership GM on GM.person = P._id left join groups G on G._id = GM.group_id order by P._id");
            info.PhonesTable = dataAccess.ExecuteDataTable("select person as personId, _id as phoneId, type as phoneType, number, label, isprimary from phones order by _id");
            info.ContMethTable = dataAccess.ExecuteDataTable("select person as personId, _id as contMethId, kind as contMethkind, data as contMethName, type as captionType, label, aux_data, isprimary from contact_methods order by _id");
            info.OrgTable = dataAccess.ExecuteDataTable("select person as personId, _id as orgId, company as OrgName, title as position, type as OrgCaptionType, label, isprimary from organizations order by _id");
            info.ContactsGroupId = Convert.ToInt32(dataAccess.ExecuteScalar("select _id from groups where system_id = 'Contacts'"));

            Contacts contacts = info.GetPeopleInfos();
            int starredGroupId = 0;
            string starredGroupSyncId = string.Empty;
            FindStarredGroup(ref starredGroupId, ref starredGroupSyncId);
            contacts.StarredGroupId = starredGroupId;
            contacts.StarredGroupSyncId = starredGroupSyncId;
            return contacts;
        }

        /// <summary>
        /// Writes the call log to callhistory.dat in tmpFolder, a DataTable "callhistory" as the other
        /// phones' exports write it. Returns true when the file was written; completed is raised at the end.
        /// </summary>
        public bool ExportCall(string tmpFolder, EventHandler<SyncProgressEventArgs> progress, EventHandler<SyncCompletedEventArgs> completed)
        {
            SyncCompletedEventArgs args = new SyncCompletedEventArgs("callhistory");
            bool ret = false;
            try
            {
                DataTable calls = dataAccess.ExecuteDataTable("select _id, number, date, duration, type, name from calls order by date");
                DataTable callTable = new DataTable("callhistory");
                callTable.Columns.Add("rowid", typeof(Int32));
                callTable.Columns.Add("phonenumber", typeof(string));
                callTable.Columns.Add("date", typeof(DateTime));
                callTable.Columns.Add("duration", typeof(Int32));
                callTable.Columns.Add("calltype", typeof(Int32));
                callTable.Columns.Add("contactid", typeof(Int32));
                callTable.Columns.Add("contactname", typeof(string));

                SyncProgressEventArgs e = new SyncProgressEventArgs(0, calls.Rows.Count, "callhistory");
                foreach (DataRow dr in calls.Rows)
                {
                    DataRow row = callTable.NewRow();
                    row["rowid"] = Convert.ToInt32(dr["_id"]);
                    row["phonenumber"] = Convert.ToString(dr["number"]);
                    // Milliseconds, read against the same base as the calendar's times.
                    row["date"] = Common.GetPcTime(Convert.ToInt64(dr["date"]) / 1000, DateTime.Parse("1970-01-01 08:00"));
                    row["duration"] = Convert.ToInt32(dr["duration"]);
                    row["calltype"] = ConvertCallType(Convert.ToInt32(dr["type"]));
                    row["contactname"] = dr["name"];
                    callTable.Rows.Add(row);

                    if (SyncNotify.Progress(this, progress, e, "AndroidSyncGuide.Message.CallHistory", "正在导出通话记录...( {0}/{1} )")) break;
                }
                ret = !e.Cancel && Common.Serialize<DataTable>(Path.Combine(tmpFolder, "callhistory.dat"), callTable);
            }
            catch (Exception ex)
            {
                args.LastErr = ex;
            }

            return SyncNotify.Completed(this, completed, args, ret);
        }

        /// <summary>
        /// The phone's call types (1 incoming, 2 outgoing, 3 missed) as the call-history file holds
        /// them (1 out, 2 out failed, 3 in, 4 in failed).
        /// </summary>
        private static int ConvertCallType(int type)
        {
            switch (type)
            {
                case 1:
                    return 3;
                case 2:
                    return 1;
                case 3:
                    return 4;
                default:
                    return 0;
            }
        }

        private void FindStarredGroup(ref int grpId, ref string grpSyncId)
        {
            DataTable dt = dataAccess.ExecuteDataTable("select _id, _sync_id from groups where system_id = 'Starred in Android'");
            if (dt.Rows.Count > 0)
            {
                grpId = Convert.ToInt32(dt.Rows[0]["_id"]);
                grpSyncId = Convert.ToString(dt.Rows[0]["_sync_id"]);
            }
        }

        /// <summary>
        /// The id and sync id of the phone's starred group; both are left as they are when it has none.
        /// </summary>
        public static void BuildStarredGroupId(ref int grpId, ref string grpSyncId)
        {
            current.FindStarredGroup(ref grpId, ref grpSyncId);
        }

        /// <summary>
        /// Adds the starred group to the database and gives its new id.
        /// </summary>
        public static void InsertStarredGroup(ref int grpId)
        {
            current.dataAccess.ExecuteNonQuery("insert into groups (name, system_id) values ('Starred in Android', 'Starred in Android')");
            grpId = Convert.ToInt32(current.dataAccess.ExecuteScalar("select last_insert_rowid()"));
        }
    }
}
