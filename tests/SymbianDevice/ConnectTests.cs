using System.Collections.Generic;
using System.IO;
using System.Threading;
using SymbianDevice;
using Xunit;

namespace SymbianDevice.Tests
{
    public class ConnectTests
    {
        static void WaitFor(System.Func<bool> done)
        {
            for (int i = 0; i < 50 && !done(); i++) Thread.Sleep(100);
            Assert.True(done());
        }

        [Fact]
        public void PhoneArrivesConnectsAndGetsTheAgent()
        {
            var s = Phone.Library;
            Directory.Delete(Phone.Root, true);
            WaitFor(() => !s.IsConnected);
            Thread.Sleep(300);
            string arrived = null;
            bool? connected = null;
            var states = new List<ServerCheckState>();
            Symbian.ConnectingHandle onArrive = sn => arrived = sn;
            Symbian.OnConnected onConnect = ok => connected = ok;
            Symbian.ServerCheckCallDelegate onCheck = st => states.Add(st);
            s.Connecting += onArrive; s.Connect += onConnect; s.ServerCheck += onCheck;
            try
            {
                Directory.CreateDirectory(Phone.Root);
                WaitFor(() => arrived != null);
                Assert.True(s.ConnectToDevice());
                WaitFor(() => connected != null);
                Assert.True(connected.Value);
                Assert.True(s.IsConnected);
                Assert.Equal(new[] { ServerCheckState.Checking, ServerCheckState.Installing }, states.ToArray());
                Assert.True(File.Exists(Phone.Disk(@"\\c:\Data\ZenraLor\ZenraLor.ini")));
                var phones = s.GetPhoneList();
                Assert.Single(phones);
                Assert.Equal(arrived, phones[0].SerialNumber);
                Assert.Equal("Nokia", phones[0].Manufacturer);
                Assert.Equal(arrived, s.GetCurrentPhone().SerialNumber);

                states.Clear();
                Assert.True(s.CheckServerInstalledEx());
                Assert.Equal(new[] { ServerCheckState.Checking, ServerCheckState.Runing }, states.ToArray());
                Assert.False(File.Exists(Phone.Disk(@"\\c:\Data\ZenraLor\ndconnect")));
            }
            finally
            {
                s.Connecting -= onArrive; s.Connect -= onConnect; s.ServerCheck -= onCheck;
            }
        }

        [Fact]
        public void AnOutdatedAgentIsReinstalled()
        {
            var s = Phone.Fresh();
            var ini = Phone.Disk(@"\\c:\Data\ZenraLor\ZenraLor.ini");
            File.WriteAllBytes(ini, System.BitConverter.GetBytes(100));
            Assert.Equal(Symbian.ServerState.NeedUpdate, s.CheckServerInstalled());
            Assert.True(s.CheckServerInstalledEx());
            Assert.True(System.BitConverter.ToInt32(File.ReadAllBytes(ini), 0) >= 110);
        }

        [Fact]
        public void ARemovedPhoneDisconnects()
        {
            var s = Phone.Fresh();
            var states = new List<ServerCheckState>();
            Symbian.ServerCheckCallDelegate onCheck = st => states.Add(st);
            s.ServerCheck += onCheck;
            try
            {
                Directory.Delete(Phone.Root, true);
                WaitFor(() => !s.IsConnected);
                Assert.Empty(s.GetPhoneList());
                s.ConnectToDevice();
                Assert.False(s.IsConnected);
                Assert.Equal(new[] { ServerCheckState.Disconected }, states.ToArray());
            }
            finally
            {
                s.ServerCheck -= onCheck;
                Directory.CreateDirectory(Phone.Root);
                Thread.Sleep(300);
            }
        }
    }
}
