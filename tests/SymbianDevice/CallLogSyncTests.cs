using System;
using System.Data;
using System.IO;
using SymbianDevice;
using SymbianDevice.CallLog;
using SymbianDevice.Utils;
using Xunit;

namespace SymbianDevice.Tests
{
    public class CallLogSyncTests
    {
        [Fact]
        public void ExportWritesTheCallHistoryAndImportPutsItBack()
        {
            var s = Phone.Fresh();
            foreach (var name in new[] { "Ann", "Bob" })
            {
                var w = new Win32ByteWriter();
                w.Write("2010-05-01 12:30:00"); w.Write(name); w.Write((int)CallType.CallIn); w.Write(65); w.Write("5550100");
                int id = 0;
                Assert.True(s.AddCallLog(w.Buffer, ref id));
            }
            var folder = Phone.TempDir();
            int steps = 0;
            var sync = new CallLogSync(s, folder);
            sync.SyncProgress += (sender, e) => steps = e.Step;
            Assert.True(sync.Export());
            Assert.Equal(2, steps);
            var table = AndoridSyncGuide.Common.Deserialize<DataTable>(Path.Combine(folder, "callhistory.dat"));
            Assert.Equal("callhistory", table.TableName);
            Assert.Equal(new DateTime(2010, 5, 1, 12, 30, 0), table.Rows[1]["date"]);
            Assert.Equal("Bob", table.Rows[1]["contactname"]);

            Directory.Delete(Phone.Disk(@"\\.agent\calllog"), true);
            Assert.True(sync.Import());
            byte[] got = null;
            Assert.True(s.GetCallLog(CALLLOGTYPE.CALLLOGTYPE_IN_ACCEPT, ref got, null, 0));
            var r = new Win32ByteReader(ref got);
            r.ReadInt32(); r.ReadString();
            Assert.Equal("Ann", r.ReadString());
            Assert.Equal((int)CallType.CallIn, r.ReadInt32());
        }
    }
}
