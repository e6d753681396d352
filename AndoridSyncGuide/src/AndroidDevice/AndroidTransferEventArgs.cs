using System;

namespace AndoridSyncGuide.AndroidDevice
{
    /// <summary>
    /// 数据传输事件参数: the state of one push or pull, filled in by Transfer as it goes.
    /// </summary>
    public class AndroidTransferEventArgs : EventArgs
    {
        public AndroidTransferEventArgs()
        {
            Result = TransferResult.Transfering;
        }

        public TransferResult Result { get; set; }

        /// <summary>
        /// Size of the file in bytes.
        /// </summary>
        public long Total { get; set; }

        /// <summary>
        /// Bytes moved so far.
        /// </summary>
        public long Transfered { get; set; }

        /// <summary>
        /// Set to stop the transfer before the next chunk.
        /// </summary>
        public bool Cancel { get; set; }
    }
}
