using System;

namespace Seagull.BtSystem.DataAccess
{
    /// <summary>
    /// Record for BtPrintJobCommandLines, found by the hash of the command line in SecondaryKey.
    /// </summary>
    public class BtPrintJobCommandLinesEntity : BaseDataEntity
    {
        /// <summary>
        /// Key field. Lookup and save methods write the returned key back into it, so the entity
        /// carries the row's ID afterwards.
        /// </summary>
        DbField<Int32> m_commandLineID = new DbField<Int32>("CommandLineID", int.MinValue, 1);
        DbField<String> m_commandLine = new DbField<String>("CommandLine");
        DbBlob m_secondaryKey = new DbBlob("SecondaryKey");

        public BtPrintJobCommandLinesEntity()
            : base("BtPrintJobCommandLines")
        {
            // Lists every column the base class reads and writes. A new column needs a field, an
            // entry here and a property.
            m_dbFields = new IDbField[] { m_commandLineID, m_commandLine, m_secondaryKey };
        }

        // Properties
        //
        public Int32 CommandLineID { get { return m_commandLineID.Val; } set { m_commandLineID.Val = value; } }
        public String CommandLine { get { return m_commandLine.Val; } set { m_commandLine.Val = value; } }
        public Byte[] SecondaryKey { get { return m_secondaryKey.Val; } set { m_secondaryKey.Val = value; } }

        // Methods: LookupKey, Save, SaveUnique, SaveEntity, SaveEntityUnique
        //
        public Int32 LookupKey(bool bTransactional, bool bUseLock)
        {
            return m_commandLineID.Val = FindKey(bTransactional, bUseLock, false);
        }

        public Int32 Save()
        {
            return m_commandLineID.Val = Insert(true);
        }

        public Int32 SaveUnique(out bool bExisted)
        {
            // Uses DbFlags.Selected as the key flag, while SaveEntityUnique takes the caller's
            // flag.
            return m_commandLineID.Val = InsertIfNotFound(true, DbFlags.Selected, out bExisted);
        }

        public override void SaveEntity()
        {
            m_commandLineID.Val = Insert(true);
        }

        public override void SaveEntityUnique(int keyFlag, out bool bExisted)
        {
            m_commandLineID.Val = InsertIfNotFound(true, keyFlag, out bExisted);
        }
    }
}
