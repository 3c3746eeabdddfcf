/*
 * Maps a PrinterStatus row made of an ID, a binary SecondaryKey and a Status string. Field values
 * flow through the properties into the registered fields, and each lookup or save stores the row
 * key in m_printerStatusID.
 */
using System;

namespace Seagull.BtSystem.DataAccess
{
    public class PrinterStatusEntity : BaseDataEntity
    {
        DbField<Int32> m_printerStatusID = new DbField<Int32>("PrinterStatusID", int.MinValue, 1);
        /// <summary>
        /// A DbBlob field whose property exposes it as a byte array.
        /// </summary>
        DbBlob m_secondaryKey = new DbBlob("SecondaryKey", 0);
        DbField<String> m_status = new DbField<String>("Status", 0);

        public PrinterStatusEntity()
            : base("PrinterStatus")
        {
            m_dbFields = new IDbField[3] { m_printerStatusID, m_secondaryKey, m_status };
        }

        // Properties
        //
        public Int32 PrinterStatusID { get { return m_printerStatusID.Val; } set { m_printerStatusID.Val = value; } }
        public Byte[] SecondaryKey { get { return m_secondaryKey.Val; } set { m_secondaryKey.Val = value; } }
        public String Status { get { return m_status.Val; } set { m_status.Val = value; } }

        // Methods: LookupKey, Save, SaveUnique, SaveEntity, SaveEntityUnique
        //
        public Int32 LookupKey(bool bTransactional, bool bUseLock)
        {
            return m_printerStatusID.Val = FindKey(bTransactional, bUseLock, false);
        }

        public Int32 Save()
        {
            return m_printerStatusID.Val = Insert(true);
        }

        public Int32 SaveUnique(out bool bExisted)
        {
            // Equivalent to SaveEntityUnique(3, out bExisted), plus the returned ID.
            return m_printerStatusID.Val = InsertIfNotFound(true, 3, out bExisted);
        }

        public override void SaveEntity()
        {
            // Same insert as Save; only the return value is dropped to fit the base signature.
            m_printerStatusID.Val = Insert(true);
        }

        public override void SaveEntityUnique(int keyFlag, out bool bExisted)
        {
            m_printerStatusID.Val = InsertIfNotFound(true, keyFlag, out bExisted);
        }

    }
}
