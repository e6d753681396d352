namespace SymbianDevice
{
    /// <summary>
    /// ConnAPI 错误码输出
    /// </summary>
    static class PCCSERRORS
    {
        public static void Output(uint code)
        {
            System.Console.WriteLine(string.Format("ConnAPI error 0x{0:X8}", code));
        }
    }
}
