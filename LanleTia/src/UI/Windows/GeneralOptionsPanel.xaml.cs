/*
 * Binds an AppData object to the general options controls in both directions. Assigning AppData
 * loads its values into the controls, and the regional settings child panel receives the same
 * object. HasChanged compares the controls with AppData without writing anything. WriteSettings
 * copies the controls back and reports whether a display setting tied to icons changed. AppData
 * must be assigned first; until then every method skips its work.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using LanleTia.Support;
using Seagull.Repository;

namespace LanleTia.UI.Windows
{
    /// <summary>
    /// Interaction logic for GeneralOptionsPanel.xaml
    /// </summary>
    public partial class GeneralOptionsPanel : UserControl
    {
        /// <summary>
        /// Set only through the AppData property; while null, LoadSettings, WriteSettings and
        /// HasChanged do nothing, and HasChanged returns false.
        /// </summary>
        private AppData _appData;

        public GeneralOptionsPanel()
        {
            this.InitializeComponent();
        }

        #region Properties
        /// <summary>
        /// Write-only; each assignment reloads all controls at once, while assigning null leaves
        /// the controls as they were.
        /// </summary>
        public AppData AppData
        {
            set
            {
                this._appData = value;
                this.LoadSettings();
            }
        }

        /// <summary>
        /// Taken only from the regional settings panel; HasChanged checks it before any other
        /// setting.
        /// </summary>
        public bool LanguageChanged
        {
            get
            {
                return this._regionalSettingsPanel.LanguageChanged;
            }
        }

        #endregion

        #region Procs

        public void SetFocusFirstItem()
        {
            this._optionShowPrintDialog.Focus();
        }

        private void LoadSettings()
        {
            if (this._appData != null)
            {
                // A false SiteShowPrintWizard checks the immediate-print option instead of the
                // print dialog option.
                if (this._appData.SiteShowPrintWizard == true)
                {
                    this._optionShowPrintDialog.IsChecked = true;
                }
                else
                {
                    this._optionImmediatelyPrint.IsChecked = true;
                }

                //Severity Messages Level
                string severityLevel = this._appData.MessageSeverityLevel.ToString();
                // Matches each item's Tag text against the enum name, so a level of Errors selects
                // the item tagged "Errors". With no match the selection stays unchanged, and with
                // duplicate tags the last match wins because the loop does not stop.
                foreach (ComboBoxItem item in this._comboMessageSeverity.Items)
                {
                    if(item.Tag.ToString() == severityLevel)
                    {
                        this._comboMessageSeverity.SelectedItem = item;
                    }
                }

                //Image Location
                switch (this._appData.ImageLocation)
                {
                    // Indexes 0, 1 and 2 must follow the item order in _imageLocationBox and the
                    // same mapping in WriteSettings and HasChanged; any other location leaves the
                    // selection as it is.
                    case AppData.ImageDockLocation.None:
                        this._imageLocationBox.SelectedIndex = 0;
                        break;
                    case AppData.ImageDockLocation.OnLeft:
                        this._imageLocationBox.SelectedIndex = 1;
                        break;
                    case AppData.ImageDockLocation.OnTop:
                        this._imageLocationBox.SelectedIndex = 2;
                        break;
                    default:
                        break;
                }
                
                this._checkViewFullScreen.IsChecked = this._appData.ShowFullScreenAtStartup;
                this._checkOverrideDefaultTitle.IsChecked = this._appData.OverrideDefaultTitle;
                this._textSiteTitle.Text = this._appData.SiteTitle;
                this._ShowFolders.IsChecked = this._appData.ShowFolders;
                this._ShowTreeNavigation.IsChecked = this._appData.ShowNavigationTree;
                this._checkInformationOnMouseHover.IsChecked = this._appData.ShowInformationOnHover;
                this._checkDisplayFileComment.IsChecked = this._appData.ShowFileComments;
                this._checkDisplayFileInformation.IsChecked = this._appData.ShowFileInformation;
                // The regional panel loads its own settings from this same AppData instance.
                this._regionalSettingsPanel.AppData = this._appData;
            }
        }

        /// <summary>
        /// Returns true only when ShowFolders, ShowInformationOnHover, ShowFileInformation or
        /// ShowFileComments actually changed; the other settings are written without affecting the
        /// result.
        /// </summary>
        public bool WriteSettings()
        {
            bool redisplayIcon = false;
            if (this._appData != null)
            {
                // An indeterminate (null) radio state counts as the print dialog option.
                this._appData.SiteShowPrintWizard = this._optionShowPrintDialog.IsChecked.GetValueOrDefault(true);

                ComboBoxItem messageItem = (ComboBoxItem)this._comboMessageSeverity.SelectedItem;
                if (messageItem != null)
                {
                    try
                    {
                        // The Tag is parsed case-insensitively; a tag that is not an enum name
                        // throws ArgumentException, and Errors is stored instead. With no selected
                        // item the stored level is kept.
                        this._appData.MessageSeverityLevel = (AppData.SeverityLevel)System.Enum.Parse(typeof(AppData.SeverityLevel), messageItem.Tag.ToString(), true );
                    }
                    catch (System.ArgumentException)
                    {
                        this._appData.MessageSeverityLevel = AppData.SeverityLevel.Errors;
                    }
                }
                //Image location options
                int imageLocation = this._imageLocationBox.SelectedIndex;
                // A SelectedIndex of -1 or above 2 keeps the stored location.
                switch (imageLocation)
                {
                    case 0:
                        this._appData.ImageLocation = AppData.ImageDockLocation.None;
                        break;
                    case 1:
                        this._appData.ImageLocation = AppData.ImageDockLocation.OnLeft;
                        break;
                    case 2:
                        this._appData.ImageLocation = AppData.ImageDockLocation.OnTop;
                        break;
                    default:
                        break;
                }
                // Comparing before assigning means redisplayIcon becomes true only on a real
                // change, not on every save.
                if (this._appData.ShowFolders != this._ShowFolders.IsChecked.GetValueOrDefault(false))
                {
                    this._appData.ShowFolders = this._ShowFolders.IsChecked.GetValueOrDefault(false);
                    redisplayIcon = true;
                }

                if (this._appData.ShowNavigationTree != this._ShowTreeNavigation.IsChecked.GetValueOrDefault(false))
                {
                    this._appData.ShowNavigationTree = this._ShowTreeNavigation.IsChecked.GetValueOrDefault(false);
                    // Changing the setting for whether they want the tree hierarchy navigation displayed.
                    // This should not cause any need to reload any icons since it is still navigating the same hierarchy.
                }

                if (this._appData.OverrideDefaultTitle != this._checkOverrideDefaultTitle.IsChecked.GetValueOrDefault(false))
                {
                    // If the status changes from true to false, the default text will be written anyway.
                    this._appData.OverrideDefaultTitle = this._checkOverrideDefaultTitle.IsChecked.GetValueOrDefault(false);
                }
                // An empty text box never overwrites the title, so clearing the box keeps the old
                // title; the comparison is culture-sensitive.
                if (!this._appData.SiteTitle.Equals(this._textSiteTitle.Text, System.StringComparison.CurrentCulture) && !string.IsNullOrEmpty(this._textSiteTitle.Text))
                {
                    this._appData.SiteTitle = this._textSiteTitle.Text;
                }

                // A null check state counts as true for hover information, file information and
                // file comments, but as false for folders, the tree and full screen; HasChanged
                // uses the same defaults, so the two methods agree.
                if (this._appData.ShowInformationOnHover != this._checkInformationOnMouseHover.IsChecked.GetValueOrDefault(true))
                {
                    this._appData.ShowInformationOnHover = this._checkInformationOnMouseHover.IsChecked.GetValueOrDefault(true);
                    redisplayIcon = true;
                }

                if (this._appData.ShowFileInformation != this._checkDisplayFileInformation.IsChecked.GetValueOrDefault(true))
                {
                    this._appData.ShowFileInformation = this._checkDisplayFileInformation.IsChecked.GetValueOrDefault(true);
                    redisplayIcon = true;
                }
                if (this._appData.ShowFileComments != this._checkDisplayFileComment.IsChecked.GetValueOrDefault(true))
                {
                    this._appData.ShowFileComments = this._checkDisplayFileComment.IsChecked.GetValueOrDefault(true);
                    redisplayIcon = true;
                }

                // Written every time, whether or not it changed, and never affects the return
                // value.
                this._appData.ShowFullScreenAtStartup = this._checkViewFullScreen.IsChecked.GetValueOrDefault(false);

                // The regional panel writes its own settings last, using the shared AppData.
                this._regionalSettingsPanel.WriteSettings();
            }
            return redisplayIcon;           
        }

        /// <summary>
        /// Returns true at the first setting that differs from AppData; it repeats the comparisons
        /// of WriteSettings but writes nothing.
        /// </summary>
        public bool HasChanged()
        {
            if (this._appData != null)
            {
                if(this.LanguageChanged)
                {
                    return true;
                }
                if (this._appData.SiteShowPrintWizard != this._optionShowPrintDialog.IsChecked.GetValueOrDefault(true))
                {
                    return true;
                }
                ComboBoxItem messageItem = (ComboBoxItem)this._comboMessageSeverity.SelectedItem;
                if (messageItem != null)
                {
                    // A tag that cannot be parsed is compared as Errors, which is the same
                    // fallback WriteSettings stores.
                    AppData.SeverityLevel severityLevel = AppData.SeverityLevel.Errors;
                    try
                    {
                        severityLevel = (AppData.SeverityLevel)System.Enum.Parse(typeof(AppData.SeverityLevel), messageItem.Tag.ToString(), true );
                    }
                    catch (System.ArgumentException)
                    {
                    }
                    if (this._appData.MessageSeverityLevel != severityLevel)
                    {
                        return true;
                    }
                }
                int imageLocation = this._imageLocationBox.SelectedIndex;
                // An index outside 0 to 2 never counts as a change, which matches WriteSettings
                // leaving the location untouched.
                if ((imageLocation == 0 && this._appData.ImageLocation != AppData.ImageDockLocation.None)
                    || (imageLocation == 1 && this._appData.ImageLocation != AppData.ImageDockLocation.OnLeft)
                    || (imageLocation == 2 && this._appData.ImageLocation != AppData.ImageDockLocation.OnTop))
                {
                    return true;
                }
                if (this._appData.ShowFolders != this._ShowFolders.IsChecked.GetValueOrDefault(false))
                {
                    return true;
                }

                if (this._appData.ShowNavigationTree != this._ShowTreeNavigation.IsChecked.GetValueOrDefault(false))
                {
                    return true;
                }

                if (this._appData.OverrideDefaultTitle != this._checkOverrideDefaultTitle.IsChecked.GetValueOrDefault(false))
                {
                    // If the status changes from true to false, the default text will be written anyway.
                    return true;
                }

                // Unlike WriteSettings, an empty box counts here: with the title "Site" and an
                // empty box this returns true, yet WriteSettings keeps "Site".
                if (!this._appData.SiteTitle.Equals(this._textSiteTitle.Text, System.StringComparison.CurrentCulture))
                {
                    return true;
                }

                if (this._appData.ShowInformationOnHover != this._checkInformationOnMouseHover.IsChecked.GetValueOrDefault(true))
                {
                    return true;
                }

                if (this._appData.ShowFileInformation != this._checkDisplayFileInformation.IsChecked.GetValueOrDefault(true))
                {
                    return true;
                }
                if (this._appData.ShowFileComments != this._checkDisplayFileComment.IsChecked.GetValueOrDefault(true))
                {
                    return true;
                }

                if (this._appData.ShowFullScreenAtStartup != this._checkViewFullScreen.IsChecked.GetValueOrDefault(false))
                {
                    return true;
                }
            }
            // Also reached when AppData was never assigned.
            return false;
        }

        #endregion

        #region'Event Handlers

        /// <summary>
        /// Checking the box clears the title and focuses it for typing; unchecking restores the
        /// default title from resources. A null check state is treated as checked.
        /// </summary>
        private void CheckOverrideDefaultTitle_Click(object sender, RoutedEventArgs e)
        {
            if (this._checkOverrideDefaultTitle.IsChecked.GetValueOrDefault(true))
            {
                this._textSiteTitle.Text = "";
                this._textSiteTitle.Focus();
            }
            else 
            {
                this._textSiteTitle.Text = Properties.Resources.Control_DefaultTitle;
            }
        }

        /// <summary>
        /// Opens the help file in the Help folder beside the entry assembly, at the page
        /// "/CustomizingFolderIcons.htm".
        /// </summary>
        private void _customizeIconHelpLink_Click(object sender, RoutedEventArgs e)
        {
            Assembly thisAssembly = Assembly.GetEntryAssembly();
            string thisPath = Path.GetDirectory(thisAssembly.Location);
            string helpPath = System.IO.Path.Combine(thisPath, @"Help\LanleTia.chm");
            string anchorName = string.Format("/{0}.htm", "CustomizingFolderIcons");
            System.Windows.Forms.Help.ShowHelp(null, helpPath, anchorName);
        }

        #endregion
    }
}
