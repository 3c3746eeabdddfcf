using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Seagull.BtSystem.Wizard.LogDb.Common
{
    /// <summary>
    /// A SQL Server release and what it needs: a .NET Framework release (with its service pack)
    /// and one of the operating systems it supports, oldest first.
    /// </summary>
    public class SqlServerRequirements : IProductVersionInfo
    {
        public SqlServerRequirements(SqlServerVersions version, int major, int minor, int servicePack,
                                     DotNetVersions dotNetVersion, List<OSVersions> supportedOses)
        {
            VersionID = (int)version;
            Name = version.ToString();
            Major = major;
            Minor = minor;
            ServicePack = servicePack;
            RequiredDotNetVersion = dotNetVersion;
            SupportedOses = supportedOses ?? new List<OSVersions>();
        }

        /// <summary>
        /// An installer's release: the service pack is read from its product name ("SP1",
        /// "Service Pack 1").
        /// </summary>
        public SqlServerRequirements(int major, int minor, string productName)
        {
            Name = productName ?? string.Empty;
            Major = major;
            Minor = minor;
            Match match = Regex.Match(Name, @"(?:\bSP|Service Pack\s*)(\d+)", RegexOptions.IgnoreCase);
            ServicePack = match.Success ? int.Parse(match.Groups[1].Value) : 0;
            VersionID = -1;
            SupportedOses = new List<OSVersions>();
        }

        public string Name { get; set; }
        public int Major { get; set; }
        public int Minor { get; set; }
        public int ServicePack { get; set; }
        public bool IsServer { get; set; }
        public int VersionID { get; set; }

        public DotNetVersions RequiredDotNetVersion { get; private set; }

        /// <summary>
        /// The service pack the .NET release needs, e.g. 2 for Net20SP2, 1 for Net35SP1.
        /// </summary>
        public int RequiredDotNetServicePack
        {
            get
            {
                switch (RequiredDotNetVersion)
                {
                    case DotNetVersions.Net20SP1:
                    case DotNetVersions.Net30SP1:
                    case DotNetVersions.Net35SP1:
                        return 1;
                    case DotNetVersions.Net20SP2:
                    case DotNetVersions.Net30SP2:
                    case DotNetVersions.Net35SP2:
                        return 2;
                }
                return 0;
            }
        }

        public List<OSVersions> SupportedOses { get; private set; }
    }
}
