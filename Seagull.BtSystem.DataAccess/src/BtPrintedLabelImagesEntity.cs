namespace Seagull.BtSystem.DataAccess 
{
    public class BtPrintedLabelImagesEntity : BaseDataEntity
    {
        public BtPrintedLabelImagesEntity()
            : base("BtPrintedLabelImages")
        {
            // Field initializers have run before this body, so each entry is a constructed field;
            // the key is first.
            m_dbFields = new IDbField[]{
                m_labelImageID,
                m_imageBlob,
                m_imageType,
                m_printedLabelID,
            };
        }

        // Members methods inherited
        public int LabelImageID
        {
            get { return m_labelImageID.Val; }
            set { m_labelImageID.Val = value; }
        }

        // PS_Blob
        public byte[] ImageBlob
        {
            get { return m_imageBlob.Val; }
            set { m_imageBlob.Val = value; }
        }

        public string ImageType
        {
            get { return m_imageType.Val; }
            set { m_imageType.Val = value; }
        }

        public int PrintedLabelID
        {
            get { return m_printedLabelID.Val; }
            set { m_printedLabelID.Val = value; }
        }


        // Returns:  the id of an existing record, or 0.
        public int LookupKey(bool bTransactional, bool bUseLock)
        {
            // A miss still overwrites m_labelImageID.
            m_labelImageID.Val = FindKey(bTransactional, bUseLock, false);
            return m_labelImageID.Val;
        }

        // PS_AutoId
        public int Save()
        {
            m_labelImageID.Val = Insert(true);
            return m_labelImageID.Val;
        }

        // currently only used to locate UNIQUE AutoIds additionally specifiable as Global Ids
        public int SaveUnique(out bool bExisted)
        {
            // Fixed keyFlag of 3; SaveEntityUnique takes the flag as a parameter.
            m_labelImageID.Val = InsertIfNotFound(true, 3, out bExisted);
            return m_labelImageID.Val;
        }

        /// <summary>
        /// Inserts like Save but returns nothing; the key stays in m_labelImageID.
        /// </summary>
        public override void SaveEntity()
        {
            // PS_AutoId
            m_labelImageID.Val = Insert(true);
        }

        public override void SaveEntityUnique(int keyFlag, out bool bExisted)
        {
            // currently only used to locate UNIQUE AutoIds additionally specifiable as Global Ids
            m_labelImageID.Val = InsertIfNotFound(true, keyFlag, out bExisted);
        }

        /// <summary>
        /// Only the key field gets the extra int.MinValue and 1 arguments.
        /// </summary>
        private DbField<int> m_labelImageID = new DbField<int>("LabelImageID", -2147483648, 1);
        private DbBlob m_imageBlob = new DbBlob("ImageBlob");
        private DbField<string> m_imageType = new DbField<string>("ImageType");
        private DbField<int> m_printedLabelID = new DbField<int>("PrintedLabelID");
    }
}
