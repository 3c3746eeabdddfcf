using System;

namespace Seagull.BtSystem.DataAccess
{
    /// <summary>
    /// Record for ScSecurityEvents, one row per logged security event.
    /// </summary>
    public class ScSecurityEventsEntity : BaseDataEntity
    {
        /// <summary>
        /// Key column, overwritten by each lookup and save method.
        /// </summary>
        DbField<Int32> m_securityEventID = new DbField<Int32>("SecurityEventID", int.MinValue, 1);
        /// <summary>
        /// Application is an Int32 column with no ID suffix, unlike the other Int32 references
        /// here.
        /// </summary>
        DbField<Int32> m_application = new DbField<Int32>("Application");
        DbField<Int32> m_permission = new DbField<Int32>("Permission");
        DbField<Int32> m_eventTypeID = new DbField<Int32>("EventTypeID");
        DbField<Int32> m_userID = new DbField<Int32>("UserID");
        DbField<Int32> m_loginOverrideID = new DbField<Int32>("LoginOverrideID");
        DbField<Int32> m_digitalSignatureID = new DbField<Int32>("DigitalSignatureID");
        DbField<Int32> m_serverID = new DbField<Int32>("ServerID");
        /// <summary>
        /// EventDateTime and EventUTC are Int64 columns, passed through unchanged.
        /// </summary>
        DbField<Int64> m_eventDateTime = new DbField<Int64>("EventDateTime");
        DbField<Int64> m_eventUTC = new DbField<Int64>("EventUTC");

        public ScSecurityEventsEntity()
            : base("ScSecurityEvents")
        {
            // Ten fields in declaration order, all constructed before this body runs.
            m_dbFields = new IDbField[] { m_securityEventID, m_application, m_permission, m_eventTypeID, m_userID, m_loginOverrideID, m_digitalSignatureID, m_serverID, m_eventDateTime, m_eventUTC };
        }

        // Properties
        //
        public Int32 SecurityEventID { get { return m_securityEventID.Val; } set { m_securityEventID.Val = value; } }
        public Int32 Application { get { return m_application.Val; } set { m_application.Val = value; } }
        public Int32 Permission { get { return m_permission.Val; } set { m_permission.Val = value; } }
        public Int32 EventTypeID { get { return m_eventTypeID.Val; } set { m_eventTypeID.Val = value; } }
        public Int32 UserID { get { return m_userID.Val; } set { m_userID.Val = value; } }
        public Int32 LoginOverrideID { get { return m_loginOverrideID.Val; } set { m_loginOverrideID.Val = value; } }
        public Int32 DigitalSignatureID { get { return m_digitalSignatureID.Val; } set { m_digitalSignatureID.Val = value; } }
        public Int32 ServerID { get { return m_serverID.Val; } set { m_serverID.Val = value; } }
        public Int64 EventDateTime { get { return m_eventDateTime.Val; } set { m_eventDateTime.Val = value; } }
        public Int64 EventUTC { get { return m_eventUTC.Val; } set { m_eventUTC.Val = value; } }

        // Methods: LookupKey, Save, SaveUnique, SaveEntity, SaveEntityUnique
        //
        public Int32 LookupKey(bool bTransactional, bool bUseLock)
        {
            // FindKey's result replaces SecurityEventID and is returned.
            return m_securityEventID.Val = FindKey(bTransactional, bUseLock, false);
        }

        public Int32 Save()
        {
            return m_securityEventID.Val = Insert(true);
        }

        public Int32 SaveUnique(out bool bExisted)
        {
            // DbFlags.Selected sets the match; bExisted tells whether the event row existed.
            return m_securityEventID.Val = InsertIfNotFound(true, DbFlags.Selected, out bExisted);
        }

        public override void SaveEntity()
        {
            // The same insert as Save, but the key is kept only in SecurityEventID.
            m_securityEventID.Val = Insert(true);
        }

        public override void SaveEntityUnique(int keyFlag, out bool bExisted)
        {
            // The caller supplies the key flag.
            m_securityEventID.Val = InsertIfNotFound(true, keyFlag, out bExisted);
        }
    }
}
