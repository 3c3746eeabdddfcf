using System;

namespace Seagull.BtSystem.DataAccess
{
    /// <summary>
    /// Record for MessageLog, one row per message event, shared by GUID.
    /// </summary>
    public class MessageLogEntity : BaseDataEntity
    {
        /// <summary>
        /// Key column, written by every lookup and save method.
        /// </summary>
        DbField<Int32> m_messageEventID = new DbField<Int32>("MessageEventID", int.MinValue, 1);
        DbField<Guid> m_gUID = new DbField<Guid>("GUID");
        DbField<Int32> m_applicationID = new DbField<Int32>("ApplicationID");
        /// <summary>
        /// EventDateTime and UTC are Int64 columns, passed through with no conversion here.
        /// </summary>
        DbField<Int64> m_eventDateTime = new DbField<Int64>("EventDateTime");
        DbField<Int32> m_instanceId = new DbField<Int32>("InstanceId");
        /// <summary>
        /// A second Guid column besides GUID; both hold plain Guid values.
        /// </summary>
        DbField<Guid> m_instanceGUID = new DbField<Guid>("InstanceGUID");
        DbField<Int32> m_number = new DbField<Int32>("Number");
        DbField<Int32> m_serverID = new DbField<Int32>("ServerID");
        /// <summary>
        /// MessageStringID, SeverityStringID, CategoryStringID and ResponseStringID are Int32
        /// values. Nothing here checks that a matching row exists.
        /// </summary>
        DbField<Int32> m_messageStringID = new DbField<Int32>("MessageStringID");
        DbField<Int64> m_uTC = new DbField<Int64>("UTC");
        DbField<Int32> m_severityStringID = new DbField<Int32>("SeverityStringID");
        DbField<Int32> m_categoryStringID = new DbField<Int32>("CategoryStringID");
        DbField<Int32> m_responseStringID = new DbField<Int32>("ResponseStringID");

        public MessageLogEntity()
            : base("MessageLog")
        {
            // Thirteen fields in declaration order, all constructed before this body runs.
            m_dbFields = new IDbField[] { m_messageEventID, m_gUID, m_applicationID, m_eventDateTime, m_instanceId, m_instanceGUID, m_number, m_serverID, m_messageStringID, m_uTC, m_severityStringID, m_categoryStringID, m_responseStringID };
        }

        // Properties
        //
        public Int32 MessageEventID { get { return m_messageEventID.Val; } set { m_messageEventID.Val = value; } }
        public Guid GUID { get { return m_gUID.Val; } set { m_gUID.Val = value; } }
        public Int32 ApplicationID { get { return m_applicationID.Val; } set { m_applicationID.Val = value; } }
        public Int64 EventDateTime { get { return m_eventDateTime.Val; } set { m_eventDateTime.Val = value; } }
        public Int32 InstanceId { get { return m_instanceId.Val; } set { m_instanceId.Val = value; } }
        public Guid InstanceGUID { get { return m_instanceGUID.Val; } set { m_instanceGUID.Val = value; } }
        public Int32 Number { get { return m_number.Val; } set { m_number.Val = value; } }
        public Int32 ServerID { get { return m_serverID.Val; } set { m_serverID.Val = value; } }
        public Int32 MessageStringID { get { return m_messageStringID.Val; } set { m_messageStringID.Val = value; } }
        public Int64 UTC { get { return m_uTC.Val; } set { m_uTC.Val = value; } }
        public Int32 SeverityStringID { get { return m_severityStringID.Val; } set { m_severityStringID.Val = value; } }
        public Int32 CategoryStringID { get { return m_categoryStringID.Val; } set { m_categoryStringID.Val = value; } }
        public Int32 ResponseStringID { get { return m_responseStringID.Val; } set { m_responseStringID.Val = value; } }

        // Methods: LookupKey, Save, SaveUnique, SaveEntity, SaveEntityUnique
        //
        public Int32 LookupKey(bool bTransactional, bool bUseLock)
        {
            // FindKey's result overwrites MessageEventID and is returned.
            return m_messageEventID.Val = FindKey(bTransactional, bUseLock, false);
        }

        public Int32 Save()
        {
            // After Save, MessageEventID holds the key that Insert returned.
            return m_messageEventID.Val = Insert(true);
        }

        public Int32 SaveUnique(out bool bExisted)
        {
            // DbFlags.Selected decides the match; bExisted reports whether a row was found.
            return m_messageEventID.Val = InsertIfNotFound(true, DbFlags.Selected, out bExisted);
        }

        public override void SaveEntity()
        {
            m_messageEventID.Val = Insert(true);
        }

        public override void SaveEntityUnique(int keyFlag, out bool bExisted)
        {
            // The caller picks the key flag.
            m_messageEventID.Val = InsertIfNotFound(true, keyFlag, out bExisted);
        }
    }
}
