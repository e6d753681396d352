/*
 * Carries one download's progress between a downloader and its callback. URL, target path, name
 * and total length are fixed at construction; received bytes, speed and state change while the
 * download runs. Cancel is the one value that flows back from the callback to the downloader.
 */
namespace AndoridSyncGuide
{
    /// <summary>
    /// 下载事件参数
    /// </summary>
    public class DownLoadEventArgs
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public DownLoadEventArgs(string requestUrl, string fullFilePath, string fileName, long length, long receiveLength)
            : this(requestUrl, fullFilePath, fileName, length, receiveLength, 0)
        {

        }
        /// <summary>
        /// 构造函数
        /// </summary>
        public DownLoadEventArgs(string requestUrl, string fullFilePath, string fileName, long length, long receiveLength, long speed)
        {
            // Both constructors end here (the five-argument one passes speed 0), so the field
            // initializers below are overwritten except m_Cancel's false.
            m_RequestUrl = requestUrl;
            m_FullFilePath = fullFilePath;
            m_FileName = fileName;
            m_Length = length;
            m_ReceiveLength = receiveLength;
            m_Speed = speed;
        }
        //属性
        /// <summary>
        /// 连接请求的URL地址
        /// </summary>
        public string RequestUrl
        {
            get { return m_RequestUrl; }
        }

        /// <summary>
        /// 要下载的完整路径
        /// </summary>
        public string FullFilePath
        {
            get { return m_FullFilePath; }
        }

        /// <summary>
        ///要下载的文件名
        /// </summary>
        public string FileName
        {
            get { return m_FileName; }
        }

        /// <summary>
        /// 要下载文件的总长度
        /// </summary>
        public long Length
        {
            get { return m_Length; }
        }
        /// <summary>
        /// 已经接收数据的长度
        /// </summary>
        public long ReceiveLength
        {
            get { return m_ReceiveLength; }
            set { m_ReceiveLength = value; }
        }
        /// <summary>
        /// 下载速度
        /// </summary>
        public long Speed
        {
            get { return m_Speed; }
            set { m_Speed = value; }
        }
        /// <summary>
        /// 是否要取消下载
        /// </summary>
        public bool Cancel
        {
            get { return m_Cancel; }
            set { m_Cancel = value; }
        }

        /// <summary>
        /// Starts as Prepare, the first DownLoadState member, until the downloader assigns a state.
        /// </summary>
        private DownLoadState state;
        /// <summary>
        /// 下载状态
        /// </summary>
        public DownLoadState State
        {
            get { return state; }
            set { state = value; }
        }


        private string m_RequestUrl = "";
        private string m_FullFilePath = "";
        private string m_FileName = "";
        private long m_Length = 0;
        private long m_ReceiveLength = 0;
        private long m_Speed = 0;
        /// <summary>
        /// Stays false until a callback sets Cancel; HttpDownload only reads it, after each chunk.
        /// </summary>
        private bool m_Cancel = false;


    }
}
