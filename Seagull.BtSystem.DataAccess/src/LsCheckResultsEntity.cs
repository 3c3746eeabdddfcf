/*
 * Maps the LsCheckResults table, a key plus one Boolean Result column held in a DbBit. Rows are
 * saved or looked up through the inherited data-access calls, and each call writes the key back
 * into m_checkResultID.
 */
using System;

namespace Seagull.BtSystem.DataAccess
{
    public class LsCheckResultsEntity : BaseDataEntity
    {
        DbField<Int32> m_checkResultID = new DbField<Int32>("CheckResultID", int.MinValue, 1);
        /// <summary>
        /// Result uses DbBit, whose Val the property below exposes as a Boolean.
        /// </summary>
        DbBit m_result = new DbBit("Result", 0);

        public LsCheckResultsEntity()
            : base("LsCheckResults")
        {
            m_dbFields = new IDbField[2] { m_checkResultID, m_result };
        }

        // Properties
        //
        public Int32 CheckResultID { get { return m_checkResultID.Val; } set { m_checkResultID.Val = value; } }
        public Boolean Result { get { return m_result.Val; } set { m_result.Val = value; } }

        // Methods: LookupKey, Save, SaveUnique, SaveEntity, SaveEntityUnique
        //
        public Int32 LookupKey(bool bTransactional, bool bUseLock)
        {
            return m_checkResultID.Val = FindKey(bTransactional, bUseLock, false);
        }

        public Int32 Save()
        {
            return m_checkResultID.Val = Insert(true);
        }

        public Int32 SaveUnique(out bool bExisted)
        {
            // Does the same as SaveEntityUnique with key flag 3, and also returns the ID it
            // stored.
            return m_checkResultID.Val = InsertIfNotFound(true, 3, out bExisted);
        }

        public override void SaveEntity()
        {
            m_checkResultID.Val = Insert(true);
        }

        public override void SaveEntityUnique(int keyFlag, out bool bExisted)
        {
            m_checkResultID.Val = InsertIfNotFound(true, keyFlag, out bExisted);
        }

    }
}
