namespace Seagull.BtSystem.DataAccess 
{
    public class BtObjectNamesEntity : BaseDataEntity
    {
        public BtObjectNamesEntity()
            : base("BtObjectNames")
        {
            m_dbFields = new IDbField[]{
                m_objectNameID,
                m_name,
                m_secondaryKey,
            };
        }

        // Members methods inherited
        public int ObjectNameID
        {
            get { return m_objectNameID.Val; }
            set { m_objectNameID.Val = value; }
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
            // A miss overwrites m_objectNameID too, so ObjectNameID reads the same value
            // afterwards.
            m_objectNameID.Val = FindKey(bTransactional, bUseLock, false);
            return m_objectNameID.Val;
        }

        // PS_AutoId
        public int Save()
        {
            m_objectNameID.Val = Insert(true);
            return m_objectNameID.Val;
        }

        // currently only used to locate UNIQUE AutoIds additionally specifiable as Global Ids
        public int SaveUnique(out bool bExisted)
        {
            // keyFlag is fixed at 3; SaveEntityUnique takes it from the caller instead.
            m_objectNameID.Val = InsertIfNotFound(true, 3, out bExisted);
            return m_objectNameID.Val;
        }

        /// <summary>
        /// Same insert as Save; read the key back through ObjectNameID.
        /// </summary>
        public override void SaveEntity()
        {
            // PS_AutoId
            m_objectNameID.Val = Insert(true);
        }

        public override void SaveEntityUnique(int keyFlag, out bool bExisted)
        {
            // currently only used to locate UNIQUE AutoIds additionally specifiable as Global Ids
            m_objectNameID.Val = InsertIfNotFound(true, keyFlag, out bExisted);
        }

        /// <summary>
        /// Only the key field gets the int.MinValue and 1 arguments; SecondaryKey is a DbBlob.
        /// </summary>
        private DbField<int> m_objectNameID = new DbField<int>("ObjectNameID", -2147483648, 1);
        private DbField<string> m_name = new DbField<string>("Name");
        private DbBlob m_secondaryKey = new DbBlob("SecondaryKey");
    }
}
