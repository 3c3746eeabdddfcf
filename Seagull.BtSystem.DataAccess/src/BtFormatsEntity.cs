using System;

namespace Seagull.BtSystem.DataAccess
{
    /// <summary>
    /// Record for BtFormats: a label format and its file names.
    /// </summary>
    public class BtFormatsEntity : BaseDataEntity
    {
        /// <summary>
        /// Key field. Lookup and save methods write the returned key back into it, so the entity
        /// carries the row's ID afterwards.
        /// </summary>
        DbField<Int32> m_formatID = new DbField<Int32>("FormatID", int.MinValue, 1);
        DbField<Int32> m_baseFileNameID = new DbField<Int32>("BaseFileNameID");
        DbField<Int32> m_fileNameID = new DbField<Int32>("FileNameID");

        public BtFormatsEntity()
            : base("BtFormats")
        {
            // Lists every column the base class reads and writes. A new column needs a field, an
            // entry here and a property.
            m_dbFields = new IDbField[] { m_formatID, m_baseFileNameID, m_fileNameID };
        }

        // Properties
        //
        public Int32 FormatID { get { return m_formatID.Val; } set { m_formatID.Val = value; } }
        public Int32 BaseFileNameID { get { return m_baseFileNameID.Val; } set { m_baseFileNameID.Val = value; } }
        public Int32 FileNameID { get { return m_fileNameID.Val; } set { m_fileNameID.Val = value; } }

        // Methods: LookupKey, Save, SaveUnique, SaveEntity, SaveEntityUnique
        //
        public Int32 LookupKey(bool bTransactional, bool bUseLock)
        {
            return m_formatID.Val = FindKey(bTransactional, bUseLock, false);
        }

        public Int32 Save()
        {
            return m_formatID.Val = Insert(true);
        }

        public Int32 SaveUnique(out bool bExisted)
        {
            // Uses DbFlags.Selected as the key flag, while SaveEntityUnique takes the caller's
            // flag.
            return m_formatID.Val = InsertIfNotFound(true, DbFlags.Selected, out bExisted);
        }

        public override void SaveEntity()
        {
            m_formatID.Val = Insert(true);
        }

        public override void SaveEntityUnique(int keyFlag, out bool bExisted)
        {
            m_formatID.Val = InsertIfNotFound(true, keyFlag, out bExisted);
        }
    }
}
