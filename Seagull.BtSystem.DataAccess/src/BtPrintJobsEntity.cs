using System;

namespace Seagull.BtSystem.DataAccess
{
    /// <summary>
    /// Record for BtPrintJobs, one row per logged print job.
    /// </summary>
    public class BtPrintJobsEntity : BaseDataEntity
    {
        /// <summary>
        /// The key column, the only field built with extra constructor arguments. Every lookup and
        /// save method below writes its result back into this field.
        /// </summary>
        DbField<Int32> m_printJobID = new DbField<Int32>("PrintJobID", int.MinValue, 1);
        DbField<Guid> m_gUID = new DbField<Guid>("GUID");
        DbField<Int32> m_printerID = new DbField<Int32>("PrinterID");
        DbField<Int32> m_formatID = new DbField<Int32>("FormatID");
        /// <summary>
        /// DbBit backs the Boolean columns; ErrorOccurred uses it too.
        /// </summary>
        DbBit m_formatBlobUsed = new DbBit("FormatBlobUsed");
        DbField<Int32> m_formatFileNameID = new DbField<Int32>("FormatFileNameID");
        DbField<Int32> m_baseFormatFileNameID = new DbField<Int32>("BaseFormatFileNameID");
        DbField<Int32> m_printJobParentID = new DbField<Int32>("PrintJobParentID");
        DbBit m_errorOccurred = new DbBit("ErrorOccurred");
        DbField<Int32> m_totalPages = new DbField<Int32>("TotalPages");
        DbField<Int32> m_totalPagesPrinted = new DbField<Int32>("TotalPagesPrinted");
        DbField<Int32> m_currentJobStatusID = new DbField<Int32>("CurrentJobStatusID");
        DbField<Int32> m_currentJobStateID = new DbField<Int32>("CurrentJobStateID");
        DbField<Int32> m_applicationID = new DbField<Int32>("ApplicationID");
        DbField<Int32> m_serverID = new DbField<Int32>("ServerID");
        DbField<Int32> m_commandLineID = new DbField<Int32>("CommandLineID");
        DbField<Int32> m_nameID = new DbField<Int32>("NameID");
        DbField<Int32> m_userID = new DbField<Int32>("UserID");
        DbField<Int32> m_spoolerID = new DbField<Int32>("SpoolerID");
        DbField<Int32> m_identicalCopies = new DbField<Int32>("IdenticalCopies");
        DbField<Int32> m_serializedCopies = new DbField<Int32>("SerializedCopies");
        DbField<Int32> m_totalLabels = new DbField<Int32>("TotalLabels");
        DbField<Int32> m_labelWidth = new DbField<Int32>("LabelWidth");
        DbField<Int32> m_labelHeight = new DbField<Int32>("LabelHeight");
        DbField<Int32> m_labelRows = new DbField<Int32>("LabelRows");
        DbField<Int32> m_labelColumns = new DbField<Int32>("LabelColumns");
        DbField<Guid> m_commandGuid = new DbField<Guid>("CommandGuid");
        /// <summary>
        /// CreatedDateTime and CreatedUTC are Int64 columns, not DateTime. The properties pass the
        /// number through unchanged, so any conversion is up to the caller.
        /// </summary>
        DbField<Int64> m_createdDateTime = new DbField<Int64>("CreatedDateTime");
        DbField<Int64> m_createdUTC = new DbField<Int64>("CreatedUTC");

        public BtPrintJobsEntity()
            : base("BtPrintJobs")
        {
            // C# runs the field initializers before this body, so every entry is already
            // constructed. The array lists all 29 fields in declaration order; a column added
            // above needs an entry here as well.
            m_dbFields = new IDbField[] { m_printJobID, m_gUID, m_printerID, m_formatID, m_formatBlobUsed, m_formatFileNameID, m_baseFormatFileNameID, m_printJobParentID, m_errorOccurred, m_totalPages, m_totalPagesPrinted, m_currentJobStatusID, m_currentJobStateID, m_applicationID, m_serverID, m_commandLineID, m_nameID, m_userID, m_spoolerID, m_identicalCopies, m_serializedCopies, m_totalLabels, m_labelWidth, m_labelHeight, m_labelRows, m_labelColumns, m_commandGuid, m_createdDateTime, m_createdUTC };
        }

        // Properties
        //
        public Int32 PrintJobID { get { return m_printJobID.Val; } set { m_printJobID.Val = value; } }
        public Guid GUID { get { return m_gUID.Val; } set { m_gUID.Val = value; } }
        public Int32 PrinterID { get { return m_printerID.Val; } set { m_printerID.Val = value; } }
        public Int32 FormatID { get { return m_formatID.Val; } set { m_formatID.Val = value; } }
        public Boolean FormatBlobUsed { get { return m_formatBlobUsed.Val; } set { m_formatBlobUsed.Val = value; } }
        public Int32 FormatFileNameID { get { return m_formatFileNameID.Val; } set { m_formatFileNameID.Val = value; } }
        public Int32 BaseFormatFileNameID { get { return m_baseFormatFileNameID.Val; } set { m_baseFormatFileNameID.Val = value; } }
        public Int32 PrintJobParentID { get { return m_printJobParentID.Val; } set { m_printJobParentID.Val = value; } }
        public Boolean ErrorOccurred { get { return m_errorOccurred.Val; } set { m_errorOccurred.Val = value; } }
        public Int32 TotalPages { get { return m_totalPages.Val; } set { m_totalPages.Val = value; } }
        public Int32 TotalPagesPrinted { get { return m_totalPagesPrinted.Val; } set { m_totalPagesPrinted.Val = value; } }
        public Int32 CurrentJobStatusID { get { return m_currentJobStatusID.Val; } set { m_currentJobStatusID.Val = value; } }
        public Int32 CurrentJobStateID { get { return m_currentJobStateID.Val; } set { m_currentJobStateID.Val = value; } }
        public Int32 ApplicationID { get { return m_applicationID.Val; } set { m_applicationID.Val = value; } }
        public Int32 ServerID { get { return m_serverID.Val; } set { m_serverID.Val = value; } }
        public Int32 CommandLineID { get { return m_commandLineID.Val; } set { m_commandLineID.Val = value; } }
        public Int32 NameID { get { return m_nameID.Val; } set { m_nameID.Val = value; } }
        public Int32 UserID { get { return m_userID.Val; } set { m_userID.Val = value; } }
        public Int32 SpoolerID { get { return m_spoolerID.Val; } set { m_spoolerID.Val = value; } }
        public Int32 IdenticalCopies { get { return m_identicalCopies.Val; } set { m_identicalCopies.Val = value; } }
        public Int32 SerializedCopies { get { return m_serializedCopies.Val; } set { m_serializedCopies.Val = value; } }
        public Int32 TotalLabels { get { return m_totalLabels.Val; } set { m_totalLabels.Val = value; } }
        public Int32 LabelWidth { get { return m_labelWidth.Val; } set { m_labelWidth.Val = value; } }
        public Int32 LabelHeight { get { return m_labelHeight.Val; } set { m_labelHeight.Val = value; } }
        public Int32 LabelRows { get { return m_labelRows.Val; } set { m_labelRows.Val = value; } }
        public Int32 LabelColumns { get { return m_labelColumns.Val; } set { m_labelColumns.Val = value; } }
        public Guid CommandGuid { get { return m_commandGuid.Val; } set { m_commandGuid.Val = value; } }
        public Int64 CreatedDateTime { get { return m_createdDateTime.Val; } set { m_createdDateTime.Val = value; } }
        public Int64 CreatedUTC { get { return m_createdUTC.Val; } set { m_createdUTC.Val = value; } }

        // Methods: LookupKey, Save, SaveUnique, SaveEntity, SaveEntityUnique
        //
        public Int32 LookupKey(bool bTransactional, bool bUseLock)
        {
            // Passes false as FindKey's third argument. Whatever FindKey returns overwrites
            // PrintJobID and is also returned.
            return m_printJobID.Val = FindKey(bTransactional, bUseLock, false);
        }

        public Int32 Save()
        {
            // The key Insert returns replaces PrintJobID, so after Save the entity carries the new
            // row's key.
            return m_printJobID.Val = Insert(true);
        }

        public Int32 SaveUnique(out bool bExisted)
        {
            // The match uses DbFlags.Selected as the key flag. bExisted tells the caller whether a
            // row was already there, and either way the returned key is stored.
            return m_printJobID.Val = InsertIfNotFound(true, DbFlags.Selected, out bExisted);
        }

        /// <summary>
        /// Override used when the entity is saved through the base type. It does the same insert as
        /// Save but returns nothing, so the key is only left in PrintJobID.
        /// </summary>
        public override void SaveEntity()
        {
            m_printJobID.Val = Insert(true);
        }

        /// <summary>
        /// Unlike SaveUnique, the caller passes the key flag instead of DbFlags.Selected.
        /// </summary>
        public override void SaveEntityUnique(int keyFlag, out bool bExisted)
        {
            m_printJobID.Val = InsertIfNotFound(true, keyFlag, out bExisted);
        }
    }
}
