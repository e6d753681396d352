namespace AndoridSyncGuide.AndroidDevice
{
    /// <summary>
    /// 回调函数
    /// </summary>
    /// <param name="e"></param>
    public delegate void DataTransferCompletedDelegate(AndroidTransferedEventArgs e);
}
