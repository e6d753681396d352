using System;
using System.Windows.Forms;

namespace AndoridSyncGuide
{
    /// <summary>
    /// The progress and completion reports the contact, SMS and call-history exports share.
    /// </summary>
    internal static class SyncNotify
    {
        /// <summary>
        /// Counts one more record done and reports it with the language text for key, which takes
        /// the step and the total; true when a handler cancelled.
        /// </summary>
        internal static bool Progress(object sender, EventHandler<SyncProgressEventArgs> progress, SyncProgressEventArgs e, string key, string text)
        {
            e.Step += 1;
            e.Text = string.Format(LanguageManager.GetInstance().GetString(key, text), e.Step, e.Total);
            if (progress != null)
            {
                progress(sender, e);
            }
            Application.DoEvents();
            return e.Cancel;
        }

        /// <summary>
        /// Raises completed, with IsCancel set unless the export succeeded; returns succeeded.
        /// </summary>
        internal static bool Completed(object sender, EventHandler<SyncCompletedEventArgs> completed, SyncCompletedEventArgs args, bool succeeded)
        {
            args.IsCancel = !succeeded;
            if (completed != null)
            {
                completed(sender, args);
            }
            return succeeded;
        }
    }
}
