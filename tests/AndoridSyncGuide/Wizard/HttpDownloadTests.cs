using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using AndoridSyncGuide;
using Xunit;

public class HttpDownloadTests : IDisposable
{
    private readonly string folder = Path.Combine(Path.GetTempPath(), "http-" + Guid.NewGuid().ToString("N"));
    private readonly string recordFolder = DownLoadManage.downLoadCfgdbdir;

    public HttpDownloadTests()
    {
        Directory.CreateDirectory(folder);
        DownLoadManage.downLoadCfgdbdir = folder + Path.DirectorySeparatorChar;
    }

    public void Dispose()
    {
        DownLoadManage.downLoadCfgdbdir = recordFolder;
        Directory.Delete(folder, true);
    }

    [Fact]
    public void DownloadsWithProgressAndLeavesNoRecord()
    {
        byte[] body = new byte[300 * 1024];
        new Random(6).NextBytes(body);
        using (LocalHttpServer server = new LocalHttpServer(s => LocalHttpServer.Respond(s, "200 OK", body, body.Length)))
        {
            string file = Path.Combine(folder, "AndroidDriver.zip");
            List<DownLoadState> states = new List<DownLoadState>();
            long received = 0;
            bool ok = new HttpDownload().HttpDownloadFile(server.Url("AndroidDriver.zip"), file, a => { states.Add(a.State); received = a.ReceiveLength; });

            Assert.True(ok);
            Assert.Equal(body, File.ReadAllBytes(file));
            Assert.Equal(DownLoadState.Prepare, states[0]);
            Assert.Contains(DownLoadState.DownLoading, states);
            Assert.Equal(DownLoadState.Finished, states[states.Count - 1]);
            Assert.Equal(body.Length, received);
            Assert.False(File.Exists(file + ".temp"));
            Assert.Null(DownLoadManage.GetInstance().GetDownInfo(server.Url("AndroidDriver.zip")));
        }
    }

    [Fact]
    public void FailedRequestReturnsFalse()
    {
        using (LocalHttpServer server = new LocalHttpServer(s => LocalHttpServer.Respond(s, "404 Not Found", new byte[0], 0)))
        {
            string file = Path.Combine(folder, "AndroidDriver.zip");
            List<DownLoadState> states = new List<DownLoadState>();
            bool ok = new HttpDownload().HttpDownloadFile(server.Url("AndroidDriver.zip"), file, a => states.Add(a.State));

            Assert.False(ok);
            Assert.Equal(DownLoadState.Timeout, Assert.Single(states));
            Assert.False(File.Exists(file));
        }
    }

    [Fact]
    public void FinishedRecordIsMovedIntoPlaceWithoutRequest()
    {
        using (LocalHttpServer server = new LocalHttpServer(s => LocalHttpServer.Respond(s, "200 OK", new byte[10], 10)))
        {
            string url = server.Url("AndroidDriver.zip");
            string file = Path.Combine(folder, "AndroidDriver.zip");
            File.WriteAllText(file + ".temp", "complete");
            File.WriteAllText(file, "stale");
            DownLoadManage.GetInstance().InsertDownInfo(new DownTaskConfig("AndroidDriver.zip", url, DownloadStates.Downloading.ToString(), file + ".temp", file, 8, 8, DateTime.Now));

            Assert.True(new HttpDownload().HttpDownloadFile(url, file));
            Assert.Equal("complete", File.ReadAllText(file));
            Assert.Equal(0, server.Requests);
            Assert.Null(DownLoadManage.GetInstance().GetDownInfo(url));
        }
    }

    [Fact]
    public void ShortBodyEndsAsFailure()
    {
        using (LocalHttpServer server = new LocalHttpServer(s => LocalHttpServer.Respond(s, "200 OK", new byte[100], 1000)))
        {
            string file = Path.Combine(folder, "AndroidDriver.zip");
            Task<bool> download = Task.Run(() => new HttpDownload().HttpDownloadFile(server.Url("AndroidDriver.zip"), file));

            Assert.True(download.Wait(TimeSpan.FromSeconds(30)), "the download never ends");
            Assert.False(download.Result);
            Assert.False(File.Exists(file));
            Assert.Equal(100, DownLoadManage.GetInstance().GetDownInfo(server.Url("AndroidDriver.zip")).DownloadSize);
        }
    }
}
