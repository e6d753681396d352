using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using DriverDetchor;

namespace AndoridSyncGuide
{
    /// <summary>
    /// 环境检查: is the Android USB driver installed, and where its package is downloaded from and
    /// unpacked to.
    /// </summary>
    public static class EnvironmentCheck
    {
        /// <summary>
        /// The setting that holds the address of the driver package (an environment variable);
        /// tests and tries point it at a server on this machine.
        /// </summary>
        public const string DriverUrlSetting = "ANDROID_DRIVER_URL";

        /// <summary>
        /// 驱动包 (zip) 的本地路径
        /// </summary>
        public static string downloadFileString = DownLoadManage.downLoadCfgdbdir + "AndroidDriver.zip";

        /// <summary>
        /// 驱动包解压目录, holding androidusb.INF and x64InstallProcess.exe
        /// </summary>
        public static string downloadFolderString = DownLoadManage.downLoadCfgdbdir + "AndroidDriver";

        /// <summary>
        /// True when the Android USB driver is installed: its service is registered, as DriverHelper
        /// reads a device's driver. A phone need not be attached.
        /// </summary>
        public static bool ComponentOK()
        {
            return RegistryHelper.IsRegeditExist(@"SYSTEM\CurrentControlSet\Services", "androidusb");
        }

        /// <summary>
        /// The packages to download: address → local path.
        /// </summary>
        public static Dictionary<string, string> GetNeedSoftDownloadUrls()
        {
            Dictionary<string, string> urls = new Dictionary<string, string>();
            urls.Add(Environment.GetEnvironmentVariable(DriverUrlSetting) ?? "http://localhost:8080/AndroidDriver.zip", downloadFileString);
            return urls;
        }

        /// <summary>
        /// Starts the downloads one after another on a worker thread and returns their local paths at
        /// once; callback reports each download's progress and end.
        /// </summary>
        public static List<string> DownloadSoft(Dictionary<string, string> urls, HttpDownloadCallBack callback)
        {
            Thread thread = new Thread(delegate()
            {
                foreach (KeyValuePair<string, string> url in urls)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(url.Value));
                    new HttpDownload().HttpDownloadFile(url.Key, url.Value, callback);
                }
            });
            thread.IsBackground = true;
            thread.Start();
            return new List<string>(urls.Values);
        }

        public static bool JudgeLocalDriverFolderExist()
        {
            return Directory.Exists(downloadFolderString);
        }

        public static bool JudgeLocalDriverFileExist()
        {
            return File.Exists(downloadFileString);
        }
    }
}
