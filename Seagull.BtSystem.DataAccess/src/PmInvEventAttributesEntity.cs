/*
 * Represents a PmInvEventAttributes row whose three non-key columns, EventId, NameId and ValueId,
 * are all integers. It is persisted or looked up through the inherited FindKey, Insert and
 * InsertIfNotFound, and each call leaves the obtained key in m_id.
 */
using System;

namespace Seagull.BtSystem.DataAccess
{
    public class PmInvEventAttributesEntity : BaseDataEntity
    {
        DbField<Int32> m_id = new DbField<Int32>("Id", int.MinValue, 1);
        /// <summary>
        /// EventId, NameId and ValueId are plain integers, and nothing in this class checks them
        /// against other tables.
        /// </summary>
        DbField<Int32> m_eventId = new DbField<Int32>("EventId", 0);
        DbField<Int32> m_nameId = new DbField<Int32>("NameId", 0);
        DbField<Int32> m_valueId = new DbField<Int32>("ValueId", 0);

        public PmInvEventAttributesEntity()
            : base("PmInvEventAttributes")
        {
            m_dbFields = new IDbField[4] { m_id, m_eventId, m_nameId, m_valueId };
        }

        // Properties
        //
        public Int32 Id { get { return m_id.Val; } set { m_id.Val = value; } }
        public Int32 EventId { get { return m_eventId.Val; } set { m_eventId.Val = value; } }
        public Int32 NameId { get { return m_nameId.Val; } set { m_nameId.Val = value; } }
        public Int32 ValueId { get { return m_valueId.Val; } set { m_valueId.Val = value; } }

        // Methods: LookupKey, Save, SaveUnique, SaveEntity, SaveEntityUnique
        //
        public Int32 LookupKey(bool bTransactional, bool bUseLock)
        {
            // Returns FindKey's result and overwrites Id with it, so an Id set beforehand is lost.
            return m_id.Val = FindKey(bTransactional, bUseLock, false);
        }

        public Int32 Save()
        {
            return m_id.Val = Insert(true);
        }

        public Int32 SaveUnique(out bool bExisted)
        {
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
