using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace DriverDetchor
{
    /// <summary>
    /// 驱动帮助类: the phone presets, the USB devices connected and their driver state, and the driver install.
    /// Devices are read from the registry as Windows keeps them: HKLM\SYSTEM\CurrentControlSet\Enum\{hardware id}\{instance}
    /// for every device once seen, with a Control subkey only while it is connected and a Service value naming its
    /// driver's service under ...\Services once the driver is installed.
    /// </summary>
    public static class DriverHelper
    {
        private const string KEY_ENUM = @"SYSTEM\CurrentControlSet\Enum\";
        private const string KEY_SERVICES = @"SYSTEM\CurrentControlSet\Services";
        private const string ANDROID_SERVER_NAME = "androidusb";
        private const string NOKIA_HARDWARE_ID = @"USB\NOKIA_PROFILE1";

        /// <summary>
        /// 所有手机类型
        /// </summary>
        public static List<DriverInfo> GetDriverList()
        {
            return new List<DriverInfo> { GetAndroidDriverInfo(true), GetOmsDriverInfo(true), GetM8DriverInfo(true), GetNokiaDriverInfo(true) };
        }

        /// <summary>
        /// withDevices: the preset comes with the hardware id its installer knows; otherwise it holds no device.
        /// </summary>
        public static DriverInfo GetAndroidDriverInfo(bool withDevices)
        {
            return CreateDriverInfo(DriverType.Android, AndroidUsbInstaller.ANDROID_DRIVER_CLASS_GUID, AndroidUsbInstaller.ANDROID_HARDWARE_ID, withDevices);
        }

        public static DriverInfo GetOmsDriverInfo(bool withDevices)
        {
            return CreateDriverInfo(DriverType.Oms, OmsUsbInstaller.ANDROID_DRIVER_CLASS_GUID, OmsUsbInstaller.ANDROID_HARDWARE_ID, withDevices);
        }

        public static DriverInfo GetM8DriverInfo(bool withDevices)
        {
            return CreateDriverInfo(DriverType.M8, M8UsbInstaller.M8_DRIVER_CLASS_GUID, M8UsbInstaller.M8_DEVICE_ID, withDevices);
        }

        public static DriverInfo GetNokiaDriverInfo(bool withDevices)
        {
            return CreateDriverInfo(DriverType.Nokia, NokiaUsbInstaller.NOKIA_DRIVER_CLASS_GUID, NOKIA_HARDWARE_ID, withDevices);
        }

        private static DriverInfo CreateDriverInfo(DriverType driverType, string driverGuid, string hardwareId, bool withDevices)
        {
            DriverInfo driverInfo = new DriverInfo(driverType, driverGuid, string.Empty);
            if (withDevices)
            {
                driverInfo.AddDeviceInfo(driverType.ToString(), hardwareId, driverGuid);
            }
            return driverInfo;
        }

        public static List<DriverInfo> EnumUsbDriver(List<DriverInfo> driverInfos)
        {
            List<DriverInfo> lst = new List<DriverInfo>();
            foreach (DriverInfo driverInfo in driverInfos)
            {
                lst.AddRange(EnumUsbDriver(driverInfo));
            }
            return lst;
        }

        /// <summary>
        /// One result per connected device of this type, with or without driver; empty when none is connected.
        /// </summary>
        public static List<DriverInfo> EnumUsbDriver(DriverInfo driverInfo)
        {
            List<DriverInfo> lst = new List<DriverInfo>();
            foreach (DeviceInfo device in driverInfo.Devices)
            {
                string[] instances = RegistryHelper.GetSubNodes(KEY_ENUM + device.HardwareId);
                if (instances == null) continue;
                foreach (string instance in instances)
                {
                    DriverInfo found = ReadDevice(driverInfo, device, instance, true);
                    if (found != null) lst.Add(found);
                }
            }
            return lst;
        }

        /// <summary>
        /// The device driverId\hardProductId (e.g. USB\VID_0BB4&amp;PID_0C02&amp;MI_01 and its serial) when driverId is a
        /// hardware id of driverInfo; otherwise null.
        /// </summary>
        public static DriverInfo EnumUsbDriver(string driverId, string hardProductId, DriverInfo driverInfo)
        {
            foreach (DeviceInfo device in driverInfo.Devices)
            {
                if (string.Compare(device.HardwareId, driverId, true) == 0)
                {
                    return ReadDevice(driverInfo, device, hardProductId, false);
                }
            }
            return null;
        }

        /// <summary>
        /// The key is closed after reading, so that Mono's registry reads it afresh next time.
        /// </summary>
        private static DriverInfo ReadDevice(DriverInfo driverInfo, DeviceInfo device, string instance, bool mustBeConnected)
        {
            DeviceInfo current = new DeviceInfo(device.DeviceType, device.HardwareId, device.DriverGuid);
            current.InstanceId = device.HardwareId + "\\" + instance;
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(KEY_ENUM + current.InstanceId, false))
            {
                if (mustBeConnected && (key == null || Array.FindIndex(key.GetSubKeyNames(),
                    name => string.Compare(name, "Control", true) == 0) < 0))
                {
                    return null;
                }
                object service = (key == null) ? null : key.GetValue("Service");
                current.IsInstallDriver = service != null && RegistryHelper.IsRegeditExist(KEY_SERVICES, service.ToString());
            }
            DriverInfo result = new DriverInfo(driverInfo.DriverType, driverInfo.DriverGuid, driverInfo.ExePath);
            result.AddDeviceInfo(current);
            result.CurrentDevice = current;
            return result;
        }

        /// <summary>
        /// Installs the driver of driverInfo.CurrentDevice with the installer of its type; true on success.
        /// </summary>
        public static bool InstallDriver(DriverInfo driverInfo, string hardwareId, string infPath, string x64InstallerPath)
        {
            string instanceId = driverInfo.CurrentDevice.InstanceId;
            switch (driverInfo.DriverType)
            {
                case DriverType.Android:
                    return new AndroidUsbInstaller(driverInfo.DriverGuid, hardwareId).InstallUsbDriver(instanceId, infPath,
                        ANDROID_SERVER_NAME, AndroidUsbInstaller.INF_SECTION, x64InstallerPath);
                case DriverType.Oms:
                    return new OmsUsbInstaller(driverInfo.DriverGuid, hardwareId).InstallUsbDriver(instanceId, infPath,
                        ANDROID_SERVER_NAME, OmsUsbInstaller.INF_SECTION, x64InstallerPath);
                case DriverType.M8:
                    return new M8UsbInstaller(driverInfo.DriverGuid, hardwareId).InstallUsbDriver(instanceId, infPath,
                        M8UsbInstaller.M8_SERVER_NAME, M8UsbInstaller.M8_INF_SECTION, x64InstallerPath);
                case DriverType.Nokia:
                    return new NokiaUsbInstaller(driverInfo.DriverGuid, hardwareId).InstallUsbDriver(instanceId, infPath,
                        NokiaUsbInstaller.NOKIA_SERVER_NAME, NokiaUsbInstaller.INF_SECTION, x64InstallerPath);
                default:
                    return false;
            }
        }
    }
}
