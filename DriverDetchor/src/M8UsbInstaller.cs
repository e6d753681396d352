/*
 * Configures the base USB installer with a fixed class GUID string and hardware ID. It also sets a
 * default service list of "wceusbsh" for the running platform, and the base class uses that list
 * to decide whether the INF service section must be installed before the driver update.
 */
namespace DriverDetchor
{
    public class M8UsbInstaller : UsbInstaller
    {
        public static string M8_INF_SECTION = "Host_Inst.NT";
        public static string M8_DRIVER_CLASS_GUID = "{25dbce51-6c8f-4a72-8a6d-b54c2b4fc835}";
        public static string M8_DEVICE_ID = "USB\\Vid_0547&Pid_2720";
        public static string M8_SERVER_NAME = "wceusbsh";

        public M8UsbInstaller()
            : base(M8_DRIVER_CLASS_GUID, M8_DEVICE_ID)
        { }

        public M8UsbInstaller(string driverGuid, string hardwareId)
            : base(driverGuid, hardwareId)
        { }

        /// <summary>
        /// The base constructor has already run InitInstaller, so this assignment replaces the
        /// default list; on a platform that is neither X86 nor X64 the list is ignored.
        /// </summary>
        public M8UsbInstaller(string driverGuid, string hardwareId,
            string[] serviceList) : base(driverGuid, hardwareId)
        {
            if (_currentPlatform == SystemPlatform.Platform.X86)
            {
                _x86_Service_Lists = serviceList;
            }
            else if (_currentPlatform == SystemPlatform.Platform.X64)
            {
                _x64_Service_Lists = serviceList;
            }
        }

        protected override void InitInstaller()
        {
            if (_currentPlatform == SystemPlatform.Platform.X86)
            {
                _x86_Service_Lists = new string[] { "wceusbsh" };
            }
            else if (_currentPlatform == SystemPlatform.Platform.X64)
            {
                _x64_Service_Lists = new string[] { "wceusbsh" };
            }
        }
    }
}
