using System;
using System.Collections.Generic;

namespace AndoridSyncGuide
{
    /// <summary>
    /// Runs the export items one after another into the export folder. SyncMainProgress comes before
    /// each item (a handler sets Cancel to stop the whole export), each item's own progress is passed
    /// on as SyncSubProgress (a handler sets Interrupt to stop that item), and SyncMainCompleted is
    /// raised once at the end, with IsCancel set when the export was cancelled or an item failed.
    /// </summary>
    public class SyncManager
    {
        private string folder;
        private List<SyncInterface> syncList = new List<SyncInterface>();
        private SyncCompletedEventArgs completed;

        public SyncManager(string folder)
        {
            this.folder = folder;
        }

        public event EventHandler<SyncProgressEventArgs> SyncSubProgress;

        public event EventHandler<SyncProgressEventArgs> SyncMainProgress;

        public event EventHandler<SyncCompletedEventArgs> SyncMainCompleted;

        public List<SyncInterface> SyncList
        {
            get { return syncList; }
        }

        public void Export()
        {
            Common.CheckFolder(folder);
            completed = new SyncCompletedEventArgs(folder);
            SyncProgressEventArgs main = new SyncProgressEventArgs(0, syncList.Count, string.Empty);
            foreach (SyncInterface item in syncList)
            {
                main.Text = string.Format(LanguageManager.GetInstance().GetString("AndroidSyncGuide.Message.ExportMainProgress", "数据读取总进度...( {0}/{1} )"), main.Step + 1, main.Total);
                if (SyncMainProgress != null)
                {
                    SyncMainProgress(this, main);
                }
                if (main.Cancel)
                {
                    completed.IsCancel = true;
                    break;
                }

                item.SyncProgress += ItemProgress;
                item.SyncCompleted += ItemCompleted;
                if (!item.Export())
                {
                    completed.IsCancel = true;
                }
                item.SyncProgress -= ItemProgress;
                item.SyncCompleted -= ItemCompleted;
                main.Step += 1;
            }

            if (SyncMainCompleted != null)
            {
                SyncMainCompleted(this, completed);
            }
        }

        /// <summary>
        /// The items test Cancel on their own progress arguments, so an Interrupt becomes a Cancel
        /// there.
        /// </summary>
        private void ItemProgress(object sender, SyncProgressEventArgs e)
        {
            if (SyncSubProgress != null)
            {
                SyncSubProgress(sender, e);
            }
            if (e.Interrupt)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// An item's own completion is not passed on; only its error is kept for the end.
        /// </summary>
        private void ItemCompleted(object sender, SyncCompletedEventArgs e)
        {
            if (e.LastErr != null)
            {
                completed.LastErr = e.LastErr;
            }
        }
    }
}
