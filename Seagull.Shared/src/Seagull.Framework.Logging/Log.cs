// The programs' diagnostic log: messages go to the .NET trace listeners configured for the program.
using System;
using System.Diagnostics;

namespace Seagull.Framework.Logging
{
    public static class Log
    {
        public static void Error(string message, Exception exception)
        {
            Trace.TraceError("{0}: {1}", message, exception);
        }
    }
}
