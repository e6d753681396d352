using System;
using System.IO;
using System.IO.Compression;
using AndoridSyncGuide;
using Xunit;

public class ZipHelperTests
{
    [Fact]
    public void UnzipOverwritesAndReportsBadPackage()
    {
        string folder = Path.Combine(Path.GetTempPath(), "zip-" + Guid.NewGuid().ToString("N"));
        string source = Path.Combine(folder, "source");
        string dest = Path.Combine(folder, "AndroidDriver");
        Directory.CreateDirectory(Path.Combine(source, "amd64"));
        File.WriteAllText(Path.Combine(source, "androidusb.INF"), "new");
        File.WriteAllText(Path.Combine(source, "amd64", "x64InstallProcess.exe"), "x64");
        ZipFile.CreateFromDirectory(source, Path.Combine(folder, "AndroidDriver.zip"));
        Directory.CreateDirectory(dest);
        File.WriteAllText(Path.Combine(dest, "androidusb.INF"), "old");
        File.WriteAllText(Path.Combine(folder, "bad.zip"), "not a zip");
        try
        {
            Assert.Equal(1, ZipHelper.unzip(Path.Combine(folder, "AndroidDriver.zip"), dest));
            Assert.Equal("new", File.ReadAllText(Path.Combine(dest, "androidusb.INF")));
            Assert.Equal("x64", File.ReadAllText(Path.Combine(dest, "amd64", "x64InstallProcess.exe")));
            Assert.NotEqual(1, ZipHelper.unzip(Path.Combine(folder, "bad.zip"), dest));
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }
}
