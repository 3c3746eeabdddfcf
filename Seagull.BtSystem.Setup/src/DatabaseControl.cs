/*
 * Shows and edits a log-database setup page: the connection status, local caching with a minimum
 * free disk space, and message settings. Init takes the parent form's client helper, sizes the
 * free-space spinner from the system drive, then loads the saved values. Active starts or stops a
 * 500 ms timer that asks the parent form to fill the shared connection record and redraws the
 * status labels. IsValid checks the free-space entry, GetValue packs the cache options into a new
 * object, and Save writes the page back through the client helper, which only Init sets.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;


using System.Resources;

using Seagull.BtSystem.Client;

using Seagull.BtSystem.UI;
using Seagull.BtSystem.BtStringResources;



namespace Seagull.BtSystem.Setup
{
    public partial class DatabaseControl : UserControl, ILogDBSetupTabPage
    {
        #region Create And Init form
        
        #region private member
        string m_Title = string.Empty;
        private LogDBSetupForm m_parentForm;
        private ServiceClientHelper m_ClientHelper;
        /// <summary>
        /// Message settings object, read from the client helper in RefreshPageInfo, replaced when
        /// the message dialog returns OK and written back by Save; this control never looks inside
        /// it.
        /// </summary>
        private object m_MessagesType;

        /// <summary>
        /// Connection string read from the client helper in RefreshPageInfo; nothing in this
        /// control edits it before Save writes it back.
        /// </summary>
        string m_sConnection = string.Empty;      

        private bool m_bReadOnly;

        #endregion private member

        #region public member
        /// <summary>
        /// Filled by the parent form on each timer tick and read by RefreshStatusInfo.
        /// </summary>
        ConnectionInformation m_connInfo = new ConnectionInformation();
        #endregion public member

        [DefaultValue(false)]
        [Category("Appearance")]
        public bool ReadOnly
        {
            get
            {
                return m_bReadOnly;
            }
            set
            {
                // Status labels stay enabled; only the editable groups and the message button are
                // turned off, and Save also checks this flag.
                m_bReadOnly = value;
                gbCacheOptions.Enabled = !m_bReadOnly;
                gbDBConnWizard.Enabled = !m_bReadOnly;
                m_MsgSetup.Enabled = !m_bReadOnly;
            }
        }


        #region instantiate and initialize
        /// <summary>
        /// Constructor
        /// </summary>
        public DatabaseControl()
        {
            InitializeComponent();
            this.DoubleBuffered = true;
            
        }
        #endregion instantiate and initialize

        #endregion Create And Init form


        #region interface
        public bool IsValid()
        {
            // Starts at Minimum so an empty or unparsable entry is reset to the lowest allowed
            // value.
            decimal nMinLimit = m_MinFreeSpace.Minimum;
            bool isValid = true;

            // The free-space entry is only checked when caching is on; with it off the page is
            // valid.
            if (m_CacheLog.Checked)
            {
                if (m_MinFreeSpace.Text == string.Empty)
                {
                    isValid = false;
                }
                else
                {
                    try
                    {
                        // Out-of-range numbers are clamped and mark the page invalid: with Minimum
                        // 1 and a 262144 MB drive, 0 becomes 1 and 300000 becomes 262144.
                        nMinLimit = decimal.Parse(m_MinFreeSpace.Text);
                        if (nMinLimit < m_MinFreeSpace.Minimum)
                        {
                            isValid = false;
                            nMinLimit = m_MinFreeSpace.Minimum;
                        }
                        if (nMinLimit > m_MinFreeSpace.Maximum)
                        {
                            isValid = false;
                            nMinLimit = m_MinFreeSpace.Maximum;
                        }
                    }
                    catch (FormatException)
                    {
                        isValid = false;
                    }
                }

                // The message names the current maximum; the spinner is then set to the clamped or
                // minimum value and focused so the user sees what will be kept.
                if (!isValid)
                {
                    SeagullMessage.Show(SeagullMessage.MsgNum.IDS_VALIDATE_1010
                        , new string[] { m_MinFreeSpace.Maximum.ToString() });

                    m_MinFreeSpace.Value = nMinLimit;
                    m_MinFreeSpace.Focus();
                }
            }


            return isValid;
        }

        public object GetValue()
        {
            DataServiceDatabaseCache cache = new DataServiceDatabaseCache();
            // The limit is in MB, the spinner's unit, and is set even when caching is off.
            cache.StopIfFreeDiskSpaceLessThan = Convert.ToInt32(m_MinFreeSpace.Value);
            cache.StopIfFreeDiskSpaceLessThanSpecified = true;
            cache.Enable = m_CacheLog.Checked;

            return cache;
        }

        public object GetMessagesTypeValue()
        {
            return m_MessagesType;
        }



        /// <summary>
        /// The spinner range must be set before RefreshPageInfo, which clamps the stored minimum
        /// size into it; otherwise the designer range of 50 to 999999 would apply.
        /// </summary>
        public void Init(LogDBSetupForm theForm)
        {
            // A null form keeps the one stored by an earlier call, so Init(null) just reloads the
            // page.
            if (theForm != null)
            {
                m_parentForm = theForm;
            }

            if (m_parentForm != null)
            {
                m_ClientHelper = m_parentForm.ClientHelper;

                m_Title = m_parentForm.Title;
            }

            // set spin max
            SetMaxFreeSpace();

            // display our information
            RefreshPageInfo();
        }



        public void Active(bool bOnOff)
        {
            // Skips refreshing and the timer while hosted in the designer, where there is no
            // parent form or service.
            if (DesignMode)
            {
                return;
            }

            if (bOnOff)
            {
                RefreshPageInfo();
                m_updateTimer.Start();
            }
            else
            {
                m_updateTimer.Stop();
            }
        }


        /// <summary>
        /// Needs m_ClientHelper from Init; a read-only page writes nothing, and the connection
        /// string is the one RefreshPageInfo loaded, passed back as is.
        /// </summary>
        public void Save()
        {
            if (m_bReadOnly)
            {
                return;
            }
            // save cache data
            m_ClientHelper.CacheEnabled = m_CacheLog.Checked;
            m_ClientHelper.CacheMinSize = Convert.ToInt32(m_MinFreeSpace.Value);
            m_ClientHelper.DatabaseMessagesSettings = m_MessagesType;

            // save Log Database settings in case we were set to the default

            m_ClientHelper.SetConnectionString(m_sConnection);
        }

        public void CancelSave()
        {
            // nothing to do here
        }
        #endregion

        #region user interface action
        #region Form life cycle
        private void DatabaseControl_Load(object sender, EventArgs e)
        {
            
            UiHelper.ReplaceIDSString(this.lblDBConnWizard);

            // Makes the first S, in any case, the button's access key by inserting an ampersand.
            // For "Start Wizard (S)" the result is "&Start Wizard ": the S is not after a
            // parenthesis, so the separate "(S)" hint is dropped; "Wizard (S)" becomes "Wizard
            // (&S)" and is kept.
            string strW = UiHelper.ReplaceIDSString(m_LogDBWizard.Text);
            int iW = strW.IndexOf("S", StringComparison.CurrentCultureIgnoreCase);
            if(iW != -1)
            {
                strW = strW.Insert(iW, "&");
                // The character before the inserted ampersand is the original neighbour of the S.
                if(iW == 0 || (string)strW.Substring(iW-1, 1) != "(")
                {
                    strW = strW.Replace("(S)", "");
                }
            }
            m_LogDBWizard.Text = strW;
            
        }
        #endregion Form life cycle

        #region UI events
        private void m_MsgSetup_Click(object sender, EventArgs e)
        {
            MessageSetupForm form = new MessageSetupForm();
            form.SetValue(m_MessagesType);
            // Only OK replaces the settings; the dialog is disposed here because a form shown with
            // ShowDialog is not disposed when it closes.
            if (DialogResult.OK == form.ShowDialog())
            {
                m_MessagesType = form.GetValue();
            }

            form.Dispose();
        }
        private void m_CacheLog_CheckedChanged(object sender, EventArgs e)
        {
            // Keeps the free-space controls usable only while caching is on, matching IsValid,
            // which skips them otherwise.
            bool bChecked = m_CacheLog.Checked;

            lblMinFreeSpace.Enabled = bChecked;
            m_MinFreeSpace.Enabled = bChecked;
            lblMB.Enabled = bChecked;
        }
        private void m_LogDBWizard_Click(object sender, EventArgs e)
        {
            if (m_parentForm == null)
            {
                return;
            }

            m_parentForm.LaunchWizard();

        }
        /// <summary>
        /// Runs every 500 ms while the page is active; without a parent form there is nothing to
        /// poll.
        /// </summary>
        private void m_updateTimer_Tick(object sender, EventArgs e)
        {
            if (m_parentForm == null)
            {
                return;
            }

            m_parentForm.GetConnectionInfo(m_connInfo);
                
            RefreshStatusInfo();
        }
        #endregion UI events
        #endregion user interface action

        #region functionality

        #region helpers
        private void RefreshStatusInfo()
        {
            // Reads under a lock on the shared record, so code that fills it under the same lock
            // is not seen half-written.
            lock (m_connInfo)
            {
                // Until the record has been filled with a status, the fields are cleared and a
                // checking message is shown.
                if (!m_connInfo.IsInitialized || string.IsNullOrEmpty(m_connInfo.Status))
                {
                    m_Server.Text = string.Empty;
                    m_DB.Text = string.Empty;
                    m_LogDBVer.Text = string.Empty;
                    m_Status.Text = BtStrings.IDS_CHECKING;
                }
                else
                {
                    m_Server.Text = m_connInfo.LogServer;
                    m_DB.Text = m_connInfo.Database;
                    m_LogDBVer.Text = m_connInfo.Version;
                    m_Status.Text = m_connInfo.Status;
                }

            }
        }
        /// <summary>
        /// Loads what Save writes: the cache options, the message settings and the connection
        /// string the service holds, then the connection status.
        /// </summary>
        private void RefreshPageInfo()
        {
            if (m_ClientHelper != null)
            {
                m_CacheLog.Checked = m_ClientHelper.CacheEnabled;
                // The stored size is clamped into the spinner's range before assignment: with
                // range 1 to 262144, a saved 0 becomes 1.
                m_MinFreeSpace.Value = Math.Max(m_MinFreeSpace.Minimum, Math.Min(m_MinFreeSpace.Maximum, m_ClientHelper.CacheMinSize));
                m_MessagesType = m_ClientHelper.DatabaseMessagesSettings;
                m_sConnection = m_ClientHelper.GetConnectionString();
            }
            RefreshStatusInfo();
        }
        private void SetMaxFreeSpace()
        {
            // The system folder's root drive sets the largest allowed value; with no system folder
            // the root of the directory separator is used.
            string sSystemFolder = Environment.GetFolderPath(Environment.SpecialFolder.System);
            string sDriveLetter = System.IO.Path.GetPathRoot(string.IsNullOrEmpty(sSystemFolder) ? System.IO.Path.DirectorySeparatorChar.ToString() : sSystemFolder);
            System.IO.DriveInfo drvSystem = new System.IO.DriveInfo(sDriveLetter);
            // TotalSize is in bytes; dividing by 1024 * 1024 gives MB, so a 256 GiB drive gives
            // 262144.
            long nTotalSpace = drvSystem.TotalSize / (1024 * 1024);

            // Minimum 1 replaces the designer's 50; on a drive smaller than 1 MB, Maximum is 0 and
            // Minimum is lowered to match so the range stays valid.
            m_MinFreeSpace.Minimum = 1;
            m_MinFreeSpace.Maximum = nTotalSpace;
            if (m_MinFreeSpace.Minimum > m_MinFreeSpace.Maximum)
            {
                m_MinFreeSpace.Minimum = m_MinFreeSpace.Maximum;
            }
        }
        #endregion helpers

        #endregion functionality
    }
}
