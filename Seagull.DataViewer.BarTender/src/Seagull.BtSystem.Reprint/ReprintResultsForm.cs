// The results of a reprint: one line per message (severity, server, text).
using System.Drawing;
using System.Windows.Forms;
using Seagull.BtSystem.Support;

namespace Seagull.BtSystem.Reprint
{
    public class ReprintResultsForm : Form
    {
        private ListView m_messageList;

        public ReprintResultsForm(PmtMessage[] messages)
        {
            Text = "Reprint Results";
            ClientSize = new Size(520, 240);
            StartPosition = FormStartPosition.CenterParent;

            m_messageList = new ListView();
            m_messageList.View = View.Details;
            m_messageList.FullRowSelect = true;
            m_messageList.Location = new Point(12, 12);
            m_messageList.Size = new Size(496, 180);
            m_messageList.Columns.Add("Severity", 80);
            m_messageList.Columns.Add("Server", 100);
            m_messageList.Columns.Add("Message", 300);
            if (messages != null)
            {
                foreach (PmtMessage message in messages)
                    m_messageList.Items.Add(new ListViewItem(new string[] { message.Severity, message.Server, message.Text }));
            }

            Button okButton = new Button();
            okButton.Text = "OK";
            okButton.Location = new Point(433, 204);
            okButton.DialogResult = DialogResult.OK;

            Controls.AddRange(new Control[] { m_messageList, okButton });
            AcceptButton = okButton;
            CancelButton = okButton;
        }
    }
}
