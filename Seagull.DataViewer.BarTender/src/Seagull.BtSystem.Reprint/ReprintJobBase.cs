// The reprints a program collects for the reprint dialog: the jobs and labels, the default server
// and printer, and the database the logged jobs are read from.
using System;
using System.Collections.Generic;
using Seagull.BtSystem.Network;
using Seagull.BtSystem.Support;

namespace Seagull.BtSystem.Reprint
{
    public abstract class ReprintJobBase
    {
        private readonly List<ReprintRequest> m_requests = new List<ReprintRequest>();
        private Peer m_defaultServer;
        private string m_defaultPrinter;
        private PmtMessage[] m_messages;

        public Peer DefaultServer
        {
            get { return m_defaultServer; }
            set { m_defaultServer = value; }
        }

        public string DefaultPrinter
        {
            get { return m_defaultPrinter; }
            set { m_defaultPrinter = value; }
        }

        public IList<ReprintRequest> Requests
        {
            get { return m_requests.AsReadOnly(); }
        }

        /// <summary>
        /// The messages of the last reprint (set by the reprint dialog).
        /// </summary>
        public PmtMessage[] Messages
        {
            get { return m_messages; }
            set { m_messages = value; }
        }

        /// <summary>
        /// The system database's connection string.
        /// </summary>
        public abstract string ConnectionString { get; }

        public bool ContainsReprint(int printJobId)
        {
            return m_requests.Exists(delegate(ReprintRequest r) { return r.PrintJobID == printJobId; });
        }

        /// <summary>
        /// True when a request of the job holds the same labels (the whole job matches a null list only).
        /// </summary>
        public bool ContainsReprint(int printJobId, int[] labelIds)
        {
            return m_requests.Exists(delegate(ReprintRequest r)
            {
                if (r.PrintJobID != printJobId)
                    return false;
                if (r.LabelIds == null || labelIds == null)
                    return r.LabelIds == labelIds;
                return new HashSet<int>(r.LabelIds).SetEquals(labelIds);
            });
        }

        public void AddReprint(int printJobId, int[] labelIds, string jobName, Peer server, string printer,
            bool printToFile, string fileName)
        {
            m_requests.Add(new ReprintRequest(printJobId, labelIds, jobName, server, printer, printToFile, fileName));
        }

        public void AddReprint(int printJobId, string jobName, Peer server, string printer, bool printToFile,
            string fileName)
        {
            AddReprint(printJobId, null, jobName, server, printer, printToFile, fileName);
        }
    }
}
