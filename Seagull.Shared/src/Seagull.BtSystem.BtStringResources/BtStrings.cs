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
            // Data service (008) strings.
        public const string IDS_ALLOWED = "Allowed";
        public const string IDS_ARCHIVED_AND_DELETED = "archived and deleted";
        public const string IDS_ARCHIVE_DELETE_RECORDS = "Backup and delete old records";
        public const string IDS_ATTEMPT_FAILED = "Attempt failed";
        public const string IDS_BACKUP_SUCCESS = "The database {0} on {1} was backed up to {2}.";
        public const string IDS_BARTENDER = "the label engine";
        public const string IDS_CANCELLED = "Cancelled";
        public const string IDS_CANNOT_CREATE_TEMPORARY_FORMAT_FILE = "Cannot create the temporary format file {0}";
        public const string IDS_CANNOT_LOG_SECURITY_EVENT = "Cannot log the security event";
        public const string IDS_COULDNT_SAVE_XML_REQUEST = "Could not save the XML request";
        public const string IDS_DAYS = "days";
        public const string IDS_DB_DEADLOCK = "A database deadlock occurred; the operation will be retried.";
        public const string IDS_DELETED = "deleted";
        public const string IDS_DELETE_OLDER_COMPLETE = "Records older than {0} {1} were deleted from the database {2} on {3}.";
        public const string IDS_DELETE_RECORDS = "Delete old records";
        public const string IDS_DENIED = "Denied";
        public const string IDS_ERR_MAINTENANCE_RUNNING = "Database maintenance is already running on {0}.";
        public const string IDS_GLOBAL_DATA_FIELD_ERROR = "Global data field error";
        public const string IDS_MAINTENANCEOWNERFAIL = "The maintenance ownership could not be updated";
        public const string IDS_MAINTENANCETASKFAIL = "The maintenance task failed";
        public const string IDS_MAINTENANCE_COMPLETE = "Database maintenance completed at {0}. {1}";
        public const string IDS_MAINTENANCE_DETAIL_MSG = "Records older than {0} {1} were {2}.";
        public const string IDS_MAINTENANCE_OPERATION_STATUS_FAIL_ERROR_TIMESTAMP = "The maintenance operation {0} failed at {1}: {2}";
        public const string IDS_MAINTENANCE_STARTED = "Database maintenance started at {0}.";
        public const string IDS_MONTHS = "months";
        public const string IDS_NULL_BACKUP_FILE = "No backup file was given";
        public const string IDS_OK = "OK";
        public const string IDS_PURGE_COMPLETE = "The database {0} on {1} was purged.";
        public const string IDS_REQUEST_FAILED = "{0} could not run the request on {1}.";
        public const string IDS_RESTORE_DB = "Restore";
        public const string IDS_RESTORE_SUCCESS = "The database {0} on {1} was restored from {2}.";
        public const string IDS_STARTING_SERVER_ERROR = "Error starting the data service";
        public const string IDS_STOPPING_SERVER_ERROR = "Error stopping the data service";
        public const string IDS_WEEKS = "weeks";
        public const string IDS_CANNOT_LOG_MESSAGE = "Cannot log the message";
        public const string IDS_CANNOT_LOG_PRINT_JOB = "Cannot log the print job";
        public const string IDS_REPRINT_THIS_LABEL = "Reprint This Label";
        public const string IDS_REPRINT_THIS_PAGE = "Reprint This Page";
        public const string IDS_REPRINT_CONTEXT = "Reprint This Job";
    }
}
