namespace AndoridSyncGuide
{
    /// <summary>
    /// 错误代码
    /// </summary>
    public enum ErrorCode
    {
        #region 错误
        /// <summary>
        /// 读取错误
        /// </summary>
        ReadError = 100,

        /// <summary>
        /// 写入错误
        /// </summary>
        WriteError = 200,

        /// <summary>
        /// 应答错误
        /// </summary>
        ReplyError = 300,
        #endregion
        #region 失败
        /// <summary>
        /// 与设备连接失败
        /// </summary>
        NoConnect = 400,

        /// <summary>
        /// 传输失败
        /// </summary>
        TransferFail = 500,

        /// <summary>
        /// 传输未知错误
        /// </summary>
        TransferUnknown = 600,
        #endregion
        #region 用户取消操作
        /// <summary>
        /// 用户取消操作
        /// </summary>
        UserCancel = 700,
        #endregion
        #region 参数非法
        /// <summary>
        /// 参数非法
        /// </summary>
        InvalidArgument = 800,
        #endregion
        #region 文件找不到
        /// <summary>
        /// 远程文件不存在
        /// </summary>
        RemoteFileNotExists = 900,

        /// <summary>
        /// 本地文件不存在
        /// </summary>
        LocalFileNotExists = 1000,

        /// <summary>
        /// 读文件出错
        /// </summary>
        CantReadFile = 1100,
        #endregion
        #region 空间不足
        /// <summary>
        /// 空间不足
        /// </summary>
        NoEnoughSpace = 1200,
        /// <summary>
        /// 写文件出错
        /// </summary>
        CantWriteFile = 1400,
        #endregion
        #region 不能创建文件夹
        /// <summary>
        /// 无法在指定位置创建文件夹
        /// </summary>
        CantCreatRemoteDirectory = 1300,
        #endregion
        #region 成功
        /// <summary>
        /// 成功
        /// </summary>
        Success = 0 
        #endregion
    }

}
