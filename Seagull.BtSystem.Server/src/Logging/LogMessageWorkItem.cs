using System;
using Seagull.BtSystem.BtStringResources;
using Seagull.BtSystem.DataAccess;
using Seagull.BtSystem.Support;

namespace Seagull.BtSystem.Server
{
    /// <summary>
    /// Writes one message to the message log: its text through the message string cache, its
    /// severity, category and response as string resources, the application and this server.
    /// </summary>
    [Serializable]
    internal class LogMessageWorkItem : BaseUserWorkItem
    {
        private readonly PmtMessage m_message;
        /// <summary>
        /// Time and GUID are taken when the item is made, not when it runs, so every retry writes
        /// the same event time and GUID.
        /// </summary>
        private readonly DateTime m_dateTime = DateTime.Now;
        private readonly Guid m_guid = Guid.NewGuid();

        public LogMessageWorkItem(PmtMessage message)
        {
            m_message = message;
        }

        protected override bool Execute(object stateInfo)
        {
            if (m_message == null)
            {
                // Without a message there is nothing to log, so no retry is made.
                CancelRetryMode();
                return false;
            }
            using (EntityConnection connection = EntityFactory.CreateConnection(true))
            {
                connection.Open();
                // The row is committed only after Save; an exception leaves the using block with
                // nothing committed.
                connection.BeginTransaction();
                MessageLogEntity mle = EntityFactory.CreateEntity<MessageLogEntity>(connection);
                MessageStringsEntity mse = EntityFactory.CreateEntity<MessageStringsEntity>(connection);
                StringResourceCache rsc = StringResourceCache.Instance;
                mle.GUID = m_guid;
                mle.ApplicationID = ApplicationCache.Instance.FindId(m_message.Application, string.Empty, 0, 0, 0, 0, connection);
                // Local and UTC ticks of the same moment are both stored.
                mle.EventDateTime = m_dateTime.Ticks;
                mle.UTC = m_dateTime.ToUniversalTime().Ticks;
                mle.InstanceId = System.Diagnostics.Process.GetCurrentProcess().Id;
                mle.InstanceGUID = Guid.Empty;
                mle.Number = m_message.Id;
                mle.ServerID = ServerInfo.GetId(true, connection);
                mle.MessageStringID = MessageStringCache.Instance.FindId(m_message.Text ?? string.Empty, mse);
                mle.SeverityStringID = rsc.FindId(EResourceCategories.Severity, m_message.Severity, connection);
                mle.CategoryStringID = rsc.FindId(EResourceCategories.Category, m_message.Type, connection);
                mle.ResponseStringID = rsc.FindId(EResourceCategories.MessageResponse, m_message.MessageResponse, connection);
                mle.Save();
                connection.CommitTransaction();
            }
            return true;
        }

        public override string MessagePrefix
        {
            get { return BtStrings.IDS_CANNOT_LOG_MESSAGE + ": "; }
        }

        public override int DataSize
        {
            // Size in bytes of the UTF-16 text, two per char: "Disk full" gives 18. A missing
            // message or text counts as 0.
            get { return m_message == null || m_message.Text == null ? 0 : m_message.Text.Length * sizeof(char); }
        }

        /// <summary>A failure to log a message is only written to the service's error output, never to the message log itself.</summary>
        public override void LogException()
        {
            if (m_opException != null)
                Console.Error.WriteLine(MessagePrefix + m_opException.Message);
        }

        /// <summary>
        /// Like LogException, this writes to the error output only.
        /// </summary>
        public override void LogErrorMessage(string sMessage)
        {
            Console.Error.WriteLine(MessagePrefix + sMessage);
        }
    }
}
