namespace AndoridSyncGuide
{
    /// <summary>
    /// 下载状态
    /// </summary>
    public enum DownLoadState
    {
        /// <summary>
        /// 准备状态
        /// </summary>
        Prepare,
        /// <summary>
        /// 正在下载
        /// </summary>
        DownLoading,
        /// <summary>
        /// 超时
        /// </summary>
        Timeout,
        /// <summary>
        /// 错误
        /// </summary>
        Error,
        /// <summary>
        /// 下载完成
        /// </summary>
        Finished,
        /// <summary>
        /// 停止下载
        /// </summary>
        Cancel
    }
}
