using System;

namespace Seagull.BtSystem.DataAccess
{
    /// <summary>
    /// Record for BtPrintJobMessages, linking a message event to a print job.
    /// </summary>
    public class BtPrintJobMessagesEntity : BaseDataEntity
    {
        /// <summary>
        /// Key field. Lookup and save methods write the returned key back into it, so the entity
        /// carries the row's ID afterwards.
        /// </summary>
        DbField<Int32> m_id = new DbField<Int32>("Id", int.MinValue, 1);
        DbField<Int32> m_messageEventID = new DbField<Int32>("MessageEventID");
        DbField<Int32> m_printJobID = new DbField<Int32>("PrintJobID");

        public BtPrintJobMessagesEntity()
            : base("BtPrintJobMessages")
        {
            // Lists every column the base class reads and writes. A new column needs a field, an
            // entry here and a property.
            m_dbFields = new IDbField[] { m_id, m_messageEventID, m_printJobID };
        }

        // Properties
        //
        public Int32 Id { get { return m_id.Val; } set { m_id.Val = value; } }
        public Int32 MessageEventID { get { return m_messageEventID.Val; } set { m_messageEventID.Val = value; } }
        public Int32 PrintJobID { get { return m_printJobID.Val; } set { m_printJobID.Val = value; } }

        // Methods: LookupKey, Save, SaveUnique, SaveEntity, SaveEntityUnique
        //
        public Int32 LookupKey(bool bTransactional, bool bUseLock)
        {
            return m_id.Val = FindKey(bTransactional, bUseLock, false);
        }

        public Int32 Save()
        {
            return m_id.Val = Insert(true);
        }

        public Int32 SaveUnique(out bool bExisted)
        {
            // Uses DbFlags.Selected as the key flag, while SaveEntityUnique takes the caller's
            // flag.
            return m_id.Val = InsertIfNotFound(true, DbFlags.Selected, out bExisted);
        }

        public override void SaveEntity()
        {
            m_id.Val = Insert(true);
        }

        public override void SaveEntityUnique(int keyFlag, out bool bExisted)
        {
            m_id.Val = InsertIfNotFound(true, keyFlag, out bExisted);
        }
    }
}
