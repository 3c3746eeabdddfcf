namespace Seagull.BtSystem.DataAccess 
{
    /// <summary>
    /// Record for BtLabelTemplateNames, mapping a template name to TemplateNameID.
    /// </summary>
    public class BtLabelTemplateNamesEntity : BaseDataEntity
    {
        public BtLabelTemplateNamesEntity()
            : base("BtLabelTemplateNames")
        {
            // Both columns must be listed here to be part of the fields the base class handles.
            m_dbFields = new IDbField[]{
                m_templateNameID,
                m_name,
            };
        }

        // Members methods inherited
        public int TemplateNameID
        {
            get { return m_templateNameID.Val; }
            set { m_templateNameID.Val = value; }
        }

        public string Name
        {
            get { return m_name.Val; }
            set { m_name.Val = value; }
        }


        // Returns:  the id of an existing record, or 0.
        public int LookupKey(bool bTransactional, bool bUseLock)
        {
            m_templateNameID.Val = FindKey(bTransactional, bUseLock, false);
            return m_templateNameID.Val;
        }

        // PS_AutoId
        public int Save()
        {
            m_templateNameID.Val = Insert(true);
            return m_templateNameID.Val;
        }

        // currently only used to locate UNIQUE AutoIds additionally specifiable as Global Ids
        public int SaveUnique(out bool bExisted)
        {
            m_templateNameID.Val = InsertIfNotFound(true, 3, out bExisted);
            return m_templateNameID.Val;
        }

        public override void SaveEntity()
        {
            // PS_AutoId
            m_templateNameID.Val = Insert(true);
        }

        public override void SaveEntityUnique(int keyFlag, out bool bExisted)
        {
            // currently only used to locate UNIQUE AutoIds additionally specifiable as Global Ids
            m_templateNameID.Val = InsertIfNotFound(true, keyFlag, out bExisted);
        }

        /// <summary>
        /// The key field carries the -2147483648 and 1 arguments used for every key here.
        /// </summary>
        private DbField<int> m_templateNameID = new DbField<int>("TemplateNameID", -2147483648, 1);
        private DbField<string> m_name = new DbField<string>("Name");
    }
}
