using System;
using System.Text;
using Seagull.BtSystem.BtStringResources;
using Seagull.BtSystem.Server;
using Seagull.BtSystem.Support;

namespace Seagull.BtSystem.Diagnostics
{
    /// <summary>
    /// The data service's trace: every message goes to the service's error output; the plain
    /// variants also store it in the system database's message log, the NoDb variants do not
    /// (they are for failures of the database itself). In the three-string forms the middle
    /// string is the category, or the message when there is no exception.
    /// </summary>
    public static class DataServiceTrace
    {
        public const string CategoryBtSystemService = "BtSystem.Service";
        public const string SeverityError = "Error";
        public const string SeverityWarning = "Warning";
        public const string SeverityInformation = "Information";
        public const string SeverityVerbose = "Verbose";

        /// <summary>
        /// The message is joined to the exception text without a separator, so callers end it with
        /// their own, e.g. "Starting: ".
        /// </summary>
        public static void TraceError(MsgNum number, string category, string message, Exception ex)
        {
            Write(true, SeverityError, number, category, message + ExceptionCompositeMessage(ex));
        }

        /// <summary>
        /// Goes to the default category; see JoinMessage for how the message and exception combine.
        /// </summary>
        public static void TraceError(MsgNum number, string message, Exception ex)
        {
            Write(true, SeverityError, number, CategoryBtSystemService, JoinMessage(message, ex));
        }

        public static void TraceError(MsgNum number, string category, string message)
        {
            Write(true, SeverityError, number, category, message);
        }

        /// <summary>
        /// For database failures: console only, so logging cannot fail the same way again.
        /// </summary>
        public static void TraceErrorNoDb(MsgNum number, string message, Exception ex)
        {
            Write(false, SeverityError, number, CategoryBtSystemService, JoinMessage(message, ex));
        }

        public static void TraceErrorNoDb(MsgNum number, string message)
        {
            Write(false, SeverityError, number, CategoryBtSystemService, message);
        }

        public static void TraceWarning(MsgNum number, string category, string message)
        {
            Write(true, SeverityWarning, number, category, message);
        }

        public static void TraceWarningNoDb(MsgNum number, string category, string message)
        {
            Write(false, SeverityWarning, number, category, message);
        }

        public static void TraceVerbose(MsgNum number, string category, string message)
        {
            Write(true, SeverityVerbose, number, category, message);
        }

        public static void TraceInformation(MsgNum number, string category, string message)
        {
            Write(true, SeverityInformation, number, category, message);
        }

        /// <summary>The messages of an exception and of its inner exceptions, one after the other.</summary>
        public static string ExceptionCompositeMessage(Exception ex)
        {
            StringBuilder sb = new StringBuilder();
            for (Exception e = ex; e != null; e = e.InnerException)
            {
                if (sb.Length > 0)
                    sb.Append(" ");
                sb.Append(e.Message);
            }
            return sb.ToString();
        }

        /// <summary>
        /// A message that is empty or just the category name is dropped, leaving only the exception
        /// text.
        /// </summary>
        private static string JoinMessage(string message, Exception ex)
        {
            if (ex == null)
                return message;
            if (string.IsNullOrEmpty(message) || message == CategoryBtSystemService)
                return ExceptionCompositeMessage(ex);
            return message + " " + ExceptionCompositeMessage(ex);
        }

        private static void Write(bool toDb, string severity, MsgNum number, string category, string message)
        {
            PmtMessage msg = new PmtMessage();
            msg.Application = BtStrings.IDS_DATASERVICE_NAME;
            msg.Id = (int)number;
            msg.Server = Utils.SimpleHostName;
            msg.Severity = severity;
            msg.Text = message;
            msg.Type = category;
            msg.MessageResponse = BtStrings.IDS_OK;
            // The console line is written before the database attempt, so it exists even when that
            // attempt fails.
            Console.Error.WriteLine("{0:u} {1} {2} [{3}] {4}", DateTime.Now, severity, msg.Id, category, message);
            if (!toDb)
                return;
            try
            {
                // No log yet (e.g. during startup) means console only.
                MessageLog log = DataServiceSingleton.GetRemoteTraceMessageLog();
                if (log != null)
                    log.LogMessage(msg);
            }
            catch (Exception e)
            {
                // A logging failure goes to the console only; tracing it again would call back
                // into this method.
                Console.Error.WriteLine("{0:u} {1} {2}", DateTime.Now, SeverityError, ExceptionCompositeMessage(e));
            }
        }
    }
}
