/*
 * Maps a Test table row with an integer Id and a 16-bit Value. It saves or looks up the row
 * through the base class and writes the key back into m_id.
 */
using System;

namespace Seagull.BtSystem.DataAccess
{
    public class TestEntity : BaseDataEntity
    {
        DbField<Int32> m_id = new DbField<Int32>("Id", int.MinValue, 1);
        /// <summary>
        /// Value is an Int16, so the property takes and returns a 16-bit number.
        /// </summary>
        DbField<Int16> m_value = new DbField<Int16>("Value", 0);

        public TestEntity()
            : base("Test")
        {
            m_dbFields = new IDbField[2] { m_id, m_value };
        }

        // Properties
        //
        public Int32 Id { get { return m_id.Val; } set { m_id.Val = value; } }
        public Int16 Value { get { return m_value.Val; } set { m_value.Val = value; } }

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
            // Equivalent to SaveEntityUnique with flag 3, and also returns the ID.
            return m_id.Val = InsertIfNotFound(true, 3, out bExisted);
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
