namespace SymbianDevice.CallLog
{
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
