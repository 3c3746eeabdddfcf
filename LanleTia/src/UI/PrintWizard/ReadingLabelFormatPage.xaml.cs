using System;
using System.Windows;

namespace LanleTia.UI.PrintWizard
{
    /// <summary>
    /// First page of the print wizard: asks for the document to be read (ReadLabelFormat) and
    /// moves on once ReadingLabelFormatIsDone is set.
    /// </summary>
    public partial class ReadingLabelFormatPage : PrintWizardPageItem
    {
        public event EventHandler ReadLabelFormat;

        public event EventHandler CancelReading;

        public ReadingLabelFormatPage()
            : base()
        {
            InitializeComponent();
        }

        public object PreviewImageDataContext
        {
            set { _labelFormatPreviewPanel.DataContext = value; }
        }

        /// <summary>
        /// True moves on to the next page.
        /// </summary>
        public bool ReadingLabelFormatIsDone
        {
            set
            {
                if (value)
                {
                    _readingPanel.Stop();
                    NextPage();
                }
            }
        }

        public override void PageEntered()
        {
            _readingPanel.Start();
            EventHandler handler = ReadLabelFormat;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            _readingPanel.Stop();
            EventHandler handler = CancelReading;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
