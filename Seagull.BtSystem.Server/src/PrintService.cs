using System;

namespace Seagull.BtSystem.Server
{
    /// <summary>
    /// Remote print service interface of the data service, bound to the print-service queue (no
    /// member is called yet).
    /// </summary>
    public class PrintService : MarshalByRefObject, IPrintService
    {
        private readonly JobThreadManager m_jobThreadManager;

        public PrintService(JobThreadManager jobThreadManager)
        {
            m_jobThreadManager = jobThreadManager;
        }
    }
}
