// Stand-in for the adb server: "AdbStub.exe <phone folder>" serves that folder as the phone on 127.0.0.1:5037 until killed.
using System;
using System.Threading;

namespace AdbStub
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: AdbStub.exe <phone folder>");
                return 2;
            }
            new AdbServer(args[0]).Start();
            Console.WriteLine("adb stand-in on 127.0.0.1:5037 serving " + args[0]);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
