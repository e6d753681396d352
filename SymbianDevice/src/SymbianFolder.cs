using System;

namespace SymbianDevice
{
    /// <summary>
    /// 手机文件夹: one entry of CONAFindNextFolder. Name is the bare folder name.
    /// </summary>
    public class SymbianFolder
    {
        public string Name { get; set; }
        public uint Attributes { get; set; }
        public string Label { get; set; }
        public string MemoryType { get; set; }
        public DateTime CreationTime { get; set; }
    }
}
