using System.Collections.ObjectModel;
using LanleTia.Support;
using Seagull.BarTender.Print;

namespace LanleTia.UI.MessageResponse
{
    /// <summary>
    /// The engine's messages that pass the severity filter, ready to show: Errors keeps errors,
    /// Warnings keeps errors and warnings, Information keeps all.
    /// </summary>
    public class MessageCollection : ObservableCollection<BarTenderMessage>
    {
        public MessageCollection(Messages messages, AppData.SeverityLevel severityFilter)
        {
            if (messages == null)
            {
                return;
            }
            foreach (Message message in messages)
            {
                if (Passes(message.Severity, severityFilter))
                {
                    Add(new BarTenderMessage(message));
                }
            }
        }

        private static bool Passes(MessageSeverity severity, AppData.SeverityLevel filter)
        {
            switch (filter)
            {
                case AppData.SeverityLevel.Errors:
                    return severity == MessageSeverity.Error;
                case AppData.SeverityLevel.Warnings:
                    return severity == MessageSeverity.Error || severity == MessageSeverity.Warning;
                default:
                    return true;
            }
        }
    }
}
