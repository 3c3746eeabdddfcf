using System;
using System.Drawing;
using System.Windows.Forms;
using Seagull.BtSystem.BtStringResources;

namespace Seagull.BtSystem.Wizard.LogDb
{
    // *************************************************************************
    //
    //  Class:  FrmProgressBar
    //
    //  Shown while a worker thread does a long job (connecting to the data
    //  service): State is Running once the form is up, and the worker sets
    //  it to Terminated to close the form. Cancel closes it with Cancel.
    //
    // *************************************************************************
    public class FrmProgressBar : Form
    {
        private readonly Label m_prompt;
        private readonly ProgressBar m_progress;
        private readonly Button m_cancel;
        private System.Diagnostics.ThreadState m_state = System.Diagnostics.ThreadState.Initialized;

        public FrmProgressBar()
        {
            Text = BtStrings.IDS_SYSTEM_DATABASE_WIZARD_FULLNAME;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new Size(420, 120);
            StartPosition = FormStartPosition.CenterScreen;

            m_prompt = new Label();
            m_prompt.SetBounds(12, 12, 396, 36);
            m_progress = new ProgressBar();
            m_progress.SetBounds(12, 52, 396, 20);
            m_cancel = new Button();
            m_cancel.Text = "Cancel";
            m_cancel.DialogResult = DialogResult.Cancel;
            m_cancel.SetBounds(333, 84, 75, 25);
            Controls.AddRange(new Control[] { m_prompt, m_progress, m_cancel });
            CancelButton = m_cancel;
        }

        public string Prompt
        {
            get { return m_prompt.Text; }
            set { m_prompt.Text = value; }
        }

        /// <summary>
        /// The bar moves by itself (the job's length is not known).
        /// </summary>
        public bool AutoIncrease
        {
            get { return m_progress.Style == ProgressBarStyle.Marquee; }
            set { m_progress.Style = value ? ProgressBarStyle.Marquee : ProgressBarStyle.Blocks; }
        }

        /// <summary>
        /// Running while shown; setting Terminated (from any thread) closes the form with OK.
        /// </summary>
        public System.Diagnostics.ThreadState State
        {
            get { return m_state; }
            set
            {
                m_state = value;
                if (value == System.Diagnostics.ThreadState.Terminated && IsHandleCreated)
                {
                    BeginInvoke(new MethodInvoker(CloseDone));
                }
            }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            Opacity = 1;
            if (m_state == System.Diagnostics.ThreadState.Terminated)
            {
                CloseDone();
                return;
            }
            m_state = System.Diagnostics.ThreadState.Running;
        }

        private void CloseDone()
        {
            if (DialogResult == DialogResult.None)
            {
                DialogResult = DialogResult.OK;
            }
            Close();
        }
    }
}
