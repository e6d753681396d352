/*
 * Turns an ExportOption bit mask into one read-only bool per exportable category. The flags are
 * set only in the constructor, so an instance never changes once built.
 */
namespace AndoridSyncGuide
{
    class ExportList
    {
        /// <summary>
        /// All flags default to false; only matching option bits turn them on.
        /// </summary>
        private bool _showAdressBook;
        private bool _showMsg;
        private bool _showCallHistory;
        private bool _showeBook;
        private bool _showApplication;
        private bool _showCalendar;
        private bool _showNote;

        public bool ShowAddressBook
        {
            get { return _showAdressBook; }
        }

        public bool ShowMsg
        {
            get { return _showMsg; }
        }

        public bool ShowCallHistory
        {
            get { return _showCallHistory; }
        }

        public bool ShowEbook
        {
            get { return _showeBook; }
        }

        public bool ShowApplication
        {
            get { return _showApplication; }
        }

        public bool ShowCalendar
        {
            get { return _showCalendar; }
        }

        public bool ShowNote
        {
            get { return _showNote; }
        }

        public ExportList(ExportOption option)
        {
            // Each test keeps a category only when all of its bits are present. PIM is 1+2+4+32+64
            // = 103, so contacts, messages, call history, calendar and notes become true, while
            // eBook (8) and Application (16) stay false; ALL sets all seven.
            if ((option & ExportOption.AddressBook) == ExportOption.AddressBook)
            {
                this._showAdressBook = true;
            }
            if ((option & ExportOption.MSG) == ExportOption.MSG)
            {
                this._showMsg = true;
            }
            if ((option & ExportOption.CallHistory) == ExportOption.CallHistory)
            {
                this._showCallHistory = true;
            }
            if ((option & ExportOption.eBook) == ExportOption.eBook)
            {
                this._showeBook = true;
            }
            if ((option & ExportOption.Application) == ExportOption.Application)
            {
                this._showApplication = true;
            }
            if ((option & ExportOption.Calendar) == ExportOption.Calendar)
            {
                this._showCalendar = true;
            }
            if ((option & ExportOption.Note) == ExportOption.Note)
            {
                this._showNote = true;
            }
        }

    }
}
