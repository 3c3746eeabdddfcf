using System;

namespace Seagull.BtSystem.DataAccess
{
    /// <summary>
    /// Record for BtPrintJobOptions, the print options of one print job.
    /// </summary>
    public class BtPrintJobOptionsEntity : BaseDataEntity
    {
        /// <summary>
        /// Key field, declared with the same extra arguments as the other entities' keys. Lookup
        /// and save methods write the returned key back into it.
        /// </summary>
        DbField<Int32> m_optionsID = new DbField<Int32>("OptionsID", int.MinValue, 1);
        /// <summary>
        /// Plain value column holding the print job's ID; nothing here checks that the job exists.
        /// </summary>
        DbField<Int32> m_printJobID = new DbField<Int32>("PrintJobID");
        /// <summary>
        /// The Boolean options are DbBit columns and the rest are Int32 or String DbFields. A
        /// property's type must match its field's Val type.
        /// </summary>
        DbBit m_allowFormatCaching = new DbBit("AllowFormatCaching");
        DbBit m_allowGraphicCaching = new DbBit("AllowGraphicCaching");
        DbBit m_allowSerialization = new DbBit("AllowSerialization");
        DbBit m_allowStaticGraphics = new DbBit("AllowStaticGraphics");
        DbBit m_allowStaticObjects = new DbBit("AllowStaticObjects");
        DbBit m_allowVariableDataOptimization = new DbBit("AllowVariableDataOptimization");
        DbBit m_warnWhenUsingTrueTypeFonts = new DbBit("WarnWhenUsingTrueTypeFonts");
        DbField<Int32> m_actionID = new DbField<Int32>("ActionID");
        DbField<String> m_dataItemName = new DbField<String>("DataItemName");
        DbField<Int32> m_dataItemTypeID = new DbField<Int32>("DataItemTypeID");
        DbBit m_ignoreCase = new DbBit("IgnoreCase");
        DbField<Int32> m_numberLabels = new DbField<Int32>("NumberLabels");
        DbField<Int32> m_occurrenceID = new DbField<Int32>("OccurrenceID");
        DbBit m_autoPrintAgain = new DbBit("AutoPrintAgain");
        DbBit m_enablePrinterCodeModifier = new DbBit("EnablePrinterCodeModifier");
        DbBit m_enablePrompting = new DbBit("EnablePrompting");
        DbBit m_logPrintJob = new DbBit("LogPrintJob");
        DbBit m_printToFile = new DbBit("PrintToFile");
        DbBit m_printOnBothSides = new DbBit("PrintOnBothSides");
        DbBit m_refreshDatabases = new DbBit("RefreshDatabases");
        DbBit m_showPrinterCode = new DbBit("ShowPrinterCode");
        DbField<Int32> m_printToFilenameID = new DbField<Int32>("PrintToFilenameID");
        DbField<Int32> m_boxesID = new DbField<Int32>("BoxesID");
        DbField<Int32> m_ellipsesID = new DbField<Int32>("EllipsesID");
        DbField<Int32> m_linesID = new DbField<Int32>("LinesID");
        DbField<Int32> m_trueTypeTextID = new DbField<Int32>("TrueTypeTextID");
        DbField<Int32> m_unsupported1DBarCodesID = new DbField<Int32>("Unsupported1DBarCodesID");
        DbField<Int32> m_unsupported2DBarCodesID = new DbField<Int32>("Unsupported2DBarCodesID");

        public BtPrintJobOptionsEntity()
            : base("BtPrintJobOptions")
        {
            // Lists all thirty columns the base class reads and writes. A field left out of this
            // array is never saved or loaded, even though its property still works in memory. A
            // new column needs a field, an entry here and a property.
            m_dbFields = new IDbField[] { m_optionsID, m_printJobID, m_allowFormatCaching, m_allowGraphicCaching, m_allowSerialization, m_allowStaticGraphics, m_allowStaticObjects, m_allowVariableDataOptimization, m_warnWhenUsingTrueTypeFonts, m_actionID, m_dataItemName, m_dataItemTypeID, m_ignoreCase, m_numberLabels, m_occurrenceID, m_autoPrintAgain, m_enablePrinterCodeModifier, m_enablePrompting, m_logPrintJob, m_printToFile, m_printOnBothSides, m_refreshDatabases, m_showPrinterCode, m_printToFilenameID, m_boxesID, m_ellipsesID, m_linesID, m_trueTypeTextID, m_unsupported1DBarCodesID, m_unsupported2DBarCodesID };
        }

        // Properties
        //
        public Int32 OptionsID { get { return m_optionsID.Val; } set { m_optionsID.Val = value; } }
        public Int32 PrintJobID { get { return m_printJobID.Val; } set { m_printJobID.Val = value; } }
        public Boolean AllowFormatCaching { get { return m_allowFormatCaching.Val; } set { m_allowFormatCaching.Val = value; } }
        public Boolean AllowGraphicCaching { get { return m_allowGraphicCaching.Val; } set { m_allowGraphicCaching.Val = value; } }
        public Boolean AllowSerialization { get { return m_allowSerialization.Val; } set { m_allowSerialization.Val = value; } }
        public Boolean AllowStaticGraphics { get { return m_allowStaticGraphics.Val; } set { m_allowStaticGraphics.Val = value; } }
        public Boolean AllowStaticObjects { get { return m_allowStaticObjects.Val; } set { m_allowStaticObjects.Val = value; } }
        public Boolean AllowVariableDataOptimization { get { return m_allowVariableDataOptimization.Val; } set { m_allowVariableDataOptimization.Val = value; } }
        public Boolean WarnWhenUsingTrueTypeFonts { get { return m_warnWhenUsingTrueTypeFonts.Val; } set { m_warnWhenUsingTrueTypeFonts.Val = value; } }
        public Int32 ActionID { get { return m_actionID.Val; } set { m_actionID.Val = value; } }
        public String DataItemName { get { return m_dataItemName.Val; } set { m_dataItemName.Val = value; } }
        public Int32 DataItemTypeID { get { return m_dataItemTypeID.Val; } set { m_dataItemTypeID.Val = value; } }
        public Boolean IgnoreCase { get { return m_ignoreCase.Val; } set { m_ignoreCase.Val = value; } }
        public Int32 NumberLabels { get { return m_numberLabels.Val; } set { m_numberLabels.Val = value; } }
        public Int32 OccurrenceID { get { return m_occurrenceID.Val; } set { m_occurrenceID.Val = value; } }
        public Boolean AutoPrintAgain { get { return m_autoPrintAgain.Val; } set { m_autoPrintAgain.Val = value; } }
        public Boolean EnablePrinterCodeModifier { get { return m_enablePrinterCodeModifier.Val; } set { m_enablePrinterCodeModifier.Val = value; } }
        public Boolean EnablePrompting { get { return m_enablePrompting.Val; } set { m_enablePrompting.Val = value; } }
        public Boolean LogPrintJob { get { return m_logPrintJob.Val; } set { m_logPrintJob.Val = value; } }
        public Boolean PrintToFile { get { return m_printToFile.Val; } set { m_printToFile.Val = value; } }
        public Boolean PrintOnBothSides { get { return m_printOnBothSides.Val; } set { m_printOnBothSides.Val = value; } }
        public Boolean RefreshDatabases { get { return m_refreshDatabases.Val; } set { m_refreshDatabases.Val = value; } }
        public Boolean ShowPrinterCode { get { return m_showPrinterCode.Val; } set { m_showPrinterCode.Val = value; } }
        public Int32 PrintToFilenameID { get { return m_printToFilenameID.Val; } set { m_printToFilenameID.Val = value; } }
        public Int32 BoxesID { get { return m_boxesID.Val; } set { m_boxesID.Val = value; } }
        public Int32 EllipsesID { get { return m_ellipsesID.Val; } set { m_ellipsesID.Val = value; } }
        public Int32 LinesID { get { return m_linesID.Val; } set { m_linesID.Val = value; } }
        public Int32 TrueTypeTextID { get { return m_trueTypeTextID.Val; } set { m_trueTypeTextID.Val = value; } }
        public Int32 Unsupported1DBarCodesID { get { return m_unsupported1DBarCodesID.Val; } set { m_unsupported1DBarCodesID.Val = value; } }
        public Int32 Unsupported2DBarCodesID { get { return m_unsupported2DBarCodesID.Val; } set { m_unsupported2DBarCodesID.Val = value; } }

        // Methods: LookupKey, Save, SaveUnique, SaveEntity, SaveEntityUnique
        //
        public Int32 LookupKey(bool bTransactional, bool bUseLock)
        {
            // LookupKey and the save methods store the returned key in OptionsID, so the entity
            // carries the row's ID afterwards.
            return m_optionsID.Val = FindKey(bTransactional, bUseLock, false);
        }

        public Int32 Save()
        {
            return m_optionsID.Val = Insert(true);
        }

        public Int32 SaveUnique(out bool bExisted)
        {
            // Uses DbFlags.Selected as the key flag, while SaveEntityUnique takes the caller's
            // flag.
            return m_optionsID.Val = InsertIfNotFound(true, DbFlags.Selected, out bExisted);
        }

        public override void SaveEntity()
        {
            m_optionsID.Val = Insert(true);
        }

        public override void SaveEntityUnique(int keyFlag, out bool bExisted)
        {
            // Inserts only if no matching row is found. bExisted tells which case happened, and
            // OptionsID holds the key either way.
            m_optionsID.Val = InsertIfNotFound(true, keyFlag, out bExisted);
        }
    }
}
