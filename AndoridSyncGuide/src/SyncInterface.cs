/*
 * Contract for a data exporter: Export returns true on success or false on failure, and progress
 * and completion are raised as events.
 */
using System;

namespace AndoridSyncGuide
{
    /// <summary>
    /// 数据导入导出接口
    /// </summary>
    public interface SyncInterface
    {
        event EventHandler<SyncProgressEventArgs> SyncProgress;
        event EventHandler<SyncCompletedEventArgs> SyncCompleted;
        /// <summary>
        /// 导出数据
        /// </summary>
        /// <returns>成功返回true,失败返回false</returns>
        bool Export();
    }
}
