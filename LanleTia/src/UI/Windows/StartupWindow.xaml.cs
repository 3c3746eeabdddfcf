using System.Windows;
using System.Windows.Controls;

namespace LanleTia.UI.Windows
{
    /// <summary>
    /// The first-run overlay asking for a library location. It covers the host grid until OK
    /// (with a location) or Exit is clicked.
    /// </summary>
    public partial class StartupWindow : UserControl
    {
        private Grid _host;

        public event RoutedEventHandler OKButtonClick;

        public event RoutedEventHandler ExitButtonClick;

        public StartupWindow(Grid host)
        {
            InitializeComponent();
            _host = host;
        }

        /// <summary>
        /// The location entered (empty while only the prompt text is there).
        /// </summary>
        public string SiteLocation
        {
            get
            {
                string location = _startupPanel.SiteLocation;
                if (string.IsNullOrEmpty(location) || location == Properties.Resources.Control_EnterLocation)
                {
                    return string.Empty;
                }
                return location.Trim();
            }
        }

        public void Show()
        {
            if (_host != null && !_host.Children.Contains(this))
            {
                _host.Children.Add(this);
            }
            Visibility = Visibility.Visible;
            _startupPanel.SetLocationFocus();
        }

        private void Close()
        {
            if (_host != null)
            {
                _host.Children.Remove(this);
            }
        }

        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            // Moving the focus writes the typed text into SiteLocation.
            ((Button)sender).Focus();
            if (string.IsNullOrEmpty(SiteLocation))
            {
                _startupPanel.SetLocationFocus();
                return;
            }

            Close();
            RoutedEventHandler handler = OKButtonClick;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void ButtonExit_Click(object sender, RoutedEventArgs e)
        {
            Close();
            RoutedEventHandler handler = ExitButtonClick;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
