namespace Seagull.BtSystem.Wizard.LogDb
{
    // *************************************************************************
    //
    //  Class:  LogStrings
    //
    //  The texts the wizard writes to its log.
    //
    // *************************************************************************
    internal static class LogStrings
    {
        /// <summary>
        /// Callers must pass at least as many arguments as a text has placeholders, or
        /// string.Format throws FormatException.
        /// </summary>
        public const string IDS_CONNECTING = "Connecting to the {0}...";
        public const string IDS_CONNECTION_STRING = "Connection string: {0}";
        public const string IDS_DATABASE_SCHEMA_CREATED = "The database was created; creating its schema.";
        public const string IDS_DATABASE_SCHEMA_NOT_CREATED = "The database schema was not created.";
        /// <summary>
        /// The argument order is the reverse of IDS_WIZARD_VERSION_IS_NEWER: here {0} is the
        /// database's version and {1} the expected one.
        /// </summary>
        public const string IDS_DATABASE_VERSION_IS_NEWER = "The database schema version {0} needs no upgrade (expected {1}).";
        /// <summary>
        /// Used as the {0} of other texts, e.g. IDS_CONNECTING gives "Connecting to the System
        /// Database Service...".
        /// </summary>
        public const string IDS_DATASERVICE_NAME = "System Database Service";
        /// <summary>
        /// Four arguments: how many were found, of what, on which server, and among how many
        /// databases in all.
        /// </summary>
        public const string IDS_FOUND_DATABASES_IN_DATABASES = "Found {0} {1}(s) on {2} among {3} database(s).";
        public const string IDS_INSTALLING_LOCAL_INSTANCE = "Installing a local SQL Server instance on {0}.";
        public const string IDS_IS_CONNECTED = "Connected to the {0} on {1}.";
        public const string IDS_IS_NOT_CONNECTED = "Not connected to {0}: {1}";
        public const string IDS_LAUNCHING = "Launching {0} {1}";
        public const string IDS_MAINTENANCE_DISABLED = "Maintenance is disabled.";
        public const string IDS_MAINTENANCE_ENABLED = "Maintenance is enabled.";
        public const string IDS_MAINTENANCE_HAS_ACTIONS = "The maintenance task has {0} action(s).";
        public const string IDS_MAINTENANCE_HAS_TASKS = "Maintenance has {0} task(s).";
        public const string IDS_NAVIGATE_TO = "Opening {0}";
        public const string IDS_NO_CONNECT_INFO = "The data service has no system database set up yet.";
        public const string IDS_REMOTE_DATABASE_EDITION_CHECK = "The installed edition does not allow a remote system database.";
        public const string IDS_SEARCHING_EXISTING_DATABASE = "Searching for an existing {0}...";
        public const string IDS_SERVICE_CLIENT_IS_DISCONNECTED = "Disconnected from the {0}.";
        public const string IDS_SERVICE_IS_ACCESS = "Checking that the service can open the database...";
        public const string IDS_SERVICE_IS_CONFIGURED = "The {0} is configured.";
        public const string IDS_SETTING_UP_SERVICE_DATABASE = "Setting up the {0}...";
        public const string IDS_SET_DBNAME = "Database name: {0}";
        public const string IDS_SET_INSTANCE_NAME = "Instance name: {0}";
        public const string IDS_SUBMITTING_TO_SERVICE = "Submitting the settings to the {0}...";
        public const string IDS_SYSTEM_DATABASE = "system database";
        public const string IDS_SYSTEM_DATABASE_WIZARD_NAME = "System Database Setup Wizard";
        public const string IDS_TESTDB_CONNECTED = "Connected to the SQL Server {0}.";
        public const string IDS_USING_DATABASE_SCRIPT_FROM = "Using the database script {0}";
        /// <summary>
        /// Here {0} is the version to upgrade to and {1} the database's current one.
        /// </summary>
        public const string IDS_WIZARD_VERSION_IS_NEWER = "The database needs an upgrade to schema version {0} (it has {1}).";
        /// <summary>
        /// Takes thirteen arguments, {0} to {12}; every line ends in "\r\n", so the heading ends
        /// with a line break.
        /// </summary>
        public const string IDS_WIZARD_LOG_HEADINGS =
            "{0} {1}\r\n" +
            "Date: {2}\r\n" +
            "User: {3}\r\n" +
            "Computer: {4}\r\n" +
            "Operating system: {5}\r\n" +
            "Culture: {6} ({7})\r\n" +
            "UI culture: {8} ({9})\r\n" +
            "Current folder: {10}\r\n" +
            "Command line: {11}\r\n" +
            "Edition: {12}\r\n";
    }
}
