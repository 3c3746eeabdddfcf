using Seagull.BarTender.Print;
using System.Windows.Controls;
using LanleTia.Support;
using System.Windows;

namespace LanleTia.UI.MessageResponse
{
    /// <summary>
    /// Interaction logic for MessagesPanel.xaml
    /// </summary>
    public partial class MessagesPanel : UserControl
    {
        MessageCollection _messages;

        /// <summary>
        /// Initializes a new instance of the <see cref="MessagesPanel"/> class.
        /// </summary>
        public MessagesPanel()
        {
            InitializeComponent();
        }

        public bool HasMessages
        {
            get 
            {
                // This throws if SetMessages has not been called yet, because _messages is only
                // created there.
                return _messages.Count > 0; 
            }
        }
        
        /// <summary>
        /// Copies an array list of BarTenderMessage objects into a MessageCollection, that itself
        /// is a displayable collection. They are filtered by the severity lerel.
        /// </summary>
        public void SetMessages(Messages messages, AppData.SeverityLevel severityFilter)
        {
            // Each call replaces the whole collection, keeping only messages that pass the
            // severity filter.
            _messages = new MessageCollection(messages, severityFilter);
            _listMessages.DataContext = _messages;            
        }

        /// <summary>
        /// Copies all the shown messages to the clpboard.
        /// </summary>
        public void CopyMessagesToClipboard()
        {
            string messages = "";
            foreach (BarTenderMessage mes in _messages)
            {
                if (messages.Length != 0)
                {
                    // Three line breaks separate messages; none is added before the first one, so
                    // an empty list copies an empty string.
                    messages += "\r\n\r\n\r\n";
                }
                messages += mes.ToString();
            }

            Clipboard.SetText(messages);
        }
    }
}
