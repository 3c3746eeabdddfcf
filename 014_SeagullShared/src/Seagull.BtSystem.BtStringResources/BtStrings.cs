// The system's shared user-interface strings (the string resource class that several parts use).
namespace Seagull.BtSystem.BtStringResources
{
    public static class BtStrings
    {
        public const string IDS_QUERY_FAILED = "The database query failed";
        public const string IDS_CLOSE_CONNECTION_FAILED = "The database connection could not be closed";
        public const string IDS_INNER_MESSAGE = "Inner message";
        public const string IDS_TABLE = "Table";
        public const string IDS_COMMAND = "Command";
        public const string IDS_MESSAGE = "Message";
        public const string IDS_BATCH_MAKER_NAME = "Batch Maker";
            public const string IDS_BACKUP = "Backup";
        public const string IDS_CHECKING = "Checking...";
        public const string IDS_CONNECTED = "Connected";
        public const string IDS_NOTCONNECTED = "Not connected";
        public const string IDS_CONNECTING_ON = "Connecting to the {0} on {1}...";
        public const string IDS_DATASERVICE = "data service";
        public const string IDS_DATASERVICE_NAME = "System Database Service";
        public const string IDS_ERROR = "Error: {0}";
        public const string IDS_ERROR_MESSAGE = "Error: {0}";
        public const string IDS_FILEMISSING = "The file {0} is missing.";
        public const string IDS_NOLOGFILE = "Name a log file with /Log=<file>.";
        public const string IDS_PURGE = "Purge";
        public const string IDS_RESTORE = "Restore";
        public const string IDS_RUNNING = "Running";
        public const string IDS_STOPPED = "Stopped";
        public const string IDS_SERVICE_CANT_ACCESS = "The {0} cannot open the database.";
        public const string IDS_SETPROPERTY = "Updating the {0} settings...";
        public const string IDS_SETPROPERTYFAIL = "{0} could not update the {1} settings.";
        public const string IDS_SETUPFAIL = "The system database setup failed.";
        public const string IDS_SETUPSUCCESS = "The system database setup finished.";
        public const string IDS_SQLEXPRS = "SQL Server Express";
        public const string IDS_SYSTEM_DATABASE_WIZARD_FULLNAME = "System Database Setup Wizard";
        public const string IDS_SYSTEM_DATABASE_WIZARD_NAME = "SystemDatabaseWizard";
        public const string IDS_SYSTEM_DB_SETUP_NAME = "System Database Setup";

        private static System.Globalization.CultureInfo m_culture;
        private static System.Resources.ResourceManager m_resourceManager;

        /// <summary>The language the strings are looked up for (null: the thread's UI language).</summary>
        public static System.Globalization.CultureInfo Culture
        {
            get { return m_culture; }
            set { m_culture = value; }
        }

        /// <summary>Looks a string up by its name (IDS_...).</summary>
        public static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (m_resourceManager == null)
                    m_resourceManager = new StringFieldResourceManager();
                return m_resourceManager;
            }
        }

        /// <summary>Answers a string name with the value of this class's field of that name.</summary>
        private class StringFieldResourceManager : System.Resources.ResourceManager
        {
            public override string GetString(string name)
            {
                return GetString(name, null);
            }

            public override string GetString(string name, System.Globalization.CultureInfo culture)
            {
                System.Reflection.FieldInfo field = typeof(BtStrings).GetField(name,
                    System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);
                return field == null ? null : field.GetValue(null) as string;
            }
        }
    }
}
