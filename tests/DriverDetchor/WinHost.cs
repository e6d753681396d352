using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DriverDetchor;

/// <summary>
/// Test helper for the Windows device and driver host of DriverDetchor (stubs/windows-setup). Mono reads
/// MONO_REGISTRY_PATH once per process, so touch WinHost before anything reads the registry: it points
/// the registry at one folder for the test process (unless the variable is set already) and puts the
/// stand-in scripts on PATH. Keys are written by stubs/windows-setup/prepare-registry.sh.
/// </summary>
internal static class WinHost
{
    public const string Android = @"USB\Vid_0bb4&Pid_0c02&MI_01";
    public const string Nokia = @"USB\NOKIA_PROFILE1";

    public static readonly string Registry;
    public static readonly string Stubs;

    static WinHost()
    {
        Registry = Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH");
        if (string.IsNullOrEmpty(Registry))
        {
            Registry = Path.Combine(Path.GetTempPath(), "registry-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Registry);
        }
        string dir = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/');
        while (!Directory.Exists(Path.Combine(dir, "stubs/windows-setup")))
            dir = Path.GetDirectoryName(dir);
        Stubs = Path.Combine(dir, "stubs/windows-setup");
        Environment.SetEnvironmentVariable("PATH", Stubs + ":" + Environment.GetEnvironmentVariable("PATH"));
    }

    public static string Log
    {
        get { return Path.Combine(Registry, "winsetup.log"); }
    }

    /// <summary>Runs prepare-registry.sh (plug, unplug-all, service, value).</summary>
    public static void Prepare(params string[] args)
    {
        ProcessStartInfo info = new ProcessStartInfo(Path.Combine(Stubs, "prepare-registry.sh"),
            string.Join(" ", args.Select(a => "'" + a + "'")));
        info.UseShellExecute = false;
        using (Process p = Process.Start(info))
        {
            p.WaitForExit();
            if (p.ExitCode != 0) throw new InvalidOperationException("prepare-registry.sh " + info.Arguments);
        }
    }

    /// <summary>Connects a new device of that hardware id (with its driver's service if given); returns its instance id.</summary>
    public static string Plug(string hardwareId, string service = null)
    {
        string instance = hardwareId + @"\" + Guid.NewGuid().ToString("N").ToUpper();
        Prepare("plug", hardwareId, instance.Substring(hardwareId.Length + 1), service ?? "");
        return instance;
    }

    public static void RemoveService(string name)
    {
        string dir = Path.Combine(Registry, "LocalMachine/system/currentcontrolset/services", name.ToLower());
        if (Directory.Exists(dir)) Directory.Delete(dir, true);
    }

    /// <summary>Delivers WM_DEVICECHANGE to the window procedure of the MSG_X window, as Windows does.</summary>
    public static void DeviceChange(MSG_X form, int eventCode, IntPtr lParam)
    {
        Message m = Message.Create(form.Handle, 0x219, new IntPtr(eventCode), lParam);
        typeof(MSG_X).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { m });
    }

    /// <summary>DBT_DEVICEARRIVAL of a USB device interface, its name e.g. \\?\USB#VID_0BB4&amp;PID_0C02&amp;MI_01#SERIAL#{guid}.</summary>
    public static void Arrival(MSG_X form, string name)
    {
        int size = 28 + 2 * (name.Length + 1);
        IntPtr p = Marshal.AllocHGlobal(size);
        try
        {
            Marshal.WriteInt32(p, 0, size);
            Marshal.WriteInt32(p, 4, 5);
            Marshal.WriteInt32(p, 8, 0);
            Marshal.Copy(new Guid("A5DCBF10-6530-11D2-901F-00C04FB951ED").ToByteArray(), 0, p + 12, 16);
            Marshal.Copy((name + "\0").ToCharArray(), 0, p + 28, name.Length + 1);
            DeviceChange(form, 0x8000, p);
        }
        finally
        {
            Marshal.FreeHGlobal(p);
        }
    }
}
