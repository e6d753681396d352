using System;
using System.Data.SQLite;
using System.IO;

namespace PriviZo.Mobile.iPhone.Tests
{
    /// <summary>
    /// The iPhone stand-in shared by the PriviZo.Mobile.iPhone tests. The address book, calendar and SMS databases
    /// are singletons that keep the first phone object, so each test points that object at a new
    /// phone folder and firmware version, then loads.
    /// </summary>
    static class Phone
    {
        public static readonly iPhoneInterface Device = new iPhoneInterface(null, 300);

        public static iPhoneInterface New(int version)
        {
            Device.Root = Path.Combine(Path.GetTempPath(), "iphone-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Device.Root);
            Device.VersionNumber = version;
            return Device;
        }

        /// <summary>
        /// The local file behind a device path.
        /// </summary>
        public static string File(string devicePath)
        {
            return Path.Combine(Device.Root, devicePath.TrimStart('/'));
        }

        /// <summary>
        /// Opens a database on the phone.
        /// </summary>
        public static SQLiteConnection Open(string devicePath)
        {
            SQLiteConnection conn = new SQLiteConnection("Data Source=" + File(devicePath) + ";Version=3");
            conn.Open();
            return conn;
        }

        /// <summary>
        /// Runs SQL on a database on the phone and returns the first value.
        /// </summary>
        public static object Sql(string devicePath, string sql)
        {
            using (SQLiteConnection conn = Open(devicePath))
            {
                return new SQLiteCommand(sql, conn).ExecuteScalar();
            }
        }
    }
}
