using System;
using System.IO;
using AdbStub;
using Xunit;

namespace AndoridSyncGuideTests
{
    /// <summary>
    /// One adb stand-in for the AndoridSyncGuide tests, serving a fresh phone folder built from stubs/AdbStub/phone/*.sql;
    /// the tests' other folders go beside it and are deleted with it.
    /// </summary>
    public sealed class PhoneFixture : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "phone-" + Guid.NewGuid().ToString("N"));
        public readonly string Phone;
        private readonly AdbServer server;

        public PhoneFixture()
        {
            Phone = Path.Combine(root, "phone");
            server = new AdbServer(Phone);
            server.Start();
        }

        public string NewFolder()
        {
            return Path.Combine(root, Guid.NewGuid().ToString("N"));
        }

        public void Dispose()
        {
            server.Dispose();
            Directory.Delete(root, true);
        }
    }

    [CollectionDefinition("phone")]
    public class PhoneCollection : ICollectionFixture<PhoneFixture>
    {
    }
}
