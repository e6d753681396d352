using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DriverDetchor;
using Xunit;

public class DriverDetchorTests
{
    const string Services = @"SYSTEM\CurrentControlSet\Services";

    static List<DriverInfo> AndroidPhones()
    {
        return DriverHelper.EnumUsbDriver(DriverHelper.GetAndroidDriverInfo(true));
    }

    [Fact]
    public void ListsConnectedPhonesWithTheirDriverState()
    {
        WinHost.Prepare("unplug-all");
        WinHost.Prepare("service", "nmwcd", "4");
        string android = WinHost.Plug(WinHost.Android);
        string nokia = WinHost.Plug(WinHost.Nokia, "nmwcd");

        List<DriverInfo> phones = MSG_X.GetAllPhones();
        Assert.Equal(2, phones.Count);
        DriverInfo a = phones.Single(p => p.DriverType == DriverType.Android);
        Assert.Equal(android, a.CurrentDevice.InstanceId, true);
        Assert.Equal(WinHost.Android, a.CurrentDevice.HardwareId);
        Assert.False(a.CurrentDevice.IsInstallDriver);
        DriverInfo n = phones.Single(p => p.DriverType == DriverType.Nokia);
        Assert.Equal(nokia, n.CurrentDevice.InstanceId, true);
        Assert.True(n.CurrentDevice.IsInstallDriver);

        // Windows keeps the keys of unplugged devices; only connected ones count.
        WinHost.Prepare("unplug-all");
        Assert.Empty(MSG_X.GetAllPhones());
        Assert.Empty(AndroidPhones());
    }

    [Fact]
    public void AndroidArrivalRaisesOnDriverDetect()
    {
        WinHost.Prepare("unplug-all");
        string android = WinHost.Plug(WinHost.Android);
        using (MSG_X form = new MSG_X())
        {
            List<DriverInfo> seen = new List<DriverInfo>();
            form.OnDriverDetect += seen.Add;

            WinHost.Arrival(form, @"\\?\USB#VID_1234&PID_5678#X1#{A5DCBF10-6530-11D2-901F-00C04FB951ED}");
            WinHost.DeviceChange(form, 0x8000, IntPtr.Zero);
            Assert.Empty(seen);

            WinHost.Arrival(form, @"\\?\" + android.Replace('\\', '#') + "#{A5DCBF10-6530-11D2-901F-00C04FB951ED}");
            DriverInfo d = Assert.Single(seen);
            Assert.Equal(DriverType.Android, d.DriverType);
            Assert.Equal(android, d.CurrentDevice.InstanceId, true);
            Assert.False(d.CurrentDevice.IsInstallDriver);
        }
    }

    [Fact]
    public void NewDriverlessNokiaRaisesOnDriverDetectOnNodeChange()
    {
        WinHost.Prepare("unplug-all");
        WinHost.Plug(WinHost.Nokia);
        using (MSG_X form = new MSG_X())
        {
            List<DriverInfo> seen = new List<DriverInfo>();
            form.OnDriverDetect += seen.Add;

            // Connected before MSG_X started: not new.
            WinHost.DeviceChange(form, 0x7, IntPtr.Zero);
            Assert.Empty(seen);

            string added = WinHost.Plug(WinHost.Nokia);
            WinHost.DeviceChange(form, 0x7, IntPtr.Zero);
            DriverInfo d = Assert.Single(seen);
            Assert.Equal(DriverType.Nokia, d.DriverType);
            Assert.Equal(added, d.CurrentDevice.InstanceId, true);
        }
    }

    [Fact]
    public void InstallsTheAndroidDriver()
    {
        WinHost.Prepare("unplug-all");
        WinHost.RemoveService("androidusb");
        WinHost.Plug(WinHost.Android);
        File.Delete(WinHost.Log);
        string inf = Path.Combine(WinHost.Stubs, "androidusb.INF");
        DriverInfo phone = AndroidPhones().Single();

        Assert.True(DriverHelper.InstallDriver(phone, phone.CurrentDevice.HardwareId, inf,
            Path.Combine(WinHost.Stubs, "x64InstallProcess.exe")));

        Assert.Equal(new[] {
            "RUNDLL32.EXE SETUPAPI.DLL,InstallHinfSection androidusb.Dev.NT 132 " + inf,
            "x64InstallProcess.exe " + inf + "|" + WinHost.Android + "|1" }, File.ReadAllLines(WinHost.Log));
        Assert.Equal(1, ServiceHelper.GetServiceState("androidusb"));
        Assert.True(AndroidPhones().Single().CurrentDevice.IsInstallDriver);
    }

    [Fact]
    public void InstallFailsWhenTheHelperFails()
    {
        WinHost.Prepare("unplug-all");
        WinHost.Prepare("service", "androidusb", "4");
        WinHost.Plug(WinHost.Android);
        DriverInfo phone = AndroidPhones().Single();

        Assert.False(DriverHelper.InstallDriver(phone, phone.CurrentDevice.HardwareId,
            Path.Combine(WinHost.Registry, "missing.INF"), Path.Combine(WinHost.Stubs, "x64InstallProcess.exe")));
        Assert.False(AndroidPhones().Single().CurrentDevice.IsInstallDriver);
    }

    [Fact]
    public void ControlsAWindowsService()
    {
        string name = "TestSvc" + Guid.NewGuid().ToString("N");
        Assert.Equal(-1, ServiceHelper.GetServiceState(name));
        Assert.False(ServiceHelper.ExistService(name));

        Assert.True(ServiceHelper.InstallService("/bin/true", name, "test service"));
        Assert.True(ServiceHelper.ExistService(name));
        Assert.True(RegistryHelper.IsRegeditExist(Services, name));
        Assert.Equal(1, ServiceHelper.GetServiceState(name));
        Assert.False(ServiceHelper.InstallService("/bin/true", name, "test service"));
        Assert.False(ServiceHelper.StartService(name));

        WinHost.Prepare("service", name, "1");
        Assert.Equal(0, ServiceHelper.GetServiceState(name));
        Assert.True(ServiceHelper.StartService(name));
        Assert.Equal(1, ServiceHelper.GetServiceState(name));

        ServiceHelper.StopService(name);
        Assert.Equal(0, ServiceHelper.GetServiceState(name));
        Assert.True(ServiceHelper.UnInstallService(name));
        Assert.False(ServiceHelper.ExistService(name));
        Assert.False(ServiceHelper.UnInstallService(name));
    }

    [Fact]
    public void StopServiceEndsWhenTheServiceIsPausedOrGone()
    {
        string name = "TestSvc" + Guid.NewGuid().ToString("N");
        WinHost.Prepare("service", name, "7");
        Assert.True(Task.Run(() => ServiceHelper.StopService(name)).Wait(5000));
        Assert.Equal(0, ServiceHelper.GetServiceState(name));

        // Stop pending, then deleted while StopService waits.
        WinHost.Prepare("service", name, "3");
        Task stop = Task.Run(() => ServiceHelper.StopService(name));
        Thread.Sleep(300);
        WinHost.RemoveService(name);
        Assert.True(stop.Wait(5000));
    }

    [Fact]
    public void MissingRegistryKeyReadsAsAbsent()
    {
        Assert.False(RegistryHelper.IsRegeditExist(@"SYSTEM\NoSuchKey", "androidusb"));
    }
}
