// The settings part of the data service's options file.
using System;

namespace Seagull.BtSystem
{
    [Serializable]
    public class XmlDataServiceSettings
    {
        private bool m_systemDbIsSetup;
        private int m_serverPort = 5160;
        private int m_clientPort = 5161;

        /// <summary>True once a system database has been created or connected for the service.</summary>
        public bool SystemDbIsSetup { get { return m_systemDbIsSetup; } set { m_systemDbIsSetup = value; } }
        /// <summary>TCP port of the service's remoting channel (the peer discovery server answers on it too).</summary>
        public int ServerPort { get { return m_serverPort; } set { m_serverPort = value; } }
        /// <summary>Port the discovery server announces to clients on.</summary>
        public int ClientPort { get { return m_clientPort; } set { m_clientPort = value; } }
    }
}
