using System;

namespace AndoridSyncGuide
{
    /// <summary>
    /// 同步完成事件参数
    /// </summary>
    public class SyncCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public SyncCompletedEventArgs(string name)
        {
            Name = name;
        }
        /// <summary>
        /// 同步项名称
        /// </summary>
        public string Name { get; private set; }
        /// <summary>
        /// True when the work was cancelled or failed.
        /// </summary>
        public bool IsCancel { get; set; }
        /// <summary>
        /// 最后的错误
        /// </summary>
        public Exception LastErr { get; set; }
    }
}
