namespace AndoridSyncGuide.AndroidDevice
{
    /// <summary>
    /// 数据传输事件处理方法
    /// </summary>
    /// <param name="e"></param>
    public delegate void DataTransferDelegate(AndroidTransferEventArgs e);
}
