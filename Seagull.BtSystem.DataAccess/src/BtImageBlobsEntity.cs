using System;

namespace Seagull.BtSystem.DataAccess 
{
    using System;

    public class BtImageBlobsEntity : BaseDataEntity
    {
        public BtImageBlobsEntity()
            : base("BtImageBlobs")
        {
            m_dbFields = new IDbField[]{
                m_id,
                m_blob,
                m_modifiedUtc,
                m_secondaryKey,
                m_type,
            };
        }

        // Members methods inherited
        public int Id
        {
            get { return m_id.Val; }
            set { m_id.Val = value; }
        }

        public byte[] Blob
        {
            get { return m_blob.Val; }
            set { m_blob.Val = value; }
        }

        /// <summary>
        /// Kept as a raw Int64, not a DateTime, so any conversion is left to callers.
        /// </summary>
        public Int64 ModifiedUtc
        {
            get { return m_modifiedUtc.Val; }
            set { m_modifiedUtc.Val = value; }
        }

        // PS_Blob
        public byte[] SecondaryKey
        {
            get { return m_secondaryKey.Val; }
            set { m_secondaryKey.Val = value; }
        }

        public string Type
        {
            get { return m_type.Val; }
            set { m_type.Val = value; }
        }


        // Returns:  the id of an existing record, or 0.
        public int LookupKey(bool bTransactional, bool bUseLock)
        {
            // Overwrites m_id with FindKey's result, so Id reads the same value afterwards.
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
            // keyFlag is fixed at 3 here; SaveEntityUnique lets the caller choose it.
            m_id.Val = InsertIfNotFound(true, 3, out bExisted);
            return m_id.Val;
        }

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
        /// Only the key field is given the extra int.MinValue and 1 arguments.
        /// </summary>
        private DbField<int> m_id = new DbField<int>("Id", -2147483648, 1);
        private DbBlob m_blob = new DbBlob("Blob");
        private DbField<Int64> m_modifiedUtc = new DbField<Int64>("ModifiedUtc");
        private DbBlob m_secondaryKey = new DbBlob("SecondaryKey");
        private DbField<string> m_type = new DbField<string>("Type");
    }
}
