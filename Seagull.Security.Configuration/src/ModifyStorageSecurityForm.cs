// The setup form shown while security is off: where the settings are stored and whether
// security is turned on.
using System;
using System.Drawing;
using System.Windows.Forms;
using Seagull.BtSystem.Support;
using Seagull.Security.Configuration.Properties;

namespace Seagull.Security.Configuration
{
    public class ModifyStorageSecurityForm : Form
    {
        private bool m_setup;
        private BtEdition m_edition;
        private SecurityXmlDoc m_xmlDoc;
        private Label m_locationLabel;
        private CheckBox m_enableCheck;
        private Button m_okButton;
        private Button m_cancelButton;

        public ModifyStorageSecurityForm(bool setup, BtEdition edition)
        {
            m_setup = setup;
            m_edition = edition;

            Text = Resources.SecurityCenterName;
            ClientSize = new Size(460, 130);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;

            m_locationLabel = new Label();
            m_locationLabel.Location = new Point(12, 12);
            m_locationLabel.Size = new Size(436, 36);
            m_locationLabel.Text = "Security settings: " + StorageManager.SecurityFilePath;

            m_enableCheck = new CheckBox();
            m_enableCheck.Location = new Point(12, 54);
            m_enableCheck.Size = new Size(436, 24);
            m_enableCheck.Text = "Enable security";
            m_enableCheck.Checked = setup;

            m_okButton = new Button();
            m_okButton.Text = "OK";
            m_okButton.Location = new Point(292, 92);
            m_okButton.Click += new EventHandler(okButton_Click);

            m_cancelButton = new Button();
            m_cancelButton.Text = "Cancel";
            m_cancelButton.Location = new Point(373, 92);
            m_cancelButton.DialogResult = DialogResult.Cancel;

            Controls.AddRange(new Control[] { m_locationLabel, m_enableCheck, m_okButton, m_cancelButton });
            AcceptButton = m_okButton;
            CancelButton = m_cancelButton;
        }

        public SecurityXmlDoc XmlDoc
        {
            get { return m_xmlDoc; }
        }

        public bool SecurityEnabled
        {
            get { return m_enableCheck.Checked; }
            set { m_enableCheck.Checked = value; }
        }

        /// <summary>
        /// Takes the document to edit; the storage argument is unused (the file is StorageManager's).
        /// </summary>
        public void DataIn(object storage, SecurityXmlDoc xmlDoc)
        {
            m_xmlDoc = xmlDoc;
            if (!m_setup)
                m_enableCheck.Checked = xmlDoc.Security.SecurityEnabled;
        }

        /// <summary>
        /// Writes the form's choice into the document.
        /// </summary>
        public void DataOut()
        {
            m_xmlDoc.Security.SecurityEnabled = m_enableCheck.Checked;
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            DataOut();
            DialogResult = DialogResult.OK;
        }
    }
}
