/*
 * Configures the shared USB installer for another device family. It uses the same driver class
 * GUID, INF section names and default service lists as AndroidUsbInstaller, but a different
 * default hardware ID.
 */
using System;
namespace DriverDetchor
{
    /// <summary>
    /// oms驱动安装
    /// </summary>
    public class OmsUsbInstaller : UsbInstaller
    {
        public static String INF_SECTION = "androidusb.Dev.NT";
        public static String INF_SECTION_HTC32 = "HTCAND32.Dev.NT";
        public static String INF_SECTION_HTC64 = "HTCAND64.Dev.NT";
        /// <summary>
        /// Holds the same section name as INF_SECTION.
        /// </summary>
        public static String INF_SECTION_HTCAMD64 = "androidusb.Dev.NT";
        public static String ANDROID_DRIVER_CLASS_GUID = "{F72FE0D4-CBCB-407d-8814-9ED673D0DD6B}";
        public static String ANDROID_HARDWARE_ID = "USB\\VID_0BB4&PID_0C81";

        public OmsUsbInstaller()
            : base(ANDROID_DRIVER_CLASS_GUID, ANDROID_HARDWARE_ID)
        {
        }

        public OmsUsbInstaller(String driverGuid, String hardwareId)
            : base(driverGuid, hardwareId)
        {
        }

        /// <summary>
        /// The given list replaces only the field for the detected platform; other platforms store
        /// nothing.
        /// </summary>
        public OmsUsbInstaller(String driverGuid, String hardwareId, String[] serviceList)
            : base(driverGuid, hardwareId)
        {
            if (this._currentPlatform == SystemPlatform.Platform.X86)
            {
                this._x86_Service_Lists = serviceList;
            }
            else if (this._currentPlatform == SystemPlatform.Platform.X64)
            {
                this._x64_Service_Lists = serviceList;
            }
        }

        /// <summary>
        /// Defaults are two service names on x86 and one on x64; other platforms leave both lists
        /// unassigned.
        /// </summary>
        protected override void InitInstaller()
        {
            if (this._currentPlatform == SystemPlatform.Platform.X86)
            {
                this._x86_Service_Lists = new String[] {  "androidusb","HTCAND32"};
            }
            else if (this._currentPlatform == SystemPlatform.Platform.X64)
            {
                this._x64_Service_Lists = new String[] { "HTCAND64"};
            }
        }

    }
}
