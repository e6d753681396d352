using System;
using System.Data;
using System.IO;
using PriviZo.Mobile.iPhone;
using Xunit;

namespace iPhoneImportSyncGuide.Tests
{
    public class NoteSyncTests
    {
        /// <summary>
        /// A phone whose notes database holds the note "hello", and note.dat with "hello", "buy
        /// milk" and "call mom".
        /// </summary>
        iPhoneInterface phone;
        string notesDB;

        NoteSync Prepare(int version)
        {
            phone = new iPhoneInterface(Path.Combine(Path.GetTempPath(), "iphone-" + Guid.NewGuid().ToString("N")), version);
            string library = version >= 113 ? "private/var/mobile/Library/Notes" : "private/var/root/Library/Notes";
            notesDB = Path.Combine(Path.Combine(phone.Root, library), "notes.db");
            Directory.CreateDirectory(Path.GetDirectoryName(notesDB));
            CalendarSyncTests.Sql(notesDB, "CREATE TABLE note (ROWID INTEGER PRIMARY KEY AUTOINCREMENT, title TEXT, summary TEXT, creation_date INTEGER"
                + (version >= 200 ? ", contains_cjk INTEGER" : "") + (version >= 300 ? ", modification_date INTEGER, author TEXT, content_type INTEGER" : "") + ");"
                + "CREATE TABLE note_bodies (note_id INTEGER UNIQUE, data TEXT);"
                + "INSERT INTO note (ROWID, creation_date) VALUES (1, 100); INSERT INTO note_bodies VALUES (1, 'hello');");

            DataTable notes = new DataTable("note");
            notes.Columns.Add("creationdate", typeof(long));
            notes.Columns.Add("content");
            notes.Rows.Add(100L, "hello");
            notes.Rows.Add(200L, "buy milk");
            notes.Rows.Add(300L, "call mom");
            string tmpFolder = Path.Combine(Path.GetTempPath(), "notes-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(tmpFolder);
            Assert.True(AndoridSyncGuide.Common.Serialize(tmpFolder + @"\note.dat", notes));
            return new NoteSync(phone, tmpFolder);
        }

        [Theory]
        [InlineData(100)]
        [InlineData(300)]
        public void ImportsNewNotesOnly(int version)
        {
            NoteSync sync = Prepare(version);
            Assert.True(sync.Import());
            Assert.Equal(3L, CalendarSyncTests.Sql(notesDB, "select count(*) from note"));
            // Each note has its own body.
            Assert.Equal("buy milk|call mom", CalendarSyncTests.Sql(notesDB, "select group_concat(data, '|') from (select data from note join note_bodies on note.ROWID = note_id where note.ROWID > 1 order by creation_date)"));
        }

        [Fact]
        public void FailsWhenTheUploadFails()
        {
            NoteSync sync = Prepare(300);
            // The phone goes away after the last note, before the upload.
            sync.SyncProgress += (s, e) =>
            {
                if (e.Step == e.Total && File.Exists(notesDB))
                    Directory.Delete(phone.Root, true);
            };
            Assert.False(sync.Import());
        }
    }
}
