namespace AndoridSyncGuide.AndroidDevice
{
    /// <summary>
    ///传输结果
    /// </summary>
    public enum TransferResult
    {
        /// <summary>
        /// 成功
        /// </summary>
        Success,

        /// <summary>
        /// 文件传输失败
        /// </summary>
        Fail,

        /// <summary>
        /// 操作取消
        /// </summary>
        Cancel,

        /// <summary>
        /// 传输中
        /// </summary>
        Transfering,

        /// <summary>
        /// 未知状态
        /// </summary>
        Unknown

    }
}
