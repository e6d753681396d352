using System;
using System.Collections.Generic;
using System.IO;

namespace AndoridSyncGuide
{
    /// <summary>
    /// 下载任务管理: the resume records of HttpDownload, one per URL, kept in a file in
    /// downLoadCfgdbdir so that a download broken off resumes in a later run.
    /// </summary>
    public class DownLoadManage
    {
        /// <summary>
        /// The folder of the records, with a trailing separator. A download given no file name is
        /// saved here too.
        /// </summary>
        public static string downLoadCfgdbdir = Common.GetPcSuiteTemp() + Path.DirectorySeparatorChar;

        private static DownLoadManage instance = new DownLoadManage();
        private readonly object locker = new object();

        private DownLoadManage()
        {
        }

        public static DownLoadManage GetInstance()
        {
            return instance;
        }

        private static string CfgFile
        {
            get { return downLoadCfgdbdir + "DownTask.dat"; }
        }

        private static List<DownTaskConfig> Load()
        {
            List<DownTaskConfig> tasks = File.Exists(CfgFile) ? Common.Deserialize<List<DownTaskConfig>>(CfgFile) : null;
            return tasks ?? new List<DownTaskConfig>();
        }

        /// <summary>
        /// The record of url, or null.
        /// </summary>
        public DownTaskConfig GetDownInfo(string url)
        {
            lock (locker)
            {
                return Load().Find(t => t.Url == url);
            }
        }

        /// <summary>
        /// Adds the record, or replaces the one of the same URL.
        /// </summary>
        public void InsertDownInfo(DownTaskConfig task)
        {
            lock (locker)
            {
                List<DownTaskConfig> tasks = Load();
                tasks.RemoveAll(t => t.Url == task.Url);
                tasks.Add(task);
                Directory.CreateDirectory(downLoadCfgdbdir);
                Common.Serialize(CfgFile, tasks);
            }
        }

        public void DeleteByUrl(string url)
        {
            lock (locker)
            {
                List<DownTaskConfig> tasks = Load();
                if (tasks.RemoveAll(t => t.Url == url) > 0)
                {
                    Common.Serialize(CfgFile, tasks);
                }
            }
        }
    }
}
