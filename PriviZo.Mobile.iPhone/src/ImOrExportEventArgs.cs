using System;

namespace PriviZo.Mobile.iPhone
{
    /// <summary>
    /// 导入导出进度,处理方设置 Cancel 可中止
    /// </summary>
    public class ImOrExportEventArgs : EventArgs
    {
        public ImOrExportEventArgs(int current, int total, string stateText, bool cancel)
        {
            Current = current;
            Total = total;
            StateText = stateText;
            Cancel = cancel;
        }

        public int Current { get; set; }
        public int Total { get; set; }
        public string StateText { get; set; }
        public bool Cancel { get; set; }
    }
}
