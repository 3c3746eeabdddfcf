/*
 * Maps a row of the BtGlobalData table to an object: twelve column fields are created as field
 * initializers, gathered into m_dbFields by the constructor, and exposed as typed properties that
 * read and write each field's Val. The lookup and save methods delegate to the inherited FindKey,
 * Insert and InsertIfNotFound and copy the key they return into m_id, so Id shows the result of
 * the latest such call. Callers set the column properties first, then look up or save.
 */
using System;

namespace Seagull.BtSystem.DataAccess 
{
    using System;

    public class BtGlobalDataEntity : BaseDataEntity
    {
        public BtGlobalDataEntity()
            : base("BtGlobalData")
        {
            // C# runs the field initializers below before any constructor code, so every entry
            // here is a live field object; the key comes first and the rest follow the declaration
            // order below.
            m_dbFields = new IDbField[]{
                m_id,
                m_name,
                m_dataGuid,
                m_isLocked,
                m_lockHost,
                m_lockPID,
                m_lockTimeUTC,
                m_writeTimeUTC,
                m_blob,
                m_formatVersion,
                m_dataSourceType,
                m_parentFolderId,
            };
        }

        // Members methods inherited
        public int Id
        {
            get { return m_id.Val; }
            set { m_id.Val = value; }
        }

        public string Name
        {
            get { return m_name.Val; }
            set { m_name.Val = value; }
        }

        public Guid DataGuid
        {
            get { return m_dataGuid.Val; }
            set { m_dataGuid.Val = value; }
        }

        // PS_Boolean
        public bool IsLocked
        {
            get { return m_isLocked.Val; }
            set { m_isLocked.Val = value; }
        }

        public string LockHost
        {
            get { return m_lockHost.Val; }
            set { m_lockHost.Val = value; }
        }

        public int LockPID
        {
            get { return m_lockPID.Val; }
            set { m_lockPID.Val = value; }
        }

        // PS_MicroSecond
        public DateTime LockTimeUTC
        {
            get { return m_lockTimeUTC.Val; }
            set { m_lockTimeUTC.Val = value; }
        }

        // PS_MicroSecond
        public DateTime WriteTimeUTC
        {
            get { return m_writeTimeUTC.Val; }
            set { m_writeTimeUTC.Val = value; }
        }

        // PS_Blob
        public byte[] Blob
        {
            get { return m_blob.Val; }
            set { m_blob.Val = value; }
        }

        public int FormatVersion
        {
            get { return m_formatVersion.Val; }
            set { m_formatVersion.Val = value; }
        }

        // PS_NonNegative
        public int DataSourceType
        {
            get { return m_dataSourceType.Val; }
            set { m_dataSourceType.Val = value; }
        }

        // PS_ReferenceID
        public int ParentFolderId
        {
            get { return m_parentFolderId.Val; }
            set { m_parentFolderId.Val = value; }
        }


        // Returns:  the id of an existing record, or 0.
        public int LookupKey(bool bTransactional, bool bUseLock)
        {
            // The FindKey result replaces m_id even when no record is found, so a key set earlier
            // through Id does not survive a lookup.
            m_id.Val = FindKey(bTransactional, bUseLock, false);
            return m_id.Val;
        }

        // PS_AutoId
        public int Save()
        {
            m_id.Val = Insert(true);
            return m_id.Val;
        }

        // currently only used to locate UNIQUE AutoIds additionally specifiable as Global Ids
        public int SaveUnique(out bool bExisted)
        {
            // Behaves as SaveEntityUnique with keyFlag fixed at 3, but also returns the key.
            m_id.Val = InsertIfNotFound(true, 3, out bExisted);
            return m_id.Val;
        }

        /// <summary>
        /// Same Insert(true) call as Save; the new key is left only in m_id for callers to read
        /// through Id.
        /// </summary>
        public override void SaveEntity()
        {
            // PS_AutoId
            m_id.Val = Insert(true);
        }

        public override void SaveEntityUnique(int keyFlag, out bool bExisted)
        {
            // currently only used to locate UNIQUE AutoIds additionally specifiable as Global Ids
            m_id.Val = InsertIfNotFound(true, keyFlag, out bExisted);
        }

        /// <summary>
        /// The key field alone gets the extra arguments int.MinValue and 1; the other fields pass
        /// only their column name.
        /// </summary>
        private DbField<int> m_id = new DbField<int>("Id", -2147483648, 1);
        private DbField<string> m_name = new DbField<string>("Name");
        private DbField<Guid> m_dataGuid = new DbField<Guid>("DataGuid");
        /// <summary>
        /// Boolean columns use DbBit and byte-array columns DbBlob rather than DbField&lt;T&gt;.
        /// </summary>
        private DbBit m_isLocked = new DbBit("IsLocked");
        private DbField<string> m_lockHost = new DbField<string>("LockHost");
        private DbField<int> m_lockPID = new DbField<int>("LockPID");
        private DbField<DateTime> m_lockTimeUTC = new DbField<DateTime>("LockTimeUTC");
        private DbField<DateTime> m_writeTimeUTC = new DbField<DateTime>("WriteTimeUTC");
        private DbBlob m_blob = new DbBlob("Blob");
        private DbField<int> m_formatVersion = new DbField<int>("FormatVersion");
        private DbField<int> m_dataSourceType = new DbField<int>("DataSourceType");
        private DbField<int> m_parentFolderId = new DbField<int>("ParentFolderId");
    }
}
