namespace Seagull.BtSystem.DataAccess 
{
    public class BtPageTemplatesEntity : BaseDataEntity
    {
        public BtPageTemplatesEntity()
            : base("BtPageTemplates")
        {
            m_dbFields = new IDbField[]{
                m_pageTemplateID,
                m_printJobID,
                m_printedPageNumber,
                m_isBack,
            };
        }

        // Members methods inherited
        public int PageTemplateID
        {
            get { return m_pageTemplateID.Val; }
            set { m_pageTemplateID.Val = value; }
        }

        public int PrintJobID
        {
            get { return m_printJobID.Val; }
            set { m_printJobID.Val = value; }
        }

        /// <summary>
        /// No range is enforced on the page number here.
        /// </summary>
        public int PrintedPageNumber
        {
            get { return m_printedPageNumber.Val; }
            set { m_printedPageNumber.Val = value; }
        }

        // PS_Boolean
        public bool IsBack
        {
            get { return m_isBack.Val; }
            set { m_isBack.Val = value; }
        }


        // Returns:  the id of an existing record, or 0.
        public int LookupKey(bool bTransactional, bool bUseLock)
        {
            // FindKey's result replaces m_pageTemplateID even on a miss.
            m_pageTemplateID.Val = FindKey(bTransactional, bUseLock, false);
            return m_pageTemplateID.Val;
        }

        // PS_AutoId
        public int Save()
        {
            m_pageTemplateID.Val = Insert(true);
            return m_pageTemplateID.Val;
        }

        // currently only used to locate UNIQUE AutoIds additionally specifiable as Global Ids
        public int SaveUnique(out bool bExisted)
        {
            // keyFlag 3 is fixed here; SaveEntityUnique passes the caller's flag.
            m_pageTemplateID.Val = InsertIfNotFound(true, 3, out bExisted);
            return m_pageTemplateID.Val;
        }

        /// <summary>
        /// Same Insert(true) as Save; read the key back through PageTemplateID.
        /// </summary>
        public override void SaveEntity()
        {
            // PS_AutoId
            m_pageTemplateID.Val = Insert(true);
        }

        public override void SaveEntityUnique(int keyFlag, out bool bExisted)
        {
            // currently only used to locate UNIQUE AutoIds additionally specifiable as Global Ids
            m_pageTemplateID.Val = InsertIfNotFound(true, keyFlag, out bExisted);
        }

        /// <summary>
        /// Only the key field carries the int.MinValue and 1 arguments.
        /// </summary>
        private DbField<int> m_pageTemplateID = new DbField<int>("PageTemplateID", -2147483648, 1);
        private DbField<int> m_printJobID = new DbField<int>("PrintJobID");
        private DbField<int> m_printedPageNumber = new DbField<int>("PrintedPageNumber");
        /// <summary>
        /// The Boolean column uses DbBit.
        /// </summary>
        private DbBit m_isBack = new DbBit("IsBack");
    }
}
