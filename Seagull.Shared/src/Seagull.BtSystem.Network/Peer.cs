// A host on the network that runs a system service (its name, domain and address).
using System;

namespace Seagull.BtSystem.Network
{
    [Serializable]
    public class Peer
    {
        private string m_name = string.Empty;
        private string m_domain = string.Empty;
        private bool m_useDomain;
        private string m_address;

        public Peer(string name)
            : this(name, string.Empty, false, null)
        {
        }

        public Peer(string name, string domain, bool useDomain, string address)
        {
            m_name = name ?? string.Empty;
            m_domain = domain ?? string.Empty;
            m_useDomain = useDomain;
            m_address = address;
        }

        public string Name { get { return m_name; } set { m_name = value; } }
        public string Domain { get { return m_domain; } set { m_domain = value; } }
        public bool UseDomain { get { return m_useDomain; } set { m_useDomain = value; } }
        /// <summary>The address the host answered from, when known; else the name is used.</summary>
        public string Address { get { return m_address; } set { m_address = value; } }

        /// <summary>The name with its domain when the domain is used (host.domain).</summary>
        public string GetFullName()
        {
            if (m_useDomain && m_domain.Length > 0)
                return m_name + "." + m_domain;
            return m_name;
        }

        public override bool Equals(object obj)
        {
            Peer other = obj as Peer;
            if (other == null)
                return false;
            return string.Equals(GetFullName(), other.GetFullName(), StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            return GetFullName().ToUpperInvariant().GetHashCode();
        }

        public override string ToString()
        {
            return GetFullName();
        }
    }
}
