using System.Runtime.InteropServices;

namespace SymbianDevice
{
    /// <summary>
    /// Device notify callback; the library passes the serial number as UTF-16.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    delegate void OnDeviceUpdated(string pstrSN, uint dwStatus);
}
