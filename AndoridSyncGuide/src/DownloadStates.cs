namespace AndoridSyncGuide
{
    /// <summary>
    /// 下载状态
    /// </summary>
    public enum DownloadStates
    {
        /// <summary>
        ///未知
        /// </summary>
        Unknow = -1, 
        /// <summary>
        /// 等待
        /// </summary>
        Waitting = 0,
        /// <summary>
        /// 下载中
        /// </summary>
        Downloading = 1,
        /// <summary>
        /// 下载失败
        /// </summary>
        Failed =2,  
        /// <summary>
        /// 下载成功
        /// </summary>
        Successful=3, 
        /// <summary>
        /// 中止下载
        /// </summary>
        Cancelled=4
    }
}
