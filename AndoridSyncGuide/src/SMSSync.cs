using System;
using System.Data;
using System.IO;
using PriviZo.quaroVel;
using AndoridSyncGuide.AndroidDevice;

namespace AndoridSyncGuide
{
    /// <summary>
    /// Exports the phone's text messages (table sms of the telephony provider's database) to sms.dat in
    /// tmpFolder: a DataTable "SMS" with phone, date, text and flags (2 received, 3 sent), the shape the
    /// iPhone import reads.
    /// </summary>
    public class SMSSync : SyncInterface
    {
        static string localFile = Path.Combine(Common.GetPcSuiteTemp(), "mmssms.db");
        static string remoteFile = "/data/data/com.android.providers.telephony/databases/mmssms.db";
        private AndroidImplement android;
        private string tmpFolder = string.Empty;

        public SMSSync(AndroidImplement android, string tmpFolder)
        {
            this.android = android;
            this.tmpFolder = tmpFolder;
        }

        public event EventHandler<SyncProgressEventArgs> SyncProgress;

        public event EventHandler<SyncCompletedEventArgs> SyncCompleted;

        /// <summary>
        /// Returns true when sms.dat was written; SyncCompleted is raised at the end.
        /// </summary>
        public bool Export()
        {
            SyncCompletedEventArgs args = new SyncCompletedEventArgs("sms");
            bool ret = false;
            try
            {
                if (android != null && android.DownloadFile(remoteFile, localFile) == TransferResult.Success)
                {
                    using (SQLiteDataAccess dataAccess = new SQLiteDataAccess(localFile))
                    {
                        DataTable messages = dataAccess.ExecuteDataTable("select address, date, body, type from sms order by date");
                        DataTable smsTable = new DataTable("SMS");
                        smsTable.Columns.Add("phone", typeof(string));
                        smsTable.Columns.Add("date", typeof(DateTime));
                        smsTable.Columns.Add("text", typeof(string));
                        smsTable.Columns.Add("flags", typeof(int));

                        SyncProgressEventArgs e = new SyncProgressEventArgs(0, messages.Rows.Count, "sms");
                        foreach (DataRow dr in messages.Rows)
                        {
                            // type 1 is the inbox; the others (sent, outbox, draft) went out
                            smsTable.Rows.Add(dr["address"],
                                Common.GetPcTime(Convert.ToInt64(dr["date"]) / 1000, DateTime.Parse("1970-01-01 08:00")),
                                dr["body"],
                                Convert.ToInt32(dr["type"]) == 1 ? 2 : 3);

                            if (SyncNotify.Progress(this, SyncProgress, e, "AndroidSyncGuide.Message.SMS", "正在导出短信...( {0}/{1} )")) break;
                        }
                        ret = !e.Cancel && Common.Serialize<DataTable>(Path.Combine(tmpFolder, "sms.dat"), smsTable);
                    }
                }
            }
            catch (Exception ex)
            {
                args.LastErr = ex;
            }

            return SyncNotify.Completed(this, SyncCompleted, args, ret);
        }
    }
}
