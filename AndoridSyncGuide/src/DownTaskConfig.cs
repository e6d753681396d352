using System;

namespace AndoridSyncGuide
{
    /// <summary>
    /// 下载任务记录: what HttpDownload keeps of a download so that it can resume it.
    /// </summary>
    [Serializable]
    public class DownTaskConfig
    {
        public DownTaskConfig(string fileName, string url, string state, string tempFile, string file, long totalSize, long downloadSize, DateTime date)
        {
            FileName = fileName;
            Url = url;
            DownState = state;
            TempFilePath = tempFile;
            FilePath = file;
            TotalSize = totalSize;
            DownloadSize = downloadSize;
            DownDate = date;
        }

        public string FileName { get; set; }
        public string Url { get; set; }
        /// <summary>
        /// A DownloadStates name.
        /// </summary>
        public string DownState { get; set; }
        public string TempFilePath { get; set; }
        public string FilePath { get; set; }
        public long TotalSize { get; set; }
        public long DownloadSize { get; set; }
        public DateTime DownDate { get; set; }
    }
}
