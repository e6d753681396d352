using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Xunit;

namespace PriviZo.Mobile.iPhone.Tests
{
    public class AddressBookDBTests
    {
        /// <summary>
        /// A phone without an address book gets an empty one (the version's schema), which the
        /// test fills with Ann (in Friends and Work, two phones, an e-mail and an address) and Bob
        /// (in Work, one phone); then the address book is loaded again from the phone.
        /// </summary>
        internal static AddressBookDB Load(int version)
        {
            iPhoneInterface phone = Phone.New(version);
            AddressBookDB ab = AddressBookDB.GetInstance(phone);
            Assert.True(ab.Reload());
            Phone.Sql(phone.CommonPath.AddressBook_DB, @"
                INSERT INTO ABPerson (ROWID, First, Last, FirstSort, LastSort) VALUES (1, 'Ann', 'Lee', 'Ann', 'Lee'), (2, 'Bob', 'Chan', 'Bob', 'Chan');
                INSERT INTO ABGroup (ROWID, Name) VALUES (1, 'Friends'), (2, 'Work');
                INSERT INTO ABGroupMembers (group_id, member_type, member_id) VALUES (1, 0, 1), (2, 0, 1), (2, 0, 2);
                INSERT INTO ABMultiValueLabel (ROWID, value) VALUES (1, '_$!<Mobile>!$_'), (2, '_$!<Home>!$_');
                INSERT INTO ABMultiValue (UID, record_id, property, identifier, label, value) VALUES
                    (1, 1, 3, 0, 1, '138-0000-1111'), (2, 1, 3, 1, 2, '020 1234'), (3, 1, 4, 0, 2, 'ann@example.org'), (4, 1, 5, 0, 2, ''), (5, 2, 3, 0, 1, '13900002222');
                INSERT INTO ABMultiValueEntryKey (ROWID, value) VALUES (1, 'Street'), (2, 'City');
                INSERT INTO ABMultiValueEntry (parent_id, key, value) VALUES (4, 1, '1 Main St'), (4, 2, 'Springfield');");
            Assert.True(ab.Reload());
            return ab;
        }

        static byte[] Png()
        {
            using (Bitmap bmp = new Bitmap(2, 2))
            using (MemoryStream ms = new MemoryStream())
            {
                bmp.Save(ms, ImageFormat.Png);
                return ms.ToArray();
            }
        }

        [Fact]
        public void ReadsContactsWithTheirPropertiesAndGroups()
        {
            AddressBookDB ab = Load(300);
            List<ContactPerson> all = ab.GetPersonDTOList(null, false, true);
            Assert.Equal(new[] { 2, 1 }, all.ConvertAll(p => p.ID));

            ContactPerson ann = ab.GetPersonDTO(1, true, false);
            Assert.Equal("Ann Lee", ann.ToString());
            Assert.Equal("Friends,Work", ann.GroupName);
            // Ann is in two groups: each of her four properties is listed once.
            Assert.Equal(4, ann.PropertyList.Count);
            PropertyDTO mobile = ann.PropertyList.Find(p => p.UID == 1);
            Assert.Equal("138-0000-1111", mobile.Value);
            Assert.Equal("_$!<Mobile>!$_", mobile.LabelKey);
            Assert.Equal("ann@example.org", ann.PropertyList.Find(p => p.UID == 3).Value);
            AddressDTO address = (AddressDTO)ann.PropertyList.Find(p => p.Property == PropertyTypes.Address).Value;
            Assert.Equal("1 Main St", address.Street);
            Assert.Equal("Springfield", address.City);
            Assert.Null(ann.Photo);
            // numfilter keeps the digits only.
            Assert.Equal("13800001111", all.Find(p => p.ID == 1).PropertyList.Find(p => p.UID == 1).Value);
        }

        [Fact]
        public void ReadProgressCountsPersonsNotJoinedRows()
        {
            AddressBookDB ab = Load(200);
            List<ImOrExportEventArgs> seen = new List<ImOrExportEventArgs>();
            System.EventHandler<ImOrExportEventArgs> handler = (s, e) => seen.Add(new ImOrExportEventArgs(e.Current, e.Total, e.StateText, false));
            ab.ExportContact += handler;
            try
            {
                ab.GetPersonDTOList(null, false, false, true);
            }
            finally
            {
                ab.ExportContact -= handler;
            }
            Assert.Equal(2, seen.Count);
            Assert.Equal(2, seen[1].Current);
            Assert.Equal(2, seen[1].Total);
            Assert.Equal("Ann Lee", seen[1].StateText);
        }

        [Fact]
        public void EditsMovesAndDeletesContacts()
        {
            AddressBookDB ab = Load(300);
            ContactPerson ann = ab.GetPersonDTO(1, false, false);
            ann.LastName = "O'Lee";
            ann.PropertyList.RemoveAll(p => p.UID == 2);
            ann.Photo_Src = new PhotoDTO { Data = Png() };
            ann.Photo_Thumbnail = new PhotoDTO { Data = Png() };
            // EditPerson works on the connections its caller hands in: here the phone's files.
            using (SQLiteConnection conn = Phone.Open(Phone.Device.CommonPath.AddressBook_DB))
            using (SQLiteConnection img = Phone.Open(Phone.Device.CommonPath.AddressBookImages_DB))
            {
                // Ann stays in the two groups she was read with ("Friends,Work").
                Assert.True(ab.EditPerson(ann, conn, img));
                Assert.Equal(3L, new SQLiteCommand("select count(*) from ABGroupMembers", conn).ExecuteScalar());
                Assert.Equal(2L, new SQLiteCommand("select count(*) from ABGroup", conn).ExecuteScalar());
                ann.GroupName = "Work";
                Assert.True(ab.EditPerson(ann, conn, img));
            }
            Assert.True(ab.Reload());

            ann = ab.GetPersonDTO(1, true, false);
            Assert.Equal("O'Lee", ann.LastName);
            // Moved: in Work only, no longer in Friends.
            Assert.Equal("Work", ann.GroupName);
            Assert.Equal(0, ab.GetContactCountByGroupId(1));
            Assert.Equal(2, ab.GetContactCountByGroupId(2));
            Assert.Equal(3, ann.PropertyList.Count);
            Assert.Equal(Png(), ann.Photo_Src.Data);
            Assert.NotNull(ann.Photo_Thumbnail);
            Assert.Null(ann.Photo);

            Assert.True(ab.DeletePerson(ann));
            Assert.Null(ab.GetPersonDTO(1, true, false));
            Assert.Equal(1, ab.GetContactCountByGroupId(-1));
            Assert.True(ab.Sync());
            Assert.Equal(1L, Phone.Sql(Phone.Device.CommonPath.AddressBook_DB, "select count(*) from ABPerson"));
            Assert.Equal(0L, Phone.Sql(Phone.Device.CommonPath.AddressBookImages_DB, "select count(*) from ABImage"));
        }

        [Fact]
        public void ListsPhoneNumbersAndCounts()
        {
            AddressBookDB ab = Load(100);
            DataTable work = ab.GetPersonWithPhoneNum(2, string.Empty, string.Empty, false, true);
            Assert.Equal(2, work.Rows.Count);
            DataRow ann = work.Rows.Find(1);
            Assert.Equal("Lee Ann", ann["Name"]);
            Assert.Equal("13800001111", ann["Mobile"]);
            Assert.Equal("0201234", ann["Home"]);
            Assert.Equal(1, ab.GetPersonWithPhoneNum(-1, 1, "Bo", string.Empty, true, true).Rows.Count);
            // Found by her home number, Ann still shows her mobile number too.
            Assert.Equal("13800001111", ab.GetPersonWithPhoneNum(-1, 2, "1234", string.Empty, true, true).Rows.Find(1)["Mobile"]);
            Assert.Equal(0, ab.GetPersonWithPhoneNum(-2, string.Empty, string.Empty, false, true).Rows.Count);

            Assert.Equal(2, ab.GetContactCountByGroupId(-1));
            Assert.Equal(1, ab.GetContactCountByGroupId(1));
            Assert.Equal(3, ab.GetPhoneNumbers().Rows.Count);
            Dictionary<string, string> names = ab.GetABPersonNameWithPhoneNum(true);
            Assert.Equal("Chan Bob", names["13900002222"]);
            Assert.Equal("Lee Ann", ab.GetPersonName("+86 138 0000 1111"));
        }
    }
}
