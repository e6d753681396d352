/*
 * Adds notes saved in note.dat in the temporary folder to the device's notes database. Import
 * deserializes the notes into a DataTable, downloads the device database to a temp file and opens
 * it with SQLite. It prepares the table's columns for the device schema, then inserts each note
 * into the note and note_bodies tables unless a body with the same text already exists.
 * SyncProgress is raised before the download, for each note and before the upload, and a handler
 * can set Interrupt to stop the loop and skip the upload. The file is then copied back with mode
 * 755, and SyncCompleted reports any caught error.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;

using PriviZo.SDK.Utility;
using PriviZo.Mobile.iPhone;
using AndoridSyncGuide;


namespace iPhoneImportSyncGuide
{
    public class NoteSync : SyncInterface
    {
        iPhoneInterface iphone;

        /// <summary>
        /// Device path of the notes database; as with the calendar path, root becomes mobile at
        /// VersionNumber 113 and above.
        /// </summary>
        string Note_DB = @"/private/var/root/Library/Notes/notes.db";
        string Note_Folder = @"/private/var/root/Library/Notes/";

        string tmpFolder = string.Empty;

        public NoteSync(iPhoneInterface iphone, string tmpFolder)
        {
            this.iphone = iphone;

            this.tmpFolder = tmpFolder;

            if (iphone.VersionNumber >= 113)
            {
                this.Note_DB = this.Note_DB.Replace("root", "mobile");
                this.Note_Folder = this.Note_Folder.Replace("root", "mobile");
            }
        }

        public event EventHandler<SyncProgressEventArgs> SyncProgress;
        public event EventHandler<SyncCompletedEventArgs> SyncCompleted;

        public bool Import()
        {
            bool bResult = false;
            if (this.iphone != null && this.iphone.IsConnected)
            {
                SyncProgressEventArgs argp = new SyncProgressEventArgs(0, 0, "note");
                SyncCompletedEventArgs endarg = new SyncCompletedEventArgs("note");
                // Set only once note.dat holds rows; finally deletes the file whenever this is
                // set.
                string tmpnotedb = null;
                try
                {
                    string notedat = tmpFolder + @"\note.dat";
                    if (System.IO.File.Exists(notedat))
                    {
                        DataTable notes = Common.Deserialize<DataTable>(notedat);
                        if (notes != null && notes.Rows.Count > 0)
                        {
                            // Template whose two placeholders take Step and Total; this first
                            // report shows 0 of the note count before the download starts.
                            string progressinfo = LanguageManager.GetInstance().GetString("iPhoneSyncGuide.Message.ImportNote", "正在导入备忘录...( {0}/{1} )");
                            // Cancel is cleared once, before the loop. If a handler sets it, every
                            // later note is skipped while progress is still reported, unless a
                            // handler clears it again; Interrupt instead ends the loop.
                            argp.Cancel = false;
                            argp.Total = notes.Rows.Count;
                            argp.Text = string.Format(progressinfo, argp.Step, argp.Total);
                            if (this.SyncProgress != null)
                            {
                                this.SyncProgress(this, argp);
                            }

                            tmpnotedb = System.IO.Path.GetTempFileName();
                            if (this.iphone.DownFromPhone(this.Note_DB, tmpnotedb))
                            {
                                using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + tmpnotedb + ";Version=3"))
                                {
                                    conn.Open();
                                    string errmsg = "";

                                    // MAX(rowid) returns one row even for an empty table, holding
                                    // NULL. Convert.ToInt32 then throws on DBNull, the empty catch
                                    // swallows it and note_id stays 1. With a highest rowid of 41,
                                    // new notes start at 42.
                                    string maxsql = "select max(rowid) as id from [note]  order by rowid;";
                                    int note_id = 1;
                                    DataTable maxtable = SQLiteClass.ExecuteSQL(maxsql, conn, ref errmsg);
                                    if (maxtable != null && maxtable.Rows.Count == 1)
                                    {
                                        try
                                        {
                                            note_id = Convert.ToInt32(maxtable.Rows[0][0]) + 1;
                                        }
                                        catch
                                        {
                                        }
                                    }

                                    // The device column names used in the field lists below
                                    // replace the serialized names. A note.dat without
                                    // creationdate or content throws here, and the outer catch
                                    // records the error.
                                    notes.Columns["creationdate"].ColumnName = "creation_date";
                                    notes.Columns["content"].ColumnName = "data";

                                    string infields = string.Empty;
                                    string bodyFields = string.Empty;

                                    // Field lists for the two inserts; the version checks below
                                    // only append to the note list, each time with a leading
                                    // comma.
                                    infields = "ROWID,title,summary,creation_date";
                                    bodyFields = "note_id,data";

                                    //note_id
                                    SQLiteOperator.CheckField(notes, "note_id", typeof(long), note_id);

                                    // Every note gets an explicit ROWID, seeded from the same
                                    // starting id as note_id, so a note and its body keep one id
                                    // when a note already present is skipped.
                                    //rowid
                                    SQLiteOperator.CheckField(notes, "ROWID", typeof(long), note_id);
                                    // At version 300 or more, both checks apply, and the list
                                    // reads
                                    // ROWID,title,summary,creation_date,contains_cjk,modification_date,author,content_type.
                                    if (this.iphone.VersionNumber >= 200)
                                    {
                                        infields += ",contains_cjk";
                                    }


                                    if (this.iphone.VersionNumber >= 300)
                                    {
                                        infields += ",modification_date,author,content_type";

                                        // modification_date
                                        SQLiteOperator.CheckField(notes, "modification_date", "creation_date", typeof(long));
                                    }

                                    InsertParameter noteParam = new InsertParameter(infields, "[note]", notes.Columns);
                                    InsertParameter bodyParam = new InsertParameter(bodyFields, "[note_bodies]", notes.Columns);
                                    
                                    List<InsertParameter> insertlist = new List<InsertParameter>();
                                    insertlist.Add(noteParam);
                                    insertlist.Add(bodyParam);
                                    //判断数据库中数据是否相同
                                    string sqlnotebodies = "select data from [note_bodies]";
                                    string bodyErrmsg = string.Empty;
                                    DataTable notebodies = SQLiteClass.ExecuteSQL(sqlnotebodies, conn, ref bodyErrmsg);

                                    foreach (DataRow note in notes.Rows)
                                    {
                                        // Step is incremented before reporting, so the first note
                                        // shows 1 of Total.
                                        argp.Step += 1;
                                        argp.Text = string.Format(progressinfo, argp.Step, argp.Total);
                                        if (this.SyncProgress != null)
                                        {
                                            this.SyncProgress(this, argp);
                                        }

                                        if (argp.Interrupt == true)
                                        {
                                            break;
                                        }

                                        if (argp.Cancel == false)
                                        {
                                            // Single quotes are doubled for the DataTable filter,
                                            // so a body of It's becomes data='It''s'. A matching
                                            // existing body skips the note, and a null notebodies
                                            // from a failed query lets every note through.
                                            string filter = string.Format("data='{0}'", Common.DBConvertTo<string>(note["data"], string.Empty).Replace("'", "''"));
                                            if (notebodies == null || notebodies.Select(filter, "").Length <= 0)
                                            {
                                                SQLiteOperator.InsertExecuteNonQuery(insertlist, notes.Columns, note, conn);
                                            }
                                        }
                                    }

                                    // The connection is closed here, before the upload starts, so
                                    // CopyToPhone sends the file with every insert already
                                    // applied.
                                    conn.Close();
                                }

                                if (!argp.Interrupt)
                                {
                                    argp.Text = LanguageManager.GetInstance().GetString("iPhoneSyncGuide.Message.UploadNoteDB", "正在上传备忘录数据库 ...");
                                    if (this.SyncProgress != null)
                                    {
                                        this.SyncProgress(this, argp);
                                    }

                                    // bResult is the upload's result; SetAttribute follows only a
                                    // successful upload.
                                    bResult = this.iphone.CopyToPhone(tmpnotedb, this.Note_DB);
                                    string ret = string.Empty;
                                    if (bResult)
                                        this.iphone.SetAttribute(this.Note_DB, "755", out ret);
                                }
                            }
                            
                        }
                    }
                }
                catch (Exception err)
                {
                    // Any failure, including one from a row insert, ends the import here; bResult
                    // stays false unless the upload had already succeeded.
                    endarg.LastErr = err;
                }
                finally
                {
                    if (tmpnotedb != null)
                        File.Delete(tmpnotedb);
                }

                if (this.SyncCompleted != null)
                {
                    // Unlike CalendarSync, no Application.DoEvents call follows the completion
                    // event.
                    this.SyncCompleted(this, endarg);
                }
            }

            return bResult;
        }
    }
}
