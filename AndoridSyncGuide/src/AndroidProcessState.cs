namespace AndoridSyncGuide
{
    /// <summary>
    /// The letters stand for process state codes and must keep their exact single-letter names.
    /// </summary>
    public enum AndroidProcessState
    {
        Unknow,
        /// <summary>
        /// 请求磁盘的I/O(磁盘等待)
        /// </summary>
        D,
        /// <summary>
        /// 运行中
        /// </summary>
        R,
        /// <summary>
        /// 大部分的任务都是属于这一种,在等待事件完成(睡眠)
        /// </summary>
        S,
        /// <summary>
        /// 已经停止的状态
        /// </summary>
        T,
        /// <summary>
        /// This member has no description here.
        /// </summary>
        W,
        /// <summary>
        /// 越界状态
        /// </summary>
        X,
        /// <summary>
        /// 中止的状态
        /// </summary>
        Z
    }

}
