using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Seagull.BtSystem.BtStringResources;
using Seagull.BtSystem.Network;

namespace Seagull.BtSystem.Server
{
    /// <summary>
    /// Tells clients that keep their own copy of the system database's caches that they must
    /// clear them: NotifyClients sends "service|NOTIFY|code" by UDP to the client port.
    /// </summary>
    internal class SDSNotifier
    {
        private static readonly SDSNotifier m_instance = new SDSNotifier();
        private UdpClient m_udp;
        private readonly object m_lock = new object();

        public static SDSNotifier Instance { get { return m_instance; } }

        public void Start()
        {
            lock (m_lock)
            {
                if (m_udp == null)
                    m_udp = new UdpClient(new IPEndPoint(PeerDiscoveryServer.BindAddress, 0));
            }
        }

        public void Stop()
        {
            lock (m_lock)
            {
                if (m_udp != null)
                    m_udp.Close();
                m_udp = null;
            }
        }

        public void NotifyClients(int code)
        {
            lock (m_lock)
            {
                if (m_udp == null)
                    return;
                byte[] message = Encoding.UTF8.GetBytes(BtStrings.IDS_DATASERVICE_NAME + "|NOTIFY|" + code);
                int port = ServiceProperties.DataServiceOptions.Settings.ClientPort;
                try
                {
                    m_udp.Send(message, message.Length, new IPEndPoint(PeerDiscoveryServer.BindAddress, port));
                }
                catch (SocketException)
                {
                    // No client listens: nothing to clear.
                }
            }
        }
    }
}
