using System.IO;
using System.Linq;
using Xunit;

namespace SymbianDevice.Tests
{
    public class AppTests
    {
        [Fact]
        public void PackagesInstallListAndUninstall()
        {
            var s = Phone.Fresh();
            var pc = Phone.TempDir();
            File.WriteAllBytes(Path.Combine(pc, "game.sis"), new byte[300]);
            File.WriteAllBytes(Path.Combine(pc, "tool.jar"), new byte[200]);
            Assert.True(s.InstallSis(Path.Combine(pc, "game.sis"), null));
            Assert.True(s.InstallJava(Path.Combine(pc, "tool.jar"), null, null));
            var apps = s.GetApplicationList();
            Assert.Equal(new[] { "game", "tool", "zenraLor" }, apps.Select(a => a.Name).OrderBy(n => n).ToArray());
            var game = apps.Single(a => a.Name == "game");
            Assert.Equal(300u, game.ApplicationSize);
            Assert.Equal(2u, apps.Single(a => a.Name == "tool").ApplicationType);
            Assert.True(s.UnInstallApp(game.Name, game.UID));
            Assert.DoesNotContain("game", s.GetApplicationList().Select(a => a.Name));
        }

        [Fact]
        public void AMissingPackageIsNotInstalled()
        {
            var s = Phone.Fresh();
            Assert.False(s.InstallSis(Path.Combine(Phone.TempDir(), "none.sis"), null));
            Assert.False(s.InstallSis(null, null));
        }
    }
}
