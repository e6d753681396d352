// Stand-in for the framework assembly System.ServiceProcess, whose ServiceController Mono implements only on
// Windows (on Linux every call throws NotImplementedException). It has the framework's identity (version
// 4.0.0.0, delay-signed with the framework's public key, which DriverDetchor.csproj extracts from Mono's own
// copy), so Mono loads it from the program's folder. Only what ServiceHelper calls is here. The service list
// is the one libwinsetup.so keeps: a service is its folder under HKLM\SYSTEM\CurrentControlSet\Services in
// Mono's file registry ($MONO_REGISTRY_PATH), its state the number in the file "state" there and the name it
// was created with in the file "name" (Mono lower-cases the folder).
using System.Collections.Generic;
using System.IO;
using System.Reflection;

[assembly: AssemblyVersion("4.0.0.0")]

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus
    {
        Stopped = 1,
        Running = 4,
        Paused = 7
    }

    public class ServiceController
    {
        private readonly string folder;
        private readonly string serviceName;

        private ServiceController(string folder)
        {
            this.folder = folder;
            string name = Path.Combine(folder, "name");
            this.serviceName = File.Exists(name) ? File.ReadAllText(name).Trim() : Path.GetFileName(folder);
        }

        public string ServiceName
        {
            get { return this.serviceName; }
        }

        public ServiceControllerStatus Status
        {
            get
            {
                string state = Path.Combine(this.folder, "state");
                int value;
                return (ServiceControllerStatus)(File.Exists(state) && int.TryParse(File.ReadAllText(state).Trim(), out value) ? value : 1);
            }
        }

        public void Stop()
        {
            File.WriteAllText(Path.Combine(this.folder, "state"), "1\n");
        }

        public static ServiceController[] GetServices()
        {
            string services = Path.Combine(Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH") ?? string.Empty,
                "LocalMachine/system/currentcontrolset/services");
            List<ServiceController> list = new List<ServiceController>();
            if (Directory.Exists(services))
            {
                foreach (string folder in Directory.GetDirectories(services))
                {
                    list.Add(new ServiceController(folder));
                }
            }
            return list.ToArray();
        }
    }
}
