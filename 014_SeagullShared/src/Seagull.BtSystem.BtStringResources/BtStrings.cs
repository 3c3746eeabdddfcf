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
    }
}
