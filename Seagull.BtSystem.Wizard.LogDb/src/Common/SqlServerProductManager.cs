/*
 * Decides whether a SQL Server installer can run on this machine. It reads the installer file's
 * product version and matches it to a fixed table of SQL Server releases, then checks the
 * operating system and .NET Framework against that release's requirements. TestCompatibility
 * gathers these inputs and records the installer's values in ServerRequirements.
 * TestVersionCompatibility runs a chain of early-exit checks and returns the first verdict
 * reached. GetProduct and GetProductsForVersion scan the static tables by version fields, and
 * GetFrameworkVersion folds .NET service-pack variants into the base version the framework finder
 * checks.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Seagull.Framework.Utility;
namespace Seagull.BtSystem.Wizard.LogDb.Common
{
    /// <summary>
    /// Holds only static state, so the tables are shared process-wide and ServerRequirements
    /// reflects the most recent TestCompatibility call.
    /// </summary>
    public static class SqlServerProductManager
    {
        /// <summary>
        /// Null until TestCompatibility reads an existing installer. It is assigned before the
        /// version is matched, so it keeps the installer's values even when the result is
        /// SQLServerNotFound.
        /// </summary>
        public static SqlServerRequirements ServerRequirements { get; private set; }

        /// <summary>
        /// An empty path or a missing file returns SQLServerNotFound without touching
        /// ServerRequirements. Otherwise this builds requirements from the file's product major,
        /// minor and name, and passes them with the running OS's info to TestVersionCompatibility.
        /// </summary>
        public static CompatibilityResult TestCompatibility(string SQLServerInstallerPath)
        {
            if (string.IsNullOrEmpty(SQLServerInstallerPath))
            {
                return CompatibilityResult.SQLServerNotFound;
            }

            FileInfo fileInfo = new FileInfo(SQLServerInstallerPath);
            if (!fileInfo.Exists)
            {
                return CompatibilityResult.SQLServerNotFound;
            }

            // The product version is read, not the file version, so matching depends on the
            // ProductMajorPart and ProductMinorPart the installer reports.
            FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(SQLServerInstallerPath);
            ServerRequirements = new SqlServerRequirements(fileVersionInfo.ProductMajorPart, fileVersionInfo.ProductMinorPart, fileVersionInfo.ProductName);

            ProductVersionInfo osInfo = ProductVersionInfo.LoadOsInfo();

            return TestVersionCompatibility(ServerRequirements, osInfo);
        }

        /// <summary>
        /// Checks run in a fixed order and the first decisive one wins. The SQL Server release must
        /// be in the table, the OS major must reach the Windows2000 entry, and the needed .NET and
        /// its service pack must be installed. Only then are the OS table and patches consulted. An
        /// OS major above the Server2012 entry passes with no per-release OS check.
        /// </summary>
        public static CompatibilityResult TestVersionCompatibility(SqlServerRequirements sqlServer, ProductVersionInfo operatingSystem)
        {
            // Only an exact match on major, minor, service pack and server flag counts. A release
            // whose product minor is absent from _sqlServers, such as 10.25, is reported as not
            // found.
            SqlServerRequirements sqlServerFound = GetProduct(_sqlServers, sqlServer) as SqlServerRequirements;
            if (sqlServerFound == null)
                return CompatibilityResult.SQLServerNotFound;

            // Any OS whose major is below the Windows2000 entry's major is rejected before the
            // .NET checks run.
            if (operatingSystem.Major < _opSystems[OSVersions.Windows2000].Major)
                return CompatibilityResult.OSInsufficient;

            // Sql Server has minimum .Net version requirements
            FrameworkVersion versionNeeded = GetFrameworkVersion(sqlServerFound.RequiredDotNetVersion);
            // GetFrameworkVersion returns Unknown for any release value it does not list, and that
            // value is passed to the finder as is.
            if (!FrameworkVersionFinder.IsVersionInstalled(versionNeeded))
                return CompatibilityResult.OSInsufficient;

            // Some versions of SqlServer may require a minumum service pack for that version of .Net as well
            if (sqlServerFound.RequiredDotNetServicePack > 0 && FrameworkVersionFinder.GetServicePackLevel(versionNeeded) < sqlServerFound.RequiredDotNetServicePack)
                return CompatibilityResult.OSInsufficient;

            // Bail early if it's a pretty recent OS.
            if (operatingSystem.Major > _opSystems[OSVersions.Server2012].Major)
                return CompatibilityResult.OSSufficient;

            // The running OS is looked up by exact major, minor, service pack and server flag. If
            // it is not in the table, this block is skipped and the minor-version comparison below
            // decides.
            ProductVersionInfo operatingSystemFound = GetProduct(_opSystems, operatingSystem) as ProductVersionInfo;
            // Do they have a specific OS/Service Pack level that they are supposed to have?
            if (operatingSystemFound != null)
            {
                // Some versions of SqlServer can run on any Service Pack of an OS
                if (sqlServerFound.SupportedOses.Contains((OSVersions)operatingSystemFound.VersionID) && !operatingSystemFound.HasRequirements)
                    return CompatibilityResult.OSSufficient;

                // If it's an older OS than we can support, bail early
                if (operatingSystemFound.Major < _opSystems[sqlServerFound.SupportedOses[0]].Major)
                    return CompatibilityResult.OSInsufficient;

                // Some versions of SQlServer require certain Hotfixes/Service Packs
                if (operatingSystemFound.HasRequirements)
                {
                    // Every listed requirement must be installed, and the first missing one
                    // rejects the OS. Each int is cast to WindowsPatch and its enum name is what
                    // IsKBInstalled receives, so the ints should be defined WindowsPatch values.
                    foreach (int requirement in operatingSystemFound.Requirements)
                    {
                        WindowsPatch patch = (WindowsPatch)requirement;
                        if (!WindowsPatchFinder.IsKBInstalled(patch.ToString()))
                            return CompatibilityResult.OSInsufficient;
                    }
                }

                // If it's a newer OS then we can't support, bail early
                if (operatingSystemFound.Major > _opSystems[sqlServerFound.SupportedOses[sqlServerFound.SupportedOses.Count - 1]].Major)
                    return CompatibilityResult.OSSufficient;
            }

            // If we're still going, determine if we have a matching operating system
            List<ProductVersionInfo> versions = GetProductsForVersion(_opSystems, operatingSystem.Major, operatingSystem.IsServer);

            // If we can't find one with the same major version, we lack full compatibility
            if (versions.Count == 0)
                return CompatibilityResult.OSInsufficient;

            // Starts at zero, so if no candidate matches it ends as the highest minor among the
            // table entries of this major and server flag, whether or not this release supports
            // them. Example: candidate minors 0, 1 and 2, and an OS at minor 3 passes below. An OS
            // at minor 1 passes only through a supported minor-1 entry whose service pack is no
            // higher than its own.
            int iHighestMinimumVersion = 0;
            // The loop returns OSSufficient only when the minor matches a supported entry and the
            // service pack is at least as high. Other entries only feed the minor comparison.
            foreach (IProductVersionInfo candidate in versions)
            {
                // If we're the same version as a supported OS, make sure our servicepack is at least as high
                if (operatingSystem.Minor == candidate.Minor && operatingSystem.ServicePack >= candidate.ServicePack &&
                    sqlServerFound.SupportedOses.Contains((OSVersions)candidate.VersionID))
                    return CompatibilityResult.OSSufficient;

                // Remember the highest version we support for this type of OS among our major version
                iHighestMinimumVersion = System.Math.Max(iHighestMinimumVersion, candidate.Minor);
            }

            // If our minor version is higher than what we support, we likely have full compatibility
            if (operatingSystem.Minor > iHighestMinimumVersion)
                return CompatibilityResult.OSSufficient;

            // If we made it here, we didn't pass anywhere above
            return CompatibilityResult.OSInsufficient;

        }

        /// <summary>
        /// Scans in dictionary enumeration order and returns the first entry equal on all four
        /// fields, or null when none matches. The key plays no part.
        /// </summary>
        private static IProductVersionInfo GetProduct<TKey>(IDictionary<TKey, IProductVersionInfo> dictionary, IProductVersionInfo toFind)
        {
            foreach (KeyValuePair<TKey, IProductVersionInfo> kvp in dictionary)
            {
                if (kvp.Value.Major == toFind.Major && kvp.Value.Minor == toFind.Minor &&
                    kvp.Value.ServicePack == toFind.ServicePack && kvp.Value.IsServer == toFind.IsServer)
                {
                    return kvp.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// Collects every entry with the given major and server flag, ignoring minor and service
        /// pack. The list is empty when nothing matches, and an entry that is not a
        /// ProductVersionInfo would be added as null.
        /// </summary>
        private static List<ProductVersionInfo> GetProductsForVersion<TKey>(IDictionary<TKey, IProductVersionInfo> dictionary, int majorVersion, bool isServer)
        {
            List<ProductVersionInfo> minorVersions = new List<ProductVersionInfo>();
            foreach (KeyValuePair<TKey, IProductVersionInfo> kvp in dictionary)
            {
                if (kvp.Value.Major == majorVersion && kvp.Value.IsServer == isServer)
                {
                    minorVersions.Add(kvp.Value as ProductVersionInfo);
                }
            }
            return minorVersions;
        }

        /// <summary>
        /// The SP1 and SP2 variants collapse to their base framework because the service pack is
        /// checked separately through RequiredDotNetServicePack. Values not listed yield Unknown.
        /// </summary>
        private static FrameworkVersion GetFrameworkVersion(DotNetVersions dotNetVersion)
        {
            switch (dotNetVersion)
            {
                case DotNetVersions.Net10: return FrameworkVersion.Net10;
                case DotNetVersions.Net11: return FrameworkVersion.Net11;
                case DotNetVersions.Net20:
                case DotNetVersions.Net20SP1:
                case DotNetVersions.Net20SP2: return FrameworkVersion.Net20;
                case DotNetVersions.Net30:
                case DotNetVersions.Net30SP1:
                case DotNetVersions.Net30SP2: return FrameworkVersion.Net30;
                case DotNetVersions.Net35:
                case DotNetVersions.Net35SP1:
                case DotNetVersions.Net35SP2: return FrameworkVersion.Net35;
                case DotNetVersions.Net40: return FrameworkVersion.Net40;
                case DotNetVersions.Net45: return FrameworkVersion.Net45;
            }
            return FrameworkVersion.Unknown;
        }


        /// <summary>
        /// TestVersionCompatibility indexes this table directly for Windows2000, Server2012 and
        /// every OS named in a SupportedOses list. Each of those keys must stay present or the
        /// indexer throws KeyNotFoundException. An entry carrying a requirements list is never
        /// accepted just for being listed; its patches are checked first.
        /// </summary>
        private static Dictionary<OSVersions, IProductVersionInfo> _opSystems = new Dictionary<OSVersions, IProductVersionInfo>
            {
                { OSVersions.Windows2000,   new ProductVersionInfo(0, 5, 0, 0) },
                { OSVersions.WindowsXP,     new ProductVersionInfo(1, 5, 1, 0) },
                { OSVersions.WindowsXPSP1,  new ProductVersionInfo(2, 5, 1, 1) },
                { OSVersions.WindowsXPSP2,  new ProductVersionInfo(3, 5, 1, 2) },
                { OSVersions.WindowsXPSP3,  new ProductVersionInfo(4, 5, 1, 3) },
                { OSVersions.WindowsXP64,   new ProductVersionInfo(5, 5, 2, 0) },
                { OSVersions.Server2003,    new ProductVersionInfo(12, 5, 2, 0, true) },
                { OSVersions.Server2003SP1, new ProductVersionInfo(13, 5, 2, 1, true) },
                { OSVersions.Server2003SP2, new ProductVersionInfo(14, 5, 2, 2, true) },
                { OSVersions.Server2003R2,  new ProductVersionInfo(15, 5, 2, 0, true) },
                { OSVersions.Server2003R2SP1,new ProductVersionInfo(16, 5, 2, 1, true) },
                { OSVersions.Server2003R2SP2,new ProductVersionInfo(17, 5, 2, 2, true) },
                { OSVersions.Vista,         new ProductVersionInfo(9, 6, 0, 0) },
                { OSVersions.VistaSP1,      new ProductVersionInfo(10, 6, 0, 1) },
                { OSVersions.VistaSP2,      new ProductVersionInfo(11, 6, 0, 2) },
                { OSVersions.Server2008,    new ProductVersionInfo(18, 6, 0, 0, true, new List<int>{0}) },
                { OSVersions.Server2008SP1, new ProductVersionInfo(19, 6, 0, 1, true, new List<int>{0}) },
                { OSVersions.Server2008SP2, new ProductVersionInfo(20, 6, 0, 2, true, new List<int>{0}) },
                { OSVersions.Server2008R2,  new ProductVersionInfo(21, 6, 1, 0, true) },
                { OSVersions.Server2008R2SP1,new ProductVersionInfo(22, 6, 1, 1, true) },
                { OSVersions.Windows7,      new ProductVersionInfo(6, 6, 1, 0) },
                { OSVersions.Windows7SP1,   new ProductVersionInfo(7, 6, 1, 1) },
                { OSVersions.Windows8,      new ProductVersionInfo(8, 6, 2, 0) },
                { OSVersions.Server2012,    new ProductVersionInfo(23, 6, 2, 0, true) },
            };

        /// <summary>
        /// Version records for each .NET release, built in the same shape as the OS table.
        /// </summary>
        private static Dictionary<DotNetVersions, IProductVersionInfo> _dotNetVersions = new Dictionary<DotNetVersions, IProductVersionInfo>
            {
                { DotNetVersions.Net10,     new ProductVersionInfo(0, 1, 0, 0) },
                { DotNetVersions.Net11,     new ProductVersionInfo(0, 1, 2, 0) },
                { DotNetVersions.Net20,     new ProductVersionInfo(2, 2, 0, 0) },
                { DotNetVersions.Net20SP1,  new ProductVersionInfo(3, 2, 0, 1) },
                { DotNetVersions.Net20SP2,  new ProductVersionInfo(4, 2, 0, 2) },
                { DotNetVersions.Net30,     new ProductVersionInfo(5, 3, 0, 0) },
                { DotNetVersions.Net30SP1,  new ProductVersionInfo(6, 3, 0, 1) },
                { DotNetVersions.Net30SP2,  new ProductVersionInfo(7, 3, 0, 2) },
                { DotNetVersions.Net35,     new ProductVersionInfo(8, 3, 5, 0) },
                { DotNetVersions.Net35SP1,  new ProductVersionInfo(9, 3, 5, 1) },
                { DotNetVersions.Net35SP2,  new ProductVersionInfo(10, 3, 5, 2) },
                { DotNetVersions.Net40,     new ProductVersionInfo(11, 4, 0, 0) },
                { DotNetVersions.Net45,     new ProductVersionInfo(12, 4, 5, 0) },
            };

        /// <summary>
        /// Each release's SupportedOses list is read by position. Its first and last entries act as
        /// the oldest and newest bounds, compared by the major of their _opSystems entries, so each
        /// list is kept oldest first.
        /// </summary>
        private static Dictionary<SqlServerVersions, IProductVersionInfo> _sqlServers = new Dictionary<SqlServerVersions, IProductVersionInfo>
            {
                { SqlServerVersions.SqlServer2005,              new SqlServerRequirements(SqlServerVersions.SqlServer2005,          9, 0, 0,    DotNetVersions.Net20,           
                                                                new List<OSVersions> {OSVersions.WindowsXP})},
                { SqlServerVersions.SqlServer2008,              new SqlServerRequirements(SqlServerVersions.SqlServer2008,          10, 0, 0,   DotNetVersions.Net20SP2,        
                                                                new List<OSVersions> {OSVersions.WindowsXPSP2, OSVersions.WindowsXP64, OSVersions.Server2003SP2, 
                                                                OSVersions.Vista, OSVersions.Server2008, OSVersions.Server2008R2, OSVersions.Windows7, OSVersions.Windows8, OSVersions.Server2012})},
                { SqlServerVersions.SqlServer2008R2,            new SqlServerRequirements(SqlServerVersions.SqlServer2008R2,        10, 50, 0,  DotNetVersions.Net35SP1,        
                                                                new List<OSVersions> {OSVersions.WindowsXPSP3, OSVersions.Server2003SP2, OSVersions.Server2003R2SP2, 
                                                                    OSVersions.VistaSP2, OSVersions.Server2008SP2, OSVersions.Server2008R2, OSVersions.Windows7, 
                                                                    OSVersions.Windows8, OSVersions.Server2012})},
                { SqlServerVersions.SqlServer2008R2SP2,         new SqlServerRequirements(SqlServerVersions.SqlServer2008R2SP2,     10, 52, 0, DotNetVersions.Net35SP1,         
                                                                new List<OSVersions> {OSVersions.WindowsXPSP3, OSVersions.Server2003SP2, OSVersions.Server2003R2SP2,  
                                                                    OSVersions.VistaSP2, OSVersions.Server2008SP2, OSVersions.Server2008R2, OSVersions.Windows7, 
                                                                    OSVersions.Windows8, OSVersions.Server2012})},
                { SqlServerVersions.SqlServer2012,              new SqlServerRequirements(SqlServerVersions.SqlServer2012,          11, 0, 0,   DotNetVersions.Net35SP1,        
                                                                new List<OSVersions> {OSVersions.VistaSP2, OSVersions.Server2008SP2, OSVersions.Server2008R2SP1, 
                                                                    OSVersions.Windows7SP1, OSVersions.Windows8, OSVersions.Server2012})},
                { SqlServerVersions.SqlServer2012SP1,           new SqlServerRequirements(SqlServerVersions.SqlServer2012SP1,       11, 0, 1,   DotNetVersions.Net35SP1,        
                                                                new List<OSVersions> {OSVersions.VistaSP2, OSVersions.Server2008SP2, OSVersions.Server2008R2SP1, 
                                                                    OSVersions.Windows7SP1, OSVersions.Windows8, OSVersions.Server2012})}, 
                { SqlServerVersions.SqlServer2014,              new SqlServerRequirements(SqlServerVersions.SqlServer2014,          12, 0, 0,   DotNetVersions.Net35SP1,        
                                                                new List<OSVersions> {OSVersions.Server2008SP2, OSVersions.Server2008R2SP1, 
                                                                    OSVersions.Windows7SP1, OSVersions.Windows8, OSVersions.Server2012})},
            };



    }
}
