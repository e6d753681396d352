using System;
using System.IO;
using SymbianDevice;
using Xunit;

namespace SymbianDevice.Tests
{
    /// <summary>
    /// The phone of the ConnAPI stand-in (stubs/ConnAPI) is a folder that CONNAPI_PHONE names before
    /// the library initialises; it is connected while the folder exists.
    /// </summary>
    static class Phone
    {
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "symbian-phone-" + Guid.NewGuid().ToString("N"));

        static Phone()
        {
            Environment.SetEnvironmentVariable("CONNAPI_PHONE", Root);
            Directory.CreateDirectory(Root);
        }

        /// <summary>The library, initialised once the phone folder is set.</summary>
        public static Symbian Library
        {
            get { return Symbian.Instance; }
        }

        /// <summary>\\c:\Data\x as a path in the phone folder</summary>
        public static string Disk(string phonePath)
        {
            return Path.Combine(Root, phonePath.TrimStart('\\').Replace(":", "").Replace('\\', '/'));
        }

        /// <summary>An empty phone, connected, with the agent installed by the library's own check.</summary>
        public static Symbian Fresh()
        {
            foreach (var d in Directory.GetDirectories(Root)) Directory.Delete(d, true);
            foreach (var f in Directory.GetFiles(Root)) File.Delete(f);
            var s = Library;
            if (!s.IsConnected) s.ConnectToDevice();
            Assert.True(s.IsConnected);
            Assert.True(s.CheckServerInstalledEx());
            return s;
        }

        public static string TempDir()
        {
            var d = Path.Combine(Path.GetTempPath(), "symbian-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(d);
            return d;
        }
    }
}
