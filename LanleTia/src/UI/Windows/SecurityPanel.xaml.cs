using System.Windows;
using System.Windows.Controls;
using LanleTia.Support;

namespace LanleTia.UI.Windows
{
    /// <summary>
    /// The setup's security tab: the administrator password and what users may do.
    /// </summary>
    public partial class SecurityPanel : UserControl
    {
        private AppData _appData;

        public SecurityPanel()
        {
            InitializeComponent();
        }

        public AppData AppData
        {
            set
            {
                _appData = value;
                LoadSettings();
            }
        }

        private void LoadSettings()
        {
            if (_appData == null)
            {
                return;
            }
            _password.Password = _appData.AdminPassword;
            // Both boxes get the stored password so an untouched pair matches and WriteSettings
            // keeps it.
            _confirmPassword.Password = _appData.AdminPassword;
            // This clears an error left from an earlier mismatch.
            _passwordError.Visibility = Visibility.Collapsed;
            _requirePasswordToExitFullScreen.IsChecked = _appData.RequireAdminPasswordToExitFullscreen;
            _allowChangingViewOptions.IsChecked = _appData.AllowChangingViewOptions;
            _enableDocumentSearch.IsChecked = _appData.EnableDocumentSearch;
            _showToolbarInFullScreen.IsChecked = _appData.ShowToolbarInFullScreen;
            _allowPrinterSelection.IsChecked = _appData.AllowPrinterSelection;
            _disablePrintQuantity.IsChecked = _appData.DisablePrintQuantity;
            _enableDocumentPrintPreview.IsChecked = _appData.EnableDocumentPrintPreview;
            // Any click method other than SingleClick shows as unchecked, and writing then stores
            // DoubleClick.
            _singleClickToPrint.IsChecked = _appData.ClickPrintMethod == AppData.ClickMethod.SingleClick;
            _siteDefaultPrinter.Text = _appData.SiteDefaultPrinter;
        }

        public bool HasChanged()
        {
            if (_appData == null)
            {
                return false;
            }
            // Only the first password box is compared, so a change to the confirmation alone does
            // not count. After a mismatch this stays true because the new password was not stored.
            return _password.Password != _appData.AdminPassword
                || _requirePasswordToExitFullScreen.IsChecked.GetValueOrDefault() != _appData.RequireAdminPasswordToExitFullscreen
                || _allowChangingViewOptions.IsChecked.GetValueOrDefault() != _appData.AllowChangingViewOptions
                || _enableDocumentSearch.IsChecked.GetValueOrDefault() != _appData.EnableDocumentSearch
                || _showToolbarInFullScreen.IsChecked.GetValueOrDefault() != _appData.ShowToolbarInFullScreen
                || _allowPrinterSelection.IsChecked.GetValueOrDefault() != _appData.AllowPrinterSelection
                || _disablePrintQuantity.IsChecked.GetValueOrDefault() != _appData.DisablePrintQuantity
                || _enableDocumentPrintPreview.IsChecked.GetValueOrDefault() != _appData.EnableDocumentPrintPreview
                || _singleClickToPrint.IsChecked.GetValueOrDefault() != (_appData.ClickPrintMethod == AppData.ClickMethod.SingleClick)
                || _siteDefaultPrinter.Text != _appData.SiteDefaultPrinter;
        }

        /// <summary>
        /// Writes the choices; a password whose confirmation differs is not taken.
        /// </summary>
        public void WriteSettings()
        {
            if (_appData == null)
            {
                return;
            }

            // On a mismatch only the password keeps its old value; every other choice below is
            // still written.
            if (_password.Password == _confirmPassword.Password)
            {
                _appData.AdminPassword = _password.Password;
                _passwordError.Visibility = Visibility.Collapsed;
            }
            else
            {
                _passwordError.Visibility = Visibility.Visible;
            }
            _appData.RequireAdminPasswordToExitFullscreen = _requirePasswordToExitFullScreen.IsChecked.GetValueOrDefault();
            _appData.AllowChangingViewOptions = _allowChangingViewOptions.IsChecked.GetValueOrDefault();
            _appData.EnableDocumentSearch = _enableDocumentSearch.IsChecked.GetValueOrDefault();
            _appData.ShowToolbarInFullScreen = _showToolbarInFullScreen.IsChecked.GetValueOrDefault();
            _appData.AllowPrinterSelection = _allowPrinterSelection.IsChecked.GetValueOrDefault();
            _appData.DisablePrintQuantity = _disablePrintQuantity.IsChecked.GetValueOrDefault();
            _appData.EnableDocumentPrintPreview = _enableDocumentPrintPreview.IsChecked.GetValueOrDefault();
            _appData.ClickPrintMethod = _singleClickToPrint.IsChecked.GetValueOrDefault() ? AppData.ClickMethod.SingleClick : AppData.ClickMethod.DoubleClick;
            _appData.SiteDefaultPrinter = _siteDefaultPrinter.Text;
        }
    }
}
