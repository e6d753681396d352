using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using AndoridSyncGuide;
using AndoridSyncGuide.Calendar;
using Xunit;

namespace AndoridSyncGuideTests
{
    [Collection("phone")]
    public class CalendarTests
    {
        private readonly PhoneFixture phone;

        public CalendarTests(PhoneFixture phone)
        {
            this.phone = phone;
        }

        /// <summary>
        /// The wizard's step 5 with the calendar alone; returns the completions.
        /// </summary>
        private static List<SyncCompletedEventArgs> Export(string folder, EventHandler<SyncProgressEventArgs> main, EventHandler<SyncProgressEventArgs> sub)
        {
            SyncManager manager = new SyncManager(folder);
            List<SyncCompletedEventArgs> completed = new List<SyncCompletedEventArgs>();
            manager.SyncMainProgress += main;
            manager.SyncSubProgress += sub;
            manager.SyncMainCompleted += delegate(object s, SyncCompletedEventArgs e) { completed.Add(e); };
            manager.SyncList.Add(new CalendarSync(new AndroidImplement(), folder));
            manager.Export();
            return completed;
        }

        [Fact]
        public void CalendarExportWritesCalendarsEventsRulesAndReminders()
        {
            string folder = phone.NewFolder();
            Assert.False(Export(folder, null, null)[0].IsCancel);

            DataSet ds = Common.Deserialize<DataSet>(folder + @"\calendar.dat");
            DataRow personal = ds.Tables["calendar"].Select("title = 'Personal'")[0];
            Assert.False((bool)personal["hidden"]);
            Assert.Equal("41,82,163", personal["color"]);
            Assert.True((bool)ds.Tables["calendar"].Select("title = 'Work'")[0]["hidden"]);

            DataTable events = ds.Tables["event"];
            DataRow meeting = events.Select("title = 'Team meeting'")[0];
            Assert.Equal(new DateTime(2010, 1, 4, 9, 0, 0), meeting["start"]);
            Assert.Equal((int)RepeatTypes.EveryWeek, meeting["repeat"]);
            Assert.Equal(2 + 8, meeting["byweek"]);
            Assert.Equal(new DateTime(2010, 3, 1), meeting["repeatend"]);
            DataRow dentist = events.Select("title = 'Dentist'")[0];
            Assert.True((bool)dentist["alert"]);
            Assert.Equal(-600, dentist["alertbefore"]);
            Assert.Equal(-3600, dentist["realertbefore"]);
            Assert.True((bool)events.Select("title = 'Holiday'")[0]["allday"]);
            DataRow club = events.Select("title = 'Book club'")[0];
            Assert.Equal((int)RepeatTypes.EveryMonth, club["repeat"]);
            Assert.Equal(4, club["byweek"]);
            Assert.Equal(2, club["bymonthweek"]);
            Assert.Equal(2, club["calendarid"]);
        }

        [Fact]
        public void ExportEngineRunsItemsInOrderWithProgressAndCompletesOnce()
        {
            string folder = phone.NewFolder();
            SyncManager manager = new SyncManager(folder);
            List<string> seen = new List<string>();
            List<SyncCompletedEventArgs> completed = new List<SyncCompletedEventArgs>();
            manager.SyncMainProgress += delegate(object s, SyncProgressEventArgs e) { seen.Add("main " + e.Step + "/" + e.Total); };
            manager.SyncSubProgress += delegate(object s, SyncProgressEventArgs e) { if (e.Step == e.Total) seen.Add("sub " + e.Text); };
            manager.SyncMainCompleted += delegate(object s, SyncCompletedEventArgs e) { completed.Add(e); };
            manager.SyncList.Add(new CalendarSync(new AndroidImplement(), folder));
            manager.SyncList.Add(new CallHistorySync(new AndroidImplement(), folder));
            manager.Export();

            Assert.Equal(4, seen.Count);
            Assert.Equal("main 0/2", seen[0]);
            Assert.StartsWith("sub 正在导出行事历", seen[1]);
            Assert.Equal("main 1/2", seen[2]);
            Assert.Equal("sub 正在导出通话记录...( 3/3 )", seen[3]);
            Assert.Single(completed);
            Assert.False(completed[0].IsCancel);
            Assert.True(File.Exists(folder + @"\callhistory.dat"));
        }

        [Fact]
        public void InterruptAndCancelStopTheExport()
        {
            // the wizard interrupts the running item through the sub progress
            string folder = phone.NewFolder();
            int subs = 0;
            List<SyncCompletedEventArgs> completed = Export(folder, null, delegate(object s, SyncProgressEventArgs e) { subs++; e.Interrupt = true; });
            Assert.Equal(1, subs);
            Assert.Single(completed);
            Assert.True(completed[0].IsCancel);
            Assert.False(File.Exists(folder + @"\calendar.dat"));

            // and cancels the whole export through the main progress
            subs = 0;
            completed = Export(folder, delegate(object s, SyncProgressEventArgs e) { e.Cancel = true; }, delegate { subs++; });
            Assert.Equal(0, subs);
            Assert.Single(completed);
            Assert.True(completed[0].IsCancel);
        }

        [Fact]
        public void CalendarImportWritesIntoTheCalendarDatabase()
        {
            CalendarDB db = CalendarDB.GetInstance(new AndroidImplement());
            DataSet ds = db.BuildCalendarDataSet();
            ds.Tables["calendar"].Rows.Add(7, "Imported", false, false, null, "255,0,0");
            DataRow ev = ds.Tables["event"].NewRow();
            ev["rowid"] = 1;
            ev["calendarid"] = 7;
            ev["title"] = "Yoga";
            ev["start"] = new DateTime(2010, 5, 3, 18, 0, 0);
            ev["end"] = new DateTime(2010, 5, 3, 19, 0, 0);
            ev["weekstart"] = 1;
            ev["allday"] = false;
            ev["repeat"] = (int)RepeatTypes.EveryWeek;
            ev["byweek"] = 2 + 32;
            ev["repeatend"] = new DateTime(2010, 6, 30);
            ev["alert"] = true;
            ev["alertbefore"] = 15;
            ds.Tables["event"].Rows.Add(ev);
            DataRow swim = ds.Tables["event"].NewRow();
            swim.ItemArray = ev.ItemArray;
            swim["rowid"] = 2;
            swim["title"] = "Swim";
            swim["start"] = new DateTime(2010, 1, 4, 18, 0, 0);
            swim["end"] = new DateTime(2010, 1, 4, 19, 0, 0);
            swim["repeatend"] = new DateTime(2010, 1, 15);
            swim["repeat"] = (int)RepeatTypes.Every2Weeks;
            swim["interval"] = 1;
            ds.Tables["event"].Rows.Add(swim);
            List<string> reported = new List<string>();
            db.ImportCalendarList(ds, delegate(int total, int current, string title) { reported.Add(title); return true; });

            Assert.Equal(new[] { "Yoga", "Swim" }, reported);
            using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + Path.Combine(Common.GetPcSuiteTemp(), "calendar.db")))
            {
                conn.Open();
                SQLiteCommand cmd = new SQLiteCommand("select E.rrule, C.name, C.color, R.minutes from Events E join Calendars C on C._id = E.calendar_id join Reminders R on R.event_id = E._id where E.title = 'Yoga'", conn);
                using (SQLiteDataReader r = cmd.ExecuteReader())
                {
                    Assert.True(r.Read());
                    Assert.Equal("FREQ=WEEKLY;UNTIL=20100630T235959Z;BYDAY=MO,FR", r.GetString(0));
                    Assert.Equal("Imported", r.GetString(1));
                    Assert.Equal(unchecked((int)0xFFFF0000), r.GetInt32(2));
                    Assert.Equal(15, r.GetInt32(3));
                }
                Assert.True(Convert.ToInt32(new SQLiteCommand("select count(*) from Instances I join Events E on E._id = I.event_id where E.title = 'Yoga'", conn).ExecuteScalar()) > 0);
                Assert.Equal(0L, new SQLiteCommand("select hidden from Calendars where name = 'Imported'", conn).ExecuteScalar());
                // Every other week: Monday and Friday 4 and 8 January, not 11 and 15 January.
                List<long> days = new List<long>();
                using (SQLiteDataReader r = new SQLiteCommand("select I.startDay from Instances I join Events E on E._id = I.event_id where E.title = 'Swim' order by 1", conn).ExecuteReader())
                {
                    while (r.Read()) days.Add(r.GetInt64(0));
                }
                Assert.Equal(new long[] { 2455201, 2455205 }, days);
            }
            // A second import finds the calendar again instead of adding one more.
            db.ImportCalendarList(ds, delegate { return true; });
            using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + Path.Combine(Common.GetPcSuiteTemp(), "calendar.db")))
            {
                conn.Open();
                Assert.Equal(1L, new SQLiteCommand("select count(*) from Calendars where name = 'Imported'", conn).ExecuteScalar());
            }

            // An event row that cannot be read ends the import with its error.
            DataSet broken = db.BuildCalendarDataSet();
            broken.Tables["calendar"].Rows.Add(8, "Broken", false, false, null, "255,0,0");
            DataRow noStart = broken.Tables["event"].NewRow();
            noStart["calendarid"] = 8;
            broken.Tables["event"].Rows.Add(noStart);
            Assert.Throws<InvalidCastException>(() => db.ImportCalendarList(broken, null));
        }
    }
}
