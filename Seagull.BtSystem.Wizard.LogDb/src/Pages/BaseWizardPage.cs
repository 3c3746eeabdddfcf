using System.Drawing;
using System.Windows.Forms;

namespace Seagull.BtSystem.Wizard.LogDb
{
    // *************************************************************************
    //
    //  Class:  BaseWizardPage
    //
    //  A page of the wizard window: its title, a description at the top and
    //  the controls of its step below. Activate loads the page from the
    //  configuration; Deactivate stores it back and may refuse a forward move.
    //
    // *************************************************************************
    public class BaseWizardPage : UserControl, IWizardPage
    {
        private readonly IWizardController m_controller;
        protected readonly Label m_description;
        internal WizardConfiguration m_config = WizardConfiguration.Instance;
        internal WizardEngine m_engine = WizardEngine.Instance;

        public BaseWizardPage(IWizardController controller, string title, string description)
        {
            m_controller = controller;
            Title = title;
            Font = new Font(FontFamily.GenericSansSerif, 9f);
            Size = new Size(536, 310);
            m_description = new Label();
            m_description.Text = description;
            m_description.SetBounds(0, 0, 530, 60);
            Controls.Add(m_description);
        }

        public string Title { get; set; }
        public bool IsFirst { get; set; }
        public bool IsLast { get; set; }

        public IWizardController Controller
        {
            get { return m_controller; }
        }

        public virtual bool Activate(ENavigation direction, bool bRefresh)
        {
            return true;
        }

        public virtual bool Deactivate(ENavigation direction)
        {
            return true;
        }

        public void Enable(bool on)
        {
            Enabled = on;
        }

        public virtual void OnIdle()
        {
        }

        public virtual void OnFormEvent(EFormNotification notification)
        {
        }

        /// <summary>
        /// The page's message when it refuses to move on.
        /// </summary>
        protected void ShowRefusal(string sMessage)
        {
            MessageBox.Show(this, sMessage, Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        protected T Add<T>(T control, int x, int y, int width, int height, string text) where T : Control
        {
            control.SetBounds(x, y, width, height);
            if (text != null)
            {
                control.Text = text;
            }
            Controls.Add(control);
            return control;
        }
    }
}
