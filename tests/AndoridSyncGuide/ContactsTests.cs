using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml;
using AndoridSyncGuide;
using PriviZo.quaroVel;
using Xunit;

namespace AndoridSyncGuideTests
{
    [Collection("phone")]
    public class ContactsTests
    {
        private readonly PhoneFixture phone;

        public ContactsTests(PhoneFixture phone)
        {
            this.phone = phone;
        }

        [Fact]
        public void ContactExportWritesOneVCardPerContact()
        {
            string folder = phone.NewFolder();
            Assert.True(new ContactSync(new AndroidImplement(), folder).Export());

            Assert.Equal(3, Directory.GetFiles(Path.Combine(folder, "Contact"), "*.vcf").Length);
            string card = File.ReadAllText(Path.Combine(folder, "Contact", "1.vcf")).Replace("\r\n\t", "");
            string[] lines = card.Split(new[] { "\r\n" }, StringSplitOptions.None);
            Assert.Equal("BEGIN:VCARD", lines[0]);
            Assert.Contains("FN:Zhang Wei", lines);
            Assert.Contains("TEL;TYPE=CELL,VOICE,PREF:13800138000", lines);
            Assert.Contains("TEL;TYPE=HOME,VOICE:010-12345678", lines);
            Assert.Contains("TEL;TYPE=WORK,VOICE:010-87654321", lines);
            Assert.Contains("EMAIL;TYPE=INTERNET,PREF:zhang.wei@example.com", lines);
            Assert.Contains("ADR;TYPE=HOME:;;No. 1 Chang An Street\\, Beijing;;;;", lines);
            Assert.Contains("ORG:Example Trading Co.", lines);
            Assert.Contains("TITLE:Manager", lines);
            Assert.Contains("NOTE:Met at the fair\\; likes tea\\nand chess", lines);
            string photo = Array.Find(lines, l => l.StartsWith("PHOTO;ENCODING=b;TYPE=BMP:"));
            using (Image image = Image.FromStream(new MemoryStream(Convert.FromBase64String(photo.Substring(photo.IndexOf(':') + 1)))))
            {
                Assert.Equal(new Size(2, 2), image.Size);
            }
            Assert.Contains("EMAIL;TYPE=INTERNET:li.na@example.com", File.ReadAllText(Path.Combine(folder, "Contact", "2.vcf")));
        }

        [Fact]
        public void SmsExportWritesTheSmsTable()
        {
            string folder = phone.NewFolder();
            Directory.CreateDirectory(folder);
            Assert.True(new SMSSync(new AndroidImplement(), folder).Export());

            DataTable sms = Common.Deserialize<DataTable>(folder + @"\sms.dat");
            Assert.Equal(3, sms.Rows.Count);
            Assert.Equal(new object[] { "13800138000", new DateTime(2010, 3, 1, 12, 5, 0), "Lunch at noon?", 2 }, sms.Rows[0].ItemArray);
            Assert.Equal(3, sms.Rows[1]["flags"]);
            Assert.Equal("您的余额不足十元", sms.Rows[2]["text"]);
        }

        [Fact]
        public void CallHistoryExportWritesTheCallTable()
        {
            string folder = phone.NewFolder();
            Directory.CreateDirectory(folder);
            Assert.True(((SyncInterface)new CallHistorySync(new AndroidImplement(), folder)).Export());

            DataTable calls = Common.Deserialize<DataTable>(folder + @"\callhistory.dat");
            Assert.Equal("callhistory", calls.TableName);
            Assert.Equal(new object[] { 3, 1, 4 }, new[] { calls.Rows[0]["calltype"], calls.Rows[1]["calltype"], calls.Rows[2]["calltype"] });
            Assert.Equal("13800138000", calls.Rows[0]["phonenumber"]);
            Assert.Equal(new DateTime(2010, 3, 1, 12, 5, 0), calls.Rows[0]["date"]);
            Assert.Equal(65, calls.Rows[0]["duration"]);
            Assert.Equal("Li Na", calls.Rows[1]["contactname"]);
        }

        [Fact]
        public void ChangedContactWritesBack()
        {
            ContactsDB db = ContactsDB.CreateInstance(new AndroidImplement());
            Contacts contacts = db.GetContacts();
            Assert.Equal(2, contacts.StarredGroupId);
            PeopleInfo liNa = contacts[2];
            Assert.Equal("Friends", liNa.GroupName);
            liNa.State = State.Modified;
            liNa.Notes = "It's new";
            liNa.IsStarred = true;
            liNa.Phones[0].PhoneType = PhoneType.HomeTel;
            liNa.Phones.Add(new PhoneInfo(liNa) { State = State.Added, Number = "66778899", PhoneType = PhoneType.WorkTel });
            PeopleInfo added = new PeopleInfo { PersonId = 9, Owner = contacts, State = State.Added };
            added.PersonName = "New";
            added.IsStarred = false;

            using (SQLiteDataAccess access = new SQLiteDataAccess(Path.Combine(Common.GetPcSuiteTemp(), "contacts.db")))
            {
                foreach (string sql in liNa.GetSqlByState().Concat(added.GetSqlByState()))
                {
                    access.ExecuteNonQuery(sql);
                }
                DataRow person = access.ExecuteDataTable("select notes, starred from people where _id = 2").Rows[0];
                Assert.Equal("It's new", person["notes"]);
                Assert.Equal(1L, person["starred"]);
                Assert.Equal(1L, access.ExecuteScalar("select type from phones where _id = 5"));
                Assert.Equal((long)PhoneType.WorkTel, access.ExecuteScalar("select type from phones where number = '66778899'"));
                Assert.Equal(0L, access.ExecuteScalar("select count(*) from groupmembership where person = 9 and group_id = 2"));

                // Written and reset, a later edit sends only itself: no second starred membership.
                liNa.ResetState();
                liNa.State = State.Modified;
                liNa.Notes = "Again";
                foreach (string sql in liNa.GetSqlByState())
                {
                    access.ExecuteNonQuery(sql);
                }
                Assert.Equal(1L, access.ExecuteScalar("select count(*) from groupmembership where person = 2 and group_id = 2"));
            }
        }

        [Fact]
        public void SQLiteDataAccessReadsXml()
        {
            using (SQLiteDataAccess access = new SQLiteDataAccess(Path.GetTempFileName()))
            using (XmlReader reader = access.ExecuteXmlReader("select 'tea' as drink"))
            {
                Assert.True(reader.ReadToFollowing("drink"));
                Assert.Equal("tea", reader.ReadElementContentAsString());
            }
        }
    }
}
