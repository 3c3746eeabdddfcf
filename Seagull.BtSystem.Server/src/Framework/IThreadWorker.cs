// The work a TemplateThread runs: Initialize once, Execute on each wake-up, Reset or Shutdown at the end.
using System;

namespace Seagull.Framework.Threading
{
    public interface IThreadWorker
    {
        /// <summary>True when the thread should call Reset after Execute returned false, instead of ending.</summary>
        bool NeedsReset { get; }
        bool Initialize(TemplateThread context);
        /// <summary>Runs after each wait (timeout or a signalled handle); false ends the thread (or resets it).</summary>
        bool Execute(TemplateThread context);
        bool Reset(TemplateThread context);
        bool Shutdown(TemplateThread context);
        void OnException(Exception ex);
    }
}
