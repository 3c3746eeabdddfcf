using System;

namespace Seagull.BtSystem.Server
{
    /// <summary>
    /// Remote print jobs and reprints: a script runs on the service's engine (BtRequestManager)
    /// and its response is queued for logging through the print events monitor.
    /// </summary>
    public class BtPrintJob : MarshalByRefObject, IBtPrintJob, IBtReprintJob
    {
        private readonly JobThreadManager m_jobThreadManager;
        private readonly PrintEventsMonitor m_monitor;

        public BtPrintJob(JobThreadManager jobThreadManager, PrintEventsMonitor monitor)
        {
            m_jobThreadManager = jobThreadManager;
            m_monitor = monitor;
        }

        /// <summary>
        /// Runs the script on the shared engine; the response is logged only when it is not empty,
        /// and callers get an empty string, never null.
        /// </summary>
        public string Execute(string xmlScript)
        {
            BtRequestResult result = BtRequestManager.Instance.Execute(xmlScript);
            string response = result == null ? null : result.Response;
            if (!string.IsNullOrEmpty(response))
                LogResponse(response);
            return response ?? string.Empty;
        }

        public void LogResponse(string xmlResponse)
        {
            if (m_monitor == null)
                throw new InvalidOperationException("The data service has not finished starting.");
            m_monitor.QueueResponse(xmlResponse);
        }

        public string Reprint(string xmlScript)
        {
            return Execute(xmlScript);
        }

        public bool HasDuplexLabels(int printJobId)
        {
            DbGetDuplexStateCommand command = new DbGetDuplexStateCommand(printJobId);
            command.Execute();
            return command.IsDuplex;
        }
    }
}
