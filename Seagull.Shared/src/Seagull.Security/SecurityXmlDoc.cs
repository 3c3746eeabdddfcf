// The security settings document: whether security is on and which accounts hold each permission.
// Read and written as XML by StorageManager.
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Seagull.Security
{
    [XmlRoot("SecuritySettings")]
    public class SecurityXmlDoc
    {
        private SecuritySettings m_security = new SecuritySettings();

        [XmlElement("Security")]
        public SecuritySettings Security
        {
            get { return m_security; }
            set { m_security = value; }
        }

        /// <summary>
        /// The entry of the named permission, or null when the document holds none.
        /// </summary>
        public PermissionEntry FindPermission(string name)
        {
            foreach (PermissionEntry entry in m_security.Permissions)
            {
                if (String.Equals(entry.Name, name, StringComparison.OrdinalIgnoreCase))
                    return entry;
            }
            return null;
        }

        /// <summary>
        /// With security off every account holds every permission; with it on, only the accounts
        /// listed under the permission (or "Everyone") do.
        /// </summary>
        public bool IsGranted(string permission, string account)
        {
            if (!m_security.SecurityEnabled)
                return true;

            PermissionEntry entry = FindPermission(permission);
            if (entry == null)
                return false;

            foreach (string granted in entry.Accounts)
            {
                if (String.Equals(granted, account, StringComparison.OrdinalIgnoreCase) ||
                    String.Equals(granted, PermissionEntry.Everyone, StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }
    }

    public class SecuritySettings
    {
        private bool m_securityEnabled;
        private List<PermissionEntry> m_permissions = new List<PermissionEntry>();

        [XmlAttribute]
        public bool SecurityEnabled
        {
            get { return m_securityEnabled; }
            set { m_securityEnabled = value; }
        }

        [XmlElement("Permission")]
        public List<PermissionEntry> Permissions
        {
            get { return m_permissions; }
            set { m_permissions = value; }
        }
    }

    public class PermissionEntry
    {
        public const string Everyone = "Everyone";

        private string m_name;
        private List<string> m_accounts = new List<string>();

        public PermissionEntry()
        {
        }

        public PermissionEntry(string name)
        {
            m_name = name;
        }

        [XmlAttribute]
        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        [XmlElement("Account")]
        public List<string> Accounts
        {
            get { return m_accounts; }
            set { m_accounts = value; }
        }

        public override string ToString()
        {
            return m_name;
        }
    }
}
