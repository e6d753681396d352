using System;
using System.IO;
using AdbStub;
using Xunit;

namespace AndoridSyncGuideTests
{
    /// <summary>
    /// One adb stand-in for the 001 tests, serving a fresh phone folder built from stubs/AdbStub/phone/*.sql.
    /// </summary>
    public sealed class PhoneFixture : IDisposable
    {
        public readonly string Phone = NewFolder();
        private readonly AdbServer server;

        public PhoneFixture()
        {
            server = new AdbServer(Phone);
            server.Start();
        }

        public static string NewFolder()
        {
            return Path.Combine(Path.GetTempPath(), "t001-" + Guid.NewGuid().ToString("N"));
        }

        public void Dispose()
        {
            server.Dispose();
            Directory.Delete(Phone, true);
        }
    }

    [CollectionDefinition("phone")]
    public class PhoneCollection : ICollectionFixture<PhoneFixture>
    {
    }
}
