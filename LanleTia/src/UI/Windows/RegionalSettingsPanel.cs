using LanleTia.Support;
using Seagull.Framework.Utility;
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace LanleTia.UI.Windows
{
    /// <summary>
    /// Interaction logic for RegionalSettingsPanel.xaml
    /// </summary>
    public partial class RegionalSettingsPanel : UserControl
    {
        private AppData _appData;
        private string _startingLanguage = String.Empty;
        private List<CultureSupport.LanguageSelection> _installedLanguages;

        /// <summary>
        /// Initializes a new instance of the <see cref="RegionalSettingsPanel"/> class.
        /// </summary>
        public RegionalSettingsPanel()
        {
            InitializeComponent();

            _installedLanguages = new List<CultureSupport.LanguageSelection>();
            // Index 0 is always the system default entry with an empty culture selector;
            // LanguageChanged and LoadSettings rely on that position.
            _installedLanguages.Add(new CultureSupport.LanguageSelection(Properties.Resources.Language_SystemDefault, ""));

            _installedLanguages.AddRange(CultureSupport.GetInstallLanguagesForResourceFile("LanleTia.resources.dll"));

            this._listLanguage.ItemsSource = _installedLanguages;
        }

        public AppData AppData
        {
            set 
            {
                // The value is stored and the current language is reloaded from the registry, not
                // from this object.
                this._appData = (AppData)value;
                LoadSettings();
            }
        }

        public bool LanguageChanged
        {
            get
            {
                // the first item is the system setting, the user isn't going to easily figure out what language "System" equates to
                // so check for that and if its still the correct item, report out as if nothing has changed.

                if (this._listLanguage.SelectedIndex == 0 && String.IsNullOrEmpty(this._startingLanguage))
                    return false;

                CultureSupport.LanguageSelection itemNow = (CultureSupport.LanguageSelection)this._listLanguage.SelectedItem;

                // A null selection would throw here, so this assumes LoadSettings or the user has
                // selected an item.
                return this._startingLanguage != itemNow.CultureSelector;
            }
        }

        public void SetFocusFirstItem()
        {
            this._listLanguage.Focus();
        }

        /// <summary>
        /// Loads the data from the AppData object and sets up the UI based on the 
        /// loaded data.
        /// </summary>
        private void LoadSettings()
        {
            // This is the value LanguageChanged compares against, so it must be captured before
            // the selection is set.
            _startingLanguage = CultureSupport.GetCultureNameRegistryValue;
            

            //
            // choose based on registry value
            //
            if (String.IsNullOrEmpty(_startingLanguage))
                this._listLanguage.SelectedIndex = 0;
            else
            {
                // If no installed language matches the stored culture, the selection is left as it
                // was, which can be no item at all.
                foreach (CultureSupport.LanguageSelection select in this._listLanguage.ItemsSource)
                {
                    if (select.CultureSelector == _startingLanguage)
                        this._listLanguage.SelectedItem = select;
                }
            }           
        }

        /// <summary>
        /// Save the UI settings to the AppData object.
        /// </summary>
        public void WriteSettings()
        {
            CultureSupport.LanguageSelection itemNow = (CultureSupport.LanguageSelection)this._listLanguage.SelectedItem;

            if (itemNow != null)
            {
                // Nothing is written when no item is selected, so the stored language stays as it
                // was.
                CultureSupport.SetCultureRegistryValue(itemNow);
            }
        }
    }
}
