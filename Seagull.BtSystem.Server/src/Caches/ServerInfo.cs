using System;
using System.Net;
using System.Net.Sockets;
using Seagull.BtSystem.DataAccess;
using Seagull.BtSystem.Support;

namespace Seagull.BtSystem.Server
{
    /// <summary>
    /// The Servers row of the machine the service runs on (its name and domain).
    /// </summary>
    internal static class ServerInfo
    {
        private static int m_serverId = int.MinValue;
        private static readonly object m_lock = new object();

        /// <summary>The id of this machine's row; with bCreate the row is added when missing.</summary>
        public static int GetId(bool bCreate, EntityConnection connection) {
            lock (m_lock) {
                if (Utils.IsValidID(m_serverId)) {
                    return m_serverId;
                }
                ServersEntity entity = EntityFactory.CreateEntity<ServersEntity>(connection);
                entity.Name = Utils.SimpleHostName;
                entity.Domain = GetDomainName();
                entity.Workgroup = string.Empty;
                int id;
                if (bCreate) {
                    bool bExisted;
                    id = entity.SaveUnique(out bExisted);
                } else {
                    id = entity.LookupKey(true, false);
                }
                if (id > 0) {
                    m_serverId = id;
                }
                return id;
            }
        }

        /// <summary>The DNS domain of this machine (name.domain is its full name); empty outside a domain.</summary>
        private static string GetDomainName() {
            try {
                string fullName = Dns.GetHostEntry(Dns.GetHostName()).HostName;
                int dot = fullName.IndexOf('.');
                return dot > 0 ? fullName.Substring(dot + 1) : string.Empty;
            } catch (SocketException) {
                return string.Empty;
            }
        }

        public static void Clear() {
            lock (m_lock) {
                m_serverId = int.MinValue;
            }
        }
    }
}
