using System;
using System.Data.Common;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using Seagull.BtSystem.BtStringResources;
using Seagull.BtSystem.DataAccess.SqlClient;
using Seagull.BtSystem.Network;
using Seagull.BtSystem.Support;
using Seagull.BtSystem.UI;

namespace Seagull.BtSystem.Wizard.LogDb
{
    // *************************************************************************
    //
    //  Class:  WizardConfiguration
    //
    //  Everything the wizard's steps choose: the data service host and its
    //  current settings, the SQL Server (installed or to install), the
    //  database, the sign-in, the maintenance settings and the outcome.
    //
    // *************************************************************************
    internal class WizardConfiguration
    {
        public const string INSTALL_SQL_EXPRESS = "InstallSQLExpress";
        public const string SQL_AUTHENTICATION = "SQL";
        public const string WINDOWS_AUTHENTICATION = "Windows";
        /// <summary>
        /// Defaults for a new database and a new instance; Initialize copies them into the choices.
        /// </summary>
        private const string cnsDefaultDatabaseName = "BtSystem";
        private const string cnsDefaultInstanceName = "BTSYSTEM";
        private const string cnsDataSource = "Data Source";
        private const string cnsInitialCatalog = "Initial Catalog";
        private const string cnsIntegratedSecurity = "Integrated Security";
        private const string cnsUserId = "User ID";
        private const string cnsPassword = "Password";

        /// <summary>
        /// One shared instance, created when the type is first used. Initialize puts it back to
        /// defaults for another run.
        /// </summary>
        private static WizardConfiguration m_Instance = new WizardConfiguration();
        public static WizardConfiguration Instance
        {
            get { return m_Instance; }
        }

        /// <summary>
        /// Protected, so other code uses Instance.
        /// </summary>
        protected WizardConfiguration()
        {
            Initialize();
        }

        // *********************************************************************
        //  Static settings
        // *********************************************************************

        /// <summary>
        /// The script that creates the system database, shipped beside the program.
        /// </summary>
        public static string CreateDBSqlFile
        {
            // Resolved from the program's folder, not the working directory. Example: a base
            // directory C:\App\ gives C:\App\sql\BtSystemDb.sql.
            get { return Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sql"), "BtSystemDb.sql"); }
        }

        /// <summary>
        /// Folder of the log files named without a folder.
        /// </summary>
        public static string DefaultLogPath
        {
            get
            {
                // Under the all-users application data folder, so every account writes to the same
                // log folder.
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                                    Path.Combine("Seagull", "Logs"));
            }
        }

        /// <summary>
        /// The server a new SQL Server Express instance is installed on: this machine.
        /// </summary>
        public static string DefaultServerName
        {
            // Example: a machine named PC1 gives the default new data source "PC1\BTSYSTEM".
            get { return Environment.MachineName; }
        }

        // *********************************************************************
        //  Initialization
        // *********************************************************************
        public void Initialize()
        {
            // Every choice gets its default here, so a rerun starts from the same state; a new
            // property needs a line here too. UICulture and the installer values are not reset.
            PassiveMode = true;
            SilentMode = false;
            ForcedInteractiveMode = false;
            BssHost = new Peer("localhost");
            BssMaintenance = null;
            MaintenanceSettings = null;
            BssSystemDbIsSetup = false;
            BssDataSourceName = string.Empty;
            BssDataSourceInstanceName = string.Empty;
            BssDatabase = string.Empty;
            BssAuthentication = ESqlAuthenticationType.Windows;
            BssUsername = string.Empty;
            BssPassword = string.Empty;
            InstallNewSqlInstance = false;
            NewDataSourceInstanceName = cnsDefaultInstanceName;
            // The same "server\instance" form SQLConnectOrInstallPage builds, kept in step with
            // NewDataSourceInstanceName.
            NewDataSourceName = DefaultServerName + "\\" + cnsDefaultInstanceName;
            ExistingDataSourceName = string.Empty;
            NewDatabaseName = cnsDefaultDatabaseName;
            ExistingDatabaseName = string.Empty;
            SqlAuthenticationType = ESqlAuthenticationType.Windows;
            UserName = string.Empty;
            Password = string.Empty;
            AllowRemoteSqlConnections = false;
            UpgradeOnlyMode = false;
            UpgradeRequired = false;
            UpgradeIsBackwardsCompatible = false;
            DoUpgrade = false;
            // A backup before an upgrade is on unless turned off.
            DoBackup = true;
            CreateNewDatabase = false;
            CreateSchemaOnly = false;
            SetupSuccess = false;
            SetupAttempted = false;
            DatabaseServerConnected = false;
            DatabaseServerLoginError = false;
            Facets = null;
            InitializationErrorMsg = null;
            // An empty array, not null, so callers can enumerate it without a check.
            InitializationErrors = new string[0];
        }

        /// <summary>
        /// Null names the installer shipped beside the program (SQLExpress folder).
        /// </summary>
        public void InitializeSqlServerInstallerPath(string sPath)
        {
            // Both null and an empty string use the installer beside the program.
            if (string.IsNullOrEmpty(sPath))
            {
                sPath = Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SQLExpress"), "SQLEXPR.exe");
            }
            // Made absolute now, so a relative argument is resolved against the current directory
            // at this point.
            SqlInstallerPath = Path.GetFullPath(sPath);
            // Reset first, so a missing or unreadable installer leaves version 0.0 and every
            // IsSQLServer...OrGreater check false.
            SqlInstallerVersionMajor = 0;
            SqlInstallerVersionMinor = 0;
            if (File.Exists(SqlInstallerPath))
            {
                try
                {
                    // A file whose version cannot be read leaves 0.0 instead of failing the
                    // wizard.
                    FileVersionInfo info = FileVersionInfo.GetVersionInfo(SqlInstallerPath);
                    SqlInstallerVersionMajor = info.ProductMajorPart;
                    SqlInstallerVersionMinor = info.ProductMinorPart;
                }
                catch (Exception)
                {
                }
            }
        }

        // *********************************************************************
        //  Modes
        // *********************************************************************
        public bool PassiveMode { get; set; }
        public bool SilentMode { get; set; }
        public bool ForcedInteractiveMode { get; set; }
        public CultureInfo UICulture { get; set; }

        // *********************************************************************
        //  The data service and its current settings
        // *********************************************************************
        public Peer BssHost { get; set; }
        public DataServiceMaintenance BssMaintenance { get; set; }
        /// <summary>
        /// BssMaintenance holds the service's current settings and MaintenanceSettings the
        /// wizard's; GetActiveMaintenance prefers the latter.
        /// </summary>
        public DataServiceMaintenance MaintenanceSettings { get; set; }
        public bool BssSystemDbIsSetup { get; set; }
        public string BssDataSourceName { get; set; }
        public string BssDataSourceInstanceName { get; set; }
        public string BssDatabase { get; set; }
        public ESqlAuthenticationType BssAuthentication { get; set; }
        public string BssUsername { get; set; }
        public string BssPassword { get; set; }

        /// <summary>
        /// Reads the service's connection string into the Bss values; false when it names no server.
        /// </summary>
        public bool ParseBssConnectionString(string sConnectionString)
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            // Keys are matched without regard to case. A malformed string throws ArgumentException
            // here, before any Bss value changes.
            builder.ConnectionString = sConnectionString;
            // Each key is also read under its short alias, since a connection string may use
            // either; the long name wins when both are there.
            BssDataSourceName = ReadKey(builder, cnsDataSource, "Server");
            BssDatabase = ReadKey(builder, cnsInitialCatalog, "Database");
            // Example: "PC1\BTSYSTEM" gives "BTSYSTEM"; a name with no backslash gives an empty
            // instance.
            BssDataSourceInstanceName = InstancePart(BssDataSourceName);
            string sIntegrated = ReadKey(builder, cnsIntegratedSecurity, "Trusted_Connection");
            BssUsername = ReadKey(builder, cnsUserId, "UID");
            BssPassword = ReadKey(builder, cnsPassword, "PWD");
            // Windows when Integrated Security is True, SSPI or Yes, or when there is no user
            // name. A user ID together with Integrated Security=True still counts as Windows.
            bool bWindows = StringIsTrue(sIntegrated) || string.IsNullOrEmpty(BssUsername);
            BssAuthentication = bWindows ? ESqlAuthenticationType.Windows : ESqlAuthenticationType.SqlServer;
            // The Bss values are written even when false is returned.
            return !string.IsNullOrEmpty(BssDataSourceName);
        }

        // *********************************************************************
        //  SQL Server and database choices
        // *********************************************************************
        public bool InstallNewSqlInstance { get; set; }
        public string NewDataSourceName { get; set; }
        public string NewDataSourceInstanceName { get; set; }
        public string ExistingDataSourceName { get; set; }
        public string NewDatabaseName { get; set; }
        public string ExistingDatabaseName { get; set; }
        public ESqlAuthenticationType SqlAuthenticationType { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public bool AllowRemoteSqlConnections { get; set; }

        /// <summary>
        /// The data source the setup works on: "server" or "server\instance".
        /// </summary>
        public string FinalDataSourceName
        {
            // Only InstallNewSqlInstance decides which name is used. The other name is kept but
            // ignored.
            get { return InstallNewSqlInstance ? NewDataSourceName : ExistingDataSourceName; }
        }

        /// <summary>
        /// The server part of the final data source, a local name given as this machine's name.
        /// </summary>
        public string FinalDataSourceServerName
        {
            get
            {
                // Example: "DBHOST\SQLEXPRESS" gives "DBHOST". An empty source, or a server
                // SqlDSNameHelper takes as local, gives DefaultServerName.
                string sSource = FinalDataSourceName ?? string.Empty;
                int i = sSource.IndexOf('\\');
                string sServer = i < 0 ? sSource : sSource.Substring(0, i);
                return (sServer.Length == 0 || SqlDSNameHelper.IsLocalSQLServer(sServer)) ? DefaultServerName : sServer;
            }
        }

        public string FinalDataSourceInstanceName
        {
            // The part after the first backslash; empty for a server with no instance name.
            get { return InstallNewSqlInstance ? NewDataSourceInstanceName : InstancePart(ExistingDataSourceName); }
        }

        public string FinalDatabaseName
        {
            // Follows CreateNewDatabase, so changing that flag switches which name the connection
            // string and setup use.
            get { return CreateNewDatabase ? NewDatabaseName : ExistingDatabaseName; }
        }

        // *********************************************************************
        //  What the setup does and how it went
        // *********************************************************************
        public bool UpgradeOnlyMode { get; set; }
        public bool UpgradeRequired { get; set; }
        public bool UpgradeIsBackwardsCompatible { get; set; }
        public bool DoUpgrade { get; set; }
        public bool DoBackup { get; set; }
        public bool CreateNewDatabase { get; set; }
        public bool CreateSchemaOnly { get; set; }
        public bool SetupSuccess { get; set; }
        public bool SetupAttempted { get; set; }
        public bool DatabaseServerConnected { get; set; }
        public bool DatabaseServerLoginError { get; set; }
        public DatabaseFacets Facets { get; set; }
        public SeagullMessage.MsgNum? InitializationErrorMsg { get; set; }
        public string[] InitializationErrors { get; set; }

        // *********************************************************************
        //  The SQL Server Express installer
        // *********************************************************************
        public string SqlInstallerPath { get; private set; }
        public int SqlInstallerVersionMajor { get; private set; }
        public int SqlInstallerVersionMinor { get; private set; }

        public bool IsSQLServer2008OrGreater
        {
            // Based on the installer's product version, which is 0.0 when none could be read.
            get { return SqlInstallerVersionMajor >= 10; }
        }

        public bool IsSQLServer2008R2OrGreater
        {
            // The minor part counts only when the major part is 10: 10.50 passes, 10.0 does not,
            // 11.0 passes.
            get { return SqlInstallerVersionMajor > 10 || (SqlInstallerVersionMajor == 10 && SqlInstallerVersionMinor >= 50); }
        }

        public bool IsSQLServer2012OrGreater
        {
            get { return SqlInstallerVersionMajor >= 11; }
        }

        public bool IsSQLServer2014OrGreater
        {
            get { return SqlInstallerVersionMajor >= 12; }
        }

        // *********************************************************************
        //  Helpers
        // *********************************************************************

        /// <summary>
        /// The connection string of the final data source, with the final database when
        /// bWithDatabase is set (else the server's default database).
        /// </summary>
        public string GetConnectionString(bool bWithDatabase)
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            // The builder quotes values that contain separators such as ';' or '=', so names and
            // passwords cannot break the string.
            builder[cnsDataSource] = FinalDataSourceName;
            // An empty database name is left out as well, even when bWithDatabase is set.
            if (bWithDatabase && !string.IsNullOrEmpty(FinalDatabaseName))
            {
                builder[cnsInitialCatalog] = FinalDatabaseName;
            }
            if (SqlAuthenticationType == ESqlAuthenticationType.Windows)
            {
                // A Windows sign-in sends no user name or password, even when they are stored.
                builder[cnsIntegratedSecurity] = "True";
            }
            else
            {
                builder[cnsUserId] = UserName;
                builder[cnsPassword] = Password;
            }
            return builder.ConnectionString;
        }

        /// <summary>
        /// The maintenance settings the setup gives the service.
        /// </summary>
        public DataServiceMaintenance GetActiveMaintenance()
        {
            // Null when neither is set.
            return MaintenanceSettings ?? BssMaintenance;
        }

        /// <summary>
        /// A database name SQL Server takes: 1 to 123 characters, no brackets, quotes or
        /// control characters, no leading or trailing blank, not a system database.
        /// </summary>
        public bool IsValidDatabaseName(string sName)
        {
            // A name with leading or trailing blanks is refused, not trimmed: " BtSystem" fails.
            if (string.IsNullOrEmpty(sName) || sName.Length > 123 || sName.Trim() != sName)
            {
                return false;
            }
            foreach (char c in sName)
            {
                if (char.IsControl(c) || c == '[' || c == ']' || c == '\'' || c == '"')
                {
                    return false;
                }
            }
            // Compared without regard to case, so "Master" is refused too.
            foreach (string sSystem in new string[] { "master", "model", "msdb", "tempdb" })
            {
                if (string.Equals(sName, sSystem, StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
            }
            return true;
        }

        public bool IsLocalNetworkHost(string sHost)
        {
            return SqlDSNameHelper.IsLocalSQLServer(sHost);
        }

        /// <summary>
        /// The wizard runs with the Automation edition or better, or a trial that has not
        /// expired; otherwise the reason is logged (and shown when not silent).
        /// </summary>
        public bool IsAutomationEditionOrBetterOrNonExpiredTrial()
        {
            // Refreshed first, so a licence change since the wizard started is seen.
            BarTenderLicensingRegistryInfo.Refresh();
            if (BarTenderLicensingRegistryInfo.IsAutomationEditionOrBetter() ||
                (BarTenderLicensingRegistryInfo.IsTrial() && !BarTenderLicensingRegistryInfo.IsExpiredTrial()))
            {
                return true;
            }

            Logger.Instance.Error(SeagullMessage.MsgNum.ERR_EDITION_NOT_SUPPORTED,
                                  BtStrings.IDS_SYSTEM_DATABASE_WIZARD_FULLNAME,
                                  BarTenderLicensingRegistryInfo.EditionString);
            return false;
        }

        private static string ReadKey(DbConnectionStringBuilder builder, string sKey, string sAlias)
        {
            object value;
            // The alias is read only when the long key is absent. A missing key gives an empty
            // string, not null.
            if (builder.TryGetValue(sKey, out value) || builder.TryGetValue(sAlias, out value))
            {
                return Convert.ToString(value);
            }
            return string.Empty;
        }

        private static bool StringIsTrue(string s)
        {
            // Any other value, including "False", "No" or an empty string, counts as not set.
            return string.Equals(s, "True", StringComparison.OrdinalIgnoreCase) ||
                   string.Equals(s, "SSPI", StringComparison.OrdinalIgnoreCase) ||
                   string.Equals(s, "Yes", StringComparison.OrdinalIgnoreCase);
        }

        private static string InstancePart(string sSource)
        {
            if (string.IsNullOrEmpty(sSource))
            {
                return string.Empty;
            }
            int i = sSource.IndexOf('\\');
            // Only the first backslash splits: "A\B\C" gives "B\C".
            return i < 0 ? string.Empty : sSource.Substring(i + 1);
        }
    }
}
