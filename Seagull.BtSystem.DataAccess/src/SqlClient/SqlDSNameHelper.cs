using System;
using System.Net;

namespace Seagull.BtSystem.DataAccess.SqlClient
{
    /// <summary>
    /// Turns a SQL Server data source ("server" or "server\instance") into its friendly form, with
    /// the local aliases (".", "(local)", "localhost", a loopback address) replaced by this
    /// machine's name.
    /// </summary>
    public class SqlDSNameHelper
    {
        private string m_fullName = string.Empty;

        public string FullName
        {
            get { return m_fullName; }
            set
            {
                string source = (value ?? string.Empty).Trim();
                int slash = source.IndexOf('\\');
                string server = slash < 0 ? source : source.Substring(0, slash);
                if (IsLocalAlias(server))
                    server = Environment.MachineName;
                m_fullName = slash < 0 ? server : server + source.Substring(slash);
            }
        }

        /// <summary>
        /// True for this machine's name or one of the local aliases.
        /// </summary>
        public static bool IsLocalSQLServer(string serverName)
        {
            string server = (serverName ?? string.Empty).Trim();
            int slash = server.IndexOf('\\');
            if (slash >= 0)
                server = server.Substring(0, slash);
            return IsLocalAlias(server) || string.Equals(server, Environment.MachineName, StringComparison.OrdinalIgnoreCase)
                   || string.Equals(server, Dns.GetHostName(), StringComparison.OrdinalIgnoreCase);
        }

        private static bool IsLocalAlias(string server)
        {
            IPAddress address;
            return server.Length == 0 || server == "." || string.Equals(server, "(local)", StringComparison.OrdinalIgnoreCase)
                   || string.Equals(server, "localhost", StringComparison.OrdinalIgnoreCase)
                   || (IPAddress.TryParse(server, out address) && IPAddress.IsLoopback(address));
        }
    }
}
