using System;

namespace SymbianDevice
{
    /// <summary>
    /// 文件信息, as CONAGetFileInfo reports it.
    /// </summary>
    public class SymbianFileInfo
    {
        public uint Attribues { get; set; }
        public string FileName { get; set; }
        public uint FileSize { get; set; }
        public string MimeType { get; set; }
        public DateTime FileTime { get; set; }
    }
}
