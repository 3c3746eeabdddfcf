using System;

namespace Seagull.BtSystem.DataAccess 
{
    using System;

    public class BtObjectPropertyValuesEntity : BaseDataEntity
    {
        public BtObjectPropertyValuesEntity()
            : base("BtObjectPropertyValues")
        {
            m_dbFields = new IDbField[]{
                m_objectPropertyValueID,
                m_secondaryKey,
                m_string,
            };
        }

        // Members methods inherited
        public int ObjectPropertyValueID
        {
            get { return m_objectPropertyValueID.Val; }
            set { m_objectPropertyValueID.Val = value; }
        }

        // PS_Blob
        public byte[] SecondaryKey
        {
            get { return m_secondaryKey.Val; }
            set { m_secondaryKey.Val = value; }
        }

        /// <summary>
        /// The property name String matches the column name passed to its field.
        /// </summary>
        public string String
        {
            get { return m_string.Val; }
            set { m_string.Val = value; }
        }


        // Returns:  the id of an existing record, or 0.
        public int LookupKey(bool bTransactional, bool bUseLock)
        {
            // The key is replaced even when the lookup finds nothing.
            m_objectPropertyValueID.Val = FindKey(bTransactional, bUseLock, false);
            return m_objectPropertyValueID.Val;
        }

        // PS_AutoId
        public int Save()
        {
            m_objectPropertyValueID.Val = Insert(true);
            return m_objectPropertyValueID.Val;
        }

        // currently only used to locate UNIQUE AutoIds additionally specifiable as Global Ids
        public int SaveUnique(out bool bExisted)
        {
            // keyFlag is fixed at 3 here and chosen by the caller in SaveEntityUnique.
            m_objectPropertyValueID.Val = InsertIfNotFound(true, 3, out bExisted);
            return m_objectPropertyValueID.Val;
        }

        public override void SaveEntity()
        {
            // PS_AutoId
            m_objectPropertyValueID.Val = Insert(true);
        }

        /// <summary>
        /// bExisted is whatever InsertIfNotFound reports.
        /// </summary>
        public override void SaveEntityUnique(int keyFlag, out bool bExisted)
        {
            // currently only used to locate UNIQUE AutoIds additionally specifiable as Global Ids
            m_objectPropertyValueID.Val = InsertIfNotFound(true, keyFlag, out bExisted);
        }

        /// <summary>
        /// Only this key field carries the int.MinValue and 1 arguments.
        /// </summary>
        private DbField<int> m_objectPropertyValueID = new DbField<int>("ObjectPropertyValueID", -2147483648, 1);
        private DbBlob m_secondaryKey = new DbBlob("SecondaryKey");
        private DbField<string> m_string = new DbField<string>("String");
    }
}
