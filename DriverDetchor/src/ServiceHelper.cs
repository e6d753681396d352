/*
 * Wraps the Windows service control manager through advapi32 calls to query, start, create, delete
 * and probe services by name, plus a ServiceController-based stop that waits for the service to
 * stop. Each native method opens the manager, then the service, and closes the handles it opened
 * before returning. Nonzero results from the native calls mean success. UnInstallService calls
 * StopService before deleting, and SERVICE_STATUS gives QueryServiceStatus the fixed layout it
 * fills.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Threading;

namespace DriverDetchor
{
    public class ServiceHelper
    {
        /// <summary>
        /// Null machine and database names select the local machine's active service database; a
        /// zero handle means the manager could not be opened.
        /// </summary>
        [DllImport("advapi32.dll")]
        private static extern IntPtr OpenSCManager(
            string lpMachineName,
            string lpSCDB,
            int scParameter);

        [DllImport("Advapi32.dll")]
        private extern static IntPtr CreateService(
            IntPtr SC_HANDLE,
            string lpSvcName,
            string lpDisplayName,
            int dwDesiredAccess,
            int dwServiceType,
            int dwStartType,
            int dwErrorControl,
            string lpPathName,
            string lpLoadOrderGroup,
            int lpdwTagId,
            string lpDependencies,
            string lpServiceStartName,
            string lpPassword);

        [DllImport("advapi32.dll")]
        private static extern void CloseServiceHandle(IntPtr SCHANDLE);

        /// <summary>
        /// This extern shares its name with the public StartService(string) below; calls with a
        /// handle, a count and an argument string bind here, and a zero result means the start
        /// failed.
        /// </summary>
        [DllImport("advapi32.dll")]
        private static extern int StartService(
            IntPtr SVHANDLE,
            int dwNumServiceArgs,
            string lpServiceArgVectors);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern IntPtr OpenService(
            IntPtr SCHANDLE,
            string lpSvcName,
            uint dwNumServiceArgs);

        [DllImport("advapi32.dll")]
        private static extern int DeleteService(
            IntPtr SVHANDLE);

        /// <summary>
        /// Fills the SERVICE_STATUS struct declared at the end of this file; callers treat a result
        /// of 1 as success.
        /// </summary>
        [DllImport("advapi32.dll")]
        private static extern int QueryServiceStatus(
                IntPtr SVHANDLE,
                ref SERVICE_STATUS serviceState);

        [DllImport("kernel32.dll")]
        private static extern int GetLastError();

        /// <summary>
        /// Returns 0 when the query reports current state 1 or 3, 1 for any other state, and -1
        /// when the manager or service cannot be opened or the query fails.
        /// UpdateDriverForPlugAndPlay retries only on 0, so -1 never triggers its retry.
        /// </summary>
        public static int GetServiceState(string serviceName)
        {
            // The value 4 serves as the desired access for both the manager handle and the service
            // handle.
            int SERVICE_QUERY_STATUS = 4;
            int serviceState = -1;

            IntPtr schScManager = OpenSCManager(null, null, SERVICE_QUERY_STATUS);
            if (schScManager != IntPtr.Zero)
            {
                IntPtr schService = OpenService(schScManager, serviceName,
                    (uint)SERVICE_QUERY_STATUS);

                if (schService != IntPtr.Zero)
                {
                    SERVICE_STATUS status = new SERVICE_STATUS();
                    //http://stackoverflow.com/questions/1219979/how-can-i-query-if-a-service-is-installed-in-windows-aka-an-sc-query-in-c
                    if (ServiceHelper.QueryServiceStatus(schService, ref status) == 1)
                    {
                        if ((status.currentState == 1) ||
                            status.currentState == 3)
                        {
                            serviceState = 0;
                        }
                        else
                        {
                            serviceState = 1;
                        }
                    }

                    CloseServiceHandle(schService);
                }
            }

            CloseServiceHandle(schScManager);
            return serviceState;
        }

        /// <summary>
        /// 开始服务
        /// </summary>
        /// <param name="svcName">服务名称</param>
        /// <returns>开始服务结果 true-成功 false-失败</returns>
        public static bool StartService(string svcName)
        {
            // Returns true only when the manager and the service both open and the start call
            // succeeds; starting a service that is already running fails, so that case also gives
            // false.
            int SC_MANAGER_CREATE_SERVICE = 0x0002;

            int SERVICE_QUERY_CONFIG = 0x0001;
            int SERVICE_CHANGE_CONFIG = 0x0002;
            int SERVICE_QUERY_STATUS = 0x0004;
            int SERVICE_ENUMERATE_DEPENDENTS = 0x0008;
            int SERVICE_START = 0x0010;
            int SERVICE_STOP = 0x0020;
            int SERVICE_PAUSE_CONTINUE = 0x0040;
            int SERVICE_INTERROGATE = 0x0080;
            int SERVICE_USER_DEFINED_CONTROL = 0x0100;
            // Works out to 0x000F0000 | 0x1FF = 0x000F01FF: the nine specific rights from 0x0001
            // to 0x0100 add up to 0x1FF, combined with the standard rights in the high word.
            int SERVICE_ALL_ACCESS = 0x000F0000 | SERVICE_QUERY_CONFIG |
                SERVICE_CHANGE_CONFIG | SERVICE_QUERY_STATUS | SERVICE_ENUMERATE_DEPENDENTS |
                SERVICE_START | SERVICE_STOP | SERVICE_PAUSE_CONTINUE | SERVICE_INTERROGATE |
                SERVICE_USER_DEFINED_CONTROL;

            try
            {
                IntPtr schSCManager = OpenSCManager(null, null, SC_MANAGER_CREATE_SERVICE);//获取服务管理数据库句柄
                if (schSCManager.ToInt32() != 0)
                {
                    IntPtr schService = OpenService(
                        schSCManager,
                        svcName,
                        (uint)SERVICE_ALL_ACCESS);//打开服务并返回句柄

                    if (schService.ToInt32() == 0)//如果服务句柄未成功获取
                    {
                        CloseServiceHandle(schSCManager);//则关闭服务管理器数据库
                        return false;
                    }

                    // Zero arguments and a null vector start the service without start parameters.
                    int result = StartService(schService, 0, null);//开始服务
                    if (result == 0)//如果开始失败
                    {
                        CloseServiceHandle(schService);//关闭服务
                        CloseServiceHandle(schSCManager);//关闭服务管理器数据库
                        return false;
                    }

                    CloseServiceHandle(schService);//关闭服务
                    CloseServiceHandle(schSCManager);//关闭服务管理器数据库

                    return true;
                }
                else
                    return false;
            }
            catch (Exception e)
            {
                // The exception is rethrown, so failures from the interop calls reach the caller
                // instead of becoming false.
                throw e;
            }
        }

        /// <summary>
        /// 安装服务
        /// </summary>
        /// <param name="svcPath">服务的路径</param> 
        /// <param name="svcName">欲安装的服务的名称</param>
        /// <returns>安装是否成功 true-成功 false-失败</returns>
        public static bool InstallService(string svcPath, string svcName, string svcDispName)
        {
            // Creates the service at svcPath as an auto-start, own-process service with normal
            // error control, then starts it at once; false is returned if creation or that first
            // start fails.
            int SC_MANAGER_CREATE_SERVICE = 0x0002;

            int SERVICE_WIN32_OWN_PROCESS = 0x10;
            int SERVICE_ERROR_NORMAL = 0x1;

            int SERVICE_QUERY_CONFIG = 0x0001;
            int SERVICE_CHANGE_CONFIG = 0x0002;
            int SERVICE_QUERY_STATUS = 0x0004;
            int SERVICE_ENUMERATE_DEPENDENTS = 0x0008;
            int SERVICE_START = 0x0010;
            int SERVICE_STOP = 0x0020;
            int SERVICE_PAUSE_CONTINUE = 0x0040;
            int SERVICE_INTERROGATE = 0x0080;
            int SERVICE_USER_DEFINED_CONTROL = 0x0100;
            int SERVICE_ALL_ACCESS = 0x000F0000 | SERVICE_QUERY_CONFIG |
                SERVICE_CHANGE_CONFIG | SERVICE_QUERY_STATUS | SERVICE_ENUMERATE_DEPENDENTS |
                SERVICE_START | SERVICE_STOP | SERVICE_PAUSE_CONTINUE | SERVICE_INTERROGATE |
                SERVICE_USER_DEFINED_CONTROL;

            int SERVICE_AUTO_START = 0x2;

            try
            {
                IntPtr schSCManager = OpenSCManager(null, null, SC_MANAGER_CREATE_SERVICE);//获取服务管理数据库句柄
                if (schSCManager.ToInt32() != 0)
                {
                    // No load-order group, dependencies, account name or password are given, and
                    // the tag ID is 0; a name that already exists makes CreateService return a
                    // zero handle, so false is returned.
                    IntPtr schService = CreateService(
                        schSCManager,
                        svcName,
                        svcDispName,
                        SERVICE_ALL_ACCESS,
                        SERVICE_WIN32_OWN_PROCESS,
                        SERVICE_AUTO_START,
                        SERVICE_ERROR_NORMAL,
                        svcPath,
                        null,
                        0,
                        null,
                        null,
                        null);

                    if (schService.ToInt32() == 0)//如果创建服务出错
                    {
                        CloseServiceHandle(schSCManager);//则关闭服务管理器数据库
                        return false;
                    }

                    // If the start fails, the created service stays registered while false is
                    // returned, so a later call with the same name fails at CreateService.
                    int result = StartService(schService, 0, null);//则尝试开始服务
                    if (result == 0)//如果开始服务失败
                    {
                        CloseServiceHandle(schService);//关闭服务
                        CloseServiceHandle(schSCManager);//关闭服务管理器数据库
                        return false;
                    }

                    CloseServiceHandle(schService);//关闭服务
                    CloseServiceHandle(schSCManager);//关闭服务管理器数据库

                    return true;
                }
                else
                    return false;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 卸载服务
        /// </summary>
        /// <param name="svcName">欲卸载的服务名称</param>
        /// <returns>卸载是否成功 true-成功 false-失败</returns>
        public static bool UnInstallService(string svcName)
        {
            // The service is stopped and this call waits until it reports Stopped (about 30
            // seconds at most) before the delete is attempted.
            StopService(svcName);

            // GENERIC_WRITE is asked of the manager; only DELETE access is asked of the service,
            // which is the right DeleteService needs.
            int GENERIC_WRITE = 0x40000000;

            IntPtr schSCManager = OpenSCManager(null, null, GENERIC_WRITE);
            if (schSCManager.ToInt32() != 0)//如果成功
            {
                uint DELETE = 0x00010000;
                IntPtr schService = OpenService(schSCManager, svcName, DELETE);
                if (schService.ToInt32() != 0)//如果获取服务句柄成功
                {
                    // A nonzero result means the service is marked for deletion; both handles are
                    // closed on either outcome before returning.
                    int result = DeleteService(schService);//卸载服务
                    if (result != 0)//如果卸载服务成功
                    {
                        CloseServiceHandle(schService);//则关闭服务句柄
                        CloseServiceHandle(schSCManager);//则关闭服务管理器数据库
                        return true;
                    }
                    else//如果卸载服务失败
                    {
                        CloseServiceHandle(schService);//则关闭服务句柄
                        CloseServiceHandle(schSCManager);//则关闭服务管理器数据库
                        return false;
                    }
                }
                else
                {
                    CloseServiceHandle(schSCManager);//则关闭服务管理器数据库
                    return false;
                }
            }
            else
                return false;
        }

        /// <summary>
        /// Matches the name case-sensitively and stops the service only if it is running or paused,
        /// then polls every 100 ms, re-reading the service list each time, until it reports Stopped,
        /// leaves the list, or about 30 seconds pass. An unknown name returns at once.
        /// </summary>
        public static void StopService(string serviceName)
        {
            ServiceController[] scs = ServiceController.GetServices();
            foreach (ServiceController sc in scs)
            {
                if (sc.ServiceName.Equals(serviceName))//指定控制的服务名称
                {
                    // States such as StartPending or StopPending get no Stop call, but the wait
                    // below still runs for them.
                    if (sc.Status == ServiceControllerStatus.Running || sc.Status == ServiceControllerStatus.Paused)
                    {
                        sc.Stop();
                    }

                    // 300 passes of 100 ms give the roughly 30-second limit; a pass that finds the
                    // service already Stopped returns without sleeping.
                    for (int wait = 0; wait < 300; ++wait)
                    {
                        // Fresh controllers are fetched on each pass because a ServiceController
                        // keeps the status it first read until it is refreshed.
                        ServiceController[] lts = ServiceController.GetServices();
                        if (!Array.Exists(lts, lt => lt.ServiceName.Equals(serviceName)))
                            return;
                        foreach (ServiceController lt in lts)
                        {
                            if (!lt.ServiceName.Equals(serviceName))
                                continue;

                            if (lt.Status != ServiceControllerStatus.Stopped)
                                Thread.Sleep(100);
                            else
                                return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only when the service can be opened with GENERIC_READ; a missing service
        /// and any failure to open the manager or the service both give false.
        /// </summary>
        public static bool ExistService(string svcName)
        {
            int GENERIC_WRITE = 0x40000000;

            IntPtr schSCManager = OpenSCManager(null, null, GENERIC_WRITE);
            if (schSCManager.ToInt32() != 0)//如果成功
            {
                uint GENERIC_READ = 0x80000000;
                // 0x80000000 does not fit in a signed int, so it is held as uint to match the
                // OpenService parameter.
                IntPtr schService = OpenService(schSCManager, svcName, GENERIC_READ);
                if (schService.ToInt32() != 0)//如果获取服务句柄成功
                {
                    CloseServiceHandle(schService);//则关闭服务句柄
                    CloseServiceHandle(schSCManager);//则关闭服务管理器数据库
                    return true;//并判断存在，返回真
                }

                CloseServiceHandle(schSCManager);//则关闭服务管理器数据库
            }
            return false;
        }
    }

    #region 以下类型为FieldOffset手动设置对象
    /// <summary>
    /// Seven 32-bit fields at 4-byte steps, 28 bytes in all, in the order QueryServiceStatus writes
    /// them; currentState at offset 4 is the value GetServiceState tests.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, CharSet = CharSet.Unicode)]
    public struct SERVICE_STATUS
    {
        [FieldOffset(0)]
        public uint serviceType;

        [FieldOffset(4)]
        public uint currentState;

        [FieldOffset(8)]
        public uint controlsAccepted;

        [FieldOffset(12)]
        public uint win32ExitCode;

        [FieldOffset(16)]
        public uint serviceSpecificExitCode;

        [FieldOffset(20)]
        public uint checkPoint;

        [FieldOffset(24)]
        public uint waitHint;
    }
    #endregion
}
