namespace DriverDetchor
{
    /// <summary>
    /// Field order and int sizes must match the native SERVICE_STATUS layout, so do not reorder.
    /// </summary>
    public struct SERVICE_STATUS
    {
        public int serviceType;
        public int currentState;
        public int controlsAccepted;
        public int win32ExitCode;
        public int serviceSpecificExitCode;
        public int checkPoint;
        public int waitHint;
    }
}
