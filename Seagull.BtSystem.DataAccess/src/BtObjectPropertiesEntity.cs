namespace Seagull.BtSystem.DataAccess 
{
    public class BtObjectPropertiesEntity : BaseDataEntity
    {
        public BtObjectPropertiesEntity()
            : base("BtObjectProperties")
        {
            // Entries are already-built field objects, since field initializers run before the
            // constructor; the key is first.
            m_dbFields = new IDbField[]{
                m_objectPropertyID,
                m_objectID,
                m_objectNameID,
                m_objectPropertyValueID,
            };
        }

        // Members methods inherited
        public int ObjectPropertyID
        {
            get { return m_objectPropertyID.Val; }
            set { m_objectPropertyID.Val = value; }
        }

        public int ObjectID
        {
            get { return m_objectID.Val; }
            set { m_objectID.Val = value; }
        }

        public int ObjectNameID
        {
            get { return m_objectNameID.Val; }
            set { m_objectNameID.Val = value; }
        }

        public int ObjectPropertyValueID
        {
            get { return m_objectPropertyValueID.Val; }
            set { m_objectPropertyValueID.Val = value; }
        }


        // Returns:  the id of an existing record, or 0.
        public int LookupKey(bool bTransactional, bool bUseLock)
        {
            // FindKey's result replaces any ObjectPropertyID set earlier, including on a miss.
            m_objectPropertyID.Val = FindKey(bTransactional, bUseLock, false);
            return m_objectPropertyID.Val;
        }

        // PS_AutoId
        public int Save()
        {
            m_objectPropertyID.Val = Insert(true);
            return m_objectPropertyID.Val;
        }

        // currently only used to locate UNIQUE AutoIds additionally specifiable as Global Ids
        public int SaveUnique(out bool bExisted)
        {
            // Passes keyFlag 3; SaveEntityUnique accepts any flag from its caller.
            m_objectPropertyID.Val = InsertIfNotFound(true, 3, out bExisted);
            return m_objectPropertyID.Val;
        }

        /// <summary>
        /// Same Insert(true) call as Save, without a return value.
        /// </summary>
        public override void SaveEntity()
        {
            // PS_AutoId
            m_objectPropertyID.Val = Insert(true);
        }

        public override void SaveEntityUnique(int keyFlag, out bool bExisted)
        {
            // currently only used to locate UNIQUE AutoIds additionally specifiable as Global Ids
            m_objectPropertyID.Val = InsertIfNotFound(true, keyFlag, out bExisted);
        }

        /// <summary>
        /// Only the key field is built with the extra int.MinValue and 1 arguments.
        /// </summary>
        private DbField<int> m_objectPropertyID = new DbField<int>("ObjectPropertyID", -2147483648, 1);
        private DbField<int> m_objectID = new DbField<int>("ObjectID");
        private DbField<int> m_objectNameID = new DbField<int>("ObjectNameID");
        private DbField<int> m_objectPropertyValueID = new DbField<int>("ObjectPropertyValueID");
    }
}
