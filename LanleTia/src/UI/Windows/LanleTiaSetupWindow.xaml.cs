/*
 * An options dialog with four tabs whose panels edit AppData. Call Initialize first: it hands
 * AppData to each panel and loads the print-site list editor. OK saves every panel and rebuilds
 * the print-site list in AppData, then raises Accepted. Cancel only remembers the current tab and
 * raises Canceled. A host can call OkToLeave to ask the user about unsaved changes before moving
 * away. While the print-site editor has errors, the OK button and leaving that tab are both
 * blocked.
 */
using System; 
using System.Collections.Generic;
using System.Windows;
using LanleTia.Controls.ListEditor.Data;
using LanleTia.Controls.ListEditor.Windows;
using LanleTia.DocumentLibrary;
using LanleTia.Support;
using MessageBox = System.Windows.MessageBox;
namespace LanleTia.UI.Windows
{
	public partial class LanleTiaSetupWindow
	{
		#region Fields

		/// <summary>
		/// Stays null until Initialize gets a non-null AppData, so every use checks for null first.
		/// </summary>
		private AppData _appData;
		#endregion

		#region Events

		/// <summary>
		/// Raised with null event args. This window never closes itself here; the handler decides
		/// what happens next.
		/// </summary>
		public event EventHandler Canceled;

		/// <summary>
		/// Raised only after Save has finished without throwing.
		/// </summary>
		public event OnAccepted Accepted;

		#endregion //Events

		#region Nested Type: OptionsTab

		/// <summary>
		/// Saved in AppData.LastSetupTab so the dialog can reopen on the same tab.
		/// </summary>
		public enum OptionsTab
		{
			General,
			Regional,
			DocumentCaching,
			PrintSites
		}

		#endregion

		#region ctors

		public LanleTiaSetupWindow()
		{
			InitializeComponent();
		}

		#endregion ctors

		#region Properties

		public OptionsTab CurrentTab
		{
			get
			{
				// Any selection that matches none of the four tab items maps to General.
				if (_tabControl.SelectedItem == _generalOptionsTab)
					return OptionsTab.General;
				if (_tabControl.SelectedItem == _advancedTab)
					return OptionsTab.DocumentCaching;
				if (_tabControl.SelectedItem == _securityTab)
					return OptionsTab.Regional;
				if (_tabControl.SelectedItem == _documentsTab)
					return OptionsTab.PrintSites;
				return OptionsTab.General;
			}
			set
			{
				switch (value)
				{
					case OptionsTab.General:
						_tabControl.SelectedItem = _generalOptionsTab;
						// The layout is updated so the newly selected tab's panel exists before it
						// takes focus.
						UpdateLayout();
						_panelGeneralOptions.SetFocusFirstItem();
						break;

					case OptionsTab.DocumentCaching:
						_tabControl.SelectedItem = _advancedTab;
						UpdateLayout();
						_panelAdvancedOptions.SetFocusFirstItem();
						break;

					// These two tabs are selected without moving focus into them.
					case OptionsTab.Regional:
						_tabControl.SelectedItem = _securityTab;
						UpdateLayout();
						break;

					case OptionsTab.PrintSites:
						_tabControl.SelectedItem = _documentsTab;
						UpdateLayout();
						break;
				}
			}
		}

		public bool RequiresDocumentCacheReload
		{
			get { return _panelAdvancedOptions.IsModified; }
		}

		#endregion Properties

		#region Event Handlers

		private void ButtonCancel_Click(object sender, RoutedEventArgs e)
		{
			// The print-site edits are being abandoned, so their validation errors are cleared.
			if (_printSiteOptions.HasErrors)
				_printSiteOptions.ClearErrors();

			// Even on Cancel, the tab the user was on is remembered.
			if (_appData != null)
				_appData.LastSetupTab = CurrentTab;

			EventHandler handler = Canceled;
			if (handler != null)
				handler(this, null);
		}

		private void ButtonOK_Click(object sender, RoutedEventArgs e)
		{
			// With print-site errors present, nothing is saved and Accepted is not raised.
			if (_printSiteOptions.HasErrors)
			{
				e.Handled = true;
				return;
			}
			try
			{
				 if (_panelGeneralOptions.LanguageChanged)
                {
                    string message = Properties.Resources.Message_RestartRequired;
                    string caption = Properties.Resources.Control_MainWindowTitle;

                    MessageBox.Show(message, caption);
                }
				// The finally block restores the arrow cursor even if Save throws. In that case
				// the exception also skips Accepted.
				Cursor = System.Windows.Input.Cursors.Wait;
				Save();
			}
			finally
			{
				Cursor = System.Windows.Input.Cursors.Arrow;
			}

			OnAccepted handler = Accepted;
			if (handler != null)
				handler(this);

		}

		private void ButtonHelp_Click(object sender, RoutedEventArgs e)
		{
			HelpUtility.ShowHelp("LanleTiaSetupForm");
		}

		private void TabControl_Loaded(object sender, RoutedEventArgs e)
		{
			// If AppData has already been supplied, this selects the tab saved in LastSetupTab.
			if (_appData != null)
				CurrentTab = _appData.LastSetupTab;

		}

		private void TabControl_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			// SelectionChanged also bubbles up from selectors nested inside the tabs, so only the
			// tab control's own changes are handled.
			if (e.OriginalSource != _tabControl || _tabControl == null) return;

			// While the print-site panel has errors, the selection is forced back to the documents
			// tab.
			if (_tabControl.SelectedContent == _printSiteOptions && _printSiteOptions.HasErrors)
			{
				e.Handled = true;
				_tabControl.SelectedIndex = _tabControl.Items.IndexOf(_documentsTab);
				return;
			}

		}
		#endregion Event Handlers

		#region Public Methods

		public void Initialize(OptionsTab tab, AppData appData)
		{
			if (appData != null)
			{
				_appData = appData;
				_panelGeneralOptions.AppData = _appData;
				// Duplicate entries are allowed in the print-site list editor.
				_printSiteOptions.AllowDuplicates = true;
				// The stored print sites are passed to the editor as IPanelData, each shown with a
				// PrintSiteOptionsPanel, and the editor reselects the last index.
				var data = _appData.PublicLibraries.PrintSiteDataCollection.ConvertAll(item => (IPanelData)item);
				_printSiteOptions.LoadSetting(new ListEditorPanelData
				                              {
				                              	TypeOfPanelToLoad = typeof (PrintSiteOptionsPanel),
				                              	PanelCollection = data,
				                              	LastSelectedIndex = _appData.PublicLibraries.LastSelectedIndex
				                              });

				_panelSecurityOptions.AppData = _appData;
				_panelAdvancedOptions.AppData = _appData;
			}

			// Without AppData, only the tab is selected.
			CurrentTab = tab;
		}

		/// <summary>
		/// Is called prior to moving away from this current tab 
		/// </summary>
		/// <returns>True if it's ok to leave. False if any settings are not valid and needs to stay.</returns>
		public bool OkToLeave()
		{
			bool hasChanged = false;
			// Using the non-short-circuit |= means every panel's HasChanged is evaluated.
			hasChanged = _panelGeneralOptions.HasChanged();
			hasChanged |= _panelAdvancedOptions.HasChanged();
			hasChanged |= _panelSecurityOptions.HasChanged();
			hasChanged |= _printSiteOptions.HasChanged;

			// Validation runs before the error check, so errors just found are counted.
			_printSiteOptions.ValidatePanel();

			if (_printSiteOptions.HasErrors)
				return false;

			if (_appData != null)
			{
				ListEditorPanelData printSiteData = _printSiteOptions.GetSettings();

				// Each site's own flag also counts. New sites start with HasChanged true, so
				// adding a site counts as a change.
				foreach (IPanelData data in printSiteData.PanelCollection)
				{
					PrintSiteData siteData = (data as PrintSiteData);
					if (siteData == null) continue;

					hasChanged |= siteData.HasChanged;
				}
			}

			if (hasChanged)
			{
				// Yes saves and allows leaving, No discards the changes and allows leaving, and
				// Cancel or closing the box keeps the user on this tab.
				var result = MessageBox.Show("You have unsaved changes. Would you like to save these changes before navigating away?", "Save changes",
											 MessageBoxButton.YesNoCancel);
				if (result == MessageBoxResult.Yes)
				{
					if (_printSiteOptions.HasErrors)
						return false;

					string message = Properties.Resources.Message_RestartRequired;
					string caption = Properties.Resources.Control_MainWindowTitle;

					if (_panelGeneralOptions.LanguageChanged)
					{
						MessageBox.Show(message, caption);
					}

					 Save();
					 
					 return true;
				}

                if (result == MessageBoxResult.No)
                {
                    if (_printSiteOptions.HasErrors)
                        _printSiteOptions.ClearErrors();

                    if (_appData != null)
                        _appData.LastSetupTab = CurrentTab;

                    return true;
                }
				return false;
			}


			return true;

		}
		#endregion Public Methods

		#region Private Methods

		/// <summary>
		/// Writes the three panels, then replaces the print-site list and sort order in AppData
		/// with the editor's items in editor order. Returns what the general panel's WriteSettings
		/// returned.
		/// </summary>
		private bool Save()
		{
            bool redisplayIcons = _panelGeneralOptions.WriteSettings();
			_panelAdvancedOptions.WriteSettings();
			_panelSecurityOptions.WriteSettings();

			if (_appData != null)
			{
				ListEditorPanelData printSiteData = _printSiteOptions.GetSettings();

				// Both lists are cleared and rebuilt, so removed sites disappear and the stored
				// order follows the editor.
				_appData.PublicLibraries.PrintSiteDataCollection.Clear();
				if (_appData.LibrarySortOrder == null)
					_appData.LibrarySortOrder = new List<Guid>();
				else
					_appData.LibrarySortOrder.Clear();

				foreach (IPanelData data in printSiteData.PanelCollection)
				{
					PrintSiteData siteData = (data as PrintSiteData);
					if (siteData == null) continue;

                    // When the general settings ask for icons to be redisplayed, every site is
                    // marked changed.
                    if (redisplayIcons)
                        siteData.HasChanged = true;

					// A site with no users is always made public. A public site that has users
					// loses them, so a site with two users that is marked public ends up public
					// with none.
					if (siteData.ValidVisibleUsers.Count < 1)
					{
						siteData.IsPublicRootFolder = true;
					}
					else if (siteData.IsPublicRootFolder) //Don't allow both situations. So if there's user setup then this can't be a public rootfolder.
					{
						siteData.ValidVisibleUsers.Clear();
					}
					// The sort order records each site's Id in the order the editor shows them.
					_appData.LibrarySortOrder.Add(siteData.Id);
					_appData.PublicLibraries.PrintSiteDataCollection.Add(siteData);
				}

				_appData.PublicLibraries.LastSelectedIndex = printSiteData.LastSelectedIndex;
				_appData.LastSetupTab = CurrentTab;
				// AppData is persisted only after the lists, the last selected index and the
				// current tab are all set.
				_appData.Save();
			}
			return redisplayIcons;
		}

		#endregion Private Methods
	}

}
