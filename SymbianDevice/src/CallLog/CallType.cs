namespace SymbianDevice.CallLog
{
    public enum CallType
    {
        /// <summary>
        /// All is a filter value, not a call direction. For the rest, the odd value is the call and
        /// the next even value is its unsuccessful form.
        /// </summary>
        All     = 0,
        /// <summary>
        /// Mobile Originated
        /// </summary>
        CallOut = 1,
        /// <summary>
        /// Mobile Originated -- Unsuccessful
        /// </summary>
        CallOutFail = 2,
        /// <summary>
        /// Mobile Terminated
        /// </summary>
        CallIn = 3,
        /// <summary>
        /// Mobile Terminated -- Unsuccessful
        /// </summary>
        CallInFail = 4,
    }
}
