using System;
using System.IO;
using System.IO.Compression;

namespace AndoridSyncGuide
{
    /// <summary>
    /// Unpacks a downloaded component package.
    /// </summary>
    public static class ZipHelper
    {
        /// <summary>
        /// Unpacks zipFile into destFolder, replacing files that are already there. Returns 1 on
        /// success, 0 when the package cannot be read or written out.
        /// </summary>
        public static int unzip(string zipFile, string destFolder)
        {
            try
            {
                using (ZipArchive archive = ZipFile.OpenRead(zipFile))
                {
                    foreach (ZipArchiveEntry entry in archive.Entries)
                    {
                        string path = Path.Combine(destFolder, entry.FullName);
                        Directory.CreateDirectory(Path.GetDirectoryName(path));
                        if (entry.Name.Length > 0)
                        {
                            entry.ExtractToFile(path, true);
                        }
                    }
                }
                return 1;
            }
            catch
            {
                return 0;
            }
        }
    }
}
