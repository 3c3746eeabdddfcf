using System.Windows.Controls;

namespace LanleTia.UI.PrintWizard
{
    /// <summary>
    /// A page of the print wizard (code only, so pages can be written in XAML on top of it).
    /// The wizard calls PageEntered when it shows the page; the page calls NextPage when its step
    /// is done.
    /// </summary>
    public class PrintWizardPageItem : UserControl
    {
        public PrintWizardPageItem()
            : base()
        {
        }

        /// <summary>
        /// The wizard the page was added to.
        /// </summary>
        internal PrintWizardWindow Wizard { get; set; }

        public virtual void PageEntered()
        {
        }

        /// <summary>
        /// Moves the wizard on to the page after this one (or ends it after the last page).
        /// </summary>
        public void NextPage()
        {
            if (Wizard != null)
            {
                Wizard.ShowNextPage(this);
            }
        }

        /// <summary>
        /// Ends the wizard as cancelled.
        /// </summary>
        protected void CancelWizard()
        {
            if (Wizard != null)
            {
                Wizard.Cancel();
            }
        }
    }
}
