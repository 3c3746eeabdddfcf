using System;
using System.Drawing;
using System.Windows.Forms;

namespace Seagull.BtSystem.Setup
{
    // *************************************************************************
    //
    //  Class:  MessageSetupForm
    //
    //  Which kinds of messages the data service writes to the system
    //  database (DataServiceDatabaseMessages).
    //
    // *************************************************************************
    public class MessageSetupForm : Form
    {
        private readonly CheckBox m_errors;
        private readonly CheckBox m_warnings;
        private readonly CheckBox m_information;

        public MessageSetupForm()
        {
            Text = "Message Logging";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(320, 160);

            Label prompt = new Label();
            prompt.Text = "Log these messages to the system database:";
            prompt.SetBounds(12, 12, 296, 20);
            m_errors = new CheckBox();
            m_errors.Text = "Errors";
            m_errors.SetBounds(24, 38, 280, 22);
            m_warnings = new CheckBox();
            m_warnings.Text = "Warnings";
            m_warnings.SetBounds(24, 62, 280, 22);
            m_information = new CheckBox();
            m_information.Text = "Information";
            m_information.SetBounds(24, 86, 280, 22);
            Button ok = new Button();
            ok.Text = "OK";
            // OK and Cancel close the dialog through their DialogResult; Enter and Esc press them.
            ok.DialogResult = DialogResult.OK;
            ok.SetBounds(152, 124, 75, 25);
            Button cancel = new Button();
            cancel.Text = "Cancel";
            cancel.DialogResult = DialogResult.Cancel;
            cancel.SetBounds(233, 124, 75, 25);
            Controls.AddRange(new Control[] { prompt, m_errors, m_warnings, m_information, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
            // Shows the defaults of a new DataServiceDatabaseMessages until SetValue is called.
            SetValue(null);
        }

        /// <summary>
        /// Shows the settings (a DataServiceDatabaseMessages); null shows the defaults.
        /// </summary>
        public void SetValue(object value)
        {
            // Any value that is not a DataServiceDatabaseMessages, null included, shows the
            // defaults.
            DataServiceDatabaseMessages messages = value as DataServiceDatabaseMessages ?? new DataServiceDatabaseMessages();
            m_errors.Checked = messages.LogErrors;
            m_warnings.Checked = messages.LogWarnings;
            m_information.Checked = messages.LogInformation;
        }

        public object GetValue()
        {
            // Always a new object. Members without a check box keep their default values, not the
            // values given to SetValue.
            DataServiceDatabaseMessages messages = new DataServiceDatabaseMessages();
            messages.LogErrors = m_errors.Checked;
            messages.LogWarnings = m_warnings.Checked;
            messages.LogInformation = m_information.Checked;
            return messages;
        }
    }
}
