/*
 * Backs up a Symbian phone's call history to a serialized DataTable file and restores it from that
 * file. Export asks the phone object for all call log entries as one byte buffer, parses it record
 * by record into ECallLog objects, copies them into a "callhistory" table and serializes that
 * table as callhistory.dat in the backup folder. Import deserializes the same file, re-encodes
 * each row as a byte record and hands it to the phone one entry at a time. Both methods raise
 * SyncProgress after each entry, let a listener stop the run through the Interrupt or Cancel
 * flags, and pump the UI message loop between entries.
 */
using System;
using System.Text;
using System.IO;
using System.Data;

using SymbianDevice.Utils;
using AndoridSyncGuide;
using System.Windows.Forms;

namespace SymbianDevice.CallLog
{
    public class CallLogSync:SyncInterface
    {
        private Symbian symbian = null;
        /// <summary>
        /// The temp path is only an initial value, because the constructor always replaces it with
        /// the caller's folder. Export and Import both use this folder to find callhistory.dat.
        /// </summary>
        private string dBackFolder = Path.GetTempPath();
        public CallLogSync(Symbian phone, string bFolder)
        {
            symbian = phone;
            dBackFolder = bFolder;
        }

        #region SyncInterface 接口
        public event EventHandler<SyncProgressEventArgs> SyncProgress;

        public event EventHandler<SyncCompletedEventArgs> SyncCompleted;

        #endregion

        #region export方法
        public bool Export()
        {
            byte[] fileContent = new byte[0];
            // Requests every call type, with fileContent filled through the ref parameter. A false
            // result or a null buffer skips to the final return false.
            bool res = symbian.GetCallLog(CALLLOGTYPE.CALLLOGTYPE_ALL, ref fileContent, null, 0);
            if (res && fileContent != null)
            {
                ECallLogEnumer callogs = new ECallLogEnumer();
                Win32ByteReader byteReader = new Win32ByteReader(ref fileContent);
                // Fields are read in a fixed order: ID, time, contact name, type, duration and
                // number. The loop ends only when the read position reaches the buffer length, so
                // the buffer must hold whole records back to back.
                while (byteReader.ReadPosition < byteReader.ByteBufferLength)
                {
                    ECallLog callog = new ECallLog();
                    callog.ID = byteReader.ReadInt32();
                    callog.CallTime = byteReader.ReadString();
                    callog.ContactName = byteReader.ReadString();
                    callog.CallType = (CallType)Enum.ToObject(typeof(CallType), byteReader.ReadInt32());
                    callog.Duration = byteReader.ReadInt32();
                    callog.PhoneNumber = byteReader.ReadString();

                    callogs.Add(callog);
                }

                // An empty call log writes no file, and Export returns false.
                if (callogs.Count > 0)
                {
                    DataTable callogTable = new DataTable("callhistory");
                    callogTable.Columns.Add("rowid", Type.GetType("System.Int32"));
                    callogTable.Columns.Add("phonenumber", Type.GetType("System.String"));
                    callogTable.Columns.Add("date", Type.GetType("System.DateTime"));
                    callogTable.Columns.Add("duration", Type.GetType("System.Int32"));
                    callogTable.Columns.Add("calltype", Type.GetType("System.Int32"));
                    // No row ever sets contactid, so it stays DBNull in the saved table.
                    callogTable.Columns.Add("contactid", Type.GetType("System.Int32"));
                    callogTable.Columns.Add("contactname", Type.GetType("System.String"));
                    // Step starts at 0 and is raised before each event. With 3 entries, listeners
                    // see 1/3, 2/3 and 3/3.
                    SyncProgressEventArgs args = new SyncProgressEventArgs(0, callogs.Count, string.Empty);
                    foreach (ECallLog callog in callogs)
                    {
                        DataRow row = callogTable.NewRow();
                        row["rowid"] = callog.ID;
                        row["date"] = callog.CallTime;
                        row["contactname"] = callog.ContactName;
                        row["calltype"] = callog.CallType;
                        row["duration"] = callog.Duration;
                        row["phonenumber"] = callog.PhoneNumber;
                        callogTable.Rows.Add(row);
                        args.Step += 1;
                        args.Text = string.Format(LanguageManager.GetInstance().GetString("iPhoneSyncGuide.Message.ExportCallhistory", "正在导出通话记录...( {0}/{1} )"), args.Step, args.Total);
                        if (SyncProgress != null) SyncProgress(this, args);
                        // Interrupt stops at once and nothing is saved. Cancel is checked only
                        // after the loop, and it also prevents the save.
                        if (args.Interrupt) return false;
                        Application.DoEvents();
                    }

                    if (!args.Cancel)
                    {
                        string filename = Path.Combine(dBackFolder, "callhistory.dat");
                        // This file name matches the one Import looks for, so Import can only
                        // restore what Export wrote into the same folder.
                        return Common.Serialize(filename, callogTable);
                    }
                }
            }

            return false;
        }
        #endregion
        #region import方法
        public bool Import()
        {

            string callhistoryfile = Path.Combine(dBackFolder, "callhistory.dat");

            // If there is no backup file, Import returns false without raising any event.
            if (!File.Exists(callhistoryfile)) return false;

            DataTable callogTable = Common.Deserialize<DataTable>(callhistoryfile);
            if (callogTable != null && callogTable.Rows.Count > 0)
            {
                try
                {
                    SyncProgressEventArgs args = new SyncProgressEventArgs(0, callogTable.Rows.Count, string.Empty);
                    foreach (DataRow row in callogTable.Rows)
                    {
                        ECallLog log = new ECallLog();
                        // The column names must match the ones Export created. A missing column or
                        // a value that cannot be converted throws, and the catch below turns that
                        // into false.
                        log.ID = Convert.ToInt32(row["rowid"].ToString());
                        log.CallTime = row["date"].ToString();
                        log.ContactName = row["contactname"].ToString();
                        log.CallType = (CallType)Enum.ToObject(typeof(CallType), Convert.ToInt32(row["calltype"]));
                        log.Duration = Convert.ToInt32(row["duration"].ToString());
                        log.PhoneNumber = row["phonenumber"].ToString();
                        // Each row gets a fresh writer, which writes the fields in the same order
                        // Export reads them, except that the ID is left out. localID is passed by
                        // ref for AddCallLog.
                        Win32ByteWriter writer = new Win32ByteWriter();
                        writer.Write(log.CallTime);
                        writer.Write(log.ContactName);
                        writer.Write((int)log.CallType);
                        writer.Write(log.Duration);
                        writer.Write(log.PhoneNumber);

                        int localID = -1;
                        symbian.AddCallLog(writer.Buffer, ref localID);
                        args.Step += 1;
                        args.Text = string.Format(LanguageManager.GetInstance().GetString("S60SyncGuide.Label.ImportCallLog", "正在导入通话记录{0}/{1}..."), args.Step, args.Total);
                        if (SyncProgress != null) SyncProgress(this, args);
                        if (args.Interrupt) return false;
                        Application.DoEvents();
                    }

                    // If Cancel is set here, Import returns false, even though every row has
                    // already been sent to the phone.
                    if (!args.Cancel) return true;
                }
                catch
                {
                    // Any exception, from a conversion or from the phone call, ends the import
                    // with false. Rows sent before the failure are not rolled back here.
                    return false;
                }
                finally
                {
                    // This disposes the deserialized table on every exit path.
                    if (callogTable != null)
                        callogTable.Dispose();
                }
            }

            return false;
        }
        #endregion
    }
}
