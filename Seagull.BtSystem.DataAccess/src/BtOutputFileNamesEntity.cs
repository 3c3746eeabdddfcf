namespace Seagull.BtSystem.DataAccess 
{
    public class BtOutputFileNamesEntity : BaseDataEntity
    {
        public BtOutputFileNamesEntity()
            : base("BtOutputFileNames")
        {
            m_dbFields = new IDbField[]{
                m_fileNameID,
                m_name,
                m_secondaryKey,
            };
        }

        // Members methods inherited
        public int FileNameID
        {
            get { return m_fileNameID.Val; }
            set { m_fileNameID.Val = value; }
        }

        public string Name
        {
            get { return m_name.Val; }
            set { m_name.Val = value; }
        }

        // PS_Blob
        public byte[] SecondaryKey
        {
            get { return m_secondaryKey.Val; }
            set { m_secondaryKey.Val = value; }
        }


        // Returns:  the id of an existing record, or 0.
        public int LookupKey(bool bTransactional, bool bUseLock)
        {
            // A failed lookup also overwrites m_fileNameID, dropping any key set before.
            m_fileNameID.Val = FindKey(bTransactional, bUseLock, false);
            return m_fileNameID.Val;
        }

        // PS_AutoId
        public int Save()
        {
            m_fileNameID.Val = Insert(true);
            return m_fileNameID.Val;
        }

        // currently only used to locate UNIQUE AutoIds additionally specifiable as Global Ids
        public int SaveUnique(out bool bExisted)
        {
            // Uses keyFlag 3; SaveEntityUnique lets the caller choose.
            m_fileNameID.Val = InsertIfNotFound(true, 3, out bExisted);
            return m_fileNameID.Val;
        }

        /// <summary>
        /// Same insert as Save; the key is read back through FileNameID.
        /// </summary>
        public override void SaveEntity()
        {
            // PS_AutoId
            m_fileNameID.Val = Insert(true);
        }

        /// <summary>
        /// bExisted is set by InsertIfNotFound.
        /// </summary>
        public override void SaveEntityUnique(int keyFlag, out bool bExisted)
        {
            // currently only used to locate UNIQUE AutoIds additionally specifiable as Global Ids
            m_fileNameID.Val = InsertIfNotFound(true, keyFlag, out bExisted);
        }

        /// <summary>
        /// Only the key field gets the extra int.MinValue and 1 arguments.
        /// </summary>
        private DbField<int> m_fileNameID = new DbField<int>("FileNameID", -2147483648, 1);
        private DbField<string> m_name = new DbField<string>("Name");
        private DbBlob m_secondaryKey = new DbBlob("SecondaryKey");
    }
}
