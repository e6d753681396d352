/*
 * Describes one device type that a driver entry can match. Its type, hardware ID and driver class
 * GUID are fixed by the constructor, while the detection results start null or false and are
 * written later through setters.
 */
using System;

namespace DriverDetchor
{
    /// <summary>
    /// 设备参数
    /// </summary>
    public class DeviceInfo
    {
        private String m_deviceType;
        private String m_hardwareId;
        private String m_driverGuid;
        private Boolean m_installDriver = false;
        private String m_serialNo;
        private String m_locationInformation;
        private String m_deviceDesc;
        /// <summary>
        /// win7下面需要这个值去更新驱动
        /// </summary>
        private String m_InstanceId;
        public DeviceInfo(String deviceType, String hardwareId, String driverGuid)
        {
            this.m_deviceType = deviceType;
            this.m_hardwareId = hardwareId;
            this.m_driverGuid = driverGuid;
            // A new entry always starts as not installed; detection code sets IsInstallDriver
            // later.
            this.m_installDriver = false;
        }
        /// <summary>
        /// 硬件id
        /// </summary>
        public String HardwareId
        {
            get { return this.m_hardwareId; }
        }

        /// <summary>
        /// 装备驱动类型guid
        /// </summary>
        public String DriverGuid
        {
            get { return this.m_driverGuid; }
        }
        /// <summary>
        /// 设备类型
        /// </summary>
        public String DeviceType
        {
            get { return this.m_deviceType; }
        }
        /// <summary>
        /// 装备驱动是否安装
        /// </summary>
        public Boolean IsInstallDriver
        {
            get { return this.m_installDriver; }
            // MSG_X.CheckDriverMessage only reports devices whose flag is false, so leaving it
            // false makes a device eligible for a detection event.
            set { this.m_installDriver = value; }
        }
        /// <summary>
        /// 序列号
        /// </summary>
        public String SerialNo
        {
            get { return this.m_serialNo; }
            set { this.m_serialNo = value; }
        }
        /// <summary>
        /// 位置信息
        /// </summary>
        public String LocationInformation
        {
            get { return this.m_locationInformation; }
            set { this.m_locationInformation = value; }
        }
        /// <summary>
        /// 设备描述
        /// </summary>
        public String DeviceDesc
        {
            get { return this.m_deviceDesc; }
            set { this.m_deviceDesc = value; }
        }
        /// <summary>
        /// win7驱动更新所需字段
        /// </summary>
        public String InstanceId
        {
            get { return this.m_InstanceId; }
            // CheckDriverMessage upper-cases these and tests whether a previous ID starts with the
            // current one, so it must not be null on detected devices.
            set { this.m_InstanceId = value; }
        }
    }
}
