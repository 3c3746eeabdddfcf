namespace Seagull.BtSystem.DataAccess 
{
    public class BtObjectChecksumsEntity : BaseDataEntity
    {
        public BtObjectChecksumsEntity()
            : base("BtObjectChecksums")
        {
            // The key is listed first; the other fields follow their declaration order.
            m_dbFields = new IDbField[]{
                m_checksumID,
                m_formatID,
                m_objectNameID,
                m_objectTypeStringID,
                m_value,
            };
        }

        // Members methods inherited
        public int ChecksumID
        {
            get { return m_checksumID.Val; }
            set { m_checksumID.Val = value; }
        }

        public int FormatID
        {
            get { return m_formatID.Val; }
            set { m_formatID.Val = value; }
        }

        public int ObjectNameID
        {
            get { return m_objectNameID.Val; }
            set { m_objectNameID.Val = value; }
        }

        public int ObjectTypeStringID
        {
            get { return m_objectTypeStringID.Val; }
            set { m_objectTypeStringID.Val = value; }
        }

        public int Value
        {
            get { return m_value.Val; }
            set { m_value.Val = value; }
        }


        // Returns:  the id of an existing record, or 0.
        public int LookupKey(bool bTransactional, bool bUseLock)
        {
            // FindKey's result replaces m_checksumID, so a key set before a failed lookup is lost.
            m_checksumID.Val = FindKey(bTransactional, bUseLock, false);
            return m_checksumID.Val;
        }

        // PS_AutoId
        public int Save()
        {
            m_checksumID.Val = Insert(true);
            return m_checksumID.Val;
        }

        // currently only used to locate UNIQUE AutoIds additionally specifiable as Global Ids
        public int SaveUnique(out bool bExisted)
        {
            // Hard-codes keyFlag 3 where SaveEntityUnique takes it as a parameter.
            m_checksumID.Val = InsertIfNotFound(true, 3, out bExisted);
            return m_checksumID.Val;
        }

        /// <summary>
        /// Returns nothing; the inserted key is available afterwards through ChecksumID.
        /// </summary>
        public override void SaveEntity()
        {
            // PS_AutoId
            m_checksumID.Val = Insert(true);
        }

        /// <summary>
        /// bExisted comes straight from InsertIfNotFound.
        /// </summary>
        public override void SaveEntityUnique(int keyFlag, out bool bExisted)
        {
            // currently only used to locate UNIQUE AutoIds additionally specifiable as Global Ids
            m_checksumID.Val = InsertIfNotFound(true, keyFlag, out bExisted);
        }

        /// <summary>
        /// The extra arguments int.MinValue and 1 appear only on this key field.
        /// </summary>
        private DbField<int> m_checksumID = new DbField<int>("ChecksumID", -2147483648, 1);
        private DbField<int> m_formatID = new DbField<int>("FormatID");
        private DbField<int> m_objectNameID = new DbField<int>("ObjectNameID");
        private DbField<int> m_objectTypeStringID = new DbField<int>("ObjectTypeStringID");
        private DbField<int> m_value = new DbField<int>("Value");
    }
}
