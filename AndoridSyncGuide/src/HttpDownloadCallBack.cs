namespace AndoridSyncGuide
{
    /// <summary>
    /// 下载时回调类
    /// </summary>
    public delegate void HttpDownloadCallBack(DownLoadEventArgs arg);
}
