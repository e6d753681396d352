/*
 * Declares a bool-returning callback taking a byte result, status flag and int.
 */
using System.Windows.Forms;

namespace SymbianDevice
{
    public delegate bool WatcherResultCallBack(byte[] lpResult, bool dwStatus, int appData);
}
