/*
 * Holds one BtSubStrings row, whose columns besides SubStringID are all integers, and moves it to
 * and from the database through the base-class FindKey, Insert and InsertIfNotFound. The
 * properties only forward to the DbField objects registered in the constructor. Whatever key a
 * lookup or save yields is written into m_subStringID before it is returned.
 */
using System;

namespace Seagull.BtSystem.DataAccess
{
    public class BtSubStringsEntity : BaseDataEntity
    {
        DbField<Int32> m_subStringID = new DbField<Int32>("SubStringID", int.MinValue, 1);
        DbField<Int32> m_objectID = new DbField<Int32>("ObjectID", 0);
        DbField<Int32> m_shareNameID = new DbField<Int32>("ShareNameID", 0);
        DbField<Int32> m_stringNumber = new DbField<Int32>("StringNumber", 0);
        /// <summary>
        /// This column has the same name as the key column of BtSubStringValuesEntity, but here it
        /// uses the two-argument form like the other non-key columns.
        /// </summary>
        DbField<Int32> m_subStringValueID = new DbField<Int32>("SubStringValueID", 0);
        DbField<Int32> m_typeStringID = new DbField<Int32>("TypeStringID", 0);

        public BtSubStringsEntity()
            : base("BtSubStrings")
        {
            // Six entries for six fields, with the key first. Adding a column means adding its
            // field here and raising the count, or the array initializer fails to compile.
            m_dbFields = new IDbField[6] { m_subStringID, m_objectID, m_shareNameID
                    , m_stringNumber, m_subStringValueID, m_typeStringID 
            };
        }

        // Properties
        //
        public Int32 SubStringID { get { return m_subStringID.Val; } set { m_subStringID.Val = value; } }
        public Int32 ObjectID { get { return m_objectID.Val; } set { m_objectID.Val = value; } }
        public Int32 ShareNameID { get { return m_shareNameID.Val; } set { m_shareNameID.Val = value; } }
        public Int32 StringNumber { get { return m_stringNumber.Val; } set { m_stringNumber.Val = value; } }
        public Int32 SubStringValueID { get { return m_subStringValueID.Val; } set { m_subStringValueID.Val = value; } }
        public Int32 TypeStringID { get { return m_typeStringID.Val; } set { m_typeStringID.Val = value; } }

        // Methods: LookupKey, Save, SaveUnique, SaveEntity, SaveEntityUnique
        //
        public Int32 LookupKey(bool bTransactional, bool bUseLock)
        {
            // The third FindKey argument is false in every entity in this namespace; only the
            // transaction and lock choices come from the caller.
            return m_subStringID.Val = FindKey(bTransactional, bUseLock, false);
        }

        public Int32 Save()
        {
            return m_subStringID.Val = Insert(true);
        }

        public Int32 SaveUnique(out bool bExisted)
        {
            return m_subStringID.Val = InsertIfNotFound(true, 3, out bExisted);
        }

        public override void SaveEntity()
        {
            // Does the same as Save but through the virtual base signature. Code holding a
            // BaseDataEntity can therefore persist this row and then read the new ID from
            // SubStringID.
            m_subStringID.Val = Insert(true);
        }

        public override void SaveEntityUnique(int keyFlag, out bool bExisted)
        {
            m_subStringID.Val = InsertIfNotFound(true, keyFlag, out bExisted);
        }

    }
}
