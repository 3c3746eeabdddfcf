using System;

namespace Seagull.BtSystem.DataAccess 
{
    using System;

    public class BtJobStatusEntity : BaseDataEntity
    {
        public BtJobStatusEntity()
            : base("BtJobStatus")
        {
            // The key field is listed first; the field initializers have already run, so no entry
            // is null.
            m_dbFields = new IDbField[]{
                m_jobStatusID,
                m_changeDateTime,
                m_changeDaylightSavings,
                m_jobStateID,
                m_printerStatusID,
                m_printJobID,
                m_timeZone,
                m_uTC,
            };
        }

        // Members methods inherited
        public int JobStatusID
        {
            get { return m_jobStatusID.Val; }
            set { m_jobStatusID.Val = value; }
        }

        // PS_Time_t
        public Int64 ChangeDateTime
        {
            // Stored as Int64 rather than DateTime, like UTC below.
            get { return m_changeDateTime.Val; }
            set { m_changeDateTime.Val = value; }
        }

        // PS_Boolean
        public bool ChangeDaylightSavings
        {
            get { return m_changeDaylightSavings.Val; }
            set { m_changeDaylightSavings.Val = value; }
        }

        public int JobStateID
        {
            get { return m_jobStateID.Val; }
            set { m_jobStateID.Val = value; }
        }

        public int PrinterStatusID
        {
            get { return m_printerStatusID.Val; }
            set { m_printerStatusID.Val = value; }
        }

        public int PrintJobID
        {
            get { return m_printJobID.Val; }
            set { m_printJobID.Val = value; }
        }

        /// <summary>
        /// A plain int with no unit or range enforced here.
        /// </summary>
        public int TimeZone
        {
            get { return m_timeZone.Val; }
            set { m_timeZone.Val = value; }
        }

        // PS_Time_t
        public Int64 UTC
        {
            get { return m_uTC.Val; }
            set { m_uTC.Val = value; }
        }


        // Returns:  the id of an existing record, or 0.
        public int LookupKey(bool bTransactional, bool bUseLock)
        {
            // A miss still overwrites m_jobStatusID, discarding any key set before.
            m_jobStatusID.Val = FindKey(bTransactional, bUseLock, false);
            return m_jobStatusID.Val;
        }

        // PS_AutoId
        public int Save()
        {
            m_jobStatusID.Val = Insert(true);
            return m_jobStatusID.Val;
        }

        // currently only used to locate UNIQUE AutoIds additionally specifiable as Global Ids
        public int SaveUnique(out bool bExisted)
        {
            // Passes keyFlag 3, the value SaveEntityUnique otherwise takes from its caller.
            m_jobStatusID.Val = InsertIfNotFound(true, 3, out bExisted);
            return m_jobStatusID.Val;
        }

        /// <summary>
        /// Same insert as Save, but the caller reads the new key from JobStatusID.
        /// </summary>
        public override void SaveEntity()
        {
            // PS_AutoId
            m_jobStatusID.Val = Insert(true);
        }

        public override void SaveEntityUnique(int keyFlag, out bool bExisted)
        {
            // currently only used to locate UNIQUE AutoIds additionally specifiable as Global Ids
            m_jobStatusID.Val = InsertIfNotFound(true, keyFlag, out bExisted);
        }

        /// <summary>
        /// Only this key field is built with the extra int.MinValue and 1 arguments.
        /// </summary>
        private DbField<int> m_jobStatusID = new DbField<int>("JobStatusID", -2147483648, 1);
        private DbField<Int64> m_changeDateTime = new DbField<Int64>("ChangeDateTime");
        private DbBit m_changeDaylightSavings = new DbBit("ChangeDaylightSavings");
        private DbField<int> m_jobStateID = new DbField<int>("JobStateID");
        private DbField<int> m_printerStatusID = new DbField<int>("PrinterStatusID");
        private DbField<int> m_printJobID = new DbField<int>("PrintJobID");
        private DbField<int> m_timeZone = new DbField<int>("TimeZone");
        private DbField<Int64> m_uTC = new DbField<Int64>("UTC");
    }
}
