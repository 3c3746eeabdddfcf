// One job to reprint: its logged ID, the printed labels to reprint (null for the whole job), and
// where the job printed.
using Seagull.BtSystem.Network;

namespace Seagull.BtSystem.Reprint
{
    public class ReprintRequest
    {
        private readonly int m_printJobId;
        private readonly int[] m_labelIds;
        private readonly string m_jobName;
        private readonly Peer m_server;
        private readonly string m_printer;
        private readonly bool m_printToFile;
        private readonly string m_fileName;

        public ReprintRequest(int printJobId, int[] labelIds, string jobName, Peer server, string printer,
            bool printToFile, string fileName)
        {
            m_printJobId = printJobId;
            m_labelIds = labelIds;
            m_jobName = jobName;
            m_server = server;
            m_printer = printer;
            m_printToFile = printToFile;
            m_fileName = fileName;
        }

        public int PrintJobID { get { return m_printJobId; } }
        public int[] LabelIds { get { return m_labelIds; } }
        public string JobName { get { return m_jobName; } }
        public Peer Server { get { return m_server; } }
        public string Printer { get { return m_printer; } }
        public bool PrintToFile { get { return m_printToFile; } }
        public string FileName { get { return m_fileName; } }

        public override string ToString()
        {
            return m_labelIds == null ? m_jobName : m_jobName + " (" + m_labelIds.Length + ")";
        }
    }
}
