using System;

namespace Seagull.BtSystem.DataAccess
{
    /// <summary>
    /// Record for MessageStrings, the message texts, found by the hash in SecondaryKey.
    /// </summary>
    public class MessageStringsEntity : BaseDataEntity
    {
        /// <summary>
        /// Key column; the lookup and save methods store their result here.
        /// </summary>
        DbField<Int32> m_messageStringID = new DbField<Int32>("MessageStringID", int.MinValue, 1);
        DbField<String> m_string = new DbField<String>("String");
        /// <summary>
        /// DbBlob backs the Byte[] SecondaryKey. The property hands out m_secondaryKey.Val as it
        /// is.
        /// </summary>
        DbBlob m_secondaryKey = new DbBlob("SecondaryKey");

        public MessageStringsEntity()
            : base("MessageStrings")
        {
            m_dbFields = new IDbField[] { m_messageStringID, m_string, m_secondaryKey };
        }

        // Properties
        //
        public Int32 MessageStringID { get { return m_messageStringID.Val; } set { m_messageStringID.Val = value; } }
        public String String { get { return m_string.Val; } set { m_string.Val = value; } }
        public Byte[] SecondaryKey { get { return m_secondaryKey.Val; } set { m_secondaryKey.Val = value; } }

        // Methods: LookupKey, Save, SaveUnique, SaveEntity, SaveEntityUnique
        //
        public Int32 LookupKey(bool bTransactional, bool bUseLock)
        {
            return m_messageStringID.Val = FindKey(bTransactional, bUseLock, false);
        }

        public Int32 Save()
        {
            return m_messageStringID.Val = Insert(true);
        }

        public Int32 SaveUnique(out bool bExisted)
        {
            // Matching uses DbFlags.Selected. bExisted reports whether the string row already
            // existed, and its key is stored either way.
            return m_messageStringID.Val = InsertIfNotFound(true, DbFlags.Selected, out bExisted);
        }

        public override void SaveEntity()
        {
            m_messageStringID.Val = Insert(true);
        }

        public override void SaveEntityUnique(int keyFlag, out bool bExisted)
        {
            m_messageStringID.Val = InsertIfNotFound(true, keyFlag, out bExisted);
        }
    }
}
