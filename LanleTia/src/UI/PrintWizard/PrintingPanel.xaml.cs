using System.Windows.Controls;

namespace LanleTia.UI.PrintWizard
{
    /// <summary>
    /// The status text and a running progress bar while the engine works.
    /// </summary>
    public partial class PrintingPanel : UserControl
    {
        public PrintingPanel()
        {
            InitializeComponent();
        }

        public string StatusMessage
        {
            set { _statusText.Text = value; }
        }

        public void Start()
        {
            _progress.IsIndeterminate = true;
        }

        public void Stop()
        {
            _progress.IsIndeterminate = false;
        }
    }
}
