using System;

namespace DriverDetchor
{
    /// <summary>
    /// The platform of the Windows installation, which decides how drivers are installed.
    /// </summary>
    public static class SystemPlatform
    {
        public enum Platform
        {
            X86,
            X64
        }

        /// <summary>
        /// X64 on a 64-bit system, even from a 32-bit process.
        /// </summary>
        public static Platform GetPlatform()
        {
            return Environment.Is64BitOperatingSystem ? Platform.X64 : Platform.X86;
        }
    }
}
