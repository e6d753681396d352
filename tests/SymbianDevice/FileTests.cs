using System.IO;
using System.Linq;
using SymbianDevice;
using Xunit;

namespace SymbianDevice.Tests
{
    public class FileTests
    {
        const string Test = @"\\c:\Data\Test";

        [Fact]
        public void FoldersTravelBothWaysAndAreRenamedAndDeleted()
        {
            var s = Phone.Fresh();
            var pc = Phone.TempDir();
            Directory.CreateDirectory(Path.Combine(pc, "pics", "sub", "deep"));
            File.WriteAllText(Path.Combine(pc, "pics", "a.txt"), "alpha");
            File.WriteAllBytes(Path.Combine(pc, "pics", "sub", "b.bin"), Enumerable.Range(0, 10000).Select(i => (byte)i).ToArray());
            File.WriteAllText(Path.Combine(pc, "pics", "sub", "deep", "c.txt"), "gamma");
            Assert.True(s.CreateFolder(Test));
            long done = 0, total = 0;
            Symbian.DataTransfering progress = (long all, long completed, string path, ref bool cancel) => { total = all; done = completed; };
            bool? ok = null;
            Assert.True(s.UpLoadFile(Path.Combine(pc, "pics"), Test, progress, (success, canceled, path) => ok = success && !canceled));
            Assert.True(ok);
            Assert.True(done > 0 && done == total);
            Assert.Equal("sub", s.GetFolders(Test + @"\pics").Single().Name);
            Assert.Equal(5u, s.GetFiles(Test + @"\pics").Single(f => f.Name == "a.txt").FileSize);
            Assert.True(s.FileExist(Test + @"\pics\sub\deep\c.txt"));
            Assert.True(s.IsFolder(Test + @"\pics\sub"));
            Assert.False(s.IsFolder(Test + @"\pics\a.txt"));

            var back = Phone.TempDir();
            Assert.True(s.DownLoadFile(Test + @"\pics", back, progress, null));
            Assert.Equal("alpha", File.ReadAllText(Path.Combine(back, "pics", "a.txt")));
            Assert.Equal(File.ReadAllBytes(Path.Combine(pc, "pics", "sub", "b.bin")), File.ReadAllBytes(Path.Combine(back, "pics", "sub", "b.bin")));
            Assert.Equal("gamma", File.ReadAllText(Path.Combine(back, "pics", "sub", "deep", "c.txt")));
            Assert.True(s.DownLoadFile(Test + @"\pics\a.txt", back, null, null));
            Assert.Equal("alpha", File.ReadAllText(Path.Combine(back, "a.txt")));

            Assert.True(s.Rename(Test + @"\pics\a.txt", "z.txt"));
            Assert.True(s.Rename(Test + @"\pics\sub", "sub2"));
            Assert.Equal("gamma", File.ReadAllText(Phone.Disk(Test + @"\pics\sub2\deep\c.txt")));
            Assert.True(File.Exists(Phone.Disk(Test + @"\pics\z.txt")));

            Assert.True(s.Delete(Test + @"\pics\z.txt"));
            Assert.False(s.FileExist(Test + @"\pics\z.txt"));
            Assert.True(s.Delete(Test + @"\pics"));
            Assert.False(Directory.Exists(Phone.Disk(Test + @"\pics")));
            Assert.Empty(s.GetFolders(Test));
        }

        [Fact]
        public void ACancelledUploadLeavesNothingAndTheNextOneRuns()
        {
            var s = Phone.Fresh();
            var file = Path.Combine(Phone.TempDir(), "big.bin");
            File.WriteAllBytes(file, new byte[20000]);
            bool? canceled = null;
            Assert.False(s.UpLoadFile(file, @"\\c:\Data", (long all, long completed, string path, ref bool cancel) => cancel = true,
                (success, wasCanceled, path) => canceled = wasCanceled));
            Assert.True(canceled);
            Assert.False(s.FileExist(@"\\c:\Data\big.bin"));
            Assert.True(s.UpLoadFile(file, @"\\c:\Data", (long all, long completed, string path, ref bool cancel) => { }, null));
            Assert.Equal(20000, new FileInfo(Phone.Disk(@"\\c:\Data\big.bin")).Length);
        }
    }
}
