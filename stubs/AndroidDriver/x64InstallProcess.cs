// Stand-in for x64InstallProcess.exe as the Android driver package (AndroidDriver.zip) holds it: the wizard unzips
// the package and runs this helper from there. A zip keeps no Unix execute bit, so the helper is a managed program,
// which Mono runs as it is; it hands its argument on to the x64InstallProcess.exe stand-in of stubs/windows-setup,
// found on PATH, and exits with its code. The argument is taken whole, as a Windows program reads its command line:
// Mono splits it where the package's path holds a space.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

static class Program
{
    static int Main(string[] args)
    {
        string helper = Environment.GetEnvironmentVariable("PATH").Split(':')
            .Select(dir => Path.Combine(dir, "x64InstallProcess.exe")).First(File.Exists);
        ProcessStartInfo info = new ProcessStartInfo("/bin/sh", "\"" + helper + "\" \"" + string.Join(" ", args).Replace("\\", "\\\\") + "\"");
        info.UseShellExecute = false;
        using (Process process = Process.Start(info))
        {
            process.WaitForExit();
            return process.ExitCode;
        }
    }
}
