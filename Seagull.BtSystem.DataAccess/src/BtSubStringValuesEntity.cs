/*
 * Represents a BtSubStringValues row made of an integer ID, a binary SecondaryKey and a String
 * column. Values pass through the properties into the three registered fields, and each lookup or
 * save stores the row key it obtains back in m_subStringValueID.
 */
using System;

namespace Seagull.BtSystem.DataAccess
{
    public class BtSubStringValuesEntity : BaseDataEntity
    {
        DbField<Int32> m_subStringValueID = new DbField<Int32>("SubStringValueID", int.MinValue, 1);
        /// <summary>
        /// SecondaryKey is a DbBlob rather than a DbField, and its property exposes it as a byte
        /// array.
        /// </summary>
        DbBlob m_secondaryKey = new DbBlob("SecondaryKey", 0);
        DbField<String> m_string = new DbField<String>("String", 0);

        public BtSubStringValuesEntity()
            : base("BtSubStringValues")
        {
            m_dbFields = new IDbField[3] { m_subStringValueID, m_secondaryKey, m_string };
        }

        // Properties
        //
        public Int32 SubStringValueID { get { return m_subStringValueID.Val; } set { m_subStringValueID.Val = value; } }
        public Byte[] SecondaryKey { get { return m_secondaryKey.Val; } set { m_secondaryKey.Val = value; } }
        public String String { get { return m_string.Val; } set { m_string.Val = value; } }

        // Methods: LookupKey, Save, SaveUnique, SaveEntity, SaveEntityUnique
        //
        public Int32 LookupKey(bool bTransactional, bool bUseLock)
        {
            return m_subStringValueID.Val = FindKey(bTransactional, bUseLock, false);
        }

        public Int32 Save()
        {
            return m_subStringValueID.Val = Insert(true);
        }

        public Int32 SaveUnique(out bool bExisted)
        {
            // Does the same as SaveEntityUnique(3, out bExisted) but also returns the resulting
            // ID. bExisted is whatever InsertIfNotFound reports.
            return m_subStringValueID.Val = InsertIfNotFound(true, 3, out bExisted);
        }

        public override void SaveEntity()
        {
            m_subStringValueID.Val = Insert(true);
        }

        public override void SaveEntityUnique(int keyFlag, out bool bExisted)
        {
            m_subStringValueID.Val = InsertIfNotFound(true, keyFlag, out bExisted);
        }

    }
}
