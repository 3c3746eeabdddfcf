using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using LanleTia.Support;

namespace LanleTia.UI.PrintWizard
{
    /// <summary>
    /// The modal print wizard: shows its pages one after the other. The last page's NextPage
    /// finishes it (WizardFinished); closing it otherwise cancels it (WizardCanceled); a page may
    /// ask for a print preview (WizardPreview).
    /// </summary>
    public partial class PrintWizardWindow : System.Windows.Window
    {
        private List<PrintWizardPageItem> _pages = new List<PrintWizardPageItem>();
        private AppData _appData;
        private bool _ended;

        public event EventHandler WizardCanceled;

        public event EventHandler WizardFinished;

        public event EventHandler WizardPreview;

        public PrintWizardWindow(System.Windows.Window owner, AppData appData)
        {
            InitializeComponent();
            _appData = appData;
            Title = Properties.Resources.Control_Print;
            if (owner != null && owner.IsLoaded)
            {
                Owner = owner;
            }
        }

        public AppData AppData
        {
            get { return _appData; }
        }

        /// <summary>
        /// Adds a page after the others. A page still shown by an earlier wizard is taken from it.
        /// </summary>
        public void Add(PrintWizardPageItem page)
        {
            if (page == null)
            {
                return;
            }
            if (page.Wizard != null && page.Wizard != this)
            {
                page.Wizard._pageHost.Content = null;
            }
            page.Wizard = this;
            _pages.Add(page);
        }

        internal void ShowNextPage(PrintWizardPageItem current)
        {
            int index = _pages.IndexOf(current);
            if (index < 0)
            {
                return;
            }
            if (index + 1 < _pages.Count)
            {
                ShowPage(_pages[index + 1]);
            }
            else
            {
                End(WizardFinished);
            }
        }

        internal void Cancel()
        {
            End(WizardCanceled);
        }

        internal void Preview()
        {
            End(WizardPreview);
        }

        private void ShowPage(PrintWizardPageItem page)
        {
            _pageHost.Content = page;
            page.PageEntered();
        }

        private void End(EventHandler handler)
        {
            if (_ended)
            {
                return;
            }
            _ended = true;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (_pages.Count > 0)
            {
                ShowPage(_pages[0]);
            }
            else
            {
                Cancel();
            }
        }

        /// <summary>
        /// A wizard closed by the user counts as cancelled; the pages are let go for the next run.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            _pageHost.Content = null;
            if (!_ended)
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(Cancel));
            }
        }
    }
}
