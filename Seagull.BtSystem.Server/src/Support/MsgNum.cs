namespace Seagull.BtSystem.Support
{
    /// <summary>
    /// Numbers of the data service's messages (the message log's Number column). Names that stand
    /// for the same message share its number.
    /// </summary>
    public enum MsgNum
    {
        IDS_10003_ERROR = 10003,
        IDS_10004_ERROR = 10004,
        IDS_10005_ERROR = 10005,
        IDS_10062_ERROR = 10062,
        IDS_10063_ERROR = 10063,
        Message10104 = 10104,
        Message10105 = 10105,
        Message10107 = 10107,
        E10107_MaintenanceTaskFail = Message10107,
        Message10109 = 10109,
        Message10110 = 10110,
        Message10122 = 10122,
        Message10123 = 10123,
        Message10124 = 10124,
        Message10125 = 10125,
        Message10126 = 10126,
        IDS_10147_WARNING = 10147,
        MsgNumber10182 = 10182,
        Message10183 = 10183,
        IDS_12001_ERROR = 12001,
        IDS_12002_ERROR = 12002,
        IDS_REQUEST_FAILED = 12003,
        ImageFileDictionarySize = 12004,
        IDE_DB_ERROR = 12005,
        IDS_12101_INFORMATION = 12101,
        MSG31179 = 31179,
        MSG31180 = 31180,
        MSG_CANNOT_LOG_SECURITY_EVENT = 31181,
        IDS_110011_VERBOSE = 110011,
        IDS_170087_ERROR = 170087
    }
}
