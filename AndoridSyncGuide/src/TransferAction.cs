namespace AndoridSyncGuide
{
    /// <summary>
    /// The action taken on a file during transfer.
    /// </summary>
    public enum TransferAction
    {
        /// <summary>
        /// 上传
        /// </summary>
        Upload,
        /// <summary>
        /// 下载
        /// </summary>
        Download,
        /// <summary>
        /// 删除
        /// </summary>
        Delete
    }
}
