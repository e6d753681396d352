/*
 * Installs a USB device driver. It first makes sure one of the platform's service names exists
 * under the Services key, and when none does it installs an INF section through RUNDLL32. It then
 * updates the device's driver from the given INF, through a native setup call on X86 and an
 * external helper program elsewhere. If GetServiceState then reports 0, the update is repeated
 * with the INF the registry links to the device instance. ProcessHelper walks a process snapshot
 * so a separate thread can end RUNDLL32.EXE processes not descended from this process.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Threading;

namespace DriverDetchor
{
    public class UsbInstaller
    {
        /// <summary>
        /// Service names per platform; subclasses fill them in InitInstaller or in their
        /// constructors, and a null or empty list skips the service check.
        /// </summary>
        protected string[] _x86_Service_Lists;
        protected string[] _x64_Service_Lists;

        protected string _driverGuid;
        protected string _hardwareId;
        protected SystemPlatform.Platform _currentPlatform;

        /// <summary>
        /// Relative to HKEY_LOCAL_MACHINE, the only hive RegistryHelper opens.
        /// </summary>
        protected static string KEY_SERVER = @"SYSTEM\CurrentControlSet\Services";

        public static bool IsWin64
        {
            get
            {
                SystemPlatform.Platform platform = SystemPlatform.GetPlatform();
                return (platform == SystemPlatform.Platform.X64);
            }
        }

        public UsbInstaller(string driverGuid, string hardwareId)
        {
            _driverGuid = driverGuid;
            _hardwareId = hardwareId;
            // The platform must be set before InitInstaller runs, because overrides choose a list
            // by it; InitInstaller is virtual and called from this constructor, so an override
            // runs before the subclass constructor body.
            _currentPlatform = SystemPlatform.GetPlatform();

            this.InitInstaller();
        }

        /// <summary>
        /// The result comes only from the driver update; the service step reports nothing back, and
        /// szINFSection is used only by that step.
        /// </summary>
        public virtual bool InstallUsbDriver(string instanceId, string szINFName, 
            string serverName, string szINFSection, string x64InstallerPath)
        {
            bool isInstalled = false;

            //check and install service
            this.CheckAndInstallService(szINFName, szINFSection);

            //update driver
            isInstalled = this.UpdateDriverForPlugAndPlay(
                instanceId, szINFName, serverName, x64InstallerPath);

            return isInstalled;
        }

        protected void CheckAndInstallService(string szINFName, string szINFSection)
        {
            // Any platform other than X64 uses the X86 list.
            string[] serverList = (_currentPlatform == SystemPlatform.Platform.X64)
                ? _x64_Service_Lists
                : _x86_Service_Lists;

            this.CheckAndInstallService(serverList, szINFName, szINFSection);
        }

        protected void CheckAndInstallService(string[] serverList, string szINFName, string szINFSection)
        {
            if (serverList == null) return;
            if (serverList.Length == 0) return;

            // The INF section is installed only when none of the listed services exists.
            if (!CheckDriverService(serverList))
            {
                InstallUsbService(szINFName, szINFSection);
            }
        }

        /// <summary>
        /// Check if the specific servers are Installed
        /// </summary>
        /// <param name="checkList">Check list</param>
        /// <returns>Eithe it's succeed or failed in check</returns>
        public virtual bool CheckDriverService(string[] checkList)
        {
            // A null or empty list reports success, so nothing is installed for it; a single found
            // name out of several is enough.
            if (checkList == null) return true;
            if (checkList.Length == 0) return true;

            foreach (string item in checkList)
            {
                if (RegistryHelper.IsRegeditExist(KEY_SERVER, item))
                {
                    return true;
                }
            }

            return false;
        }

        public virtual int InstallUsbService(string szINFName, string szINFSection)
        {
            string output = string.Empty;
            // RUNDLL32 runs in the INF's own folder; for section Host_Inst.NT and C:\drv\a.inf the
            // arguments become SETUPAPI.DLL,InstallHinfSection Host_Inst.NT 132 C:\drv\a.inf.
            string lpDir = Path.GetDirectoryName(szINFName);
            string para = string.Format("SETUPAPI.DLL,InstallHinfSection {0} 132 {1}",
                szINFSection, szINFName);
            CommandLineHelper.Run("RUNDLL32.EXE", para, lpDir, out output);

            // The command's result and output are not checked; 1 is returned in every case.
            return 1;
        }

        protected bool UpdateDriverForPlugAndPlay(string instanceId,
            string szINFName, string serverName , string x64InstallerPath)
        {
            bool isInstalled = false;

            // The instance ID needs at least two backslash-separated parts; USB\VID_1&PID_2\ABC
            // gives the hardware ID USB\VID_1&PID_2.
            string[] ids = instanceId.Split(new Char[] { '\\' });
            if (ids == null || ids.Length < 2) return false;

            string hardwareId = string.Format(@"{0}\{1}", ids[0], ids[1]);
            // Only X86 uses the native call; every other platform goes through the helper program.
            if (_currentPlatform == SystemPlatform.Platform.X86)
            {
                isInstalled = InstallUsbDriver_x86(szINFName, serverName, hardwareId);
            }
            else
            {
                isInstalled = InstallUsbDriver_x64(szINFName, serverName, hardwareId, x64InstallerPath);
            }

            //if serviceState == 0 , the service is not running,
            //so try to re-update driver with the inf installed in the system
            if (ServiceHelper.GetServiceState(serverName) == 0)
            {
                //get inf name
                string oemInf = this.GetOemInf(instanceId);
                // Without an INF name from the registry this returns false even if the first
                // update succeeded; otherwise the retry's result replaces the first one.
                if (string.IsNullOrEmpty(oemInf)) return false;

                // InfPath is joined to the inf subfolder of the Windows folder, so oem12.inf
                // becomes ...\Windows\inf\oem12.inf.
                oemInf = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.Windows) + @"\inf",
                    oemInf);

                if (_currentPlatform == SystemPlatform.Platform.X86)
                {
                    isInstalled = InstallUsbDriver_x86(oemInf, serverName, hardwareId);
                }
                else
                {
                    isInstalled = InstallUsbDriver_x64(oemInf, serverName, hardwareId, x64InstallerPath);
                }
            }

            return isInstalled;
        }

        protected bool InstallUsbDriver_x86(string szINFName, string serverName, string hardwareId)
        {
            int rebootRequried = 0;
            // Success is a return of exactly 1; the reboot flag the call fills is not read
            // afterwards.
            int ret = Win32Api.UpdateDriverForPlugAndPlayDevicesA(IntPtr.Zero, hardwareId,
                    szINFName, 1, ref rebootRequried);

            if (ret != 1) return false;

            return true;
        }

        protected bool InstallUsbDriver_x64(string szINFName, string serverName, 
            string hardwareId, string x64InstallerPath)
        {
            // Returns false when the helper file is missing or the helper fails.
            if (!File.Exists(x64InstallerPath)) return false;

            string output;
            // The helper gets one pipe-separated argument, such as C:\drv\a.inf|USB\VID_1&PID_2|1,
            // and the result of Run is returned unchanged.
            string para = string.Format("{0}|{1}|{2}",
                szINFName, hardwareId, "1");
            return CommandLineHelper.Run(x64InstallerPath, para, out output);
        }

        protected string GetOemInf(string instanceId)
        {
            string[] ids = instanceId.Split(new Char[] { '\\' });
            // Needs all three parts of the device instance path; a two-part ID gives an empty
            // string.
            if (ids == null || ids.Length < 3) return string.Empty;

            string keyName = string.Format(@"SYSTEM\CurrentControlSet\Enum\{0}\{1}\{2}",
                ids[0], ids[1], ids[2]);
            // The device's Driver value names a subkey under Control\Class, whose InfPath value
            // holds the INF file name; a missing value at either step gives an empty string.
            object classGuidValue = RegistryHelper.GetKeyValue(keyName, "Driver");
            if (classGuidValue == null) return string.Empty;

            keyName = @"SYSTEM\CurrentControlSet\Control\Class\" + classGuidValue.ToString();
            object infPathValue = RegistryHelper.GetKeyValue(keyName, "InfPath");
            if (infPathValue == null) return string.Empty;

            return infPathValue.ToString();
        }

        /// <summary>
        /// Returns at once; the kill loop runs on a new foreground thread.
        /// </summary>
        public static void FindAndKillProcess()
        {
            var thread = new Thread(new ThreadStart(KillProcessThread));
            thread.Start();
        }

        private static void KillProcessThread()
        {
            int index = 0;
            string processName = @"RUNDLL32.EXE";
            // Twenty passes of 100 ms, about 2 seconds in all; each pass ends at most one
            // RUNDLL32.EXE process that does not descend from this process.
            for (; index < 20; ++index)
            {
                Thread.Sleep(100);
                ProcessHelper.FindAndKillProcess(processName, System.Diagnostics.Process.GetCurrentProcess().Id);
            }
        }

        /// <summary>
        /// Called from the base constructor; the base version sets no service lists.
        /// </summary>
        protected virtual void InitInstaller()
        { }
    }

    /// <summary>
    /// Finds processes by executable name in a Toolhelp snapshot and ends one whose parent chain
    /// does not lead to a given process ID.
    /// </summary>
    public class ProcessHelper
    {
        #region Process32Next
        [System.Runtime.InteropServices.DllImport("kernel32.dll")]
        private static extern IntPtr CreateToolhelp32Snapshot(int dwFlags, int th32ProcessID);

        [System.Runtime.InteropServices.DllImport("kernel32.dll")]
        private static extern bool Process32First(IntPtr hSnapshot, ref PROCESSENTRY32 lppe);

        [System.Runtime.InteropServices.DllImport("kernel32.dll")]
        private static extern bool Process32Next(IntPtr hSnapshot, ref PROCESSENTRY32 lppe);

        [System.Runtime.InteropServices.DllImport("kernel32.dll")]
        private static extern bool CloseHandle(IntPtr hObject);

        /// <summary>
        /// dwSize must hold the marshalled size of this struct before each Process32First or
        /// Process32Next call; szExeFile holds up to 260 characters.
        /// </summary>
        public struct PROCESSENTRY32
        {
            public Int32 dwSize;
            public Int32 cntUsage;
            public Int32 th32ProcessID;
            public Int32 th32DefaultHeapID;
            public Int32 th32ModuleID;
            public Int32 cntThreads;
            public Int32 th32ParentProcessID;
            public Int32 pcPriClassBase;
            public Int32 dwFlags;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szExeFile;
        }
        #endregion

        /// <summary>
        /// Name matching ignores case; the first match whose ancestors do not include
        /// parentProcessID is killed and true is returned, while a failed snapshot or no such match
        /// gives false.
        /// </summary>
        public static bool FindAndKillProcess(string processName, int parentProcessID)
        {
            List<PROCESSENTRY32> ltProcess = GetProcess();
            if (ltProcess == null) return false;

            foreach (PROCESSENTRY32 item in ltProcess)
            {
                if (item.szExeFile.ToUpper().Equals(processName.ToUpper()))
                {
                    if (!CheckParentProcessID(ltProcess, item, parentProcessID))
                    {
                        KillProcess(item.th32ProcessID);
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Walks up the parent IDs in the snapshot: true once an ancestor equals parentProcessID,
        /// false at an ID of zero or below or when a parent is not in the list. With A parent of B
        /// and B parent of C, checking C against A finds B, whose parent is A, so the result is
        /// true.
        /// </summary>
        private static bool CheckParentProcessID(List<PROCESSENTRY32> ltProcess, 
            PROCESSENTRY32 processEntry, int parentProcessID)
        {
            //we find the exactly parent process
            if (processEntry.th32ParentProcessID == parentProcessID)
                return true;

            //if can't find the process, just break
            if (processEntry.th32ParentProcessID <= 0) return false;

            foreach (PROCESSENTRY32 item in ltProcess)
            {
                //Find the process in the snapshot list
                if (item.th32ProcessID == processEntry.th32ParentProcessID)
                {
                    // The child leaves the list passed on, so reused IDs that name each other as
                    // parent cannot send the walk round for ever.
                    return CheckParentProcessID(ltProcess.FindAll(p => p.th32ProcessID != processEntry.th32ProcessID),
                        item, parentProcessID);
                }
            }

            return false;
        }

        private static void KillProcess(int processId)
        {
            // The process is looked up again by ID among live processes; if it is gone nothing
            // happens, and one that has already exited is skipped.
            System.Diagnostics.Process[] processes = System.Diagnostics.Process.GetProcesses();

            foreach (System.Diagnostics.Process p in processes)
            {
                if (p.Id == processId)
                {
                    try
                    {
                        if (p.HasExited) break;
                        p.Kill();
                    }
                    catch
                    {
                        // Another user's or session's process, or one that exited after the
                        // check, is left alone.
                    }
                    return;
                }
            }
        }

        private static List<PROCESSENTRY32> GetProcess()
        {
            List<PROCESSENTRY32> ltProcess = new List<PROCESSENTRY32>();
            // A zero handle gives null, which FindAndKillProcess reports as false.
            IntPtr hSnapshot = CreateToolhelp32Snapshot(2, 0);
            if (hSnapshot == IntPtr.Zero) return null;

            PROCESSENTRY32 processEntry = new PROCESSENTRY32();
            int pEntrySize = System.Runtime.InteropServices.Marshal.SizeOf(processEntry);
            processEntry.dwSize = pEntrySize;

            if (Process32First(hSnapshot, ref processEntry))
            {
                do
                {
                    // PROCESSENTRY32 is a struct, so Add stores a copy, and the fresh entry
                    // created below cannot overwrite it.
                    ltProcess.Add(processEntry);

                    //reset the processEntry ready to recall the Process32Next
                    processEntry = new PROCESSENTRY32();
                    processEntry.dwSize = pEntrySize;
                }
                while (Process32Next(hSnapshot, ref processEntry));
            }

            CloseHandle(hSnapshot);

            return ltProcess;
        }
    }
}
