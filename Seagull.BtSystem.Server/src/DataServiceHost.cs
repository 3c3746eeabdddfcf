using System;
using System.Collections;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.ServiceProcess;
using System.Threading;

namespace Seagull.BtSystem.Server
{
    /// <summary>
    /// The data service program: a service that registers DataService on a .NET Remoting TCP
    /// channel (tcp://host:ServerPort/DataService, bound to the "ServerAddress" setting, this
    /// machine's loopback address by default) and starts the service's threads; pause and
    /// continue suspend and resume the job queues. "console" as argument runs it until Enter.
    /// </summary>
    public class DataServiceHost : ServiceBase
    {
        public const string DataServiceName = "BtSystemDataService";
        public const string ObjectUri = "DataService";

        private TcpChannel m_channel;

        public DataServiceHost()
        {
            ServiceName = DataServiceName;
            CanStop = true;
            CanPauseAndContinue = true;
            CanShutdown = true;
        }

        public int Port { get { return ServiceProperties.DataServiceOptions.Settings.ServerPort; } }

        public static int Main(string[] args)
        {
            if (args.Length > 0 && args[0].TrimStart('-', '/').Equals("console", StringComparison.OrdinalIgnoreCase))
            {
                DataServiceHost host = new DataServiceHost();
                host.StartService();
                Console.WriteLine("{0} listens on tcp port {1}. Press Enter to stop.", DataServiceName, host.Port);
                Console.ReadLine();
                host.StopService();
                return 0;
            }
            ServiceBase.Run(new DataServiceHost());
            return 0;
        }

        /// <summary>Registers the remoting channel and the facade, then starts the service.</summary>
        public void StartService()
        {
            IDictionary properties = new Hashtable();
            properties["name"] = DataServiceName;
            properties["port"] = Port;
            properties["bindTo"] = System.Configuration.ConfigurationManager.AppSettings["ServerAddress"] ?? "127.0.0.1";
            m_channel = new TcpChannel(properties, null, null);
            ChannelServices.RegisterChannel(m_channel, false);
            RemotingConfiguration.RegisterWellKnownServiceType(typeof(DataService), ObjectUri, WellKnownObjectMode.SingleCall);
            DataServiceSingleton.Start();
        }

        /// <summary>Stops the service's threads and the engine, then closes the channel.</summary>
        public void StopService()
        {
            ServerState.State = ServerState.States.Stopping;
            DataServiceSingleton.Stop();
            BtRequestManager.Stop();
            if (m_channel != null)
            {
                m_channel.StopListening(null);
                ChannelServices.UnregisterChannel(m_channel);
                m_channel = null;
            }
            ServerState.State = ServerState.States.Unknown;
        }

        protected override void OnStart(string[] args)
        {
            StartService();
        }

        protected override void OnStop()
        {
            StopService();
        }

        protected override void OnShutdown()
        {
            StopService();
        }

        protected override void OnPause()
        {
            DataServiceSingleton.SuspendAllThreads();
        }

        protected override void OnContinue()
        {
            DataServiceSingleton.ResumeAllThreads();
        }
    }
}
