namespace PriviZo.Mobile.iPhone
{
    /// <summary>
    /// 文件传输进度回调,cancel 设为 true 中止传输
    /// </summary>
    public delegate void DataTransferDelegate(long totalSize, long completeSize, int speed, string file, ref bool cancel);
}
