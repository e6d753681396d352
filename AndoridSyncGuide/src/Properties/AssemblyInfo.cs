using System.Runtime.CompilerServices;

// The tests reach the internal adb client (AdbHelper, Transfer) and CallHistorySync's constructor.
[assembly: InternalsVisibleTo("Tests")]
