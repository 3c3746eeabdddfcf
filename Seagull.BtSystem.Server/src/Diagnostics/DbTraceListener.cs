using System;
using System.Diagnostics;
using System.Text;
using Seagull.BtSystem.BtStringResources;
using Seagull.BtSystem.Server;
using Seagull.BtSystem.Support;

namespace Seagull.BtSystem.Diagnostics
{
    /// <summary>
    /// Stores what the service's code writes to System.Diagnostics.Trace in the system database's
    /// message log, one message per line.
    /// </summary>
    public class DbTraceListener : TraceListener
    {
        /// <summary>
        /// Each thread builds its own line, so writes from parallel threads are not mixed into one
        /// message.
        /// </summary>
        [ThreadStatic]
        private static StringBuilder t_line;

        public const string ListenerName = "DbTraceListener";

        public DbTraceListener()
            : base(ListenerName)
        {
        }

        public override void Write(string message)
        {
            if (t_line == null)
                t_line = new StringBuilder();
            t_line.Append(message);
        }

        /// <summary>
        /// Flushes the line built so far; an empty line is not stored.
        /// </summary>
        public override void WriteLine(string message)
        {
            Write(message);
            string text = t_line.ToString();
            t_line.Length = 0;
            // The buffer is already cleared here, so a line is lost rather than kept when no log
            // is available.
            if (text.Length == 0)
                return;
            MessageLog log = DataServiceSingleton.GetRemoteTraceMessageLog();
            if (log == null)
                return;
            PmtMessage msg = new PmtMessage();
            msg.Application = BtStrings.IDS_DATASERVICE_NAME;
            msg.Id = (int)MsgNum.IDS_12101_INFORMATION;
            msg.Server = Utils.SimpleHostName;
            msg.Severity = DataServiceTrace.SeverityInformation;
            msg.Text = text;
            msg.Type = DataServiceTrace.CategoryBtSystemService;
            msg.MessageResponse = BtStrings.IDS_OK;
            log.LogMessage(msg);
        }
    }
}
