using System.Windows.Controls;
using System.Windows.Input;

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

        /// <summary>
        /// Called when the wizard shows the page: the keyboard goes to the page's first control.
        /// </summary>
        public virtual void PageEntered()
        {
            MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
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
