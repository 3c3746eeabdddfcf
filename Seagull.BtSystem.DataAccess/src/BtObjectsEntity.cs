namespace Seagull.BtSystem.DataAccess 
{
    public class BtObjectsEntity : BaseDataEntity
    {
        public BtObjectsEntity()
            : base("BtObjects")
        {
            // ObjectID leads the list; the rest follow the field declarations below.
            m_dbFields = new IDbField[]{
                m_objectID,
                m_imageKey,
                m_objectNameID,
                m_objectParentTypeStringID,
                m_objectTypeStringID,
                m_pageTemplateID,
                m_printedLabelID,
            };
        }

        // Members methods inherited
        public int ObjectID
        {
            get { return m_objectID.Val; }
            set { m_objectID.Val = value; }
        }

        // PS_Blob
        public byte[] ImageKey
        {
            get { return m_imageKey.Val; }
            set { m_imageKey.Val = value; }
        }

        public int ObjectNameID
        {
            get { return m_objectNameID.Val; }
            set { m_objectNameID.Val = value; }
        }

        public int ObjectParentTypeStringID
        {
            get { return m_objectParentTypeStringID.Val; }
            set { m_objectParentTypeStringID.Val = value; }
        }

        public int ObjectTypeStringID
        {
            get { return m_objectTypeStringID.Val; }
            set { m_objectTypeStringID.Val = value; }
        }

        /// <summary>
        /// PageTemplateID and PrintedLabelID are plain ints here; nothing in this class checks them
        /// against other tables.
        /// </summary>
        public int PageTemplateID
        {
            get { return m_pageTemplateID.Val; }
            set { m_pageTemplateID.Val = value; }
        }

        public int PrintedLabelID
        {
            get { return m_printedLabelID.Val; }
            set { m_printedLabelID.Val = value; }
        }


        // Returns:  the id of an existing record, or 0.
        public int LookupKey(bool bTransactional, bool bUseLock)
        {
            // Even a failed lookup overwrites m_objectID with FindKey's result.
            m_objectID.Val = FindKey(bTransactional, bUseLock, false);
            return m_objectID.Val;
        }

        // PS_AutoId
        public int Save()
        {
            m_objectID.Val = Insert(true);
            return m_objectID.Val;
        }

        // currently only used to locate UNIQUE AutoIds additionally specifiable as Global Ids
        public int SaveUnique(out bool bExisted)
        {
            // keyFlag is hard-coded to 3, unlike SaveEntityUnique.
            m_objectID.Val = InsertIfNotFound(true, 3, out bExisted);
            return m_objectID.Val;
        }

        /// <summary>
        /// Inserts like Save but leaves the new key in m_objectID only.
        /// </summary>
        public override void SaveEntity()
        {
            // PS_AutoId
            m_objectID.Val = Insert(true);
        }

        public override void SaveEntityUnique(int keyFlag, out bool bExisted)
        {
            // currently only used to locate UNIQUE AutoIds additionally specifiable as Global Ids
            m_objectID.Val = InsertIfNotFound(true, keyFlag, out bExisted);
        }

        /// <summary>
        /// Only the key field passes the extra int.MinValue and 1 arguments.
        /// </summary>
        private DbField<int> m_objectID = new DbField<int>("ObjectID", -2147483648, 1);
        /// <summary>
        /// The image key is a DbBlob, so it holds a byte array rather than a typed value.
        /// </summary>
        private DbBlob m_imageKey = new DbBlob("ImageKey");
        private DbField<int> m_objectNameID = new DbField<int>("ObjectNameID");
        private DbField<int> m_objectParentTypeStringID = new DbField<int>("ObjectParentTypeStringID");
        private DbField<int> m_objectTypeStringID = new DbField<int>("ObjectTypeStringID");
        private DbField<int> m_pageTemplateID = new DbField<int>("PageTemplateID");
        private DbField<int> m_printedLabelID = new DbField<int>("PrintedLabelID");
    }
}
