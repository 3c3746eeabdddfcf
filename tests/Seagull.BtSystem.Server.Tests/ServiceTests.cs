using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Seagull.BtSystem.Client;
using Seagull.BtSystem.Network;
using Seagull.BtSystem.Server;
using Xunit;

namespace Seagull.BtSystem.Server.Tests
{
    [Collection("Service")]
    public class ServiceTests
    {
        private readonly ServiceFixture m_service;

        public ServiceTests(ServiceFixture service)
        {
            m_service = service;
        }

        [Fact]
        public void RemoteFacadeAnswersOverLoopbackTcp()
        {
            ServerStatelessConnection dsc = m_service.Connect();
            XmlDataService options = dsc.GetDataServiceOptions(true, -1);
            Assert.Equal(ServiceFixture.Port, options.Settings.ServerPort);
            Assert.Equal(m_service.ConnectionString, options.Database.ConnectionString.Value);
            IDataServices services = m_service.Services();
            Assert.NotNull(services.GetMaintenance());
            Assert.NotNull(services.GetBtGlobalData());
            Assert.NotNull(services.GetSecurityLog());
            Assert.NotNull(services.GetMessageLog());
            Assert.NotNull(services.GetBtPrintJob());
        }

        [Fact]
        public void SubmittedConnectionStringMovesTheServiceToTheNewDatabase()
        {
            string other = "BtSvc" + Guid.NewGuid().ToString("N").Substring(0, 8);
            ServiceFixture.CreateDatabase(other);
            ServiceClientHelper helper = new ServiceClientHelper();
            helper.Host = new Peer("127.0.0.1");
            helper.Port = ServiceFixture.Port;
            Assert.True(helper.Connect());
            Assert.True(helper.SetConnectionString(ServiceFixture.Server + ";Initial Catalog=" + other));
            Assert.True(helper.SubmitServiceProperties());
            try
            {
                m_service.Services().GetSecurityLog().LogSecurityEvent(SecurityEvent.Allowed, 1, 4711, "carol", false, false, null, null);
                m_service.WaitForQueues();
                Assert.Equal(0, Convert.ToInt32(m_service.Scalar("SELECT COUNT(*) FROM [dbo].[ScSecurityEvents] WHERE [Application] = 4711")));
                Assert.Equal(1, Convert.ToInt32(new ServiceFixture.Database(other).Scalar("SELECT COUNT(*) FROM [dbo].[ScSecurityEvents] WHERE [Application] = 4711")));
            }
            finally
            {
                Assert.True(helper.SetConnectionString(m_service.ConnectionString));
                Assert.True(helper.SubmitServiceProperties());
            }
        }

        [Fact]
        public void FacadeHandsOutNothingUnlessRunning()
        {
            ServerState.State = ServerState.States.Stopping;
            try
            {
                DataService facade = new DataService();
                Assert.Null(facade.GetMaintenance());
                Assert.Null(facade.GetBtPrintJob());
            }
            finally
            {
                ServerState.State = ServerState.States.Running;
            }
        }

        [Fact]
        public void ServiceHandsOutPrintJobsOnlyOnceItsQueuesRun()
        {
            Assert.Null(m_service.PrintJobBeforeStartup);
            Assert.NotNull(DataServiceSingleton.PrintEventsMonitor);
            Assert.NotNull(new DataService().GetBtPrintJob());
        }

        [Fact]
        public void DiscoveryServerAnswersOnTheServerPort()
        {
            using (UdpClient udp = new UdpClient(0))
            {
                udp.Client.ReceiveTimeout = 5000;
                byte[] ask = System.Text.Encoding.UTF8.GetBytes(PeerDiscoveryServer.DiscoverRequest);
                udp.Send(ask, ask.Length, "127.0.0.1", ServiceFixture.Port);
                System.Net.IPEndPoint from = null;
                string answer = System.Text.Encoding.UTF8.GetString(udp.Receive(ref from));
                Assert.EndsWith("|" + ServiceFixture.Port, answer);
                Assert.StartsWith(Seagull.BtSystem.BtStringResources.BtStrings.IDS_DATASERVICE_NAME + "|", answer);
            }
        }
    }

    /// <summary>The service program under mono-service: it starts, serves its facade, and ends on SIGTERM.</summary>
    public class ServiceProgramTests
    {
        [Fact]
        public void MonoServiceStartsAndStopsTheService()
        {
            int port = ServiceFixture.FreePort();
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            string dir = Path.Combine(baseDir, "ServiceProgram", Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(dir);
            foreach (string file in Directory.GetFiles(baseDir))
            {
                string ext = Path.GetExtension(file).ToLowerInvariant();
                if (ext == ".dll" || ext == ".exe")
                    File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
            }
            File.WriteAllText(Path.Combine(dir, "Seagull.BtSystem.Server.exe.config"),
                "<?xml version=\"1.0\"?><configuration><appSettings>" +
                "<add key=\"ServerPort\" value=\"" + port + "\"/><add key=\"ClientPort\" value=\"" + (port + 1) + "\"/>" +
                "<add key=\"SystemDbIsSetup\" value=\"false\"/></appSettings></configuration>");
            string lockFile = Path.Combine(dir, "service.lock");
            // The service's output goes to a file: the daemon outlives this test's output pipes.
            ProcessStartInfo start = new ProcessStartInfo("sh", "-c \"mono-service -l:" + lockFile + " -d:" + dir + " Seagull.BtSystem.Server.exe > " +
                Path.Combine(dir, "service.out") + " 2>&1\"");
            start.UseShellExecute = false;
            using (Process.Start(start)) { }
            Assert.True(WaitForPort(port), "the service did not open its port");
            int pid = int.Parse(File.ReadAllText(lockFile).Trim());
            try
            {
                ServiceClientHelper helper = new ServiceClientHelper();
                helper.Host = new Peer("127.0.0.1");
                helper.Port = port;
                // The facade answers once the startup thread has made the service Running.
                bool connected = false;
                for (int i = 0; i < 50 && !(connected = helper.Connect()); i++)
                    Thread.Sleep(100);
                Assert.True(connected);
                Assert.Equal(port, helper.Settings.ServerPort);
            }
            finally
            {
                using (Process kill = Process.Start("kill", "-TERM " + pid))
                    kill.WaitForExit();
            }
            Assert.True(WaitForExit(pid, lockFile), "the service did not end");
        }

        /// <summary>True once the service's process is gone and mono-service has removed its lock file.</summary>
        private static bool WaitForExit(int pid, string lockFile)
        {
            for (int i = 0; i < 600; i++)
            {
                if (!Directory.Exists("/proc/" + pid) && !File.Exists(lockFile))
                    return true;
                Thread.Sleep(100);
            }
            return false;
        }

        private static bool WaitForPort(int port)
        {
            for (int i = 0; i < 150; i++)
            {
                try
                {
                    using (TcpClient client = new TcpClient("127.0.0.1", port))
                        return true;
                }
                catch (SocketException)
                {
                    Thread.Sleep(200);
                }
            }
            return false;
        }
    }
}
