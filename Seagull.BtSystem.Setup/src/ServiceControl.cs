/*
 * Shows the status of the service on a setup tab: its display name, version, logon account and
 * whether it is running. Init takes the parent form and its client helper and has the parent fill
 * the shared service record; while the tab is active a 1000 ms timer refreshes that record and the
 * labels. Nothing here is editable, so Save writes nothing and IsValid always returns true.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;


using Seagull.BtSystem.BtStringResources;



namespace Seagull.BtSystem.Setup
{
    /// <summary>
    /// Summary description for ServiceControl.
    /// </summary>
    public partial class ServiceControl : UserControl, ILogDBSetupTabPage
    {
        #region Create And Init form
        #region initialization
        #region private member
        private LogDBSetupForm m_parentForm;
        private Client.ServiceClientHelper m_ClientHelper;

        private bool m_bReadOnly;

        #endregion private member

        #region public member
        /// <summary>
        /// Filled by the parent form in Init and on each timer tick; RefreshPageInfo only reads it.
        /// </summary>
        ServiceInformation m_serviceInfo = new ServiceInformation();
        #endregion public member

        #region Instantiate and Initialize
        /// <summary>
        /// Constructor
        /// </summary>
        public ServiceControl()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            this.DoubleBuffered = true;
        }
        #endregion Instantiate and Initialize
        #endregion initialization


        #region generated code
        [Category("Appearance")]
        [DefaultValue(false)]
        public bool ReadOnly
        {
            get
            {
                return m_bReadOnly;
            }

            set
            {
                // Only stored; no control is disabled and Save does nothing either way.
                m_bReadOnly = value;
            }
        }

        #endregion generated code
        #endregion Create And Init form
        #region user interface action

        #region Form's Life hecycle
        private void m_updateTimer_Tick(object sender, EventArgs e)
        {
            if (m_parentForm == null)
            {
                return;
            }

            // The tick does not require a client helper; without one RefreshPageInfo uses the
            // reported status with no connection test.
            m_parentForm.GetServiceInfo(m_serviceInfo);

            RefreshPageInfo();
        }
        #endregion Form's Life hecycle
        #endregion user interface action

        #region interface
        public void Active(bool bOnOff)
        {
            if (DesignMode)
            {
                return;
            }

            if (bOnOff)
            {
                // Re-running Init with the stored parent reloads the record before the timer's
                // first tick, one second later.
                Init(m_parentForm);
                m_updateTimer.Start();
            }
            else
            {
                m_updateTimer.Stop();
            }
        }
        public void Save()
        {
            if (m_bReadOnly)
            {
                return;
            }
            // nothing to do here
        }
        public void CancelSave()
        {
            // nothing to do here
        }
        public void Init(LogDBSetupForm theForm)
        {
            // A null form keeps the earlier parent and helper; without a helper the labels are
            // left as they were.
            if (theForm != null)
            {
                m_parentForm = theForm;
                m_ClientHelper = theForm.ClientHelper;
                m_parentForm.GetServiceInfo(m_serviceInfo);

            }

            if (m_ClientHelper == null)
            {
                return;
            }

            // switching to this tab, refresh our data
            RefreshPageInfo();
        }

        public bool IsValid()
        {
            return true;
        }

        #endregion interface
        #region helpers
        private void RefreshPageInfo()
        {
            
            if (!string.IsNullOrEmpty(m_serviceInfo.ServiceNameId))
            {
                // The service name field is a resource key, looked up in the string resources for
                // their current culture.
                m_Name.Text = BtStrings.ResourceManager.GetString(m_serviceInfo.ServiceNameId, BtStrings.Culture);
            }
            else
            {
                m_Name.Text = String.Empty;
            }
            m_Version.Text = m_serviceInfo.Version;
            m_Logon.Text = m_serviceInfo.LogOnAs;

            // We should get status from client call test for conn than if can't connect service is stopped
            string sStatus = "";
            // A failed connection test shows stopped whatever the record says; the test runs on
            // the UI thread on every tick.
            if ((this.m_ClientHelper != null) && (!m_ClientHelper.TestServiceConnection()))
            {
                sStatus = BtStrings.IDS_STOPPED;
            }
            else
            {
                switch (m_serviceInfo.Status)
                {
                    // Default shares the running branch, so any status other than Stopped is shown
                    // as running.
                    default:
                    case ServiceStatus.Running:
                        sStatus = BtStrings.IDS_RUNNING;
                        break;
                    case ServiceStatus.Stopped:
                        sStatus = BtStrings.IDS_STOPPED;
                        break;
                }
            }
            m_Status.Text = sStatus;

            
        }
        #endregion helpers

    }
}
