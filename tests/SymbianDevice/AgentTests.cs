using System;
using System.IO;
using System.Linq;
using SymbianDevice;
using SymbianDevice.Utils;
using Xunit;

namespace SymbianDevice.Tests
{
    public class AgentTests
    {
        static byte[] Fields(params object[] values)
        {
            var w = new Win32ByteWriter();
            foreach (var v in values)
            {
                if (v is string) w.Write((string)v); else w.Write((int)v);
            }
            return w.Buffer;
        }

        static byte[] Id(int id, byte[] record = null)
        {
            return BitConverter.GetBytes(id).Concat(record ?? new byte[0]).ToArray();
        }

        [Fact]
        public void CallLogAddGetDelete()
        {
            var s = Phone.Fresh();
            var call = Fields("2010-05-01 12:30:00", "Ann", 3, 65, "5550100");
            int id = 0, response = -9;
            byte[] got = null;
            Assert.True(s.AddCallLog(call, ref id));
            Assert.True(id > 0);
            Assert.True(s.GetCallLog(CALLLOGTYPE.CALLLOGTYPE_ALL, ref got, null, 0));
            Assert.Equal(Id(id, call), got);
            Assert.True(s.GetCallLog(CALLLOGTYPE.CALLLOGTYPE_OUT_ACCEPT, ref got, null, 0));
            Assert.Empty(got);
            Assert.True(s.DelCallLog(Id(id), ref response, null, 0));
            Assert.Equal(0, response);
            Assert.True(s.GetCallLog(CALLLOGTYPE.CALLLOGTYPE_ALL, ref got, null, 0));
            Assert.Empty(got);
        }

        [Fact]
        public void CalendarAddEditGetDelete()
        {
            var s = Phone.Fresh();
            int id = 0, response = -9;
            byte[] got = null;
            Assert.True(s.AddCalendar(Fields("Dentist", "2010-05-02 09:00"), ref id));
            Assert.True(s.EditCalendar(Id(id, Fields("Dentist", "2010-05-03 09:00")), ref response));
            Assert.Equal(0, response);
            Assert.True(s.GetCalendarDetailFromOID(Id(id), ref got, null, 0));
            Assert.Equal(Id(id, Fields("Dentist", "2010-05-03 09:00")), got);
            Assert.True(s.GetAllCalendar(ref got, null, 0));
            Assert.Equal(Id(id, Fields("Dentist", "2010-05-03 09:00")), got);
            int june = 0;
            Assert.True(s.AddCalendar(Fields("Party", "2010-06-01 20:00"), ref june));
            Assert.True(s.GetCalendarByDate("2010-05-03", "2010-05-04", ref got, null, 0));
            Assert.Equal(Id(id, Fields("Dentist", "2010-05-03 09:00")), got);
            Assert.True(s.DelCalendar(Id(id, Id(june)), ref response, null, 0));
            Assert.Equal(0, response);
            Assert.True(s.GetAllCalendar(ref got, null, 0));
            Assert.Empty(got);
        }

        [Fact]
        public void SmsFoldersMessagesFlagsSendDeleteAndNewMessages()
        {
            var s = Phone.Fresh();
            byte[] got = null;
            Assert.True(s.GetAllSMSFolder(ref got, null, 0));
            var r = new Win32ByteReader(ref got);
            r.ReadInt32(); r.ReadString(); r.ReadInt32();
            Assert.Equal("Outbox", r.ReadString());
            int id = 0, sent = 0, response = -9;
            var time = new DateTime(2010, 5, 1, 8, 0, 0);
            Assert.True(s.CreateMessageInFolder(3, "Bob", "5550101", "", "", "hello", time, 0, ref id));
            Assert.True(id > 0);
            Assert.True(s.SetSMSFlags(3, id, 1, ref response));
            Assert.Equal(0, response);
            Assert.True(s.GetAllSMSByFolderID(3, ref got, null, 0));
            var w = new Win32ByteWriter();
            w.Write("5550101"); w.Write("Bob"); w.Write("hello"); w.Write(time); w.Write(1);
            Assert.Equal(Id(id, w.Buffer), got);
            Assert.True(s.SendSMS("5550102", "hi", ref sent));
            Assert.True(s.GetAllSMSByFolderID(4, ref got, null, 0));
            Assert.Equal(Id(sent, Fields("5550102", "hi", 4)), got);
            Assert.True(s.DeleteSMS(3, id, ref response));
            Assert.Equal(0, response);
            Assert.True(s.GetAllSMSByFolderID(3, ref got, null, 0));
            Assert.Empty(got);

            var notice = Phone.Disk(@"\\c:\Data\ZenraLor\WResponse.nd");
            File.WriteAllText(notice, "new");
            s.CheckNewSms();
            Assert.False(File.Exists(notice));
        }

        [Fact]
        public void ContactsAndSimContacts()
        {
            var s = Phone.Fresh();
            var ann = Fields("Ann", "5550103");
            int id = 0, response = -9, sim = 0;
            byte[] got = null;
            Assert.True(s.AddContact(ann, ref id));
            Assert.True(s.GetContact(id, ref got, ref response, null, 0));
            Assert.Equal(Id(id, ann), got);
            Assert.True(s.EditContact(Id(id, Fields("Carl", "5550104")), ref response));
            Assert.True(s.GetAllContact(ref got, ref response, null, 0));
            Assert.Equal(Id(id, Fields("Carl", "5550104")), got);
            Assert.True(s.GetAllContactDetail(ref got, ref response, null, 0));
            Assert.Equal(Id(id, Fields("Carl", "5550104")), got);
            Assert.True(s.DeleteContact(Id(id), ref response, 0));
            Assert.Equal(0, response);
            Assert.True(s.GetContact(id, ref got, ref response, null, 0));
            Assert.Equal(-1, response);

            Assert.True(s.SIMWriteContact(Fields("Dora", "5550105"), ref sim, 0));
            Assert.True(s.SIMReadContact(ref got, ref response, null, 0));
            Assert.Equal(Id(sim, Fields("Dora", "5550105")), got);
            Assert.True(s.SIMDeleteContact(Id(sim), ref response, 0));
            Assert.True(s.SIMReadContact(ref got, ref response, null, 0));
            Assert.Empty(got);
        }

        [Fact]
        public void ContactNumberSetAndReadBack()
        {
            var s = Phone.Fresh();
            const int name = (int)ESymbianContactField.EPbkFieldIdFirstName, mobile = (int)ESymbianContactField.EPbkFieldIdPhoneNumberMobile;
            int id = 0, response = -9;
            byte[] got = null;
            Assert.True(s.AddContact(Fields(name, "Ann", mobile, "5550103"), ref id));
            Assert.True(s.SetContactOtherDetail((uint)id, mobile, "5550199", ref response));
            Assert.Equal(0, response);
            Assert.True(s.GetContactOtherDetail((uint)id, mobile, ref got, ref response));
            Assert.Equal(Fields("5550199"), got);
            Assert.True(s.GetContact(id, ref got, ref response, null, 0));
            Assert.Equal(Id(id, Fields(name, "Ann", mobile, "5550199")), got);
        }

        [Fact]
        public void ALongAnswerArrivesInPiecesThroughTheCallback()
        {
            var s = Phone.Fresh();
            var big = Fields(new string('y', 3000));
            int id = 0, response = 0, pieces = 0;
            bool finished = false;
            byte[] got = null;
            Assert.True(s.AddContact(big, ref id));
            Assert.True(s.GetAllContact(ref got, ref response, (chunk, last, appData) => { pieces++; finished = last && appData == 7; return true; }, 7));
            Assert.Equal(Id(id, big), got);
            Assert.True(pieces > 1);
            Assert.True(finished);
        }

        [Fact]
        public void WithoutTheAgentOrWhenCancelledCommandsFail()
        {
            var s = Phone.Fresh();
            byte[] got = null;
            int response = 0;
            BoolHandle cancel = () => true;
            s.CheckIsCancel += cancel;
            try
            {
                Assert.False(s.GetAllContact(ref got, ref response, null, 0));
            }
            finally
            {
                s.CheckIsCancel -= cancel;
            }
            Directory.Delete(Phone.Disk(@"\\c:\Data\ZenraLor"), true);
            Assert.False(s.GetAllContact(ref got, ref response, null, 0));
        }
    }
}
