/*
 * Detection outcome for a device, from absent to driver installed.
 */
namespace DriverDetchor
{
    public enum DeviceState
    {
        NoDevice,       //无设备
        DeviceNoDirver, //有设备，但是没有装备驱动
        DeviceAndDirver //有设备并且装备驱动
    }
}
