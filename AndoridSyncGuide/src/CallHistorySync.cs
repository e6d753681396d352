/*
 * Exposes the phone's call history as a SyncInterface export: Export hands the temporary folder
 * and both event handlers to ContactsDB.ExportCall, which does the work, and returns its result,
 * or false when no ContactsDB instance exists.
 */
using System;

namespace AndoridSyncGuide
{
    public class CallHistorySync :SyncInterface
    {
        private AndroidImplement android;
        private ContactsDB contactsDB;
        private string tmpFolder = string.Empty;
        internal CallHistorySync(AndroidImplement android, string tmpFolder)
        {
            this.android = android;
            this.tmpFolder = tmpFolder;

            contactsDB = ContactsDB.CreateInstance(android);
        }

        public event EventHandler<SyncProgressEventArgs> SyncProgress;

        public event EventHandler<SyncCompletedEventArgs> SyncCompleted;

        public bool Export()
        {
            // The handlers are passed as they stand at call time, so subscribers added afterwards
            // are not seen by this export.
            if (contactsDB != null && contactsDB.ExportCall(tmpFolder, SyncProgress, SyncCompleted))
            {
                return true;
            }

            return false;
        }
    }
}
