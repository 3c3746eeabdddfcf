// Remote interface of the data service's settings: the options file (XmlDataService) and the system database checks.
namespace Seagull.BtSystem
{
    public interface IServerProperties
    {
        /// <summary>The service's current options.</summary>
        XmlDataService GetDataServiceOptions();
        /// <summary>Stores new options (saved to the service's options file); false when they could not be saved.</summary>
        bool SetDataServiceOptions(XmlDataService options);
        /// <summary>Opens the database named by the connection string; "True" (bool.TrueString) when it worked, else the error.</summary>
        string TestDatabaseConnection(string connectionString);
        /// <summary>The schema version this service expects.</summary>
        int ExpectedSchemaVersion();
        /// <summary>True when the database's schema is older than the service expects.</summary>
        bool IsDbUpgradeRequired(string connectionString);
        /// <summary>The version of the service program.</summary>
        string GetServiceVersion();
        /// <summary>The account the service runs as (domain\user).</summary>
        string GetServiceAccount();
    }
}
