// The security center: shows each permission of the security settings and the accounts that
// hold it, grants and revokes them, and saves the settings file.
using System;
using System.Drawing;
using System.Windows.Forms;
using Seagull.BtSystem.Support;
using Seagull.Security.Configuration.Properties;

namespace Seagull.Security.Configuration
{
    public class SecurityCenterForm : Form
    {
        private SecurityXmlDoc m_xmlDoc;
        private BtEdition m_edition;
        private CheckBox m_enableCheck;
        private ListBox m_permissionList;
        private ListBox m_accountList;
        private TextBox m_accountText;
        private Button m_grantButton;
        private Button m_revokeButton;
        private Button m_saveButton;
        private Button m_okButton;
        private Button m_cancelButton;

        public SecurityCenterForm(SecurityXmlDoc xmlDoc, BtEdition edition)
        {
            m_xmlDoc = xmlDoc;
            m_edition = edition;

            Text = Resources.SecurityCenterName;
            ClientSize = new Size(520, 330);
            StartPosition = FormStartPosition.CenterParent;

            m_enableCheck = new CheckBox();
            m_enableCheck.Text = "Enable security";
            m_enableCheck.Location = new Point(12, 10);
            m_enableCheck.Size = new Size(300, 24);
            m_enableCheck.Checked = xmlDoc.Security.SecurityEnabled;
            m_enableCheck.CheckedChanged += new EventHandler(enableCheck_CheckedChanged);

            m_permissionList = new ListBox();
            m_permissionList.Location = new Point(12, 40);
            m_permissionList.Size = new Size(240, 240);
            m_permissionList.SelectedIndexChanged += new EventHandler(permissionList_SelectedIndexChanged);

            m_accountList = new ListBox();
            m_accountList.Location = new Point(268, 40);
            m_accountList.Size = new Size(240, 170);

            m_accountText = new TextBox();
            m_accountText.Location = new Point(268, 218);
            m_accountText.Size = new Size(240, 24);

            m_grantButton = new Button();
            m_grantButton.Text = "Grant";
            m_grantButton.Location = new Point(268, 250);
            m_grantButton.Click += new EventHandler(grantButton_Click);

            m_revokeButton = new Button();
            m_revokeButton.Text = "Revoke";
            m_revokeButton.Location = new Point(349, 250);
            m_revokeButton.Click += new EventHandler(revokeButton_Click);

            m_saveButton = new Button();
            m_saveButton.Text = "Save";
            m_saveButton.Location = new Point(271, 295);
            m_saveButton.Click += new EventHandler(saveButton_Click);

            m_okButton = new Button();
            m_okButton.Text = "OK";
            m_okButton.Location = new Point(352, 295);
            m_okButton.Click += new EventHandler(okButton_Click);

            m_cancelButton = new Button();
            m_cancelButton.Text = "Cancel";
            m_cancelButton.Location = new Point(433, 295);
            m_cancelButton.DialogResult = DialogResult.Cancel;

            Controls.AddRange(new Control[] { m_enableCheck, m_permissionList, m_accountList, m_accountText,
                m_grantButton, m_revokeButton, m_saveButton, m_okButton, m_cancelButton });
            CancelButton = m_cancelButton;

            foreach (PermissionEntry entry in xmlDoc.Security.Permissions)
                m_permissionList.Items.Add(entry);
            if (m_permissionList.Items.Count > 0)
                m_permissionList.SelectedIndex = 0;
        }

        public SecurityXmlDoc XmlDoc
        {
            get { return m_xmlDoc; }
        }

        /// <summary>
        /// The accounts shown for the selected permission.
        /// </summary>
        public string[] ShownAccounts
        {
            get
            {
                string[] accounts = new string[m_accountList.Items.Count];
                m_accountList.Items.CopyTo(accounts, 0);
                return accounts;
            }
        }

        public void SelectPermission(string name)
        {
            m_permissionList.SelectedItem = m_xmlDoc.FindPermission(name);
        }

        /// <summary>
        /// Grants the selected permission to the account; an empty name or one already there is ignored.
        /// </summary>
        public void Grant(string account)
        {
            PermissionEntry entry = m_permissionList.SelectedItem as PermissionEntry;
            if (entry == null || String.IsNullOrEmpty(account) || entry.Accounts.Contains(account))
                return;
            entry.Accounts.Add(account);
            ShowAccounts(entry);
        }

        public void Revoke(string account)
        {
            PermissionEntry entry = m_permissionList.SelectedItem as PermissionEntry;
            if (entry != null && entry.Accounts.Remove(account))
                ShowAccounts(entry);
        }

        /// <summary>
        /// Writes the settings file; a failure is reported and false returned.
        /// </summary>
        public bool Save()
        {
            try
            {
                StorageManager.Save(m_xmlDoc);
                StorageManager.ResetCacheFilePermissions();
                return true;
            }
            catch (Exception e)
            {
                SecurityMessage.Show(SecurityMessage.MsgNum.E1004_SAVE_DOCUMENT_ACCESS_ERROR, e.Message);
                return false;
            }
        }

        private void ShowAccounts(PermissionEntry entry)
        {
            m_accountList.Items.Clear();
            if (entry != null)
            {
                foreach (string account in entry.Accounts)
                    m_accountList.Items.Add(account);
            }
        }

        private void enableCheck_CheckedChanged(object sender, EventArgs e)
        {
            m_xmlDoc.Security.SecurityEnabled = m_enableCheck.Checked;
        }

        private void permissionList_SelectedIndexChanged(object sender, EventArgs e)
        {
            ShowAccounts(m_permissionList.SelectedItem as PermissionEntry);
        }

        private void grantButton_Click(object sender, EventArgs e)
        {
            Grant(m_accountText.Text.Trim());
            m_accountText.Clear();
        }

        private void revokeButton_Click(object sender, EventArgs e)
        {
            Revoke(m_accountList.SelectedItem as string);
        }

        private void saveButton_Click(object sender, EventArgs e)
        {
            Save();
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            if (Save())
                DialogResult = DialogResult.OK;
        }
    }
}
