using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Seagull.BtSystem.Support;

namespace Seagull.BtSystem.Network
{
    /// <summary>
    /// Lets clients find the service: it answers each UDP datagram that arrives on the server port
    /// with "service|host|port", and announces itself once at start to the client port. It binds
    /// to the loopback address unless the "DiscoveryAddress" setting names another.
    /// </summary>
    public class PeerDiscoveryServer
    {
        public const string DiscoverRequest = "DISCOVER";

        private readonly string m_serviceName;
        private readonly int m_serverPort;
        private readonly int m_clientPort;
        private UdpClient m_udp;
        private Thread m_thread;
        private volatile bool m_stopping;
        /// <summary>
        /// Starts set, so Stop before any Start does not wait.
        /// </summary>
        private readonly ManualResetEvent m_listening = new ManualResetEvent(true);

        public PeerDiscoveryServer(string serviceName, int serverPort, int clientPort)
        {
            m_serviceName = serviceName;
            m_serverPort = serverPort;
            m_clientPort = clientPort;
        }

        public static IPAddress BindAddress
        {
            get
            {
                IPAddress address;
                string setting = System.Configuration.ConfigurationManager.AppSettings["DiscoveryAddress"];
                // Read on every use. A missing or unparsable setting falls back to loopback, which
                // only local clients can reach.
                return IPAddress.TryParse(setting, out address) ? address : IPAddress.Loopback;
            }
        }

        /// <summary>The answer to a discovery request: service name, host and port.</summary>
        public string Announcement
        {
            // e.g. service "Print", host "pc1" and server port 5170 give "Print|pc1|5170".
            get { return m_serviceName + "|" + Utils.SimpleHostName + "|" + m_serverPort; }
        }

        public void Start()
        {
            m_stopping = false;
            m_udp = new UdpClient(new IPEndPoint(BindAddress, m_serverPort));
            // Reset before the thread starts, so Stop waits for this listener.
            m_listening.Reset();
            m_thread = new Thread(Listen);
            m_thread.Name = "Peer discovery";
            m_thread.IsBackground = true;
            m_thread.Start();
            try
            {
                byte[] hello = Encoding.UTF8.GetBytes(Announcement);
                // The announcement goes to the bind address, so with loopback only a client on
                // this machine hears it.
                m_udp.Send(hello, hello.Length, new IPEndPoint(BindAddress, m_clientPort));
            }
            catch (SocketException)
            {
                // Nobody listens on the client port: nothing to announce to.
            }
        }

        public void Stop()
        {
            m_stopping = true;
            UdpClient udp = m_udp;
            m_udp = null;
            // Closing the socket ends the blocking Receive in the listener.
            if (udp != null)
                udp.Close();
            // The listener does not wait on its own event; other threads wait up to two seconds.
            if (m_thread != null && m_thread != Thread.CurrentThread)
                m_listening.WaitOne(TimeSpan.FromSeconds(2));
            m_thread = null;
        }

        private void Listen()
        {
            // Kept locally because Stop sets m_udp to null while Receive may still be running.
            UdpClient udp = m_udp;
            byte[] answer = Encoding.UTF8.GetBytes(Announcement);
            try
            {
                while (!m_stopping && udp != null)
                {
                    try
                    {
                        IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                        // Any datagram is answered, whatever it holds.
                        udp.Receive(ref from);
                        udp.Send(answer, answer.Length, from);
                    }
                    catch (SocketException)
                    {
                        // Outside a stop, a failed receive or send, such as a reset reported after
                        // an answer to a closed port, skips only that datagram.
                        if (m_stopping)
                            return;
                    }
                    catch (ObjectDisposedException)
                    {
                        return;
                    }
                }
            }
            finally
            {
                // Set on every exit, so Stop never waits the full timeout for a listener that has
                // ended.
                m_listening.Set();
            }
        }
    }
}
