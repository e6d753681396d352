using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using AndoridSyncGuide.Calendar;
using PriviZo.Mobile.iPhone;
using Xunit;
using CalendarDB = PriviZo.Mobile.iPhone.CalendarDB;

namespace iPhoneImportSyncGuide.Tests
{
    public class CalendarSyncTests
    {
        /// <summary>
        /// A phone (stand-in folder) whose calendar is the version's empty template, and a temp
        /// folder holding calendar.dat as AndoridSyncGuide's calendar export writes it: calendar "Home" with a
        /// weekly event that has one reminder (15 minutes) and no second one.
        /// </summary>
        string calendarDB;

        CalendarSync Prepare(int version)
        {
            iPhoneInterface phone = new iPhoneInterface(Temp(), version);
            calendarDB = Path.Combine(phone.Root, phone.CommonPath.Calendar_DB.TrimStart('/'));
            Directory.CreateDirectory(Path.GetDirectoryName(calendarDB));
            using (CalendarDB template = new CalendarDB(Path.GetTempFileName(), version))
            {
                Assert.True(template.CreateDB(calendarDB));
            }

            DataSet ds = new DataSet("Calendar");
            DataTable calendar = ds.Tables.Add("calendar");
            calendar.Columns.Add("rowid", typeof(int));
            calendar.Columns.Add("title");
            calendar.Columns.Add("readonly", typeof(bool));
            calendar.Columns.Add("hidden", typeof(bool));
            calendar.Columns.Add("colordisplay");
            calendar.Columns.Add("color");
            calendar.Rows.Add(3, "Home", false, false, null, "0,128,255");
            DataTable events = ds.Tables.Add("event");
            foreach (string column in "rowid calendarid weekstart repeat interval byweek bymonthweek bymonthday alertbefore realertbefore orgeventid".Split(' '))
                events.Columns.Add(column, typeof(int));
            foreach (string column in "title location description timezone".Split(' '))
                events.Columns.Add(column);
            foreach (string column in "start end repeatstart repeatend".Split(' '))
                events.Columns.Add(column, typeof(DateTime));
            events.Columns.Add("allday", typeof(bool));
            events.Columns.Add("alert", typeof(bool));
            DataRow gym = events.NewRow();
            gym["rowid"] = 7;
            gym["calendarid"] = 3;
            gym["title"] = "Gym";
            gym["start"] = new DateTime(2024, 1, 2, 18, 0, 0);
            gym["end"] = new DateTime(2024, 1, 2, 19, 0, 0);
            gym["allday"] = false;
            gym["repeat"] = (int)RepeatTypes.EveryWeek;
            gym["repeatend"] = new DateTime(2024, 1, 30);
            gym["alert"] = true;
            gym["alertbefore"] = -900;
            events.Rows.Add(gym);
            string tmpFolder = Temp();
            Directory.CreateDirectory(tmpFolder);
            Assert.True(AndoridSyncGuide.Common.Serialize(tmpFolder + @"\calendar.dat", ds));
            return new CalendarSync(phone, tmpFolder);
        }

        static string Temp()
        {
            string path = Path.Combine(Path.GetTempPath(), "iphone-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }

        [Theory]
        [InlineData(100)]
        [InlineData(300)]
        public void ImportsTheExportedCalendar(int version)
        {
            CalendarSync sync = Prepare(version);
            List<string> progress = new List<string>();
            sync.SyncProgress += (s, e) => progress.Add(e.Step + "/" + e.Total);
            Assert.True(sync.Import());
            Assert.Equal(new[] { "0/1", "1/1", "1/1" }, progress);

            using (CalendarDB db = new CalendarDB(calendarDB, version))
            {
                CalendarEntity home = db.GetCalendarList("Home").Single();
                CalendarEventEntity gym = home.EventList.Single();
                Assert.Equal(RepeatTypes.EveryWeek, gym.RepeatType);
                Assert.Equal(new DateTime(2024, 1, 30), gym.EndRepeatDate);
                Assert.Equal(-900, gym.AlertBefore);
                Assert.Equal(5, db.GetEventList(new DateTime(2024, 1, 1), new DateTime(2024, 1, 31)).Count);
            }
            // One reminder in the export gives one alarm.
            Assert.Equal(1L, Sql(calendarDB, "select count(*) from Alarm"));
        }

        [Fact]
        public void InterruptLeavesThePhoneAlone()
        {
            CalendarSync sync = Prepare(300);
            // Stopped at the event, after the calendar row was added to the local copy.
            sync.SyncProgress += (s, e) => e.Interrupt = e.Step > 0;
            Assert.False(sync.Import());
            Assert.Equal(0L, Sql(calendarDB, "select count(*) from Calendar"));
        }

        internal static object Sql(string file, string sql)
        {
            using (System.Data.SQLite.SQLiteConnection conn = new System.Data.SQLite.SQLiteConnection("Data Source=" + file + ";Version=3"))
            {
                conn.Open();
                return new System.Data.SQLite.SQLiteCommand(sql, conn).ExecuteScalar();
            }
        }
    }
}
