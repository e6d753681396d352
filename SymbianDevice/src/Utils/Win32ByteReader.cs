using System;

namespace SymbianDevice.Utils
{
    /// <summary>
    /// Reads an agent payload in the encoding of Win32ByteWriter.
    /// </summary>
    public class Win32ByteReader
    {
        private byte[] buffer;

        public Win32ByteReader(ref byte[] buffer)
        {
            this.buffer = buffer;
        }

        public int ReadPosition { get; private set; }

        public int ByteBufferLength
        {
            get { return this.buffer.Length; }
        }

        public int ReadInt32()
        {
            int value = BitConverter.ToInt32(this.buffer, this.ReadPosition);
            this.ReadPosition += 4;
            return value;
        }

        public string ReadString()
        {
            int length = this.ReadInt32() * 2;
            string value = System.Text.Encoding.Unicode.GetString(this.buffer, this.ReadPosition, length);
            this.ReadPosition += length;
            return value;
        }
    }
}
