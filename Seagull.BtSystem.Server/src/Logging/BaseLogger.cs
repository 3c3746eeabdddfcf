using System;
using Seagull.BtSystem.DataAccess;

namespace Seagull.BtSystem.Server
{
    /// <summary>
    /// Stores one engine response in the system database. Store looks the response up and stores
    /// it through the logger's operations; a failed Store leaves the logger in retry mode, so that
    /// the next Store resumes with the stages that are still missing.
    /// </summary>
    [Serializable]
    internal abstract class BaseLogger
    {
        [NonSerialized]
        protected EntityConnection m_connection;
        [NonSerialized]
        protected IDataEntity m_mainEntity;
        protected int m_printJobID = int.MinValue;
        protected bool m_bRetry;
        [NonSerialized]
        protected Exception m_opException;
        [NonSerialized]
        protected XmlResponse m_xmlResponse;
        [NonSerialized]
        protected ResponseCommandPrint m_xmlSubmission;
        [NonSerialized]
        protected ResponseCommandPrintPrintDataSummary m_xmlSummary;

        public Exception OpException { get { return m_opException; } }
        public bool IsRetry { get { return m_bRetry; } }
        internal EntityConnection Connection { get { return m_connection; } }
        internal XmlResponse Response { get { return m_xmlResponse; } }
        internal ResponseCommandPrintPrintDataSummary Summary { get { return m_xmlSummary; } }

        /// <summary>The response to store and the print (or reprint) of it that is logged.</summary>
        public void SetResponse(XmlResponse response, ResponseCommandPrint submission)
        {
            m_xmlResponse = response;
            m_xmlSubmission = submission;
            m_xmlSummary = (submission != null && submission.PrintData != null) ? submission.PrintData.Summary : null;
        }

        /// <summary>Stores the response; false when a stage failed (OpException tells why).</summary>
        public bool Store()
        {
            bool bStored = CreateEntities() && SafeOperation(new EntityOperation(StoreOperation), null);
            if (!bStored)
                m_bRetry = true;
            return bStored;
        }

        /// <summary>Runs one step; an exception is kept in OpException, the open transaction rolled back, and false returned.</summary>
        protected bool SafeOperation(EntityOperation operation, object clientData)
        {
            try
            {
                m_opException = null;
                return operation(clientData);
            }
            catch (Exception e)
            {
                m_opException = e;
                if (m_connection != null)
                {
                    try
                    {
                        m_connection.RollbackTransaction();
                    }
                    catch (Exception)
                    {
                    }
                }
                return false;
            }
        }

        /// <summary>True when the row of this response is already in the database (m_printJobID is then set).</summary>
        public bool Lookup(bool bNewConnection)
        {
            if (bNewConnection && m_connection != null)
            {
                m_connection.Dispose();
                m_connection = null;
            }
            if (!PopulateEntitiesForLookup())
                return false;
            return SafeOperation(new EntityOperation(LookupOperation), null);
        }

        protected bool IsDbConnectionBroken()
        {
            return m_opException != null && EntityException.IsConnectionBroken(m_opException);
        }

        protected bool IsDuplicateInsertAttempt()
        {
            return m_opException != null && EntityException.IsDuplicateRecord(m_opException);
        }

        public virtual bool CreateEntities()
        {
            if (m_connection == null)
                m_connection = EntityFactory.CreateConnection(true);
            return m_connection != null;
        }

        /// <summary>Approximate bytes held: the job id and the retry flag.</summary>
        public virtual int DataSize()
        {
            return sizeof(int) + sizeof(bool);
        }

        public virtual void Reset()
        {
            m_printJobID = int.MinValue;
            m_bRetry = false;
            m_opException = null;
            m_mainEntity = null;
        }

        protected abstract bool LookupOperation(object clientData);
        protected abstract bool StoreOperation(object clientData);
        protected abstract bool PopulateEntitiesForLookup();
        protected abstract bool PopulateEntitiesForStore();
    }
}
