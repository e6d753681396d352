using System.Data.SQLite;
using System.IO;

namespace PriviZo.Mobile.iPhone.Properties
{
    /// <summary>
    /// The empty calendar databases written to a phone that has none, built at run time from the
    /// SQL text kept beside this file (embedded in the assembly).
    /// </summary>
    internal static class Resources
    {
        internal static byte[] _1xCalendar
        {
            get { return BuildDB("Calendar1x.sql"); }
        }

        internal static byte[] _2xCalendar
        {
            get { return BuildDB("Calendar1x.sql", "Calendar2x.sql"); }
        }

        internal static byte[] _3xCalendar
        {
            get { return BuildDB("Calendar1x.sql", "Calendar2x.sql", "Calendar3x.sql"); }
        }

        /// <summary>
        /// Runs the scripts in order on a new database file and returns the file's bytes.
        /// </summary>
        private static byte[] BuildDB(params string[] scripts)
        {
            string file = Path.GetTempFileName();
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + file + ";Version=3"))
                {
                    conn.Open();
                    foreach (string script in scripts)
                    {
                        using (StreamReader reader = new StreamReader(typeof(Resources).Assembly.GetManifestResourceStream(typeof(Resources).Namespace + "." + script)))
                        using (SQLiteCommand cmd = new SQLiteCommand(reader.ReadToEnd(), conn))
                        {
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
                return File.ReadAllBytes(file);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
