using System;
using System.Collections.Generic;
using Seagull.BtSystem.Support;

namespace Seagull.BtSystem.Server
{
    /// <summary>
    /// Hands the engine responses that the service's callers report to the print-response queue:
    /// each print and reprint of a response becomes one print job logger, with the data service
    /// part of the request (user, reprint information, copies) when the response carries it.
    /// </summary>
    public class PrintEventsMonitor : IDisposable
    {
        private JobThreadManager m_queue;

        public PrintEventsMonitor(JobThreadManager printResponseQueue)
        {
            m_queue = printResponseQueue;
        }

        /// <summary>Queues the jobs of an XML response; returns how many were queued.</summary>
        public int QueueResponse(string xmlResponse)
        {
            if (string.IsNullOrEmpty(xmlResponse))
                return 0;
            return QueueResponse(XmlResponse.Deserialize(xmlResponse));
        }

        internal int QueueResponse(XmlResponse response)
        {
            JobThreadManager queue = m_queue;
            if (queue == null || response == null || response.Commands == null)
                return 0;
            int queued = 0;
            XmlRequestCommandDataServices dataServices = null;
            foreach (ResponseCommand command in response.Commands)
            {
                if (command != null && command.DataServices != null)
                    dataServices = command.DataServices;
            }
            foreach (ResponseCommand command in response.Commands)
            {
                if (command == null)
                    continue;
                foreach (ResponseCommandPrint print in Jobs(command))
                {
                    PrintJobLogger logger = new PrintJobLogger();
                    logger.SetResponse(response, print);
                    logger.DataServices = dataServices;
                    queue.QueueUserWorkItem(new LogPrintJobWorkItem(logger));
                    queued++;
                }
            }
            return queued;
        }

        private static IEnumerable<ResponseCommandPrint> Jobs(ResponseCommand command)
        {
            if (command.Prints != null)
            {
                foreach (ResponseCommandPrint print in command.Prints)
                {
                    if (print != null)
                        yield return print;
                }
            }
            if (command.Reprints != null)
            {
                foreach (ResponseCommandPrint print in command.Reprints)
                {
                    if (print != null)
                        yield return print;
                }
            }
        }

        public void Dispose()
        {
            m_queue = null;
        }
    }
}
