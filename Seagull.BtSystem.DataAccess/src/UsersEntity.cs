/*
 * Maps a Users row with a UserID key, a Name and a binary SecondaryKey. It finds or stores the row
 * through the inherited calls, and the obtained key is written into m_userID.
 */
using System;

namespace Seagull.BtSystem.DataAccess
{
    public class UsersEntity : BaseDataEntity
    {
        DbField<Int32> m_userID = new DbField<Int32>("UserID", int.MinValue, 1);
        DbField<String> m_name = new DbField<String>("Name", 0);
        /// <summary>
        /// SecondaryKey comes after Name here, which keeps the non-key columns in alphabetical
        /// order.
        /// </summary>
        DbBlob m_secondaryKey = new DbBlob("SecondaryKey", 0);

        public UsersEntity()
            : base("Users")
        {
            m_dbFields = new IDbField[3] { m_userID, m_name, m_secondaryKey };
        }

        // Properties
        //
        public Int32 UserID { get { return m_userID.Val; } set { m_userID.Val = value; } }
        public String Name { get { return m_name.Val; } set { m_name.Val = value; } }
        public Byte[] SecondaryKey { get { return m_secondaryKey.Val; } set { m_secondaryKey.Val = value; } }

        // Methods: LookupKey, Save, SaveUnique, SaveEntity, SaveEntityUnique
        //
        public Int32 LookupKey(bool bTransactional, bool bUseLock)
        {
            return m_userID.Val = FindKey(bTransactional, bUseLock, false);
        }

        public Int32 Save()
        {
            return m_userID.Val = Insert(true);
        }

        public Int32 SaveUnique(out bool bExisted)
        {
            // Stores and returns the ID from InsertIfNotFound with the fixed flag 3.
            return m_userID.Val = InsertIfNotFound(true, 3, out bExisted);
        }

        public override void SaveEntity()
        {
            m_userID.Val = Insert(true);
        }

        public override void SaveEntityUnique(int keyFlag, out bool bExisted)
        {
            m_userID.Val = InsertIfNotFound(true, keyFlag, out bExisted);
        }

    }
}
