using System;

namespace Seagull.BtSystem.DataAccess
{
    /// <summary>
    /// Record for BtFormatFileNames, found by the hash of the name in SecondaryKey.
    /// </summary>
    public class BtFormatFileNamesEntity : BaseDataEntity
    {
        /// <summary>
        /// Key field. Lookup and save methods write the returned key back into it, so the entity
        /// carries the row's ID afterwards.
        /// </summary>
        DbField<Int32> m_fileNameID = new DbField<Int32>("FileNameID", int.MinValue, 1);
        DbField<String> m_name = new DbField<String>("Name");
        DbBlob m_secondaryKey = new DbBlob("SecondaryKey");

        public BtFormatFileNamesEntity()
            : base("BtFormatFileNames")
        {
            // Lists every column the base class reads and writes. A new column needs a field, an
            // entry here and a property.
            m_dbFields = new IDbField[] { m_fileNameID, m_name, m_secondaryKey };
        }

        // Properties
        //
        public Int32 FileNameID { get { return m_fileNameID.Val; } set { m_fileNameID.Val = value; } }
        public String Name { get { return m_name.Val; } set { m_name.Val = value; } }
        public Byte[] SecondaryKey { get { return m_secondaryKey.Val; } set { m_secondaryKey.Val = value; } }

        // Methods: LookupKey, Save, SaveUnique, SaveEntity, SaveEntityUnique
        //
        public Int32 LookupKey(bool bTransactional, bool bUseLock)
        {
            return m_fileNameID.Val = FindKey(bTransactional, bUseLock, false);
        }

        public Int32 Save()
        {
            return m_fileNameID.Val = Insert(true);
        }

        public Int32 SaveUnique(out bool bExisted)
        {
            // Uses DbFlags.Selected as the key flag, while SaveEntityUnique takes the caller's
            // flag.
            return m_fileNameID.Val = InsertIfNotFound(true, DbFlags.Selected, out bExisted);
        }

        public override void SaveEntity()
        {
            m_fileNameID.Val = Insert(true);
        }

        public override void SaveEntityUnique(int keyFlag, out bool bExisted)
        {
            m_fileNameID.Val = InsertIfNotFound(true, keyFlag, out bExisted);
        }
    }
}
