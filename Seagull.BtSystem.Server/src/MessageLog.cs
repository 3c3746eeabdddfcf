using System;
using Seagull.BtSystem.Support;

namespace Seagull.BtSystem.Server
{
    /// <summary>
    /// Remote message log: each message is queued on the message queue and written to the system
    /// database there, so the caller never waits on the database.
    /// </summary>
    public class MessageLog : MarshalByRefObject, IMessageLog
    {
        private readonly JobThreadManager m_jobThreadManager;

        public MessageLog(JobThreadManager jobThreadManager)
        {
            m_jobThreadManager = jobThreadManager;
        }

        public void LogMessage(PmtMessage message)
        {
            if (message == null)
                throw new ArgumentNullException("message");
            m_jobThreadManager.QueueUserWorkItem(new LogMessageWorkItem(message));
        }
    }
}
