using System.Windows;

namespace LanleTia.UI.Windows
{
    /// <summary>
    /// Asks for the administrator password. The dialog result is true only for the right
    /// password; a wrong one keeps the dialog open, Cancel gives false.
    /// </summary>
    public partial class AdminPasswordWindow : System.Windows.Window
    {
        private string _password;

        public AdminPasswordWindow(string password)
        {
            InitializeComponent();
            _password = password ?? string.Empty;
            Loaded += delegate { _passwordBox.Focus(); };
        }

        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            if (_passwordBox.Password == _password)
            {
                DialogResult = true;
                return;
            }

            _errorText.Visibility = Visibility.Visible;
            _passwordBox.Clear();
            _passwordBox.Focus();
        }
    }
}
