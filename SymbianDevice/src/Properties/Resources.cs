namespace SymbianDevice.Properties
{
    /// <summary>
    /// Placeholder for the generated resources class. The on-device agent installers (.sis/.sisx)
    /// are not in the repository and cannot be restored, so both are empty.
    /// </summary>
    internal class Resources
    {
        internal static byte[] zenraLor
        {
            get { return new byte[0]; }
        }

        internal static byte[] zenraLor_2nd
        {
            get { return new byte[0]; }
        }
    }
}
