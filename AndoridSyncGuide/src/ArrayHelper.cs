namespace AndoridSyncGuide
{
    /// <summary>
    /// Reads and writes the 32-bit numbers of the adb wire format, which are little-endian.
    /// </summary>
    internal static class ArrayHelper
    {
        internal static void Swap32bitsToArray(int value, byte[] dest, int offset)
        {
            dest[offset] = (byte)value;
            dest[offset + 1] = (byte)(value >> 8);
            dest[offset + 2] = (byte)(value >> 16);
            dest[offset + 3] = (byte)(value >> 24);
        }

        internal static int Swap32bitFromArray(byte[] src, int offset)
        {
            return src[offset] | (src[offset + 1] << 8) | (src[offset + 2] << 16) | (src[offset + 3] << 24);
        }
    }
}
