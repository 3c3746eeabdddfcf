using System.Windows;

namespace LanleTia.UI.PrintWizard
{
    /// <summary>
    /// Asks before an XML script or batch file is run; Run moves on to the printing page.
    /// </summary>
    public partial class RunCommandFilePage : PrintWizardPageItem
    {
        public RunCommandFilePage()
            : base()
        {
            InitializeComponent();
        }

        public string RunButtonDescription
        {
            set { _runButton.Content = value; }
        }

        public string DescriptionText
        {
            set { _descriptionText.Text = value; }
        }

        public object PreviewImageDataContext
        {
            set { _labelFormatPreviewPanel.DataContext = value; }
        }

        private void ButtonRun_Click(object sender, RoutedEventArgs e)
        {
            NextPage();
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            CancelWizard();
        }
    }
}
