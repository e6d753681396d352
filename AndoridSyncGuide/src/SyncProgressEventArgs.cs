using System;

namespace AndoridSyncGuide
{
    /// <summary>
    /// 同步进度事件参数
    /// </summary>
    public class SyncProgressEventArgs : EventArgs
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public SyncProgressEventArgs(int step, int total, string text)
        {
            Step = step;
            Total = total;
            Text = text;
        }
        /// <summary>
        /// 当前进度
        /// </summary>
        public int Step { get; set; }
        /// <summary>
        /// 总数
        /// </summary>
        public int Total { get; set; }
        /// <summary>
        /// 进度信息
        /// </summary>
        public string Text { get; set; }
        /// <summary>
        /// Set by a handler to stop the whole export.
        /// </summary>
        public bool Cancel { get; set; }
        /// <summary>
        /// Set by a handler to stop the current item.
        /// </summary>
        public bool Interrupt { get; set; }
    }
}
