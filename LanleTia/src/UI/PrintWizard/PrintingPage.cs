using LanleTia.Support;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LanleTia.UI.PrintWizard
{
    /// <summary>
    /// Interaction logic for PrintingPage.xaml
    /// </summary>
    public partial class PrintingPage : PrintWizardPageItem
    {
        /// <summary>
        /// Fires the StartPrinting event.
        /// </summary>
        public event EventHandler StartPrinting;

        /// <summary>
        /// Fires the CancelPrinting.
        /// </summary>
        public event EventHandler CancelPrinting;

        /// <summary>
        /// Initializes a new instance of the <see cref="PrintingPage"/> class.
        /// </summary>
        public PrintingPage()
            : base()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sets the displayed "status" message.
        /// </summary>
        public string StatusMessage
        {
            set
            {
                this._printingPanel.StatusMessage = value;
            }
        }

        /// <summary>
        /// When this property is set to true, the next page is automatically selected.
        /// </summary>
        public bool PrintingIsDone
        {
            set
            {
                //
                // Select the next page if necessary.
                //
                if (value == true)
                {
                    if (this._printingPanel != null)
                    {
                        // Stop the progress display before moving on, so it is not still running
                        // once the next page is shown.
                        this._printingPanel.Stop();
                    }

                    // Setting false does nothing; only true advances the wizard, and setting true
                    // twice advances twice.
                    NextPage();
                }
            }
        }

        /// <summary>
        /// The the data item representing the main print image.
        /// </summary>
        public object PreviewImageDataContext
        {
            set
            {
                _labelFormatPreviewPanel.DataContext = value;
            }
        }

        /// <summary>
        /// Execute page entered logic.
        /// </summary>
        public override void PageEntered()
        {
            // The panel may not exist yet if the page is entered before its template has loaded,
            // so it is checked for null.
            if (this._printingPanel != null)
            {
                this._printingPanel.Start();
            }
            
            // Kick off sending the document to print.
            DoStartPrinting();
        }

        /// <summary>
        /// New single handler for when the user presses the close button or the cancel button.
        /// </summary>
        void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            FireCancelPrinting();
        }

        /// <summary>
        /// Invokes the StartPrinting event.
        /// </summary>
        private void DoStartPrinting()
        {
            FireStartPrinting();
        }

        /// <summary>   
        /// Raises the StartPrinting event.
        /// </summary>
        protected void FireStartPrinting()
        {
            // Copy the delegate first so a handler removed on another thread cannot leave a null
            // between the check and the call.
            EventHandler siEvent = StartPrinting;
            if (siEvent != null)
            {
                siEvent(this, new EventArgs());
            }
        }

        /// <summary>
        /// Raises the CancelPrinting event.
        /// </summary>
        protected void FireCancelPrinting()
        {
            // Copy the delegate first so the null check and the call see the same handler list.
            EventHandler siEvent = CancelPrinting;

            if (siEvent != null)
            {
                try
                {
                    // The wait cursor stays up while cancel handlers run; the finally block
                    // restores the arrow even if a handler throws.
                    this.Cursor = Cursors.Wait;
                    siEvent(this, new EventArgs());
                }
                finally
                {
                    this.Cursor = Cursors.Arrow;
                }
            }
        }
    }
}
