using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AndoridSyncGuide;
using DriverDetchor;
using Xunit;

namespace AndoridSyncGuideTests
{
    // ExportAgent "<folder>|<language file>" run from its Main, with the adb, registry and driver stand-ins.
    [Collection("phone")]
    public class WizardTests : IDisposable
    {
        private readonly PhoneFixture phone;
        private readonly string folder;

        public WizardTests(PhoneFixture phone)
        {
            this.phone = phone;
            folder = phone.NewFolder();
            WinHost.Prepare("unplug-all");
            WinHost.Prepare("service", "androidusb", "4");
        }

        public void Dispose()
        {
            typeof(LanguageManager).GetField("langManager", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        private string Language(string text)
        {
            string file = phone.NewFolder() + ".lang";
            File.WriteAllText(file, text);
            return file;
        }

        private static bool[] Checks(Wizard w)
        {
            return w.Ui(() => w.Get<ListView>("lvwExport").Items.Cast<ListViewItem>().Select(i => i.Checked).ToArray());
        }

        private static void Cancel(Wizard w)
        {
            w.Click("nd_btn_Cancel");
            Assert.Equal("是否要放弃进行一键转机？", w.Answer(DialogResult.Yes));
        }

        [Fact]
        public void StartOpensTheWizardAtStep4WithEveryItemCheckedAndCancelRemovesItsFolder()
        {
            AndroidExportForm form = Wizard.Run(folder + "|", w =>
            {
                Assert.Equal(4, w.Step);
                Assert.True(w.Ui(() => w.Get<Panel>("pnl_Step_4").Visible && w.Get<ndButton>("btnNext").Enabled));
                Assert.Equal(new[] { "ItemAddressBook", "ItemSMS", "ItemCallHistory", "ItemCalendar" },
                    w.Ui(() => w.Get<ListView>("lvwExport").Items.Cast<ListViewItem>().Select(i => i.Name).ToArray()));
                Assert.All(Checks(w), Assert.True);
                // The WM skin: white text on its buttons.
                Assert.Equal(Color.White, w.Ui(() => w.Get<ndButton>("btnNext").ndTextColor));
                Assert.NotNull(w.Ui(() => w.Get<ndButton>("btnNext").ndImageMouseLeave));
                Assert.True(Directory.Exists(Path.Combine(folder, "android(" + DateTime.Now.ToString("yyyy-MM-dd") + ")")));
                Cancel(w);
            });
            Assert.Equal(DialogResult.Cancel, form.DialogResult);
            Assert.Empty(Directory.GetDirectories(folder));
        }

        [Fact]
        public void InputWithoutBarDoesNothing()
        {
            Wizard.Main(folder);
            Assert.False(Directory.Exists(folder));
        }

        [Fact]
        public void LanguageFileReplacesTheBuiltInTexts()
        {
            string lang = Language("AndroidSyncGuide.Message.ExportFromAndroid=Export from Android\r\nAndroidSyncGuide.Button.Next = Next\r\n");
            Wizard.Run(folder + "|" + lang, w =>
            {
                Assert.Equal("Export from Android", w.Ui(() => w.Form.Text));
                Assert.Equal("Next", w.Ui(() => w.Get<ndButton>("btnNext").ndText));
                Assert.Equal("取消", w.Ui(() => w.Get<ndButton>("nd_btn_Cancel").ndText));
                Cancel(w);
            });
        }

        [Fact]
        public void Step1WaitsForAPhoneWhoseArrivalMovesOnToStep2()
        {
            WinHost.RemoveService("androidusb");
            Wizard.Run(folder + "|", w =>
            {
                Assert.Equal(1, w.Step);
                Assert.False(w.Ui(() => w.Get<ndButton>("btnNext").Enabled));

                string id = WinHost.Plug(WinHost.Android);
                w.Ui(() => { WinHost.Arrival(w.Get<MSG_X>("frmMsg"), @"\\?\" + id.Replace('\\', '#') + "#{A5DCBF10-6530-11D2-901F-00C04FB951ED}"); return 0; });
                Assert.Equal(2, w.Step);
                Assert.True(w.Ui(() => w.Get<Panel>("pnl_Step_2").Visible && w.Get<ndButton>("btnNext").Enabled));
                Cancel(w);
            });
        }

        [Fact]
        public void Steps2And3DownloadUnzipAndInstallTheDriverAfterARetry()
        {
            WinHost.RemoveService("androidusb");
            WinHost.Plug(WinHost.Android);
            File.Delete(WinHost.Log);
            // The package: the INF and the helper (stubs/AndroidDriver).
            string package = phone.NewFolder();
            Directory.CreateDirectory(package);
            File.Copy(Path.Combine(WinHost.Stubs, "androidusb.INF"), Path.Combine(package, "androidusb.INF"));
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "x64InstallProcess.exe"), Path.Combine(package, "x64InstallProcess.exe"));
            ZipFile.CreateFromDirectory(package, package + ".zip");
            byte[] body = File.ReadAllBytes(package + ".zip");
            string downloads = Path.Combine(phone.NewFolder(), "Pc Suite");
            string[] saved = { EnvironmentCheck.downloadFileString, EnvironmentCheck.downloadFolderString, DownLoadManage.downLoadCfgdbdir };
            EnvironmentCheck.downloadFileString = Path.Combine(downloads, "AndroidDriver.zip");
            EnvironmentCheck.downloadFolderString = Path.Combine(downloads, "AndroidDriver");
            DownLoadManage.downLoadCfgdbdir = downloads + "/";
            string lang = Language("iPhoneSyncGuide.Label.InstallSucceed=Installed");
            // The first request fails, the retry is served.
            int requests = 0;
            using (LocalHttpServer server = new LocalHttpServer(s =>
            {
                if (++requests == 1) LocalHttpServer.Respond(s, "404 Not Found", new byte[0], 0);
                else LocalHttpServer.Respond(s, "200 OK", body, body.Length);
            }))
            {
                Environment.SetEnvironmentVariable(EnvironmentCheck.DriverUrlSetting, server.Url("AndroidDriver.zip"));
                try
                {
                    Wizard.Run(folder + "|" + lang, w =>
                    {
                        Assert.Equal(2, w.Step);
                        List<string> received = new List<string>();
                        w.Ui(() => { Label l = w.Get<Label>("lblPercentage"); l.TextChanged += delegate { received.Add(l.Text); }; return 0; });
                        w.Click("btnNext");
                        Assert.StartsWith("由于网络原因,组件下载失败", w.Answer(DialogResult.Yes));
                        w.Until(() => w.Get<Label>("lblDownloadComponent").Text == "Installed");
                        Assert.Equal(3, w.Step);
                        Assert.Contains("已完成：" + Common.FormatFileSize(body.Length), received);
                        Assert.Equal(2, server.Requests);

                        w.Click("btnNext");
                        w.Until(() => w.Step == 4);
                        Cancel(w);
                    });
                }
                finally
                {
                    Environment.SetEnvironmentVariable(EnvironmentCheck.DriverUrlSetting, null);
                    EnvironmentCheck.downloadFileString = saved[0];
                    EnvironmentCheck.downloadFolderString = saved[1];
                    DownLoadManage.downLoadCfgdbdir = saved[2];
                }
            }
            Assert.Contains("RUNDLL32.EXE SETUPAPI.DLL,InstallHinfSection androidusb.Dev.NT 132 " + Path.Combine(downloads, "AndroidDriver") + @"\androidusb.INF", File.ReadAllLines(WinHost.Log));
            Assert.True(DriverHelper.EnumUsbDriver(DriverHelper.GetAndroidDriverInfo(true)).Single().CurrentDevice.IsInstallDriver);
        }

        [Fact]
        public void Step4SelectsAllNoneOrTheInverseAndWillNotGoOnWithNothingChecked()
        {
            Wizard.Run(folder + "|", w =>
            {
                w.Click("btnSelectNon");
                w.Until(() => w.Get<ListView>("lvwExport").CheckedItems.Count == 0);
                w.Click("btnNext");
                Assert.Equal("没有可导的出数据项！", w.Answer(DialogResult.OK));
                Assert.Equal(4, w.Step);

                w.Ui(() => w.Get<ListView>("lvwExport").Items[1].Checked = true);
                w.Click("btnSelectInv");
                w.Until(() => !w.Get<ListView>("lvwExport").Items[1].Checked);
                Assert.Equal(new[] { true, false, true, true }, Checks(w));
                w.Click("btnSelectAll");
                w.Until(() => w.Get<ListView>("lvwExport").CheckedItems.Count == 4);
                Cancel(w);
            });
        }

        [Fact]
        public void Step5ExportsTheCheckedItemsWithProgressAndClosesWithOk()
        {
            List<string> progress = new List<string>();
            AndroidExportForm form = Wizard.Run(folder + "|", w =>
            {
                w.Ui(() =>
                {
                    w.Get<ListView>("lvwExport").Items["ItemCallHistory"].Checked = false;
                    Label l = w.Get<Label>("lblMain");
                    l.TextChanged += delegate { progress.Add(l.Text); };
                    return 0;
                });
                w.Click("btnNext");
            });
            Assert.Equal(DialogResult.OK, form.DialogResult);
            Assert.Equal(new[] { "数据读取总进度...( 1/3 )", "数据读取总进度...( 2/3 )", "数据读取总进度...( 3/3 )" }, progress);
            string dir = Assert.Single(Directory.GetDirectories(folder));
            Assert.Equal("android(" + DateTime.Now.ToString("yyyy-MM-dd") + ")", Path.GetFileName(dir));
            Assert.Equal(new[] { "SyncInfo.dat", "calendar.dat", "sms.dat" }, Directory.GetFiles(dir).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));
            Assert.NotEmpty(Directory.GetFiles(Path.Combine(dir, "Contact")));
            DataTable info = Common.Deserialize<DataTable>(Path.Combine(dir, "SyncInfo.dat"));
            Assert.Equal(new[] { "ItemAddressBook", "ItemSMS", "ItemCalendar" }, info.Rows.Cast<DataRow>().Select(r => (string)r["key"]));
        }

        [Fact]
        public void CancelDuringTheExportStopsItAndRemovesTheFolder()
        {
            AndroidExportForm form = Wizard.Run(folder + "|", w =>
            {
                w.Click("btnNext");
                Cancel(w);
                Assert.Equal("Android数据导出失败", w.Answer(DialogResult.OK));
            });
            Assert.Equal(DialogResult.Cancel, form.DialogResult);
            Assert.Empty(Directory.GetFileSystemEntries(folder));
        }
    }
}
