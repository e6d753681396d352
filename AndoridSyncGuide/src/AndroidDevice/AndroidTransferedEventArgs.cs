using System;

namespace AndoridSyncGuide.AndroidDevice
{
    /// <summary>
    /// 数据传输完成事件参数
    /// </summary>
    public class AndroidTransferedEventArgs : EventArgs
    {
    }
}
