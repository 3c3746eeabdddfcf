using System;
using System.Drawing;
using System.Windows.Forms;
using Seagull.BtSystem.BtStringResources;
using Seagull.BtSystem.UI;

namespace Seagull.BtSystem.Wizard.LogDb
{
    // *************************************************************************
    //
    //  Class:  FrmSDSetupWizard
    //
    //  The wizard window: shows the current step's page under its title,
    //  with Back, Next (Finish on the last page) and Cancel, and walks the
    //  steps from the engine's first step.
    //
    // *************************************************************************
    public class FrmSDSetupWizard : Form, IWizardController
    {
        private readonly Label m_title;
        private readonly Panel m_pagePanel;
        private readonly Button m_back;
        private readonly Button m_next;
        private readonly Button m_cancel;
        private WizardPaginator m_paginator;
        private bool m_bForwardIsFinish;
        private bool m_bSurrendered;

        public FrmSDSetupWizard()
        {
            Text = BtStrings.IDS_SYSTEM_DATABASE_WIZARD_FULLNAME;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            ClientSize = new Size(560, 400);
            StartPosition = FormStartPosition.CenterScreen;
            Font = new Font(FontFamily.GenericSansSerif, 9f);

            m_title = new Label();
            m_title.Font = new Font(Font, FontStyle.Bold);
            m_title.SetBounds(12, 10, 536, 24);
            m_pagePanel = new Panel();
            m_pagePanel.SetBounds(12, 40, 536, 310);
            Label line = new Label();
            line.BorderStyle = BorderStyle.Fixed3D;
            line.SetBounds(12, 356, 536, 2);

            m_back = new Button();
            m_back.Text = "< &Back";
            m_back.SetBounds(292, 366, 80, 25);
            m_back.Click += OnBack;
            m_next = new Button();
            m_next.Text = "&Next >";
            m_next.SetBounds(378, 366, 80, 25);
            m_next.Click += OnNext;
            m_cancel = new Button();
            m_cancel.Text = "Cancel";
            m_cancel.SetBounds(468, 366, 80, 25);
            // Cancel only closes the form; the current step's OnLeave is not called.
            m_cancel.Click += delegate { Close(); };

            Controls.AddRange(new Control[] { m_title, m_pagePanel, line, m_back, m_next, m_cancel });
            AcceptButton = m_next;
            // Registers this form with the factory; OnFormClosed clears it again, so the factory
            // does not keep a closed form.
            WizardFactory.Instance.Container = this;
        }

        /// <summary>
        /// The step shown now.
        /// </summary>
        internal IWizardStep CurrentStep
        {
            get { return m_paginator == null ? null : m_paginator.Current; }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            Opacity = 1;
            // Logger messages are parented to this form while it is open; reset to null on close.
            Logger.ParentForm = this;

            WizardConfiguration config = WizardConfiguration.Instance;
            if (config.InitializationErrorMsg.HasValue)
            {
                // Initialization errors are shown but do not stop the wizard; only a missing data
                // service client does.
                SeagullMessage.Show(this, config.InitializationErrorMsg.Value, config.InitializationErrors);
            }
            // Without the data service (no permission, or it did not answer) there is nothing to set up.
            if (WizardEngine.Instance.ClientHelper == null)
            {
                Close();
                return;
            }

            // The paginator exists only from here on; CurrentStep and ResetNavigationButtons allow
            // for it still being null.
            m_paginator = new WizardPaginator(WizardEngine.Instance.CreateFirstStep());
            m_paginator.Begin();
            ShowCurrentPage();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            Logger.ParentForm = null;
            WizardFactory.Instance.Container = null;
            base.OnFormClosed(e);
        }

        /// <summary>
        /// Moves forward as Next does (a page that finished its work calls this too).
        /// </summary>
        internal void GoNext()
        {
            // At the end Next acts as Finish and does not advance: the form closes only if the
            // last step agrees to be left, or at once when there is no step.
            if (m_paginator.AtEnd)
            {
                // Finish leaves the last step as Next leaves the others, then closes.
                if (m_paginator.Current == null || m_paginator.Current.OnLeave(ENavigation.Forward))
                {
                    Close();
                }
                return;
            }
            // The cursor is restored even if Next throws; the page is then not re-shown.
            Cursor = Cursors.WaitCursor;
            try
            {
                m_paginator.Next();
            }
            finally
            {
                Cursor = Cursors.Default;
            }
            ShowCurrentPage();
        }

        private void OnNext(object sender, EventArgs e)
        {
            GoNext();
        }

        private void OnBack(object sender, EventArgs e)
        {
            m_paginator.Back();
            ShowCurrentPage();
        }

        private void ShowCurrentPage()
        {
            IWizardStep step = m_paginator.Current;
            Control page = step == null ? null : step.Page as Control;
            // The panel holds one page at a time and is swapped only when the page changes, so
            // re-showing the same page keeps its controls.
            if (page != null && !m_pagePanel.Controls.Contains(page))
            {
                m_pagePanel.Controls.Clear();
                page.Dock = DockStyle.Fill;
                m_pagePanel.Controls.Add(page);
            }
            // The title is empty in a silent run or when there is no current step.
            m_title.Text = step == null || step.Page == null ? string.Empty : step.Page.Title;
            ResetNavigationButtons();
            if (page != null)
            {
                page.Focus();
            }
        }

        #region IWizardController

        public void SurrenderControl()
        {
            // While surrendered, the page does its own work: all three buttons stay off, and
            // ResetNavigationButtons does nothing until ResumeControl.
            m_bSurrendered = true;
            m_back.Enabled = false;
            m_next.Enabled = false;
            m_cancel.Enabled = false;
        }

        public void ResumeControl(ENavigation direction)
        {
            // Cleared first so that the navigation below can reset the buttons again.
            m_bSurrendered = false;
            if (direction == ENavigation.Forward)
            {
                GoNext();
            }
            else if (direction == ENavigation.Backward)
            {
                OnBack(this, EventArgs.Empty);
            }
            else
            {
                // Any other direction stays on the current step and only restores its buttons.
                ResetNavigationButtons();
            }
        }

        public void ResetNavigationButtons()
        {
            if (m_bSurrendered)
            {
                return;
            }
            bool bAtEnd = m_paginator == null || m_paginator.AtEnd;
            m_bForwardIsFinish = bAtEnd;
            // Back is off on the first step and at the end, so a finished run cannot be walked
            // back.
            m_back.Enabled = m_paginator != null && !m_paginator.AtBegin && !bAtEnd;
            m_next.Enabled = true;
            m_next.Text = bAtEnd ? "&Finish" : "&Next >";
            // At the end Cancel is off, leaving Finish to close the form.
            m_cancel.Enabled = !bAtEnd;
        }

        public void UpdateNavigationButtons(NavigationButtonEventArgs args)
        {
            switch (args.Button)
            {
                case ENavigationButtons.Backward:
                    m_back.Enabled = args.Enabled;
                    break;
                case ENavigationButtons.Forward:
                    m_next.Enabled = args.Enabled;
                    // A page may turn Next into Finish early; at the end it stays Finish whatever
                    // the page asks.
                    m_bForwardIsFinish = args.ForwardIsFinish || (m_paginator != null && m_paginator.AtEnd);
                    m_next.Text = m_bForwardIsFinish ? "&Finish" : "&Next >";
                    break;
                case ENavigationButtons.Cancel:
                    m_cancel.Enabled = args.Enabled;
                    break;
            }
        }

        public void EnableVisibleMessages(bool bOnOff)
        {
            Logger.Instance.VisibleMessages = bOnOff;
        }

        public void ShowWaitMode(bool bOnOff)
        {
            Cursor = bOnOff ? Cursors.WaitCursor : Cursors.Default;
            UseWaitCursor = bOnOff;
        }

        #endregion IWizardController
    }
}
