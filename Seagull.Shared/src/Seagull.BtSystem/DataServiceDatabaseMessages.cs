// The message-logging part of the data service's options file: which kinds of messages the
// service writes to the system database.
using System;

namespace Seagull.BtSystem
{
    [Serializable]
    public class DataServiceDatabaseMessages
    {
        private bool m_logErrors = true;
        private bool m_logWarnings = true;
        private bool m_logInformation = true;

        public bool LogErrors { get { return m_logErrors; } set { m_logErrors = value; } }
        public bool LogWarnings { get { return m_logWarnings; } set { m_logWarnings = value; } }
        public bool LogInformation { get { return m_logInformation; } set { m_logInformation = value; } }
    }
}
