using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace Seagull.BtSystem.Wizard.LogDb.Common
{
    /// <summary>
    /// A product release (here an operating system): id, version, service pack, whether it is a
    /// server release, and the patches it needs (WindowsPatch values).
    /// </summary>
    public class ProductVersionInfo : IProductVersionInfo
    {
        private readonly List<int> m_requirements;

        public ProductVersionInfo(int id, int major, int minor, int servicePack)
            : this(id, major, minor, servicePack, false, null)
        {
        }

        public ProductVersionInfo(int id, int major, int minor, int servicePack, bool isServer)
            : this(id, major, minor, servicePack, isServer, null)
        {
        }

        public ProductVersionInfo(int id, int major, int minor, int servicePack, bool isServer, List<int> requirements)
        {
            VersionID = id;
            Major = major;
            Minor = minor;
            ServicePack = servicePack;
            IsServer = isServer;
            Name = string.Empty;
            // A null list becomes an empty one, so HasRequirements and Requirements never meet
            // null.
            m_requirements = requirements ?? new List<int>();
        }

        public string Name { get; set; }
        public int Major { get; set; }
        public int Minor { get; set; }
        public int ServicePack { get; set; }
        public bool IsServer { get; set; }
        public int VersionID { get; set; }

        public bool HasRequirements
        {
            get { return m_requirements.Count > 0; }
        }

        public IEnumerable<int> Requirements
        {
            get { return m_requirements; }
        }

        /// <summary>
        /// The running operating system (server when the registry's ProductType says so).
        /// </summary>
        public static ProductVersionInfo LoadOsInfo()
        {
            OperatingSystem os = Environment.OSVersion;
            int nServicePack = 0;
            // The first run of digits is the level: "Service Pack 2" gives 2, while empty text or
            // text without digits leaves 0.
            Match match = Regex.Match(os.ServicePack ?? string.Empty, @"(\d+)");
            if (match.Success)
            {
                nServicePack = int.Parse(match.Groups[1].Value);
            }
            bool bServer = false;
            try
            {
                // Any registry failure is swallowed below, so the information still loads and
                // reports a non-server system.
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\ProductOptions"))
                {
                    string sType = key == null ? null : key.GetValue("ProductType") as string;
                    // Any ProductType other than WinNT counts as a server; a missing key or value
                    // counts as a workstation.
                    bServer = sType != null && !string.Equals(sType, "WinNT", StringComparison.OrdinalIgnoreCase);
                }
            }
            catch (Exception)
            {
            }
            ProductVersionInfo info = new ProductVersionInfo(-1, os.Version.Major, os.Version.Minor, nServicePack, bServer);
            info.Name = os.VersionString;
            return info;
        }
    }
}
