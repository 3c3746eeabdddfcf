/*
 * Represents a SystemData row made of an ID, an Int64 ModifiedTime, a Name string and a binary
 * Value. The properties forward to registered fields, and each lookup or save puts the key
 * obtained from the base class into m_dataID.
 */
using System;

namespace Seagull.BtSystem.DataAccess
{
    public class SystemDataEntity : BaseDataEntity
    {
        DbField<Int32> m_dataID = new DbField<Int32>("DataID", int.MinValue, 1);
        /// <summary>
        /// ModifiedTime is a 64-bit integer, the only Int64 field among these entities.
        /// </summary>
        DbField<Int64> m_modifiedTime = new DbField<Int64>("ModifiedTime", 0);
        DbField<String> m_name = new DbField<String>("Name", 0);
        /// <summary>
        /// Value is a DbBlob, so the property takes and returns raw bytes.
        /// </summary>
        DbBlob m_value = new DbBlob("Value", 0);

        public SystemDataEntity()
            : base("SystemData")
        {
            m_dbFields = new IDbField[4] { m_dataID, m_modifiedTime, m_name, m_value };
        }

        // Properties
        //
        public Int32 DataID { get { return m_dataID.Val; } set { m_dataID.Val = value; } }
        public Int64 ModifiedTime { get { return m_modifiedTime.Val; } set { m_modifiedTime.Val = value; } }
        public String Name { get { return m_name.Val; } set { m_name.Val = value; } }
        public Byte[] Value { get { return m_value.Val; } set { m_value.Val = value; } }

        // Methods: LookupKey, Save, SaveUnique, SaveEntity, SaveEntityUnique
        //
        public Int32 LookupKey(bool bTransactional, bool bUseLock)
        {
            return m_dataID.Val = FindKey(bTransactional, bUseLock, false);
        }

        public Int32 Save()
        {
            return m_dataID.Val = Insert(true);
        }

        public Int32 SaveUnique(out bool bExisted)
        {
            // Uses key flag 3, stores the resulting ID in DataID and returns it.
            return m_dataID.Val = InsertIfNotFound(true, 3, out bExisted);
        }

        public override void SaveEntity()
        {
            m_dataID.Val = Insert(true);
        }

        public override void SaveEntityUnique(int keyFlag, out bool bExisted)
        {
            m_dataID.Val = InsertIfNotFound(true, keyFlag, out bExisted);
        }

    }
}
