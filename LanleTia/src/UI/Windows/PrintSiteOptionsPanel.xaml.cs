using System;
using System.Security.Principal;
using System.Windows;
using System.Windows.Controls;
using LanleTia.Support;
using Seagull.Librarian;

namespace LanleTia.UI.Windows
{
    /// <summary>
    /// Edits one library of the setup's print sites list: location, title, file filter and the
    /// users who may see it.
    /// </summary>
    public partial class PrintSiteOptionsPanel : UserControl
    {
        public PrintSiteOptionsPanel()
        {
            InitializeComponent();
            // All state comes from DataContext. Anything that is not a PrintSiteData leaves the
            // controls as they were.
            DataContextChanged += PrintSiteOptionsPanel_DataContextChanged;
        }

        private PrintSiteData SiteData
        {
            get { return DataContext as PrintSiteData; }
        }

        private void PrintSiteOptionsPanel_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            PrintSiteData data = SiteData;
            if (data == null)
            {
                return;
            }
            // Checking a radio button fires its Checked handler, which writes the same value back
            // and refreshes the user list.
            _everyone.IsChecked = data.IsPublicRootFolder;
            _listedUsers.IsChecked = !data.IsPublicRootFolder;
            RefreshUsers();
        }

        private void RefreshUsers()
        {
            // The items are read again so an added or removed user shows even if the list raises
            // no change notice.
            _users.Items.Refresh();
            // SiteData is read without a null check, so every caller has to check it first.
            _users.IsEnabled = !SiteData.IsPublicRootFolder;
        }

        private void Everyone_Checked(object sender, RoutedEventArgs e)
        {
            if (SiteData != null)
            {
                SiteData.IsPublicRootFolder = true;
                RefreshUsers();
            }
        }

        private void ListedUsers_Checked(object sender, RoutedEventArgs e)
        {
            if (SiteData != null)
            {
                SiteData.IsPublicRootFolder = false;
                RefreshUsers();
            }
        }

        private void ButtonBrowse_Click(object sender, RoutedEventArgs e)
        {
            FolderBrowser folderBrowser = new FolderBrowser();
            folderBrowser.ShowVault = true;
            folderBrowser.TopMost = true;
            if (folderBrowser.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                _location.Text = folderBrowser.SelectedPath;
            }
        }

        /// <summary>
        /// Adds the account named (user or group) by its security identifier.
        /// </summary>
        private void ButtonAddUser_Click(object sender, RoutedEventArgs e)
        {
            string name = _userName.Text.Trim();
            if (SiteData == null || name.Length == 0)
            {
                return;
            }

            try
            {
                // Translate throws when the name does not resolve. The message is then shown and
                // the typed name stays for correction. The account is stored under the name as
                // typed, and a name added twice is not detected.
                SecurityIdentifier sid = (SecurityIdentifier)new NTAccount(name).Translate(typeof(SecurityIdentifier));
                SiteData.ValidVisibleUsers.Add(new UserAccountInfo(name, sid.Value));
                SiteData.HasChanged = true;
                _userName.Clear();
                RefreshUsers();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Properties.Resources.Control_MainWindowTitle);
            }
        }

        private void ButtonRemoveUser_Click(object sender, RoutedEventArgs e)
        {
            UserAccountInfo user = _users.SelectedItem as UserAccountInfo;
            if (SiteData != null && user != null)
            {
                SiteData.ValidVisibleUsers.Remove(user);
                SiteData.HasChanged = true;
                RefreshUsers();
            }
        }
    }
}
