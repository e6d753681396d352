using System.IO;

namespace PriviZo.SDK.Utility
{
    /// <summary>
    /// 本地工作文件夹(临时文件与备份),路径以分隔符结尾
    /// </summary>
    public static class Folder
    {
        public static readonly string TempFolder = Path.Combine(Path.Combine(Path.GetTempPath(), "PriviZo"), "Temp") + Path.DirectorySeparatorChar;

        public static readonly string BackupFolder = Path.Combine(Path.Combine(Path.GetTempPath(), "PriviZo"), "Backup") + Path.DirectorySeparatorChar;

        /// <summary>
        /// 不存在时创建这些文件夹
        /// </summary>
        public static void CheckFolder()
        {
            Directory.CreateDirectory(TempFolder);
            Directory.CreateDirectory(BackupFolder);
        }
    }
}
