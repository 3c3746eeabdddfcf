/*
 * Maps a row of the BtLicenseServerCheck table, with LicenseServerID as the key that lookups and
 * saves fill in, alongside a print-job id, an async flag, result and reason ids, and Retries and
 * Timout counts. Properties forward to field objects gathered in m_dbFields; each lookup or save
 * writes the base-class result back into m_licenseServerID.
 */
namespace Seagull.BtSystem.DataAccess 
{
    public class BtLicenseServerCheckEntity : BaseDataEntity
    {
        public BtLicenseServerCheckEntity()
            : base("BtLicenseServerCheck")
        {
            // Field initializers run before this constructor body, so all seven entries are
            // already constructed; LicenseServerID is first.
            m_dbFields = new IDbField[]{
                m_licenseServerID,
                m_printJobID,
                m_asyncCheck,
                m_checkResultID,
                m_checkTypeReasonStringID,
                m_retries,
                m_timout,
            };
        }

        // Members methods inherited
        public int LicenseServerID
        {
            get { return m_licenseServerID.Val; }
            set { m_licenseServerID.Val = value; }
        }

        public int PrintJobID
        {
            get { return m_printJobID.Val; }
            set { m_printJobID.Val = value; }
        }

        // PS_Boolean
        public bool AsyncCheck
        {
            get { return m_asyncCheck.Val; }
            set { m_asyncCheck.Val = value; }
        }

        public int CheckResultID
        {
            get { return m_checkResultID.Val; }
            set { m_checkResultID.Val = value; }
        }

        public int CheckTypeReasonStringID
        {
            get { return m_checkTypeReasonStringID.Val; }
            set { m_checkTypeReasonStringID.Val = value; }
        }

        public int Retries
        {
            get { return m_retries.Val; }
            set { m_retries.Val = value; }
        }

        public int Timout
        {
            get { return m_timout.Val; }
            set { m_timout.Val = value; }
        }


        // Returns:  the id of an existing record, or 0.
        public int LookupKey(bool bTransactional, bool bUseLock)
        {
            // Only m_licenseServerID receives the FindKey result; PrintJobID is left as set.
            m_licenseServerID.Val = FindKey(bTransactional, bUseLock, false);
            return m_licenseServerID.Val;
        }

        // PS_AutoId
        public int Save()
        {
            m_licenseServerID.Val = Insert(true);
            return m_licenseServerID.Val;
        }

        // currently only used to locate UNIQUE AutoIds additionally specifiable as Global Ids
        public int SaveUnique(out bool bExisted)
        {
            // Fixed keyFlag of 3; use SaveEntityUnique to pass another.
            m_licenseServerID.Val = InsertIfNotFound(true, 3, out bExisted);
            return m_licenseServerID.Val;
        }

        /// <summary>
        /// Same Insert(true) as Save without returning the key.
        /// </summary>
        public override void SaveEntity()
        {
            // PS_AutoId
            m_licenseServerID.Val = Insert(true);
        }

        public override void SaveEntityUnique(int keyFlag, out bool bExisted)
        {
            // currently only used to locate UNIQUE AutoIds additionally specifiable as Global Ids
            m_licenseServerID.Val = InsertIfNotFound(true, keyFlag, out bExisted);
        }

        private DbField<int> m_licenseServerID = new DbField<int>("LicenseServerID", -2147483648, 1);
        /// <summary>
        /// PrintJobID is built with the same int.MinValue and 1 arguments as the key field, though
        /// only its property setter changes it here.
        /// </summary>
        private DbField<int> m_printJobID = new DbField<int>("PrintJobID", -2147483648, 1);
        /// <summary>
        /// The Boolean column uses DbBit rather than DbField&lt;bool&gt;.
        /// </summary>
        private DbBit m_asyncCheck = new DbBit("AsyncCheck");
        private DbField<int> m_checkResultID = new DbField<int>("CheckResultID");
        private DbField<int> m_checkTypeReasonStringID = new DbField<int>("CheckTypeReasonStringID");
        private DbField<int> m_retries = new DbField<int>("Retries");
        private DbField<int> m_timout = new DbField<int>("Timout");
    }
}
