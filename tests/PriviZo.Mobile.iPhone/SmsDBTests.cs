using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Xunit;

namespace PriviZo.Mobile.iPhone.Tests
{
    public class SmsDBTests
    {
        /// <summary>
        /// A phone (version 200, with the address book of AddressBookDBTests) without an SMS
        /// database gets a new one, into which three messages are imported: from Ann unread
        /// (flags 0) and read (flags 2), and to Bob (flags 3).
        /// </summary>
        static SmsDB Load(List<string> progress)
        {
            AddressBookDBTests.Load(200);
            SmsDB sms = SmsDB.GetInstance(Phone.Device);
            Assert.True(sms.Reload());
            DataTable table = new DataTable();
            table.Columns.Add("phone");
            table.Columns.Add("date", typeof(DateTime));
            table.Columns.Add("text");
            table.Columns.Add("flags", typeof(int));
            table.Rows.Add("+8613800001111", new DateTime(2024, 5, 1, 10, 0, 0), "hi", 0);
            table.Rows.Add("13800001111", new DateTime(2024, 5, 1, 11, 0, 0), "it's me", 2);
            table.Rows.Add("13900002222", new DateTime(2024, 5, 2, 9, 0, 0), "ok", 3);
            sms.ImportFromTable(table, (int total, int completed, ref bool cancel) => progress.Add(completed + "/" + total));
            return sms;
        }

        static object SmsSql(string sql)
        {
            return Phone.Sql(Phone.Device.CommonPath.SMS_DB, sql);
        }

        [Fact]
        public void QueriesEditsAndSyncsMessages()
        {
            SmsDB sms = Load(new List<string>());
            DataTable all = sms.GetMessages();
            Assert.Equal(3, all.Rows.Count);
            DataRow newest = all.Rows[0];
            Assert.Equal("Chan Bob", newest["ContactPersonName"]);
            Assert.Equal("2024/05/02 09:00", newest["Date"]);
            Assert.Equal(2, sms.GetMessages("13800001111").Rows.Count);
            Assert.Single(sms.GetMessages("13800001111", "me").Rows);
            Assert.Equal(2, sms.GetIncomingBox().Rows.Count);
            Assert.Single(sms.GetOutcomingBox().Rows);
            Assert.Single(sms.GetLikeText("it's").Rows);
            // No sender chosen: no message.
            Assert.Empty(sms.GetMsgListAddress(new List<string>()).Rows);
            Assert.Empty(sms.GetMsgListAddress(new List<string>(), "hi").Rows);
            Assert.Equal(2, sms.GetMsgByName("Ann", AddressBookDB.GetInstance(Phone.Device)).Rows.Count);

            // The unread count follows a deleted unread message and an edit.
            int unread = (int)sms.GetSMS(0).Rows[0]["ROWID"];
            Assert.True(sms.UpdateMessages(unread, "hello"));
            Assert.Equal("hello", sms.GetMessages(unread).Rows[0]["Text"]);
            Assert.True(sms.Sync());
            Assert.Equal(1L, SmsSql("select sum(unread_count) from msg_group"));
            Assert.True(sms.DeleteMessage(unread));
            Assert.True(sms.DeleteMessage("13900002222"));
            Assert.True(sms.Sync());
            Assert.Equal(1L, SmsSql("select count(*) from message"));
            Assert.Equal(0L, SmsSql("select sum(unread_count) from msg_group"));
        }

        [Fact]
        public void ExportsImportsAndRepairs()
        {
            List<string> progress = new List<string>();
            SmsDB sms = Load(progress);
            Assert.Equal(new[] { "1/3", "2/3", "3/3" }, progress);
            progress.Clear();
            DataTable exported = sms.ExportToTable((int total, int completed, ref bool cancel) => progress.Add(completed + "/" + total));
            Assert.Equal(new[] { "1/3", "2/3", "3/3" }, progress);
            Assert.Equal("it's me", exported.Rows[1]["text"]);
            Assert.Equal(new DateTime(2024, 5, 1, 11, 0, 0), exported.Rows[1]["date"]);
            // Both spellings of Ann's number share one conversation.
            Assert.True(sms.Sync());
            Assert.Equal(2L, SmsSql("select count(*) from msg_group"));

            // Counts broken on the phone are seen at load and repaired.
            SmsSql("update msg_group set unread_count = 5");
            Assert.True(sms.Reload());
            Assert.True(sms.NeedRepairCount);
            sms.RecountSms();
            Assert.True(sms.Sync());
            Assert.Equal(1L, SmsSql("select sum(unread_count) from msg_group"));
        }

        [Fact]
        public void AFailedDownloadWithoutALocalCopyLeavesThePhonesMessages()
        {
            SmsDB sms = Load(new List<string>());
            string local = null;
            EventHandler<DataTransferEventArgs> upload = (s, e) => local = e.File;
            sms.DataTransfer += upload;
            Assert.True(sms.Sync());
            sms.DataTransfer -= upload;
            // As on a first load: no local copy yet, and the download fails.
            File.Delete(local);
            EventHandler<DataTransferEventArgs> cancel = (s, e) => e.Cancel = true;
            sms.DataTransfer += cancel;
            Assert.False(sms.Reload());
            sms.DataTransfer -= cancel;
            Assert.False(sms.Sync());
            Assert.Equal(3L, SmsSql("select count(*) from message"));
        }

        [Fact]
        public void RestoresFromABackup()
        {
            SmsDB sms = Load(new List<string>());
            Assert.True(sms.Sync());
            string backup = Path.GetTempFileName();
            File.Copy(Phone.File(Phone.Device.CommonPath.SMS_DB), backup, true);

            Phone.New(200);
            Assert.True(sms.Reload());
            Assert.Empty(sms.GetMessages().Rows);
            int reports = 0;
            Assert.True(sms.RestoreDb(backup, (int total, int index, string text, ref bool cancel) => reports++));
            Assert.Equal(3, reports);
            Assert.Equal(3L, SmsSql("select count(*) from message"));
            Assert.Equal(2L, SmsSql("select count(*) from msg_group"));
            Assert.Equal(1L, SmsSql("select sum(unread_count) from msg_group"));
        }
    }
}
