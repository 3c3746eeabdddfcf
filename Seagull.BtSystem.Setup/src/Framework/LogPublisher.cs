using System;
using System.Diagnostics;

namespace Seagull.BtSystem.Support
{
    // *************************************************************************
    //
    //  Class:  LogPublisher
    //
    //  Publishes a numbered status or error message of the program: to the
    //  trace listeners and to the subscribers of Published (the setup window
    //  shows the last one).
    //
    // *************************************************************************
    public static class LogPublisher
    {
        public delegate void PublishHandler(int id, string message, bool bError);

        public static event PublishHandler Published;

        public static void Error(int id, string message)
        {
            Publish(id, message, true);
        }

        public static void Error(int id, string format, params object[] args)
        {
            Publish(id, Format(format, args), true);
        }

        public static void Information(int id, string format, params object[] args)
        {
            Publish(id, Format(format, args), false);
        }

        private static string Format(string format, object[] args)
        {
            // Without arguments the text is used unformatted, so braces in it need no escaping.
            if (args == null || args.Length == 0)
            {
                return format;
            }
            try
            {
                return string.Format(format, args);
            }
            catch (FormatException)
            {
                // A text that does not fit its arguments is published unformatted rather than
                // throwing.
                return format;
            }
        }

        private static void Publish(int id, string message, bool bError)
        {
            if (bError)
            {
                // Trace listeners are called first, then subscribers; both get the same id and
                // text.
                Trace.TraceError("{0}: {1}", id, message);
            }
            else
            {
                Trace.TraceInformation("{0}: {1}", id, message);
            }
            // Copied so an unsubscribe on another thread cannot leave a null handler between the
            // check and the call. Subscribers run on the publishing thread.
            PublishHandler handler = Published;
            if (handler != null)
            {
                handler(id, message, bError);
            }
        }
    }
}
