// A SQL Server data source name ("server" or "server\instance"): the names this machine goes by
// ("(local)", "localhost", ".", 127.0.0.1) are given as the machine's own name.
using System;
using System.IO;
using System.Net;

namespace Seagull.BtSystem.Support
{
    public class SqlDSNameHelper
    {
        private string m_server = string.Empty;
        private string m_instance = string.Empty;

        public SqlDSNameHelper()
        {
        }

        /// <summary>The source as "server" or "server\instance", with a local server named by the machine name.</summary>
        public string FullName
        {
            get
            {
                return string.IsNullOrEmpty(m_instance) ? m_server : m_server + "\\" + m_instance;
            }
            set
            {
                string name = value == null ? string.Empty : value.Trim();
                int i = name.IndexOf('\\');
                m_server = i < 0 ? name : name.Substring(0, i);
                m_instance = i < 0 ? string.Empty : name.Substring(i + 1);
                if (IsLocalSQLServer(m_server))
                {
                    m_server = Environment.MachineName;
                }
            }
        }

        public string ServerName
        {
            get { return m_server; }
        }

        public string InstanceName
        {
            get { return m_instance; }
        }

        /// <summary>True when the server part of the name is this machine.</summary>
        public static bool IsLocalSQLServer(string serverName)
        {
            if (string.IsNullOrEmpty(serverName))
            {
                return false;
            }
            string server = serverName.Trim();
            int i = server.IndexOfAny(new char[] { '\\', ',' });
            if (i >= 0)
            {
                server = server.Substring(0, i);
            }
            if (server == "." || server.Length == 0 ||
                string.Equals(server, "(local)", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(server, "localhost", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(server, Environment.MachineName, StringComparison.OrdinalIgnoreCase) ||
                string.Equals(server, Utils.LocalMachineName, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            IPAddress address;
            if (IPAddress.TryParse(server, out address))
            {
                if (IPAddress.IsLoopback(address))
                {
                    return true;
                }
                try
                {
                    foreach (IPAddress local in Dns.GetHostAddresses(Environment.MachineName))
                    {
                        if (local.Equals(address))
                        {
                            return true;
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            return false;
        }
    }
}
