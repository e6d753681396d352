using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using AndoridSyncGuide.Calendar;
using Xunit;

namespace PriviZo.Mobile.iPhone.Tests
{
    public class CalendarDBTests
    {
        /// <summary>
        /// Loads the calendar of a phone without one, so the version's template is written.
        /// </summary>
        static CalendarDB Load(int version)
        {
            iPhoneInterface phone = Phone.New(version);
            CalendarDB cal = CalendarDB.GetInstance(phone);
            Assert.True(cal.Reload());
            Assert.True(File.Exists(Phone.File(phone.CommonPath.Calendar_DB)));
            return cal;
        }

        static CalendarEventEntity Weekly(string name)
        {
            return new CalendarEventEntity
            {
                Name = name,
                Start = new DateTime(2024, 1, 1, 9, 0, 0),
                End = new DateTime(2024, 1, 1, 9, 30, 0),
                RepeatType = RepeatTypes.EveryWeek,
                EndRepeatDate = new DateTime(2024, 1, 29),
                Alert = true,
                AlertBefore = -15
            };
        }

        [Fact]
        public void EditsQueriesAndSyncsTheCalendar()
        {
            CalendarDB cal = Load(300);
            CalendarEntity work = new CalendarEntity { Title = "Work", ColorDisplay = true, Color = Color.FromArgb(200, 10, 20) };
            work.EventList.Add(Weekly("Standup"));
            int id;
            Assert.True(cal.AddCalendar(work, out id));

            CalendarEntity loaded = cal.GetCalendarList(id);
            Assert.Equal(200, loaded.Color.R);
            // The event went into the new calendar.
            CalendarEventEntity standup = Assert.Single(loaded.EventList);
            Assert.Equal(RepeatTypes.EveryWeek, standup.RepeatType);
            Assert.Equal(new DateTime(2024, 1, 29), standup.EndRepeatDate);
            Assert.Equal(-15, standup.AlertBefore);

            // One entity per occurrence, each at its own date, for one calendar or all.
            foreach (int calendar in new[] { id, -1 })
            {
                List<CalendarEventEntity> weeks = cal.GetEventList(calendar, new DateTime(2024, 1, 1), new DateTime(2024, 1, 31));
                Assert.Equal(new[] { 1, 8, 15, 22, 29 }, weeks.Select(e => e.Start.Day).OrderBy(d => d));
                Assert.All(weeks, e => Assert.Equal(new TimeSpan(9, 30, 0), e.End.TimeOfDay));
            }
            Assert.Single(cal.GetEventList(new DateTime(2024, 1, 15)));
            Assert.Equal("Standup", cal.GetEvents().Rows[0]["Summary"]);

            standup.Name = "Daily";
            standup.RepeatType = RepeatTypes.EveryDay;
            Assert.True(cal.EditCalendarEvent(standup));
            Assert.Equal(29, cal.GetEventList(id, new DateTime(2024, 1, 1), new DateTime(2024, 1, 31)).Count);
            Assert.True(cal.Sync());
            Assert.Equal("Daily", Phone.Sql(Phone.Device.CommonPath.Calendar_DB, "select summary from Event"));

            Assert.True(cal.DeleteCalendarEvent(standup.ID));
            Assert.Empty(cal.GetEventList(id));
            Assert.True(cal.DeleteCalendar(id));
            Assert.Empty(cal.GetCalendarList());
        }

        [Fact]
        public void ImportsAndExports()
        {
            CalendarDB cal = Load(100);
            cal.ImportFromDto(new List<CalendarDTO> { new CalendarDTO { Summary = "Lunch", StartTimeZone = "Asia/Shanghai", StartDate = new DateTime(2024, 2, 1, 12, 0, 0), EndDate = new DateTime(2024, 2, 1, 13, 0, 0) } });
            CalendarDTO lunch = Assert.Single(cal.ExportToDto());
            Assert.Equal(new DateTime(2024, 2, 1, 12, 0, 0), lunch.StartDate);

            CalendarEntity home = new CalendarEntity { Title = "Home" };
            home.EventList.Add(Weekly("Gym"));
            List<string> progress = new List<string>();
            EventHandler<ImOrExportEventArgs> handler = (s, e) => progress.Add(e.Current + "/" + e.Total + " " + e.StateText);
            cal.ImportCalendar += handler;
            cal.ImportCalendarList(new List<CalendarEntity> { home });
            cal.ImportCalendar -= handler;
            Assert.Equal(new[] { "0/1 Home", "1/1 Gym" }, progress);

            List<CalendarEntity> exported = cal.ExportCalendarList(new List<int> { home.EventList[0].ID });
            Assert.Equal("Home", Assert.Single(exported).Title);
            CalendarEventEntity gym = Assert.Single(exported[0].EventList);
            Assert.Equal(RepeatTypes.EveryWeek, gym.RepeatType);
            Assert.True(gym.Alert);
        }

        [Fact]
        public void RepeatRulesAndDetachedOccurrences()
        {
            CalendarDB cal = Load(200);
            CalendarEntity rules = new CalendarEntity { Title = "Rules" };
            // A forever monthly series keeps its specifier.
            CalendarEventEntity monthly = Weekly("Rent");
            monthly.RepeatType = RepeatTypes.EveryMonth;
            monthly.RepeatForever = true;
            monthly.Specifier = "D=1";
            // A yearly series that ends before its second anniversary occurs once.
            CalendarEventEntity yearly = Weekly("Fair");
            yearly.RepeatType = RepeatTypes.EveryYear;
            yearly.Start = new DateTime(2009, 6, 15, 10, 0, 0);
            yearly.End = new DateTime(2009, 6, 15, 11, 0, 0);
            yearly.EndRepeatDate = new DateTime(2010, 3, 1);
            rules.EventList.Add(monthly);
            rules.EventList.Add(yearly);
            cal.ImportCalendarList(new List<CalendarEntity> { rules });

            Assert.Equal("D=1", cal.GetEventList("Rent").Single().Specifier);
            Assert.Single(cal.GetEventList(-1, new DateTime(2009, 1, 1), new DateTime(2011, 12, 31)));

            // Editing one occurrence twice leaves the series and one detached event.
            CalendarEventEntity occurrence = cal.GetEventList(new DateTime(2024, 3, 1)).Single();
            DateTime date = occurrence.Start;
            occurrence.Name = "Rent (paid)";
            Assert.True(cal.EditCalendarEvent(occurrence, date));
            occurrence.Location = "Bank";
            Assert.True(cal.EditCalendarEvent(occurrence, date));
            Assert.Equal(new[] { "Rent", "Rent (paid)" }, cal.GetEventList("Rent").Select(e => e.Name).OrderBy(n => n));
            Assert.Equal("Bank", cal.GetEventList(new DateTime(2024, 3, 1)).Single().Location);
        }

        [Fact]
        public void LoadsAgainAfterAFailedReload()
        {
            CalendarDB cal = Load(300);
            string local = null;
            EventHandler<DataTransferEventArgs> upload = (s, e) => local = e.File;
            cal.DataTransfer += upload;
            Assert.True(cal.Sync());
            cal.DataTransfer -= upload;
            // The phone has no calendar and the template cannot be written.
            File.Delete(Phone.File(Phone.Device.CommonPath.Calendar_DB));
            File.Delete(local);
            Directory.CreateDirectory(local);
            Assert.False(cal.Reload());
            Directory.Delete(local);
            Assert.True(cal.ReloadIfNecessary());
        }

        [Fact]
        public void RestoresFromABackup()
        {
            CalendarDB cal = Load(200);
            CalendarEntity work = new CalendarEntity { Title = "Work" };
            work.EventList.Add(Weekly("Standup"));
            cal.ImportCalendarList(new List<CalendarEntity> { work });
            Assert.True(cal.Sync());
            string backup = Path.GetTempFileName();
            File.Copy(Phone.File(Phone.Device.CommonPath.Calendar_DB), backup, true);

            cal = Load(200);
            int reports = 0;
            Assert.True(cal.RestoreDb(backup, (int total, int index, string text, ref bool cancel) => reports++));
            Assert.True(reports > 0);
            Assert.Equal("Standup", cal.GetCalendarList("Work").Single().EventList.Single().Name);
            Assert.Equal(5, cal.GetEventList(new DateTime(2024, 1, 1), new DateTime(2024, 1, 31)).Count);
            // RestoreDb uploads the result.
            Assert.Equal(1L, Phone.Sql(Phone.Device.CommonPath.Calendar_DB, "select count(*) from Event"));
        }
    }
}
