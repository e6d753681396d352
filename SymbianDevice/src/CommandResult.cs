namespace SymbianDevice
{
    /// <summary>
    /// 命令结果: collects the data chunks of one agent command and its response code.
    /// </summary>
    public class CommandResult
    {
        private WatcherResultCallBack callback;
        private int appData;
        private System.IO.MemoryStream result = new System.IO.MemoryStream();

        public CommandResult(WatcherResultCallBack callback, int appData)
        {
            this.callback = callback;
            this.appData = appData;
        }

        public byte[] Result
        {
            get { return this.result.ToArray(); }
        }

        public int Response { get; set; }

        public ushort SessionID { get; set; }

        public void ExecCallBack(byte[] lpResult, bool finished)
        {
            if (this.callback != null)
            {
                this.callback(lpResult, finished, this.appData);
            }
        }

        public void AddToResult(byte[] data)
        {
            this.result.Write(data, 0, data.Length);
        }
    }
}
