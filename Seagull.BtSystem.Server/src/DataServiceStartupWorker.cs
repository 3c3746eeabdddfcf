using System;
using Seagull.BtSystem.BtStringResources;
using Seagull.BtSystem.Diagnostics;
using Seagull.BtSystem.Support;
using Seagull.Framework.Threading;

namespace Seagull.BtSystem.Server
{
    /// <summary>
    /// Runs the service's startup once on the startup thread, then ends the thread.
    /// </summary>
    internal class DataServiceStartupWorker : IThreadWorker
    {
        public bool NeedsReset { get { return false; } }

        public bool Initialize(TemplateThread context)
        {
            return true;
        }

        /// <summary>
        /// Returning false ends the thread, so startup runs exactly once.
        /// </summary>
        public bool Execute(TemplateThread context)
        {
            DataServiceSingleton.DoStartup();
            return false;
        }

        public bool Reset(TemplateThread context)
        {
            return false;
        }

        public bool Shutdown(TemplateThread context)
        {
            return true;
        }

        /// <summary>
        /// Startup failures are written with a ": " separator between the text and the exception
        /// messages.
        /// </summary>
        public void OnException(Exception ex)
        {
            DataServiceTrace.TraceError(MsgNum.MSG31180, DataServiceTrace.CategoryBtSystemService, BtStrings.IDS_STARTING_SERVER_ERROR + ": ", ex);
        }
    }
}
