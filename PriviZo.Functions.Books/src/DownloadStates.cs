/*
 * Defines the states a download can be in.
 */
namespace PriviZo.Functions.Books
{
    /// <summary>
    /// 下载过程状态
    /// </summary>
    public enum DownloadStates
    {
        Unknow = -1,
        /// <summary>
        /// Numbering continues from -1, so Waitting is 0 and Cancelled is 4.
        /// </summary>
        Waitting,
        Downloading,
        Failed,
        Successful,
        Cancelled
    }
}
