namespace SymbianDevice
{
    /// <summary>
    /// 已安装的程序: one item of the agent's application list.
    /// </summary>
    public class SymbianApplication
    {
        public uint Size { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Vendor { get; set; }
        public string ParentAppNam { get; set; }
        public uint ApplicationSize { get; set; }
        public uint ApplicationType { get; set; }
        public string UID { get; set; }
        public uint Options { get; set; }
        public string Value { get; set; }
    }
}
