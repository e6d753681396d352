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
        /// 运行程序并等待其结束
        /// </summary>
        public static void Run(string exe, string args, out string output)
        {
            Run(exe, args, null, out output);
        }

        /// <summary>
        /// 在指定目录运行程序并等待其结束, output 为其标准输出
        /// </summary>
        public static void Run(string exe, string args, string workDir, out string output)
        {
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
