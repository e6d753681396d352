using System;
using System.ComponentModel;
using System.Diagnostics;

namespace DriverDetchor
{
    /// <summary>
    /// 命令行帮助类
    /// </summary>
    public static class CommandLineHelper
    {
        /// <summary>
        /// 运行程序并等待其结束; 程序以 0 退出时返回 true
        /// </summary>
        public static bool Run(string exe, string args, out string output)
        {
            return Run(exe, args, null, out output);
        }

        /// <summary>
        /// 在指定目录运行程序并等待其结束, output 为其标准输出; 程序以 0 退出时返回 true
        /// </summary>
        public static bool Run(string exe, string args, string workDir, out string output)
        {
            // Mono splits the arguments by shell rules, where a backslash escapes; Windows keeps it as written.
            if (Environment.OSVersion.Platform == PlatformID.Unix)
                args = args.Replace("\\", "\\\\");
            ProcessStartInfo info = new ProcessStartInfo(exe, args);
            info.UseShellExecute = false;
            info.CreateNoWindow = true;
            info.RedirectStandardOutput = true;
            if (!string.IsNullOrEmpty(workDir))
                info.WorkingDirectory = workDir;
            using (Process p = Process.Start(info))
            {
                output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return p.ExitCode == 0;
            }
        }

        /// <summary>
        /// 运行程序一次并等待其结束; 程序不存在时什么也不做
        /// </summary>
        public static void RunOnce(string exe, string args)
        {
            try
            {
                string output;
                Run(exe, args, null, out output);
            }
            catch (Win32Exception)
            {
            }
        }
    }
}
