namespace AndoridSyncGuide
{
    /// <summary>
    /// 连接或断开设备事件
    /// </summary>
    public enum DeviceAction
    {
        /// <summary>
        /// 连接事件
        /// </summary>
        ARRIVAL,

        /// <summary>
        /// 断开事件
        /// </summary>
        REMOVECOMPLETE,

        /// <summary>
        /// 没有检测到
        /// </summary>
        NOTHING
    }
}
