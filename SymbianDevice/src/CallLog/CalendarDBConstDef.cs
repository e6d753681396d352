using System.Collections.Generic;
using SymbianDevice.CallLog;

namespace SymbianDevice.CallLog
{
    /// <summary>
    /// One call-log entry, kept as plain values. CallTime stays a string as received and is never
    /// parsed here.
    /// </summary>
    public class ECallLog
    {
        private int oID;
        public int ID
        {
            get { return oID; }
            set { oID = value; }
        }

        private string oCallTime;
        public string CallTime
        {
            get { return oCallTime; }
            set { oCallTime = value; }
        }
        private string oContactName;
        public string ContactName
        {
            get { return oContactName; }
            set { oContactName = value; }
        }

        private CallType oCallType;
        public CallType CallType
        {
            get { return oCallType; }
            set { oCallType = value; }
        }

        private int oDuration;
        public int Duration
        {
            get { return oDuration; }
            set { oDuration = value; }
        }

        private string oPhoneNumber;
        public string PhoneNumber
        {
            get { return oPhoneNumber; }
            set { oPhoneNumber = value; }
        }

        private string oPhoneType;
        public string PhoneType
        {
            get { return oPhoneType; }
            set { oPhoneType = value; }
        }

        private string oLocation;
        public string Location
        {
            get { return oLocation; }
            set { oLocation = value; }
        }
    }

    /// <summary>
    /// Wrapper over a List of ECallLog. The indexer throws ArgumentOutOfRangeException outside
    /// 0..Count-1, and Add or Clear during a foreach makes the enumerator throw
    /// InvalidOperationException.
    /// </summary>
    public class ECallLogEnumer : System.Collections.IEnumerable
    {
        private System.Collections.Generic.List<ECallLog> lstECallLog = new System.Collections.Generic.List<ECallLog>();

        public int Count
        {
            get { return this.lstECallLog.Count; }
        }
        /// <summary>
        /// Read-only indexer. Entries can be added or cleared but never replaced at a position.
        /// </summary>
        public ECallLog this[int key]
        {
            get { return this.lstECallLog[key]; }
        }

        /// <summary>
        /// Accepts null and duplicates without checks, so readers of this collection must allow
        /// both.
        /// </summary>
        public void Add(ECallLog callLog)
        {
            this.lstECallLog.Add(callLog);
        }

        public void Clear()
        {
            this.lstECallLog.Clear();
        }

        /// <summary>
        /// Returns the list's own enumerator, so it sees the live list rather than a snapshot.
        /// </summary>
        public System.Collections.IEnumerator GetEnumerator()
        {
            return this.lstECallLog.GetEnumerator();
        }
    }
}
