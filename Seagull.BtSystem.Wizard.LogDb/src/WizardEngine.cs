/*
 * Drives a setup wizard that creates or upgrades the database behind a data service and then
 * points the service at it. It connects through ServiceClientHelper and copies the service's
 * current database and maintenance settings into the shared WizardConfiguration singleton. It then
 * reads schema versions, runs creation or upgrade SQL scripts, and submits the new settings back
 * to the service. It also installs a local SQL Server Express instance with version-dependent
 * switches, collects discovered SQL instances from a background searcher into a locked list, and
 * sets up the UI language and the log file. ConnectToBss assigns ClientHelper, so it has to run
 * before the members that use it, and PerformSetup runs the create or upgrade, validate and
 * configure sequence.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Globalization;
using System.Diagnostics;
using System.Data;
using System.Collections.Generic;
using Microsoft.Win32;
using Seagull.BtSystem;
using Seagull.BtSystem.BtStringResources;
using Seagull.BtSystem.Client;
using Seagull.BtSystem.DataAccess.SqlClient;
using Seagull.BtSystem.UI;
using Seagull.BtSystem.Support;
using Seagull.BtSystem.Wizard.LogDb.Common;
using Seagull.Framework.OS;
using Seagull.Framework.Utility;
using Resources = Seagull.BtSystem.Wizard.LogDb.LogDBWizard;

namespace Seagull.BtSystem.Wizard.LogDb
{
    /// <summary>
    /// Reached only through Instance, so wizard pages share one engine. It holds state that spans
    /// pages: the service helper, schema versions, the cached record age and the discovered SQL
    /// instances.
    /// </summary>
    internal class WizardEngine
    {
        /// <summary>
        /// Fallback maintenance age in days that GetDefaultRecordAgeDays returns when it has no
        /// client helper or no default task.
        /// </summary>
        private const int DefaultRecordAge = 15;        // 15 days
        /// <summary>
        /// Schema-version threshold. A database at or above it makes UpgradeIsBackwardsCompatible
        /// true, and upgrading a database from below it leads ConfigureSystemService to call
        /// InitializeAsMaintenancePrimary.
        /// </summary>
        private const int MaintenanceOwnerUpgradeVersion = 150;
        /// <summary>
        /// Created lazily by StartSqlInstanceSearch and disposed and cleared by Shutdown, so a
        /// later search starts over.
        /// </summary>
        private MsSqlSearcher m_sqlSearcher;
        private WizardConfiguration m_config;
        private Logger m_Logger;
        /// <summary>
        /// -1 means "not read yet". GetDefaultRecordAgeDays stores the service's default task age
        /// here after its first successful lookup.
        /// </summary>
        private int m_recordAgeDays = -1;
        /// <summary>
        /// The searcher callback writes this list and callers read it, so every access locks it;
        /// the list is also the lock object.
        /// </summary>
        private List<string> m_sqlInstances = new List<string>();
        private SqlDSNameHelper m_nameHelper = new SqlDSNameHelper();
        /// <summary>
        /// Starts true so the first EnumerateDatabases call classifies. It is cleared after a
        /// successful classification and can be set again through EnumerationNeeded.
        /// </summary>
        private bool m_bEnumerationNeeded = true;

        #region Singleton support

        /// <summary>
        /// Created eagerly when the type initializes, so the constructor reads the configuration
        /// and logger singletons at that moment.
        /// </summary>
        private static WizardEngine m_Instance = new WizardEngine();
        public static WizardEngine Instance
        {
            get { return m_Instance; }
        }

        #endregion Singleton support


        /// <summary>
        /// Protected, so code outside the class uses Instance rather than building a second engine
        /// with its own state.
        /// </summary>
        protected WizardEngine()
        {
            m_config = WizardConfiguration.Instance;
            m_Logger = Logger.Instance;
        }


        #region Public Properties and Functions

        /// <summary>
        /// Filled from the service by DatabaseUpgradeRequired; UpgradeDatabase passes it to
        /// UpgradeHelper as the target version.
        /// </summary>
        public int ExpectedSchemaVersion
        {
            get;
            private set;
        }

        /// <summary>
        /// DatabaseUpgradeRequired resets this to 0 and then sets it from the classified database.
        /// It stays 0 when that database is not found or the lookup throws.
        /// </summary>
        public int CurrentSchemaVersion
        {
            get;
            private set;
        }

        /// <summary>
        /// Replaced with a new helper on each ConnectToBss call. It is null before the first call,
        /// which DatabaseUpgradeRequired and GetDefaultRecordAgeDays check for.
        /// </summary>
        public ServiceClientHelper ClientHelper
        {
            get;
            private set;
        }

        /// <summary>
        /// Set by DatabaseUpgradeRequired. A current version of 150 or 160 gives true; 149, or 0
        /// after a failed lookup, gives false.
        /// </summary>
        public bool UpgradeIsBackwardsCompatible
        {
            get;
            private set;
        }

        /// <summary>
        /// Builds a new ServiceClientHelper for the configured host and connects. Success also
        /// requires a non-null options reply from the data service, so a link that opens but cannot
        /// answer counts as a failure. Any exception is caught, its message is logged, and the
        /// method returns false.
        /// </summary>
        internal bool ConnectToBss()
        {
            bool bSuccess = false;
            string sMessage = string.Empty;
            bool bReconnect = false;

            m_Logger.Verbose(string.Format(LogStrings.IDS_CONNECTING,
                                           LogStrings.IDS_DATASERVICE_NAME));
            try
            {
                ClientHelper = new ServiceClientHelper();

                // Check if the host has changed.
                if (!ClientHelper.Host.Equals(m_config.BssHost))
                {
                    // The helper's host differs from the configured one, so the host is switched
                    // and any existing connection object is dropped; Connect then opens a
                    // connection to the new host.
                    ClientHelper.Host = m_config.BssHost;
                    ClientHelper.DataServiceConnection = null;
                    bReconnect = false;
                }

                // bReconnect is false on every path that reaches here, so this branch runs only
                // when a connection object still exists, and it logs the host being reconnected.
                if (!bReconnect && ClientHelper.DataServiceConnection != null)
                {
                    bReconnect = true;
                    m_Logger.Verbose(string.Format(LogStrings.IDS_CONNECTING,
                                                   m_config.BssHost.GetFullName()));
                }

                bSuccess = ClientHelper.Connect();
                // The && keeps GetDataServiceOptions from being called when Connect already
                // returned false.
                bSuccess = bSuccess && (ClientHelper.DataServiceConnection.GetDataServiceOptions(false, -1, true) != null);
            }
            catch (Exception ex)
            {
                bSuccess = false;
                sMessage = ex.Message;
            }

            if (bSuccess)
            {
                m_Logger.Verbose(string.Format(LogStrings.IDS_IS_CONNECTED,
                                               LogStrings.IDS_DATASERVICE_NAME,
                                               m_config.BssHost.GetFullName()));
            }
            else
            {
                m_Logger.Verbose(string.Format(LogStrings.IDS_IS_NOT_CONNECTED,
                                               LogStrings.IDS_DATASERVICE_NAME,
                                               sMessage));
            }

            return bSuccess;
        }

        /// <summary>
        /// Every exception is swallowed, including the one raised when ClientHelper is still null,
        /// so Shutdown can call this unconditionally.
        /// </summary>
        internal void DisconnectFromBss()
        {
            try
            {
                if (ClientHelper.DataServiceConnection != null)
                {
                    ClientHelper.DataServiceConnection.Disconnect();
                }

                m_Logger.Verbose(string.Format(LogStrings.IDS_SERVICE_CLIENT_IS_DISCONNECTED,
                                               LogStrings.IDS_DATASERVICE_NAME));
            }
            catch
            {
                // Never raise an error if disconnection fails.
            }
        }

        /// <summary>
        /// Copies the service's maintenance task and database connection details into the
        /// configuration as starting values for the wizard pages. It returns true when everything
        /// loads, and also when the service has no database set up or no connection string. It
        /// returns false only after a swallowed exception. It needs ClientHelper from ConnectToBss.
        /// </summary>
        internal bool LoadBssSettings()
        {
            bool bLoaded = false;

            try
            {
                DataServiceMaintenance maintenance = new DataServiceMaintenance();
                // Task index 0 is the only maintenance task this class reads;
                // ConfigureSystemService likewise writes back only index 0.
                DataServiceMaintenanceTasksTask task = ClientHelper.GetTask(0) as DataServiceMaintenanceTasksTask;

                // Set maintenance settings.
                if (task != null)
                {
                    maintenance.Enable = ClientHelper.MaintenanceEnabled;
                    maintenance.Tasks = new DataServiceMaintenanceTasksTask[] { task };
                    // Only a task that already exists on the service is recorded as
                    // BssMaintenance. The default branch below fills MaintenanceSettings alone.
                    m_config.BssMaintenance = maintenance;
                }
                else
                {
                    // Load default.
                    task = ClientHelper.GetDefaultMaintenanceTask();
                    // The default task is offered as enabled whatever the service reports.
                    maintenance.Enable = true;
                    maintenance.Tasks = new DataServiceMaintenanceTasksTask[] { task };
                }

                m_config.MaintenanceSettings = maintenance;

                if (ClientHelper.Settings != null)
                {
                    m_config.BssSystemDbIsSetup = ClientHelper.SystemDbIsSetup;
                }

                // Make sure we have database settings to load.
                if (ClientHelper.Settings == null || !m_config.BssSystemDbIsSetup)
                {
                    // Hasn't been setup yet.
                    m_Logger.Verbose(string.Format(LogStrings.IDS_NO_CONNECT_INFO));
                    // Here true means "nothing to load" rather than success, so the wizard goes on
                    // with its defaults.
                    return true;
                }

                // Load database settings.
                string sConnectionString = ClientHelper.GetConnectionString();

                if (string.IsNullOrEmpty(sConnectionString))
                {
                    return true;
                }

                // Default is an installed instance.
                if (m_config.ParseBssConnectionString(sConnectionString))
                {
                    // A connection string that parses means the service already points at an
                    // existing instance, so installing a new instance is switched off.
                    m_config.InstallNewSqlInstance = false;
                }

                // HidePassword masks the credentials before the connection string reaches the log.
                m_Logger.Verbose(string.Format(LogStrings.IDS_CONNECTION_STRING,
                                               SqlServerHelper.HidePassword(sConnectionString)));

                string sInstanceName = m_config.BssDataSourceInstanceName;

                m_config.ExistingDataSourceName = m_config.BssDataSourceName;
                m_config.SqlAuthenticationType = m_config.BssAuthentication;

                m_config.UserName = m_config.BssUsername;
                m_config.Password = m_config.BssPassword;

                if (!string.IsNullOrEmpty(m_config.BssDatabase))
                {
                    // An invalid name is handed to InitializationError and is not copied into
                    // ExistingDatabaseName. In passive mode that call throws, and the catch below
                    // turns the throw into a false return.
                    if (!m_config.IsValidDatabaseName(m_config.BssDatabase))
                    {
                        InitializationError(SeagullMessage.MsgNum.ERR_INVALID_DATABASE_NAME,
                                            m_config.BssDatabase,
                                            BtStrings.IDS_DATASERVICE);
                    }
                    else
                    {
                        m_config.ExistingDatabaseName = m_config.BssDatabase;
                    }
                }

                bLoaded = true;
            }
            catch
            {
                // Never raise an error if loading the connection data fails.
            }

            return bLoaded;
        }

        /// <summary>
        /// Asks the service to test the connection string from GetConnectionString(false) and
        /// stores the outcome in DatabaseServerConnected. The service answers with text: a
        /// case-insensitive "True" is success, and any other reply is logged as the failure
        /// message. Visible messages are turned off around the call and turned back on afterwards.
        /// </summary>
        internal bool TestDatabaseConnection()
        {
            bool bSuccess = false;
            string sMessage;
            WizardFactory wizFactory = WizardFactory.Instance;

            m_config.DatabaseServerConnected = false;

            if (wizFactory.Container != null)
            {
                wizFactory.Container.EnableVisibleMessages(false);
            }

            sMessage = ClientHelper.TestDatabaseConnection(m_config.GetConnectionString(false));

            // A reply of "True" or "true" succeeds. Any other text fails, and the same text
            // becomes the message in the failure log entry below.
            bSuccess = StringUtility.EqualInvariantCultureIgnoreCase(sMessage, bool.TrueString);
            m_config.DatabaseServerConnected = bSuccess;

            if (wizFactory.Container != null)
            {
                wizFactory.Container.EnableVisibleMessages(true);
            }

            if (bSuccess)
            {
                m_Logger.Verbose(string.Format(LogStrings.IDS_TESTDB_CONNECTED, m_config.ExistingDataSourceName));
            }
            else
            {
                m_Logger.Verbose(string.Format(LogStrings.IDS_IS_NOT_CONNECTED,
                                               m_config.ExistingDataSourceName,
                                               sMessage));
            }

            return m_config.DatabaseServerConnected;
        }

        /// <summary>
        /// Returns false without touching the versions when there is no helper or no connection
        /// string. Otherwise it reads the expected version from the service and forces a
        /// classification to find ExistingDatabaseName's current version. The service alone decides
        /// whether an upgrade is needed; the two versions are only logged and used for
        /// UpgradeIsBackwardsCompatible.
        /// </summary>
        internal bool DatabaseUpgradeRequired()
        {
            if (ClientHelper == null)
            {
                return false;
            }

            string sConnect = m_config.GetConnectionString(true);

            if (string.IsNullOrEmpty(sConnect))
            {
                return false;
            }

            ExpectedSchemaVersion = ClientHelper.ExpectedSchemaVersion();

            CurrentSchemaVersion = 0;

            try
            {
                // Forced, so the version reflects the server as it is now rather than an earlier
                // cached classification.
                EnumerateDatabases(true);

                if (m_config.Facets != null && m_config.Facets.BtCompatibleCount > 0)
                {
                    DbCharacteristic dbCharacteristic = m_config.Facets.FindDatabase(m_config.ExistingDatabaseName, false);

                    if (dbCharacteristic != null)
                    {
                        CurrentSchemaVersion = dbCharacteristic.BtVersion;
                    }
                }
            }
            catch
            {
                // Don't let any errors here that did not already set CurrentSchemaVersion. Assume we don't need an upgrade. It's too
                // much trouble for the user to get involved in this section, since upgrading won't help us anyway.
            }

            // This call sits outside the try, so an exception here propagates to the caller.
            bool bNeedsUpgrade = ClientHelper.IsDbUpgradeRequired(sConnect);

            if (bNeedsUpgrade)
            {
                m_Logger.Verbose(string.Format(LogStrings.IDS_WIZARD_VERSION_IS_NEWER,
                                               ExpectedSchemaVersion, CurrentSchemaVersion));
            }
            else
            {
                m_Logger.Verbose(string.Format(LogStrings.IDS_DATABASE_VERSION_IS_NEWER,
                                               CurrentSchemaVersion, ExpectedSchemaVersion));
            }

            // For example, current 140 gives false and current 150 gives true. When the lookup
            // failed, the 0 from above gives false.
            UpgradeIsBackwardsCompatible = (CurrentSchemaVersion >= MaintenanceOwnerUpgradeVersion);
            return bNeedsUpgrade;
        }

        /// <summary>
        /// Gives the service the connection string from GetConnectionString(true), then tests the
        /// service's access using the string it now holds. bConnected reports whether the test
        /// reached the server. It stays true when SetConnectionString fails or an exception occurs,
        /// so PerformSetup shows the "can't access" message in those cases.
        /// </summary>
        internal bool ValidateDatabase(out bool bConnected)
        {
            string sConnect;
            bool bSuccess = true;

            bConnected = true;

            try
            {
                sConnect = m_config.GetConnectionString(true);
                bSuccess = ClientHelper.SetConnectionString(sConnect);
                m_Logger.Verbose(string.Format(LogStrings.IDS_CONNECTION_STRING,
                                               SqlServerHelper.HidePassword(sConnect)));
                if (bSuccess)
                {
                    m_Logger.Verbose(LogStrings.IDS_SERVICE_IS_ACCESS);
                    // The test uses ClientHelper.ConnectionStr, the value held by the service side
                    // after SetConnectionString, rather than the local sConnect.
                    bSuccess = ClientHelper.TestDbAccess(ClientHelper.ConnectionStr, out bConnected);
                }
            }
            catch
            {
                // Never raise an error if validation fails.
                bSuccess = false;
            }

            return bSuccess;
        }

        /// <summary>
        /// For a new database, copies the active maintenance settings into the helper and writes
        /// task 0 when maintenance is enabled; a failed SetTask returns false before anything is
        /// submitted. It then marks the system database as set up and submits the service
        /// properties. On success it may initialize the service as maintenance primary and refresh
        /// plans. Errors from those two calls are only logged and do not change the return value.
        /// </summary>
        internal bool ConfigureSystemService()
        {
            ProgressReporter progReporter = ProgressReporter.Instance;
            Exception ex = null;
            bool bSuccess = true;

            m_Logger.Verbose(string.Format(LogStrings.IDS_SUBMITTING_TO_SERVICE,
                                           LogStrings.IDS_DATASERVICE_NAME));
            try
            {
                // Set the maintenance settings.
                if (m_config.CreateNewDatabase)
                {
                    DataServiceMaintenance maintenance = m_config.GetActiveMaintenance();

                    ClientHelper.MaintenanceEnabled = maintenance.Enable;

                    // Set maintenance options.
                    if (ClientHelper.MaintenanceEnabled && maintenance.Tasks != null)
                    {
                        // Only the first task is sent, matching LoadBssSettings, which reads only
                        // task 0.
                        bSuccess = ClientHelper.SetTask(0, maintenance.Tasks[0]);
                        m_Logger.Verbose(LogStrings.IDS_MAINTENANCE_ENABLED);
                    }
                    else
                    {
                        m_Logger.Verbose(LogStrings.IDS_MAINTENANCE_DISABLED);
                    }

                    if (maintenance.Tasks != null)
                    {
                        m_Logger.Verbose(string.Format(LogStrings.IDS_MAINTENANCE_HAS_TASKS,
                                                       maintenance.Tasks.Length));
                        if (maintenance.Tasks[0].Actions != null)
                        {
                            m_Logger.Verbose(string.Format(LogStrings.IDS_MAINTENANCE_HAS_ACTIONS,
                                                           maintenance.Tasks[0].Actions.Length));
                        }
                    }
                }

                if (!bSuccess)
                {
                    return bSuccess;
                }

                // Update data service properties..
                ClientHelper.Settings.SystemDbIsSetup = true;
                // The configuration is marked as set up before the submit, so it says set up even
                // when SubmitServiceProperties returns false.
                m_config.BssSystemDbIsSetup = true;
                bSuccess = ClientHelper.SubmitServiceProperties();

                if (bSuccess)
                {
                    if (ClientHelper.DataServiceConnection != null)
                    {
                        // Is the database new?
                        if (m_config.CreateNewDatabase)
                        {
                            ClientHelper.DataServiceConnection.InitializeAsMaintenancePrimary(ClientHelper.MaintenanceEnabled,
                                                                                              ref ex);
                            if (ex != null)
                            {
                                m_Logger.Error(BtStrings.IDS_ERROR, ex.Message);
                            }
                        }
                        // See if the database was previously upgradable and now the maintenance service boss
                        else
                        {
                            // For example, an upgrade with current version 140, or 0 after a
                            // failed lookup, gives true; a current version of 150 or more gives
                            // false.
                            bool bMaintenanceServicePrimaryCapable = (m_config.UpgradeRequired &&
                                                                      CurrentSchemaVersion < MaintenanceOwnerUpgradeVersion);

                            if (bMaintenanceServicePrimaryCapable)
                            {
                                ClientHelper.DataServiceConnection.InitializeAsMaintenancePrimary(ClientHelper.MaintenanceEnabled,
                                                                                                  ref ex);
                                if (ex != null)
                                {
                                    m_Logger.Error(BtStrings.IDS_ERROR, ex.Message);
                                }
                            }
                        }

                        // Refresh the maintenance plan.
                        ex = null;

                        // ex was reset just above, so an error from initialization is not logged a
                        // second time after the refresh.
                        if (ClientHelper.MaintenanceEnabled)
                        {
                            ClientHelper.DataServiceConnection.RefreshMaintenancePlans(m_config.CreateNewDatabase,
                                                                                       ref ex);
                            if (ex != null)
                            {
                                m_Logger.Error(BtStrings.IDS_ERROR, ex.Message);
                            }
                        }
                    }

                    m_Logger.Verbose(string.Format(LogStrings.IDS_SERVICE_IS_CONFIGURED,
                                                   LogStrings.IDS_DATASERVICE_NAME));
                }
            }
            catch (Exception internalEx)
            {
                // Never raise an exception here.
                m_Logger.Error(BtStrings.IDS_ERROR, internalEx.Message);
                // Advances the progress bar by one step and shows the error text.
                progReporter.IncreaseProgressBy(1, internalEx.Message);
                bSuccess = false;
            }
            return bSuccess;
        }

        /// <summary>
        /// Returns the cached value when there is one. With no helper or no default task it returns
        /// 15, and that fallback is not cached, so a later call made after connecting can still
        /// pick up the service value. For example, a default task with OlderThan 30 returns 30, and
        /// later calls return 30 without asking the service again.
        /// </summary>
        internal int GetDefaultRecordAgeDays()
        {
            if (m_recordAgeDays != -1)
            {
                return m_recordAgeDays;
            }

            if (ClientHelper == null)
            {
                return DefaultRecordAge;
            }

            DataServiceMaintenanceTasksTask task = ClientHelper.GetDefaultMaintenanceTask();

            if (task == null)
            {
                return DefaultRecordAge;
            }

            m_recordAgeDays = task.OlderThan;
            return m_recordAgeDays;
        }

        /// <summary>
        /// Returns a copy taken under the lock, so callers can iterate it while the searcher
        /// callback keeps adding names.
        /// </summary>
        internal List<string> SqlInstances
        {
            get
            {
                lock (m_sqlInstances)
                {
                    return new List<string>(m_sqlInstances);
                }
            }
        }

        /// <summary>
        /// Write-only. Setting it true makes the next EnumerateDatabases call classify again even
        /// without bForce.
        /// </summary>
        internal bool EnumerationNeeded
        {
            set { m_bEnumerationNeeded = value; }
        }

        /// <summary>
        /// Opens the download page with the shell's default handler; any failure to launch is
        /// ignored.
        /// </summary>
        internal void DownloadSQLExpress()
        {
            string sUrl = "http://www.microsoft.com/express/sql/";

            try
            {
                m_Logger.Verbose(string.Format(LogStrings.IDS_NAVIGATE_TO, sUrl));
                Process.Start(sUrl);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Checks, in order, that the operating system suits SQL Server and that the installer file
        /// exists. It logs an error with details and returns false at the first check that fails.
        /// </summary>
        internal bool TestSqlPrerequisites()
        {
            string sReason = string.Empty;

            m_Logger.Verbose(string.Format(LogStrings.IDS_INSTALLING_LOCAL_INSTANCE,
                                           m_config.BssHost.GetFullName()));

            if (!SqlServerHelper.IsOSCompatible(out sReason))
            {
                m_Logger.Error(SeagullMessage.MsgNum.ERR_OS_SQL_INCOMPATIBLE,
                               sReason,
                               BtStrings.IDS_SYSTEM_DATABASE_WIZARD_FULLNAME);
                return false;
            }

            if (!File.Exists(m_config.SqlInstallerPath))
            {
                m_Logger.Error(SeagullMessage.MsgNum.ERR_MISSING_FILE_WITH_INSTANCE_NAME,
                               BtStrings.IDS_SQLEXPRS,
                               m_config.NewDataSourceInstanceName,
                               m_config.SqlInstallerPath);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Elevation is needed only for a SQL Server 2014 or later installer, on a system with UAC
        /// supported and enabled, when this process is not already elevated. A 2012 installer gives
        /// false whatever the UAC state.
        /// </summary>
        internal bool InstallRequiresElevation()
        {
            return (m_config.IsSQLServer2014OrGreater &&
                    Elevation.UACSupported() &&
                    Elevation.UACEnabled() &&
                    !Elevation.IsElevated());
        }

        /// <summary>
        /// Builds the installer arguments for the installer's version. 2008 and later use
        /// /ACTION=INSTALL switches, with license acceptance added from 2008 R2 and updates turned
        /// off from 2012; earlier versions use the 2005 property syntax. A non-zero window handle
        /// launches through the shell with elevation, and a zero handle launches directly. The
        /// AppLauncher return code is passed back.
        /// </summary>
        internal int InstallSqlExpress(IntPtr mainWindowHandle)
        {
            string sArgs = string.Empty;

            if (m_config.IsSQLServer2008OrGreater)
            {
                StringBuilder sb = new StringBuilder();

                sb.Append("/ACTION=INSTALL ");
                sb.Append("/ADDCURRENTUSERASSQLADMIN ");
                sb.Append("/FEATURES=SQL ");
                sb.Append("/HIDECONSOLE ");
                sb.Append(string.Format("/INSTANCENAME=\"{0}\" ",
                                        m_config.NewDataSourceInstanceName));

                // In forced interactive mode no quiet switch is added, so setup shows its full
                // interface. Otherwise /Q runs it silently and /QS shows progress only.
                if (!m_config.ForcedInteractiveMode)
                {
                    sb.Append(m_config.SilentMode ? "/Q " : "/QS ");
                }

                // The engine service runs as the local system account, and that account is granted
                // the sysadmin role.
                sb.Append("/SQLSVCACCOUNT=\"NT AUTHORITY\\SYSTEM\" ");
                sb.Append("/SQLSYSADMINACCOUNTS=\"NT AUTHORITY\\SYSTEM\" ");
                // Remote connections allowed gives "/TCPENABLED=1 "; not allowed gives
                // "/TCPENABLED=0 ".
                sb.Append(string.Format("/TCPENABLED={0} ",
                                        m_config.AllowRemoteSqlConnections ? 1 : 0));

                if (m_config.IsSQLServer2008R2OrGreater)
                {
                    sb.Append("/IACCEPTSQLSERVERLICENSETERMS ");
                }

                if (m_config.IsSQLServer2012OrGreater)
                {
                    sb.Append("/UpdateEnabled=0 ");
                }

                // Store it.
                sArgs = sb.ToString();
            }
            else  // SQL Server 2005.
            {
                // The 2005 switch has the opposite sense: remote allowed gives
                // DISABLENETWORKPROTOCOLS=0, and not allowed gives 1. /qn runs without any UI,
                // while /qb shows basic progress.
                sArgs = string.Format("{0} INSTANCENAME=\"{1}\" ADDLOCAL=SQL_Engine,SQL_Data_Files,SQL_Replication ADDUSERASADMIN=1 DISABLENETWORKPROTOCOLS={2}",
                                      (m_config.SilentMode ? "/qn" : "/qb"),
                                      m_config.NewDataSourceInstanceName,
                                      (m_config.AllowRemoteSqlConnections) ? 0 : 1);
            }

            ProcessStartInfo psInfo = new ProcessStartInfo(m_config.SqlInstallerPath, sArgs);
            Exception ex = null;
            int retCode = 0;

            m_Logger.Verbose(string.Format(LogStrings.IDS_LAUNCHING,
                                           m_config.SqlInstallerPath,
                                           sArgs));

            // Run with escalation if needed.
            if (mainWindowHandle != IntPtr.Zero)
            {
                // The "runas" verb asks the shell for elevation, which only works with
                // UseShellExecute true. Launch errors appear in a dialog owned by the wizard
                // window.
                psInfo.Verb = "runas";
                psInfo.ErrorDialog = true;
                psInfo.ErrorDialogParentHandle = mainWindowHandle;
                psInfo.UseShellExecute = true;
                psInfo.CreateNoWindow = false;
            }
            else
            {
                // A direct launch with no console window. This path has no elevation prompt, so
                // the process keeps the wizard's own rights.
                psInfo.UseShellExecute = false;
                psInfo.CreateNoWindow = true;
            }

            retCode = AppLauncher.Start(psInfo,
                                        0,
                                        out ex);

            // Try to capture the SQL install log.
            if (retCode > -1)
            {
                // A negative return code skips log capture. Zero and any positive code both
                // capture it, so the summary of a failed install is logged as well.
                CaptureSqlInstallLog();
            }

            return retCode;
        }

        /// <summary>
        /// Runs a separate local search with a new searcher rather than the shared one, and matches
        /// the name case-insensitively through FindString. A null or empty result gives false.
        /// </summary>
        internal bool LocalSqlInstanceExists(string sInstanceName)
        {
            MsSqlSearcher searcher = new MsSqlSearcher();
            List<string> instances = searcher.SearchLocalInstances();
            if (instances == null || instances.Count == 0)
            {
                // None found.
                return false;
            }

            return !String.IsNullOrEmpty(FindString(instances, sInstanceName, true));
        }

        /// <summary>
        /// Calling this more than once keeps the existing searcher and the names it has already
        /// reported.
        /// </summary>
        internal void StartSqlInstanceSearch()
        {
            if (m_sqlSearcher != null)
            {
                // Just continue where we left off to avoid burning CPU cycles.
                return;
            }

            m_sqlSearcher = new MsSqlSearcher();
            // Each detected server is normalized and added without duplicates to m_sqlInstances by
            // OnServerDetected.
            m_sqlSearcher.OnServerDetected += new DelegateServerName(OnServerDetected);

            m_sqlSearcher.StartLocalSearch();
        }

        internal void RefreshSqlInstanceSearch()
        {
            // With no searcher yet, a refresh is simply the first search.
            if (m_sqlSearcher == null)
            {
                StartSqlInstanceSearch();
                return;
            }

            // Clear and RefreshSearch run under the same lock, so callbacks on other threads wait
            // until both have finished before adding names.
            lock (m_sqlInstances)
            {
                m_sqlInstances.Clear();
                m_sqlSearcher.RefreshSearch();
            }
        }

        /// <summary>
        /// Reads licensing information from the registry. Remote databases are refused when the
        /// edition is not the enterprise automation edition and the trial has expired, and also
        /// when reading that information throws.
        /// </summary>
        internal bool RemoteDatabasesSupported()
        {
            bool bSupported = true;

            try
            {
                BarTenderLicensingRegistryInfo.Refresh();
                bool isAet = BarTenderLicensingRegistryInfo.IsEnterpriseAutomationEdition();

                if (!isAet &&
                    BarTenderLicensingRegistryInfo.IsExpiredTrial())
                {
                    m_Logger.Verbose(string.Format(LogStrings.IDS_REMOTE_DATABASE_EDITION_CHECK));
                    bSupported = false;
                }
            }
            catch
            {
                bSupported = false;
            }

            return bSupported;
        }

        /// <summary>
        /// Classifies the databases on the configured server and stores the result in Facets. It
        /// skips the work when not forced, not flagged and Facets already has entries. On a login
        /// failure (ClassifyAll returns false or throws DataException) it sets
        /// DatabaseServerLoginError and leaves both Facets and the needed flag unchanged, so the
        /// next call tries again.
        /// </summary>
        internal void EnumerateDatabases(bool bForce)
        {
            WizardFactory wizFactory = WizardFactory.Instance;

            // Find compatible databases.
            if (bForce || m_bEnumerationNeeded || m_config.Facets == null || m_config.Facets.Count == 0)
            {
                if (wizFactory.Container != null)
                {
                    wizFactory.Container.EnableVisibleMessages(false);
                }
                m_Logger.Verbose(string.Format(LogStrings.IDS_SEARCHING_EXISTING_DATABASE,
                                               LogStrings.IDS_SYSTEM_DATABASE));
                SqlClassifier classifier = new SqlClassifier(m_config.GetConnectionString(false));
                try
                {
                    classifier.OnError += new ErrorMessageDelegate(ShowClassifierError);
                    // A false result from ClassifyAll is recorded as a login error.
                    m_config.DatabaseServerLoginError = !classifier.ClassifyAll(string.Empty);
                }
                catch (DataException)
                {
                    m_config.DatabaseServerLoginError = true;
                }

                if (wizFactory.Container != null)
                {
                    wizFactory.Container.EnableVisibleMessages(true);
                }

                if (m_config.DatabaseServerLoginError)
                {
                    return;
                }

                m_config.Facets = classifier.Facets;
                m_bEnumerationNeeded = false;

                m_Logger.Verbose(string.Format(LogStrings.IDS_FOUND_DATABASES_IN_DATABASES,
                                               m_config.Facets.BtCompatibleCount,
                                               LogStrings.IDS_SYSTEM_DATABASE,
                                               m_config.ExistingDataSourceName,
                                               m_config.Facets.Count));
            }
        }

        /// <summary>
        /// Forwards classifier errors to the logger, casting the integer code to the message enum.
        /// </summary>
        private void ShowClassifierError(int errornum, string message)
        {
            m_Logger.Error((SeagullMessage.MsgNum)errornum, message);
        }

        #endregion Public Properties and Functions

        #region Database Action Engine

        /// <summary>
        /// Runs the creation script with tokens replaced and the schema-only flag applied, and
        /// stores the result in SetupSuccess. A missing script shows its full path through the
        /// progress reporter and fails setup without running anything.
        /// </summary>
        private void CreateDatabase()
        {
            short nTotalSteps = 1;
            ProgressReporter progReporter = ProgressReporter.Instance;
            string sFile = WizardConfiguration.CreateDBSqlFile;

            m_Logger.Verbose(string.Format(LogStrings.IDS_USING_DATABASE_SCRIPT_FROM,
                                           sFile));

            if (!File.Exists(sFile))
            {
                progReporter.IncreaseProgressBy(nTotalSteps,
                                                string.Format(BtStrings.IDS_FILEMISSING,
                                                              Path.GetFullPath(sFile)));
                m_config.SetupSuccess = false;
                return;
            }

            Dictionary<string, string> replacements = new Dictionary<string, string>();
            PrepareReplacementTokens(replacements);

            SQLScriptExecutor executor = new SQLScriptExecutor();
            executor.Replacements = replacements;
            executor.ConnectionString = m_config.GetConnectionString(false);
            executor.SchemaOnly = m_config.CreateSchemaOnly;
            executor.CountScriptBlocks(sFile);

            m_config.SetupSuccess = executor.RunScript(sFile,
                                                       true,
                                                       true,
                                                       true);
            if (!m_config.SetupSuccess)
            {
                // A row of 80 '=' characters sets the failure note apart in the log.
                m_Logger.Verbose("".PadLeft(80, '='));
                m_Logger.Verbose(LogStrings.IDS_DATABASE_SCHEMA_NOT_CREATED);
            }
        }

        /// <summary>
        /// Upgrades from CurrentSchemaVersion to ExpectedSchemaVersion. If Initialize fails, or a
        /// requested backup fails, it returns without touching SetupSuccess, which PerformSetup has
        /// already set to false, so the setup is reported as failed.
        /// </summary>
        private void UpgradeDatabase()
        {
            const short nTotalSteps = 1;

            ProgressReporter progReporter = ProgressReporter.Instance;

            UpgradeHelper upgradeHelper = new UpgradeHelper(CurrentSchemaVersion,
                                                            ExpectedSchemaVersion);

            Dictionary<string, string> replacements = new Dictionary<string, string>();
            PrepareReplacementTokens(replacements);
            upgradeHelper.Replacements = replacements;
            upgradeHelper.ConnectionString = m_config.GetConnectionString(false);

            if (!upgradeHelper.Initialize())
            {
                return;
            }

            if (m_config.DoBackup)
            {
                if (!PerformDatabaseBackup())
                {
                    return;
                }
            }

            string sMessage = string.Format(Resources.IDS_WIZARD_UPGRADING,
                                            m_config.ExistingDatabaseName);
            m_Logger.Info(sMessage);
            progReporter.IncreaseProgressBy(nTotalSteps, sMessage);

            m_config.SetupSuccess = upgradeHelper.Upgrade();
        }
        #endregion Database Action Engine

        #region Maintenance Plan Action Engine

        /// <summary>
        /// Clears the dictionary and adds three tokens that both creation and upgrade use. It uses
        /// the Final names rather than the Existing ones; for example, schema-only mode replaces
        /// "$(schemaOnly)" with "true".
        /// </summary>
        private void PrepareReplacementTokens(Dictionary<string, string> replacements)
        {
            replacements.Clear();

            replacements.Add("$(dbname)", m_config.FinalDatabaseName);
            replacements.Add("$(instanceName)", m_config.FinalDataSourceInstanceName);

            string sSchemaOnly = m_config.CreateSchemaOnly ? "true" : "false";
            replacements.Add("$(schemaOnly)", sSchemaOnly);

            m_Logger.Verbose(string.Format(LogStrings.IDS_SET_DBNAME, m_config.FinalDatabaseName));
            m_Logger.Verbose(string.Format(LogStrings.IDS_SET_INSTANCE_NAME, m_config.FinalDataSourceInstanceName));
            m_Logger.Verbose("".PadLeft(80, '='));
        }

        /// <summary>
        /// Starts the backup, then polls IsComplete every 500 ms for at most 3600000 / 500 = 7200
        /// polls, about one hour. A time-out returns false. Otherwise it returns dbBackup.Passed
        /// and logs a pass message, a message with the failure reason, or a plain failure message.
        /// </summary>
        private bool PerformDatabaseBackup()
        {
            const int sleepMS = 500;
            ProgressReporter progReporter = ProgressReporter.Instance;
            bool bComplete = false;
            bool bSuccess = false;
            BackupHelper dbBackup = new BackupHelper(ClientHelper);

            string sMessage = string.Format(Resources.IDS_BACKING_UP_DATABASE, m_config.ExistingDatabaseName);
            m_Logger.Info(sMessage);
            progReporter.IncreaseProgressBy(1, sMessage);

            dbBackup.ConnectionString = m_config.GetConnectionString(true);

            // Set the backup in motion.
            bSuccess = dbBackup.Execute();
            if (!bSuccess)
            {
                // Did not get off the ground.
                return bSuccess;
            }

            // Now we wait for it to complete.
            // 3600000 = 1 hour.
            int maxTicks = 3600000 / sleepMS;
            int currtick = 0;

            // IsComplete is evaluated before the tick limit, so bComplete always holds the latest
            // poll and a backup that finishes on the last poll is not reported as timed out.
            while (((bComplete = dbBackup.IsComplete()) == false) && currtick < maxTicks)
            {
                // Wait for completion
                Thread.Sleep(sleepMS);
                currtick++;
            }

            if (!bComplete)
            {
                // Timed out.
                sMessage = string.Format(Resources.IDS_BACKUP_TIMED_OUT, m_config.ExistingDatabaseName);
                m_Logger.Info(sMessage);
                progReporter.IncreaseProgressBy(1, sMessage);
                return false;
            }

            bSuccess = dbBackup.Passed;

            if (bSuccess)
            {
                string sBackupFile = Path.GetFileName(dbBackup.BackupFile);

                sMessage = string.Format(Resources.IDS_BACKUP_PASSED,
                                         m_config.ExistingDatabaseName,
                                         sBackupFile);
            }
            else if (!string.IsNullOrEmpty(dbBackup.ErrorMessage))
            {
                sMessage = string.Format(Resources.IDS_BACKUP_FAILED_REASON,
                                         m_config.ExistingDatabaseName,
                                         dbBackup.ErrorMessage);

            }
            else
            {
                sMessage = string.Format(Resources.IDS_BACKUP_FAILED, m_config.ExistingDatabaseName);
            }

            m_Logger.Info(sMessage);
            // A step of 0 updates the message without moving the progress bar.
            progReporter.IncreaseProgressBy(0, sMessage);
            return bSuccess;
        }

        /// <summary>
        /// Builds the setup Summary.txt path from the installer's major version; for example, major
        /// 12 gives folder "120". It tries the native Program Files folder first, then the
        /// counterpart folder, and accepts a file only if it was written in the last five minutes,
        /// so a summary left by an earlier install is not copied. The contents go to the verbose
        /// log, and read errors are swallowed.
        /// </summary>
        private void CaptureSqlInstallLog()
        {
            int v = m_config.SqlInstallerVersionMajor * 10;
            string sSqlSetupLog = string.Format(@"\Microsoft SQL Server\{0}\Setup Bootstrap\LOG\Summary.txt", v.ToString());  
            string sCandidate = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            string sWow64Candidate = sCandidate;

            // A 32-bit process on 64-bit Windows gets the " (x86)" folder, so stripping the suffix
            // gives the native folder, and the original path stays as the counterpart. For
            // example, "C:\Program Files (x86)" becomes "C:\Program Files".
            if (sCandidate.Contains(" (x86)"))
            {
                sCandidate = sCandidate.Replace(" (x86)", string.Empty);
            }
            else
            {
                // The trailing separator is removed so the suffix attaches to the folder name
                // rather than following a backslash.
                sWow64Candidate = sWow64Candidate.TrimEnd(Path.DirectorySeparatorChar);
                sWow64Candidate += " (x86)";
            }

            string sDesiredLogFile = sCandidate + sSqlSetupLog;
            bool bFound = false;

            // If sDesiredLogFile (32 or 64 bit), reject if not updated in the last 5 minutes
            if (File.Exists(sDesiredLogFile))
            {
                System.TimeSpan modifiedAge = DateTime.Now - File.GetLastWriteTime(sDesiredLogFile);

                if (modifiedAge < TimeSpan.FromMinutes(5))
                {
                    bFound = true;
                }
            }

            if (!bFound)
            {
                // Look for counterpart to sDesiredLogFile (32 or 64 bit), reject if not updated in the last 5 minutes
                sDesiredLogFile = sWow64Candidate + sSqlSetupLog;

                if (!File.Exists(sDesiredLogFile))
                {
                    // This is pretty unusual. Exit with no error.
                    return;
                }

                System.TimeSpan modifiedAge = DateTime.Now - File.GetLastWriteTime(sDesiredLogFile);

                // The counterpart check uses > rather than <, so a file exactly five minutes old
                // is accepted here.
                if (modifiedAge > TimeSpan.FromMinutes(5))
                {
                    return;
                }
            }

            try
            {
                // Grab the file contents.
                string sContents = string.Empty;
                using (StreamReader sr = new StreamReader(sDesiredLogFile))
                {
                    sContents = sr.ReadToEnd();
                }

                if (!String.IsNullOrEmpty(sContents))
                {
                    m_Logger.Verbose(sContents);
                }
            }
            catch
            {
                // Don't let anything bubble to the top
            }
        }

        /// <summary>
        /// Called by the searcher for each server it finds. The name is normalized through
        /// m_nameHelper and added only when no entry matches it case-insensitively, so a server
        /// reported twice appears once.
        /// </summary>
        private void OnServerDetected(string serverName)
        {
            m_nameHelper.FullName = serverName;
            string sFullName = m_nameHelper.FullName;

            lock (m_sqlInstances)
            {
                string sExisting = m_sqlInstances.Find(s => StringUtility.EqualInvariantCultureIgnoreCase(s, sFullName));

                if (string.IsNullOrEmpty(sExisting))
                {
                    m_sqlInstances.Add(sFullName);
                }
            }
        }

        #endregion Maintenance Plan Action Engine

        #region Initialization and Configuration

        /// <summary>
        /// An empty name reads the language from the registry; any other name builds that culture.
        /// Any failure leaves the culture unset. The finally block then falls back to the thread's
        /// current UI culture and gives the chosen culture to both string resource classes, so
        /// their texts match.
        /// </summary>
        public void InitializeLanguage(string sName)
        {
            try
            {
                CultureInfo culture = null;

                try
                {
                    if (string.IsNullOrEmpty(sName))
                    {
                        culture = UiHelper.ReadRegistryLanguagePath();
                    }
                    else
                    {
                        culture = new CultureInfo(sName);
                    }
                }
                catch
                {
                    // Sometimes DoesNotExistOrInaccessible.
                }

                if (culture != null)
                {
                    m_config.UICulture = culture;
                    // Setting the thread's UI culture makes later resource lookups on this thread
                    // use the chosen language.
                    Thread.CurrentThread.CurrentUICulture = culture;
                }
            }
            catch
            {
                // Ignore.
            }
            finally
            {
                if (m_config.UICulture == null)
                {
                    m_config.UICulture = Thread.CurrentThread.CurrentUICulture;
                }

                BtStrings.Culture = m_config.UICulture;
                Resources.Culture = m_config.UICulture;
            }
        }

        /// <summary>
        /// An empty name defaults to the wizard name followed by the user's domain and user name. A
        /// name with no directory separator goes into the default log folder; for example,
        /// "setup.log" becomes DefaultLogPath\setup.log, while a full path is kept as given. The
        /// folder is created if needed, and an exception from creating it propagates.
        /// </summary>
        public void InitializeLogFileName(string sLogFileName)
        {
            if (string.IsNullOrEmpty(sLogFileName))
            {
                sLogFileName = BtStrings.IDS_SYSTEM_DATABASE_WIZARD_NAME +
                               "_" +
                               Environment.UserDomainName +
                               "_" +
                               Environment.UserName;
            }

            if (sLogFileName.IndexOf(Path.DirectorySeparatorChar) < 0)
            {
                sLogFileName = WizardConfiguration.DefaultLogPath +
                               Path.DirectorySeparatorChar +
                               sLogFileName;
            }

            //  Create directory of log file if necessary
            string sDirectory = Path.GetDirectoryName(sLogFileName);
            if (!Directory.Exists(sDirectory))
            {
                Directory.CreateDirectory(sDirectory);
            }

            // += adds a handler, so each call adds another file writer and entries then go to
            // every file registered.
            m_Logger.OnWriteEntry += m_Logger.GetLogFileDelegator(sLogFileName);
        }

        /// <summary>
        /// Disconnect errors are swallowed inside DisconnectFromBss. The searcher is disposed and
        /// nulled so a later StartSqlInstanceSearch creates a new one.
        /// </summary>
        public void Shutdown()
        {
            // Disconnect from BSS.
            DisconnectFromBss();

            if (m_sqlSearcher != null)
            {
                m_sqlSearcher.Dispose();
                m_sqlSearcher = null;
            }
        }

        /// <summary>
        /// Returns the stored item with its own casing, or null for a null or empty list or when
        /// nothing matches.
        /// </summary>
        public static string FindString(List<string> items, string toFind, bool bIgnoreCase)
        {
            if (items == null || items.Count == 0)
            {
                return null;
            }

            foreach (string item in items)
            {
                if (Utils.EqualInvariantCulture(item, toFind, bIgnoreCase))
                {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// Resets the result flags, then creates the database (new or schema-only), upgrades it if
        /// required, or changes nothing. It then validates the service's access and configures the
        /// service. Progress moves to 90 before validation, 95 before configuring, and 100 at the
        /// end or on a failure. Each return inside the try sets SetupAttempted, but the catch does
        /// not.
        /// </summary>
        internal bool PerformSetup()
        {
            ProgressReporter progReporter = ProgressReporter.Instance;

            m_Logger.Verbose(string.Format(LogStrings.IDS_SETTING_UP_SERVICE_DATABASE,
                                           LogStrings.IDS_SYSTEM_DATABASE));
            m_config.SetupAttempted = false;
            m_config.SetupSuccess = false;

            try
            {
                string sResultMessage;
                bool bToSetup = true;

                progReporter.Start();

                // Perform the database setup.
                if (m_config.CreateNewDatabase || m_config.CreateSchemaOnly)
                {
                    CreateDatabase();
                }
                else
                {
                    if (m_config.UpgradeRequired)
                    {
                        UpgradeDatabase();
                    }
                    else
                    {
                        // Nothing in the database needs changing, so SetupSuccess still being
                        // false must not count as a failure; the flow goes on to validation.
                        bToSetup = false;
                    }
                }

                if (!m_config.SetupSuccess &&
                    bToSetup)
                {
                    sResultMessage = BtStrings.IDS_SETUPFAIL;
                    m_Logger.Error(sResultMessage);
                    progReporter.IncreaseProgressBy(1, sResultMessage);
                    m_config.SetupAttempted = true;
                    return m_config.SetupSuccess;
                }

                // Update data service properties.
                progReporter.SetProgressToPercent(90, string.Format(BtStrings.IDS_SETPROPERTY, BtStrings.IDS_DATASERVICE_NAME));
                bool bConnected = true;
                m_config.SetupSuccess = ValidateDatabase(out bConnected);

                if (!m_config.SetupSuccess)
                {
                    sResultMessage = string.Empty;
                    // bConnected true means the server was reached but the service could not
                    // access the database. False means the server could not be reached, so the
                    // message names the host.
                    if (bConnected)
                    {
                        sResultMessage = string.Format(BtStrings.IDS_SERVICE_CANT_ACCESS, BtStrings.IDS_DATASERVICE_NAME);
                    }
                    else
                    {
                        sResultMessage = string.Format(Resources.IDS_WIZARD_CANT_CONNECT,
                                                       BtStrings.IDS_DATASERVICE_NAME,
                                                       m_config.BssHost.GetFullName());
                    }

                    m_Logger.Error(sResultMessage);
                    progReporter.SetProgressToPercent(100, sResultMessage);
                    m_config.SetupAttempted = true;
                    return m_config.SetupSuccess;
                }

                progReporter.SetProgressToPercent(95, null);
                m_config.SetupSuccess = ConfigureSystemService();

                if (!m_config.SetupSuccess)
                {
                    sResultMessage = string.Format(BtStrings.IDS_SETPROPERTYFAIL,
                                                   BtStrings.IDS_SYSTEM_DATABASE_WIZARD_NAME,
                                                   BtStrings.IDS_DATASERVICE_NAME);
                    m_Logger.Error(sResultMessage);
                    progReporter.SetProgressToPercent(100, sResultMessage);
                    m_config.SetupAttempted = true;
                    return m_config.SetupSuccess;
                }

                // Finished up!
                sResultMessage = BtStrings.IDS_SETUPSUCCESS;
                m_Logger.Info(sResultMessage);
                progReporter.SetProgressToPercent(100, sResultMessage);
                m_config.SetupAttempted = true;
            }
            catch (Exception ex)
            {
                m_Logger.Error(ex.Message);
                progReporter.SetProgressToPercent(100, ex.Message);
                m_config.SetupSuccess = false;
            }

            return m_config.SetupSuccess;
        }

        /// <summary>
        /// In upgrade-only mode, when an upgrade is required, it opens the Upgrade page if Facets
        /// says the final database can be upgraded, and the unprivileged upgrader step otherwise.
        /// Any other case starts at Welcome. Because of the &amp;&amp;, DatabaseUpgradeRequired
        /// (which refreshes Facets) runs only in upgrade-only mode.
        /// </summary>
        internal IWizardStep CreateFirstStep()
        {
            WizardFactory wizFactory = WizardFactory.Instance;

            // When upgrade only, we just go directly to the upgrade page if the database will accept the upgrade.
            if (m_config.UpgradeOnlyMode && DatabaseUpgradeRequired())
            {
                if (m_config.Facets == null || !m_config.Facets.CanUpgrade(m_config.FinalDatabaseName, true))
                {
                    return wizFactory.CreateStep(EWizardSteps.UnprivilegedUpgrader);
                }

                // Upgradable.
                return wizFactory.CreateStep(EWizardSteps.Upgrade);
            }

            // Start normally with welcome.
            return wizFactory.CreateStep(EWizardSteps.Welcome);
        }

        /// <summary>
        /// Walks the steps without UI: Begin, then Next until the paginator is at its end or a step
        /// returns false. With no first step it returns at once.
        /// </summary>
        internal void RunInSilentMode()
        {
            WizardPaginator chain = new WizardPaginator(CreateFirstStep());

            // Make sure there are items to execute.
            if (chain.Current == null)
            {
                return;
            }

            // Just go through the paginator.
            bool bSuccess = chain.Begin();

            while (bSuccess)
            {
                if (chain.AtEnd)
                {
                    return;
                }

                bSuccess = chain.Next();
            }
        }

        /// <summary>
        /// Behaves in one of three ways by mode. Passive mode throws SeagullMessageException.
        /// Silent mode logs the error and returns false. Interactive mode logs the description,
        /// stores the message number and parameters (an empty array when null) for later display,
        /// and returns true.
        /// </summary>
        internal bool InitializationError(SeagullMessage.MsgNum msgNum,
                                          params string[] parameters)
        {
            if (!m_config.PassiveMode)
            {
                if (m_config.SilentMode)
                {
                    m_Logger.Error(msgNum, parameters);
                    return false;
                }
                else
                {
                    // Save the message for later display.
                    m_Logger.Verbose(SeagullMessage.GetDescription(msgNum, parameters));
                    m_config.InitializationErrorMsg = msgNum;

                    if (parameters != null)
                    {
                        m_config.InitializationErrors = parameters;
                    }
                    else
                    {
                        m_config.InitializationErrors = new string[0];
                    }

                    return true;
                }
            }
            else
            {
                throw new SeagullMessageException(msgNum, parameters);
            }
        }

        #endregion Initialization and Configuration

    }
}
