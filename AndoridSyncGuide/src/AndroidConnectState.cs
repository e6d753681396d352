namespace AndoridSyncGuide
{
    /// <summary>
    /// 连接的状态
    /// </summary>
    public enum AndroidConnectState
    {
        /// <summary>
        /// 离线
        /// </summary>
        offline,
        /// <summary>
        /// Each name matches a device state string, so the lowercase names must stay as they are.
        /// </summary>
        bootloader,
        /// <summary>
        /// 在线
        /// </summary>
        device,
        /// <summary>
        /// 不知道
        /// </summary>
        Unknow
    }
}
