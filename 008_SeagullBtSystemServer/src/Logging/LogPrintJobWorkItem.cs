using System;
using Seagull.BtSystem.BtStringResources;

namespace Seagull.BtSystem.Server
{
    /// <summary>
    /// Stores one print (or reprint) of an engine response on the print-response queue; a retry
    /// resumes the logger's stages after the last one stored.
    /// </summary>
    [Serializable]
    internal class LogPrintJobWorkItem : BaseUserWorkItem
    {
        private readonly PrintJobLogger m_logger;

        public LogPrintJobWorkItem(PrintJobLogger logger)
        {
            m_logger = logger;
            m_retryLimit = 3;
        }

        public PrintJobLogger Logger { get { return m_logger; } }

        protected override bool Execute(object stateInfo)
        {
            if (m_logger.Store())
                return true;
            if (m_logger.OpException != null)
                throw m_logger.OpException;
            LogErrorMessage("print job not stored");
            return false;
        }

        public override string MessagePrefix
        {
            get { return BtStrings.IDS_CANNOT_LOG_PRINT_JOB + ": "; }
        }

        public override int DataSize
        {
            get { return m_logger.DataSize(); }
        }
    }
}
