using System;

namespace PriviZo.Mobile.iPhone
{
    /// <summary>
    /// 文件传输进度,处理方设置 Cancel 可中止传输
    /// </summary>
    public class DataTransferEventArgs : EventArgs
    {
        public DataTransferEventArgs(long totalSize, long completeSize, int speed, string file, bool cancel)
        {
            TotalSize = totalSize;
            CompleteSize = completeSize;
            Speed = speed;
            File = file;
            Cancel = cancel;
        }

        public long TotalSize { get; private set; }
        public long CompleteSize { get; private set; }
        public int Speed { get; private set; }
        public string File { get; private set; }
        public bool Cancel { get; set; }
    }
}
