/*
 * Maps a PmInvAttributeStrings row made of an integer Id, a binary SecondaryKey and a Text string.
 * It saves or looks up that row through the base-class calls, and the key from each call is
 * written into m_id.
 */
using System;

namespace Seagull.BtSystem.DataAccess
{
    public class PmInvAttributeStringsEntity : BaseDataEntity
    {
        DbField<Int32> m_id = new DbField<Int32>("Id", int.MinValue, 1);
        /// <summary>
        /// Held in a DbBlob, so the property takes and returns a byte array.
        /// </summary>
        DbBlob m_secondaryKey = new DbBlob("SecondaryKey", 0);
        DbField<String> m_text = new DbField<String>("Text", 0);

        public PmInvAttributeStringsEntity()
            : base("PmInvAttributeStrings")
        {
            m_dbFields = new IDbField[3] { m_id, m_secondaryKey, m_text };
        }

        // Properties
        //
        public Int32 Id { get { return m_id.Val; } set { m_id.Val = value; } }
        public Byte[] SecondaryKey { get { return m_secondaryKey.Val; } set { m_secondaryKey.Val = value; } }
        public String Text { get { return m_text.Val; } set { m_text.Val = value; } }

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
            // Uses the fixed key flag 3, stores the resulting ID in Id and returns it.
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
