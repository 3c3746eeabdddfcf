using System;
using Seagull.BtSystem.DataAccess;

namespace Seagull.BtSystem.Server
{
    /// <summary>
    /// Remote access to the service's options (read, and stored in its options file) and the
    /// checks of a system database by connection string.
    /// </summary>
    public class ServerProperties : MarshalByRefObject, IServerProperties
    {
        public XmlDataService GetDataServiceOptions()
        {
            return ServiceProperties.DataServiceOptions;
        }

        /// <summary>
        /// Takes the new options. For a changed connection string the job queues are suspended,
        /// the caches of the old database cleared, and the queues resumed on the new database.
        /// </summary>
        public bool SetDataServiceOptions(XmlDataService options)
        {
            if (options == null)
                return false;
            string oldConnection = EntityFactory.ConnectionString ?? string.Empty;
            string newConnection = options.Database == null || options.Database.ConnectionString == null
                ? string.Empty : options.Database.ConnectionString.Value ?? string.Empty;
            bool reconnect = !string.Equals(oldConnection, newConnection, StringComparison.OrdinalIgnoreCase);
            if (reconnect)
                DataServiceSingleton.SuspendAllThreads();
            bool saved;
            try
            {
                saved = ServiceProperties.SaveOptions(options);
                if (saved && reconnect)
                    DataServiceSingleton.ClearAllCaches();
            }
            finally
            {
                if (reconnect)
                    DataServiceSingleton.ResumeAllThreads();
            }
            if (saved)
                DbMaintenanceManager.Instance.RefreshPlans(true);
            return saved;
        }

        public string TestDatabaseConnection(string connectionString)
        {
            try
            {
                using (EntityConnection connection = EntityFactory.CreateConnection(connectionString, false))
                {
                    connection.Open();
                }
                return bool.TrueString;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>The version of the service program.</summary>
        public string GetServiceVersion()
        {
            return typeof(ServerProperties).Assembly.GetName().Version.ToString();
        }

        /// <summary>The account the service runs as (domain\user).</summary>
        public string GetServiceAccount()
        {
            return Environment.UserDomainName + "\\" + Environment.UserName;
        }

        public int ExpectedSchemaVersion()
        {
            return EntityFactory.UpdateScripts.MinSchemaVersion;
        }

        /// <summary>Whether the database's schema is older than the service's; a database that can't be opened needs none.</summary>
        public bool IsDbUpgradeRequired(string connectionString)
        {
            try
            {
                using (EntityConnection connection = EntityFactory.CreateConnection(connectionString, false))
                {
                    connection.Open();
                    return VersionHelper.TryCheckVersion(connection.Connection) < ExpectedSchemaVersion();
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
