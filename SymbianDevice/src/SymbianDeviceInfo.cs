namespace SymbianDevice
{
    /// <summary>
    /// 设备信息: one phone as CONAGetDevices reports it, with its first connection item.
    /// </summary>
    public class SymbianDeviceInfo
    {
        public string SerialNumber { get; set; }
        public string FriendlyName { get; set; }
        public string Mode { get; set; }
        public string Manufacturer { get; set; }
        public uint NumberOfItems { get; set; }
        public uint Media { get; set; }
        public uint DeviceID { get; set; }
        public string Address { get; set; }
        public string DeviceName { get; set; }
        public uint State { get; set; }
    }
}
