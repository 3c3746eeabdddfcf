using System;
using System.Drawing.Printing;
using System.Windows;
using System.Windows.Controls;

namespace LanleTia.UI.PrintWizard
{
    /// <summary>
    /// The print setup page: printer and copies for the document. Initialize asks the owner to
    /// fill it when the page is shown; Print moves on to the printing page; Preview asks the
    /// wizard for a print preview.
    /// </summary>
    public partial class PrintLabelFormatPage : PrintWizardPageItem
    {
        private bool _printerChanged;
        private bool _filling;

        public event EventHandler Initialize;

        public PrintLabelFormatPage()
            : base()
        {
            InitializeComponent();
            try
            {
                // The list only offers choices; the printer can still be typed in, and PrinterName
                // reads the typed text.
                foreach (string printer in PrinterSettings.InstalledPrinters)
                {
                    _printerList.Items.Add(printer);
                }
            }
            catch (Exception)
            {
                // Without a print system the printer is typed in.
            }
        }

        public bool HideDocumentPrintPreview
        {
            // A Hidden button also counts as hidden, not only a Collapsed one.
            get { return _previewButton.Visibility != Visibility.Visible; }
            set { _previewButton.Visibility = value ? Visibility.Collapsed : Visibility.Visible; }
        }

        public bool IsPrinterSelectionEnabled
        {
            get { return _printerList.IsEnabled; }
            set { _printerList.IsEnabled = value; }
        }

        public bool IsPrintQuantityDisabled
        {
            get { return !_quantityPanel.IsEnabled; }
            set { _quantityPanel.IsEnabled = !value; }
        }

        public bool HideIdenticalCopies
        {
            get { return _quantityPanel.HideIdenticalCopies; }
            set { _quantityPanel.HideIdenticalCopies = value; }
        }

        public bool HideSerializedCopies
        {
            get { return _quantityPanel.HideSerializedCopies; }
            set { _quantityPanel.HideSerializedCopies = value; }
        }

        /// <summary>
        /// True once the user changed the printer or a copy count; setting false forgets the
        /// changes made so far.
        /// </summary>
        public bool PrintSetupDataChanged
        {
            // Either change makes this true. Only the setter clears them, because neither flag
            // resets when a value goes back to its old setting.
            get { return _printerChanged || _quantityPanel.CopiesChanged; }
            set
            {
                _printerChanged = value;
                _quantityPanel.CopiesChanged = value;
            }
        }

        public object PreviewImageDataContext
        {
            set { _labelFormatPreviewPanel.DataContext = value; }
        }

        public string DocumentFileName
        {
            get { return _documentFileName.Text; }
            set { _documentFileName.Text = value; }
        }

        public string PrinterName
        {
            get { return _printerList.Text; }
            set
            {
                // The flag keeps PrinterList_SelectionChanged from counting this programmatic fill
                // as a user change. Null is shown as an empty name.
                _filling = true;
                _printerList.Text = value ?? string.Empty;
                _filling = false;
            }
        }

        public int IdenticalCopies
        {
            get { return _quantityPanel.IdenticalCopies; }
            set { _quantityPanel.IdenticalCopies = value; }
        }

        public int SerializedCopies
        {
            get { return _quantityPanel.SerializedCopies; }
            set { _quantityPanel.SerializedCopies = value; }
        }

        public override void PageEntered()
        {
            // The handler is copied first so one removed between the check and the call is not
            // invoked as null.
            EventHandler handler = Initialize;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private bool CopiesAreValid()
        {
            // Hidden counts are not checked. The first invalid count gets focus, and the second is
            // not checked until the first is fixed.
            if (!HideIdenticalCopies && !_quantityPanel.IsIdenticalCopiesValid())
            {
                _quantityPanel.FocusIdenticalCopies();
                return false;
            }
            if (!HideSerializedCopies && !_quantityPanel.IsSerializedCopiesValid())
            {
                _quantityPanel.FocusSerializedCopies();
                return false;
            }
            return true;
        }

        private void PrinterList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!_filling)
            {
                _printerChanged = true;
            }
        }

        private void ButtonPrint_Click(object sender, RoutedEventArgs e)
        {
            if (CopiesAreValid())
            {
                NextPage();
            }
        }

        private void ButtonPreview_Click(object sender, RoutedEventArgs e)
        {
            // Preview needs valid copy counts just as Print does, and does nothing while the page
            // has no wizard.
            if (CopiesAreValid() && Wizard != null)
            {
                Wizard.Preview();
            }
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            CancelWizard();
        }
    }
}
