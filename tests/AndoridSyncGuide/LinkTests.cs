using System;
using System.IO;
using System.Threading;
using AdbStub;
using AndoridSyncGuide;
using AndoridSyncGuide.AndroidDevice;
using Xunit;

namespace AndoridSyncGuideTests
{
    [Collection("phone")]
    public class LinkTests
    {
        private readonly PhoneFixture phone;

        public LinkTests(PhoneFixture phone)
        {
            this.phone = phone;
        }

        [Fact]
        public void ConnectFollowsThePhone()
        {
            AndroidImplement adb = new AndroidImplement();
            AutoResetEvent changed = new AutoResetEvent(false);
            adb.Connect += delegate { changed.Set(); };
            adb.Initalize();
            Assert.True(changed.WaitOne(5000));
            Assert.True(adb.IsConnected);

            Directory.Move(phone.Phone, phone.Phone + ".away");
            try
            {
                Assert.True(changed.WaitOne(5000));
                Assert.False(adb.IsConnected);
                Assert.False(adb.CheckConnected());
            }
            finally
            {
                Directory.Move(phone.Phone + ".away", phone.Phone);
            }
            Assert.True(changed.WaitOne(5000));
            Assert.True(adb.IsConnected);
        }

        [Fact]
        public void DownloadFileCreatesTheFolderAndFailsCleanlyOnAMissingFile()
        {
            string local = Path.Combine(phone.NewFolder(), "a", "calendar.db");
            AndroidImplement adb = new AndroidImplement();
            Assert.Equal(TransferResult.Success, adb.DownloadFile("/data/data/com.android.providers.calendar/databases/calendar.db", local));
            Assert.Equal(new FileInfo(Path.Combine(phone.Phone, "data/data/com.android.providers.calendar/databases/calendar.db")).Length, new FileInfo(local).Length);

            Assert.Equal(TransferResult.Fail, adb.DownloadFile("/sdcard/none.txt", local + ".none"));
            Assert.False(File.Exists(local + ".none"));

            string nested = Path.Combine(phone.NewFolder(), "b", "c");
            Assert.True(Common.CheckFolder(nested));
        }

        [Fact]
        public void ShellAndTransfer()
        {
            Assert.Equal("hello phone\n", AdbHelper.ExecuteRemoteCommand("echo hello phone", AdbServer.Serial));
            Assert.Equal(new string('x', 20000), AdbHelper.ExecuteRemoteCommand("head -c 20000 /dev/zero | tr '\\0' x", AdbServer.Serial));

            // three 64 KB chunks and a bit
            byte[] data = new byte[200000];
            new Random(1).NextBytes(data);
            string local = Path.Combine(phone.NewFolder(), "up.bin");
            Directory.CreateDirectory(Path.GetDirectoryName(local));
            File.WriteAllBytes(local, data);

            AndroidTransferEventArgs push = new AndroidTransferEventArgs();
            new Transfer(AdbServer.Serial).DoPushFile(local, "/sdcard/up.bin", push);
            Assert.Equal(TransferResult.Success, push.Result);
            Assert.Equal(data, File.ReadAllBytes(Path.Combine(phone.Phone, "sdcard/up.bin")));
            Assert.Equal(push.Total, push.Transfered);

            AndroidTransferEventArgs pull = new AndroidTransferEventArgs();
            new Transfer(AdbServer.Serial).DoPullFile("/sdcard/up.bin", local + ".back", pull);
            Assert.Equal(TransferResult.Success, pull.Result);
            Assert.Equal(data, File.ReadAllBytes(local + ".back"));
            Assert.Equal(data.Length, pull.Total);
            Assert.Equal(pull.Total, pull.Transfered);
        }
    }
}
