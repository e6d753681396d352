using System;
using System.Collections.Generic;

namespace DriverDetchor
{
    /// <summary>
    /// 驱动类别
    /// </summary>
    public enum DriverType
    {
        /// <summary>
        /// Values are the implicit integers 0 to 5 in declaration order.
        /// </summary>
        iPhone,
        Android,
        Oms,
        M8,
        Wm,
        Nokia
    }
    /// <summary>
    /// 手机信息
    /// </summary>
    public class DriverInfo
    {
        private DriverType m_driverType;
        private String m_exePath;
        private String m_driverGuid;
        private List<DeviceInfo> m_DeviceInfos;
        private DeviceInfo m_currentDevice;  //当前操作的设备


        /// <summary>
        /// Starts with an empty device list and no current device.
        /// </summary>
        public DriverInfo(DriverType driverType, String driverGuid, String exePath)
        {
            this.m_driverType = driverType;
            this.m_driverGuid = driverGuid;
            this.m_exePath = exePath;
            this.m_DeviceInfos = new List<DeviceInfo>();
        }
        /// <summary>
        /// 添加一种设备类型参数
        /// </summary>
        /// <param name="hardwareId"></param>
        /// <param name="driverGuid"></param>
        /// <returns></returns>
        public DeviceInfo AddDeviceInfo(String deviceType,String hardwareId, String driverGuid)
        {
            DeviceInfo dev = new DeviceInfo(deviceType, hardwareId, driverGuid);
            this.m_DeviceInfos.Add(dev);
            return dev;
        }
        public void AddDeviceInfo(DeviceInfo deviceInfo)
        {
            this.m_DeviceInfos.Add(deviceInfo);
        }
        /// <summary>
        /// 该驱动类型
        /// </summary>
        public DriverType DriverType
        {
            get { return this.m_driverType; }
        }
        public String ExePath
        {
            get { return this.m_exePath; }
        }

        /// <summary>
        /// Null until set. Detection code reads CurrentDevice of each enumerated result, so results
        /// passed to OnDriverDetect need it filled in.
        /// </summary>
        public DeviceInfo CurrentDevice
        {
            get { return this.m_currentDevice; }
            set { this.m_currentDevice = value; }
        }

        /// <summary>
        /// Returns the live list, so callers that change it change this DriverInfo.
        /// </summary>
        public List<DeviceInfo> Devices
        {
            get { return this.m_DeviceInfos; }
        }

        /// <summary>
        /// 驱动guid
        /// </summary>
        public String DriverGuid
        {
            get { return this.m_driverGuid; }
        }
    }
}
