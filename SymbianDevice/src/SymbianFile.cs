using System;

namespace SymbianDevice
{
    /// <summary>
    /// 手机文件: one entry of CONAFindNextFile. Name is the bare file name.
    /// </summary>
    public class SymbianFile
    {
        public string Name { get; set; }
        public string MIMEType { get; set; }
        public uint FileSize { get; set; }
        public uint Attributes { get; set; }
        public DateTime CreationTime { get; set; }
    }
}
