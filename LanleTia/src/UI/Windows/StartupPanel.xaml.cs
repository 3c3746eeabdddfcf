/*
 * Lets the user enter or browse to a site location. When SiteLocation is empty at load, the text
 * box shows a prompt from resources. Whenever the text equals that prompt, the whole prompt is
 * selected so that typing replaces it. Browse opens a folder browser that includes the vault and
 * puts the chosen path in the box. The named child control uses the panel as its DataContext, so
 * its bindings resolve against properties such as SiteLocation.
 */
using System.Windows;
using System.Windows.Controls;
using Seagull.Librarian;
using LanleTia.Library.UI;
using LanleTia.UI;
using LanleTia.Support;

namespace LanleTia.UI.Windows
{
    /// <summary>
    /// Interaction logic for StartupPanel.xaml
    /// </summary>
    public partial class StartupPanel : UserControl
    {
        public StartupPanel()
        {
            InitializeComponent();
            // Set before the TextChanged handler is attached, because that handler compares the
            // text against this prompt.
            this._enterLocationTag = Properties.Resources.Control_EnterLocation;
            this._startupPanelControl.DataContext = this;
            this._locationTextBox.TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.LocationTextBox_TextChanged);
        }

        #region Dependency properties

        /// <summary>
        /// The owner type given here is StartupPanel.
        /// </summary>
        public static readonly DependencyProperty SiteLocationProperty = DependencyProperty.Register(
            "SiteLocation", typeof(string), typeof(StartupPanel), new FrameworkPropertyMetadata(""));

        /// <summary>
        /// The default is an empty string, so AddEnterLocationTagIfNeeded treats a location that
        /// was never set as empty.
        /// </summary>
        public string SiteLocation
        {
            get { return (string)this.GetValue(SiteLocationProperty); }
            set { SetValue(SiteLocationProperty, value); }
        }
        #endregion

        #region Public methods

        public void SetLocationFocus()
        {
            this._locationTextBox.Focus();
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Focus comes first, so the prompt selection that follows happens in a box that already
        /// has focus.
        /// </summary>
        private void StartupPanel_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            this.SetLocationFocus();

            this.AddEnterLocationTagIfNeeded();
        }

        private void ButtonBrowse_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            BusyCursor.Wait();
            FolderBrowser folderBrowser = new FolderBrowser();
            folderBrowser.ShowVault = true;
            folderBrowser.TopMost = true;

            // Cancelling leaves the text unchanged; a chosen path replaces the text and raises
            // TextChanged.
            if (folderBrowser.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                this._locationTextBox.Text = folderBrowser.SelectedPath;
            }
        }

        private void LocationTextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // Runs on every edit, so the prompt is selected again whenever the text returns to
            // exactly the prompt.
            this.SelectEnterLocationText();
        }


        #endregion

        #region Private methods

        private void AddEnterLocationTagIfNeeded()
        {
            if (string.IsNullOrEmpty(this.SiteLocation))
            {
                // Setting Text raises TextChanged, which already selects the prompt; the explicit
                // call below selects it again.
                this._locationTextBox.Text = this._enterLocationTag;

                this.SelectEnterLocationText();
            }
        }
        
        private void SelectEnterLocationText()
        {
            // An exact, case-sensitive match; once the prompt is edited at all, nothing is
            // selected.
            if (this._locationTextBox.Text == this._enterLocationTag)
            {
                this._locationTextBox.SelectionStart = 0;
                this._locationTextBox.SelectionLength = this._enterLocationTag.Length;
            }
        }

        #endregion

        /// <summary>
        /// Read once from resources in the constructor and never changed afterwards.
        /// </summary>
        private string _enterLocationTag;
    }
}
