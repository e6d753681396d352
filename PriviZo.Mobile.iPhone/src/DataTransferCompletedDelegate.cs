namespace PriviZo.Mobile.iPhone
{
    /// <summary>
    /// 文件传输完成回调
    /// </summary>
    public delegate void DataTransferCompletedDelegate(DataTransferCompletedEventArgs e);
}
