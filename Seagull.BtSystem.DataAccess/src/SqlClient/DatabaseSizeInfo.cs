using System;
using Seagull.BtSystem.DataAccess;

namespace Seagull.BtSystem.DataAccess.SqlClient
{
    public class DatabaseSizeInfo
    {
        #region category tables

        /// <summary>
        /// These strings must match the category and file-type values returned by
        /// SpSeagullSpaceUsed, compared with case ignored.
        /// </summary>
        public static readonly string Documents = "Documents";
        public static readonly string LabelImages = "LabelImages";
        public static readonly string Librarian = "Librarian";
        public static readonly string Maestro = "Maestro";
        public static readonly string Messages = "Messages";
        public static readonly string TemplateData = "TemplateData";
        public static readonly string GlobalData = "GlobalDataFields";
        public static readonly string DatabaseName = "Database";
        public static readonly string TransLogName = "LogFile";
        #endregion

        #region Constructor

        public DatabaseSizeInfo()
        {
        }
        #endregion

        #region Accessors

        /// <summary>
        /// Document file allocated bytes
        /// </summary>
        public long DocumentUsedBytes { get; set; }
        /// <summary>
        /// Label file allocated bytes
        /// </summary>
        public long LabelImageUsedBytes { get; set; }
        /// <summary>
        /// Librarian file allocated bytes
        /// </summary>
        public long LibrarianUsedBytes { get; set; }
        /// <summary>
        /// Server file allocated bytes
        /// </summary>
        public long MaestroUsedBytes { get; set; }
        /// <summary>
        /// Messages file allocated bytes
        /// </summary>
        public long MessagesUsedBytes { get; set; }
        /// <summary>
        /// Templates file allocated bytes
        /// </summary>
        public long TemplateDataUsedBytes { get; set; }
        /// <summary>
        /// System management file allocated bytes
        /// </summary>
        public long GlobalDataUsedBytes { get; set; }

        /// <summary>
        /// Document file allocated bytes
        /// </summary>
        public long DocumentReservedBytes { get; set; }
        /// <summary>
        /// Label file allocated bytes
        /// </summary>
        public long LabelImageReservedBytes { get; set; }
        /// <summary>
        /// Librarian file allocated bytes
        /// </summary>
        public long LibrarianReservedBytes { get; set; }
        /// <summary>
        /// Server file allocated bytes
        /// </summary>
        public long MaestroReservedBytes { get; set; }
        /// <summary>
        /// Messages file allocated bytes
        /// </summary>
        public long MessagesReservedBytes { get; set; }
        /// <summary>
        /// Templates file allocated bytes
        /// </summary>
        public long TemplateDataReservedBytes { get; set; }
        /// <summary>
        /// System management file allocated bytes
        /// </summary>
        public long GlobalDataReservedBytes { get; set; }

        /// <summary>
        /// Print job file allocated bytes
        /// </summary>
        public long PrintJobUsedBytes { get { return (TemplateDataUsedBytes + DocumentUsedBytes + LabelImageUsedBytes); } }
        /// <summary>
        /// Print job file allocated bytes
        /// </summary>
        public long PrintJobReservedBytes { get { return (TemplateDataReservedBytes + DocumentReservedBytes + LabelImageReservedBytes); } }

        /// <summary>
        /// Database file allocated bytes
        /// </summary>
        public long DatabaseSizeBytes { get; set; }
        /// <summary>
        /// Transaction log file allocated bytes
        /// </summary>
        public long TransLogSizeBytes { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Reset this instance to defaults
        /// </summary>
        public void Reset()
        {
            DocumentUsedBytes = LabelImageUsedBytes = LibrarianUsedBytes = MaestroUsedBytes = MessagesUsedBytes
            = TemplateDataUsedBytes = GlobalDataUsedBytes = 0L;

            DocumentReservedBytes = LabelImageReservedBytes = LibrarianReservedBytes = MaestroReservedBytes 
                = MessagesReservedBytes = TemplateDataReservedBytes = GlobalDataReservedBytes = 0L;

            DatabaseSizeBytes = TransLogSizeBytes = 0L;
        }

        /// <summary>
        /// Update instance size values
        /// </summary>
        /// <returns>True if a valid object has been updated.</returns>
        public bool SetTableValues(string category, long usedBytes, long reservedBytes)
        {
            if (string.IsNullOrEmpty(category))
                return false;

            bool result = false;

            // String.Compare with ignoreCase uses the current culture, so matching may depend on
            // the thread culture.
            if (String.Compare(Documents, category, true) == 0)
            {
                DocumentUsedBytes = usedBytes;
                DocumentReservedBytes = reservedBytes;
                result = true;
            }
            else if (String.Compare(LabelImages, category, true) == 0)
            {
                LabelImageUsedBytes = usedBytes;
                LabelImageReservedBytes = reservedBytes;
                result = true;
            }
            else if (String.Compare(Librarian, category, true) == 0)
            {
                LibrarianUsedBytes = usedBytes;
                LibrarianReservedBytes = reservedBytes;
                result = true;
            }
            else if (String.Compare(Maestro, category, true) == 0)
            {
                MaestroUsedBytes = usedBytes;
                MaestroReservedBytes = reservedBytes;
                result = true;
            }
            else if (String.Compare(Messages, category, true) == 0)
            {
                MessagesUsedBytes = usedBytes;
                MessagesReservedBytes = reservedBytes;
                result = true;
            }
            else if (String.Compare(TemplateData, category, true) == 0)
            {
                TemplateDataUsedBytes = usedBytes;
                TemplateDataReservedBytes = reservedBytes;
                result = true;
            }
            else if (String.Compare(GlobalData, category, true) == 0)
            {
                GlobalDataUsedBytes = usedBytes;
                GlobalDataReservedBytes = reservedBytes;
                result = true;
            }

            // Unknown categories return false and change nothing; ReadDbSizeInfo ignores the
            // result.
            return result;
        }

        // get the database and transaction logs
        public bool SetDatabaseSize(string whichFile, long sizeBytes)
        {
            if (string.IsNullOrEmpty(whichFile))
                return false;

            bool result = false;

            // Only the "Database" and "LogFile" file types are kept; a later row with the same
            // type overwrites the earlier one.
            if (String.Compare(DatabaseName, whichFile, true) == 0)
            {
                DatabaseSizeBytes = sizeBytes;
                result = true;
            }
            else if (String.Compare(TransLogName, whichFile, true) == 0)
            {
                TransLogSizeBytes = sizeBytes;
                result = true;
            }

            return result;
        }
        #endregion
    }
}
