/*
 * Declares shared types for describing product versions and compatibility outcomes. These are an
 * interface for a named product's major, minor and service-pack numbers with a server flag and an
 * ID, and enums for SQL Server, Windows and .NET versions, one Windows patch, and the three
 * results of a compatibility check. There is no logic here, and each enum's values start at 0 and
 * rise in declaration order.
 */
namespace Seagull.BtSystem.Wizard.LogDb.Common
{
    public interface IProductVersionInfo
    {
        string Name { get; set; }
        int Major { get; set; }
        int Minor {get; set; }
        int ServicePack { get; set; }
        bool IsServer { get; set; }
        int VersionID { get; set; }
    }

    public enum SqlServerVersions
    {
        SqlServer2005,
        SqlServer2008,
        SqlServer2008R2,
        SqlServer2008R2SP2,
        SqlServer2012,
        SqlServer2012SP1,
        SqlServer2014,
        /// <summary>
        /// Declared last, so it has the highest underlying value in SqlServerVersions.
        /// </summary>
        SqlMaximus
    }

    public enum OSVersions
    {
        Windows2000,
        WindowsXP,
        WindowsXPSP1,
        WindowsXPSP2,
        WindowsXPSP3,
        WindowsXP64,
        Windows7,
        Windows7SP1,
        Windows8,
        Vista,
        VistaSP1,
        VistaSP2,
        Server2003,
        Server2003SP1,
        Server2003SP2,
        Server2003R2,
        Server2003R2SP1,
        Server2003R2SP2,
        Server2008,
        Server2008SP1,
        Server2008SP2,
        Server2008R2,
        Server2008R2SP1,
        Server2012,
        /// <summary>
        /// Declared last, so it has the highest underlying value in OSVersions.
        /// </summary>
        OSMaximus
    }

    public enum WindowsPatch
    {
        // Windows XP SP 3:
        KB956250 // Reduced security check performed after memory read operation by SQL Server
    }

    public enum DotNetVersions
    {
        Net10,
        Net11,
        Net20,
        Net20SP1,
        Net20SP2,
        Net30,
        Net30SP1,
        Net30SP2,
        Net35,
        Net35SP1,
        Net35SP2,
        Net40,
        Net45
    }

    public enum CompatibilityResult
    {
        SQLServerNotFound,
        OSInsufficient,
        OSSufficient
    }
}
