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

        /// <summary>Takes the new options; a changed connection string is used from now on.</summary>
        public bool SetDataServiceOptions(XmlDataService options)
        {
            if (!ServiceProperties.SaveOptions(options))
                return false;
            DbMaintenanceManager.Instance.RefreshPlans(true);
            return true;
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

        public bool IsDbUpgradeRequired(string connectionString)
        {
            using (EntityConnection connection = EntityFactory.CreateConnection(connectionString, false))
            {
                connection.Open();
                return VersionHelper.TryCheckVersion(connection.Connection) < ExpectedSchemaVersion();
            }
        }
    }
}
