using System;

namespace PriviZo.Mobile.iPhone
{
    /// <summary>
    /// 文件传输完成
    /// </summary>
    public class DataTransferCompletedEventArgs : EventArgs
    {
    }
}
