// One message of the system (application, number, server, severity, text, category, response), passed to the message log and to callers.
using System;

namespace Seagull.BtSystem.Support
{
    [Serializable]
    public class PmtMessage
    {
        private string m_application = string.Empty;
        private int m_id;
        private string m_server = string.Empty;
        private string m_severity = string.Empty;
        private string m_text = string.Empty;
        private string m_type = string.Empty;
        private string m_messageResponse = string.Empty;

        public PmtMessage()
        {
        }

        public string Application { get { return m_application; } set { m_application = value; } }
        public int Id { get { return m_id; } set { m_id = value; } }
        public string Server { get { return m_server; } set { m_server = value; } }
        public string Severity { get { return m_severity; } set { m_severity = value; } }
        public string Text { get { return m_text; } set { m_text = value; } }
        /// <summary>The message's category.</summary>
        public string Type { get { return m_type; } set { m_type = value; } }
        public string MessageResponse { get { return m_messageResponse; } set { m_messageResponse = value; } }
    }
}
