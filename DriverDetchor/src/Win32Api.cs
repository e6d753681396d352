using System;
using System.Runtime.InteropServices;

namespace DriverDetchor
{
    /// <summary>
    /// Windows API declarations for device notifications (user32) and driver updates (newdev).
    /// </summary>
    public static class Win32Api
    {
        /// <summary>
        /// Registration filter for one device interface class; a class, so it is passed by pointer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class DEV_BROADCAST_DEVICEINTERFACE
        {
            public int dbcc_size;
            public int dbcc_devicetype;
            public int dbcc_reserved;
            public Guid dbcc_guid;
            public short dbcc_name;
        }

        /// <summary>
        /// The header every WM_DEVICECHANGE broadcast starts with.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct DEV_BROADCAST_HDR
        {
            public int dbch_size;
            public uint dbch_devicetype;
            public int dbch_reserved;
        }

        /// <summary>
        /// A device-interface broadcast; the name starts at dbcc_name.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class DEV_BROADCAST_DEVICEINTERFACE_A
        {
            public int dbcc_size;
            public int dbcc_devicetype;
            public int dbcc_reserved;
            public Guid dbcc_guid;
            public byte dbcc_name;
        }

        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr RegisterDeviceNotification(IntPtr hRecipient,
            DEV_BROADCAST_DEVICEINTERFACE NotificationFilter, uint Flags);

        /// <summary>
        /// Returns 1 on success.
        /// </summary>
        [DllImport("newdev.dll", SetLastError = true)]
        public static extern int UpdateDriverForPlugAndPlayDevicesA(IntPtr hwndParent, string HardwareId,
            string FullInfPath, int InstallFlags, ref int bRebootRequired);
    }
}
