using System;

namespace SymbianDevice.Utils
{
    /// <summary>
    /// Builds an agent command payload: int32 little endian, string as int32 character count and
    /// UTF-16LE characters, DateTime as int64 FILETIME. Win32ByteReader reads the same encoding.
    /// </summary>
    public class Win32ByteWriter
    {
        private System.IO.MemoryStream stream = new System.IO.MemoryStream();

        public byte[] Buffer
        {
            get { return this.stream.ToArray(); }
        }

        public void Write(byte[] value)
        {
            this.stream.Write(value, 0, value.Length);
        }

        public void Write(int value)
        {
            this.Write(BitConverter.GetBytes(value));
        }

        public void Write(string value)
        {
            value = value ?? string.Empty;
            this.Write(value.Length);
            this.Write(System.Text.Encoding.Unicode.GetBytes(value));
        }

        public void Write(DateTime value)
        {
            this.Write(BitConverter.GetBytes(value.ToFileTime()));
        }
    }
}
