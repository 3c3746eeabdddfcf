using System;
using System.Data.Common;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Seagull.BtSystem.BtStringResources;
using Seagull.BtSystem.Client;
using Seagull.BtSystem.DataAccess.SqlClient;
using Seagull.BtSystem.Support;
using Seagull.BtSystem.UI;
using Seagull.BtSystem.Wizard.LogDb;

namespace Seagull.BtSystem.Setup
{
    // *************************************************************************
    //
    //  Class:  LogDBSetupForm
    //
    //  The system database setup dialog: the Database, Service and
    //  Maintenance tabs over one connection to the data service. OK checks
    //  and saves every tab, then sends the settings to the service.
    //
    // *************************************************************************
    public class LogDBSetupForm : Form
    {
        private const string cnsDataSource = "Data Source";
        private const string cnsInitialCatalog = "Initial Catalog";
        private static readonly TimeSpan s_refreshInterval = TimeSpan.FromSeconds(3);

        private readonly ServiceClientHelper m_clientHelper = new ServiceClientHelper();
        private readonly TabControl m_tabs;
        private readonly DatabaseControl m_database;
        private readonly ServiceControl m_service;
        private readonly Label m_statusLabel;
        private readonly MaintenanceHelper m_maintenance = new MaintenanceHelper();
        private readonly ConnectionInformation m_lastConnInfo = new ConnectionInformation();
        /// <summary>
        /// MinValue forces the next GetConnectionInfo to read the status again; saving and the
        /// wizard reset it to this.
        /// </summary>
        private DateTime m_lastConnCheck = DateTime.MinValue;
        private ILogDBSetupTabPage m_activePage;
        /// <summary>
        /// Kept in a field so OnFormClosed can remove this exact delegate from the static event,
        /// which would otherwise keep the form alive.
        /// </summary>
        private readonly LogPublisher.PublishHandler m_publishHandler;

        public LogDBSetupForm()
        {
            Title = BtStrings.IDS_SYSTEM_DB_SETUP_NAME;
            Text = Title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new Size(500, 450);
            StartPosition = FormStartPosition.CenterScreen;

            // Connect before the tabs are filled, because Init reads from ClientHelper.
            m_clientHelper.Connect();

            m_tabs = new TabControl();
            m_tabs.SetBounds(10, 10, 480, 370);
            m_database = new DatabaseControl();
            m_service = new ServiceControl();
            m_tabs.TabPages.Add(MakeTab("Database", m_database));
            m_tabs.TabPages.Add(MakeTab("Service", m_service));
            m_tabs.TabPages.Add(MakeTab("Maintenance", MakeMaintenancePage()));
            // Only the selected tab's page is active; changing tabs moves the active page.
            m_tabs.SelectedIndexChanged += delegate { ActivateSelectedTab(); };

            m_statusLabel = new Label();
            m_statusLabel.SetBounds(10, 386, 480, 20);
            Button ok = new Button();
            ok.Text = "OK";
            ok.SetBounds(253, 414, 75, 25);
            // OK closes only when every tab passed its check and the service accepted the
            // settings.
            ok.Click += delegate { if (SaveAll()) { DialogResult = DialogResult.OK; Close(); } };
            Button cancel = new Button();
            cancel.Text = "Cancel";
            cancel.DialogResult = DialogResult.Cancel;
            cancel.SetBounds(334, 414, 75, 25);
            // The Cancel button's DialogResult closes the form; the tabs drop their unsaved
            // changes first.
            cancel.Click += delegate { m_database.CancelSave(); m_service.CancelSave(); };
            Button apply = new Button();
            apply.Text = "&Apply";
            apply.SetBounds(415, 414, 75, 25);
            // Apply saves but keeps the window open.
            apply.Click += delegate { SaveAll(); };
            Controls.AddRange(new Control[] { m_tabs, m_statusLabel, ok, cancel, apply });
            CancelButton = cancel;

            m_publishHandler = delegate(int id, string message, bool bError) { ShowStatus(message); };
            LogPublisher.Published += m_publishHandler;

            // Runs after all controls exist and the handler is subscribed, so messages published
            // while the tabs load appear in the status line.
            m_database.Init(this);
            m_service.Init(this);
        }

        public string Title { get; private set; }

        public ServiceClientHelper ClientHelper
        {
            get { return m_clientHelper; }
        }

        /// <summary>
        /// Runs the system database wizard over this window, then reads the service's settings again.
        /// </summary>
        public void LaunchWizard()
        {
            // No tab page stays active while the modal wizard runs.
            ActivatePage(null);
            LogDBWizardProgram.ShowDialog(Handle, CultureInfo.CurrentUICulture.Name);
            // The wizard may have changed the service's database. The client reconnects, the
            // status is read again on the next request and the Database tab reloads.
            m_clientHelper.Connect();
            m_lastConnCheck = DateTime.MinValue;
            m_database.Init(this);
            ActivateSelectedTab();
        }

        /// <summary>
        /// Fills the connection status: the service's system database, its schema version, and
        /// whether the service can open it (checked again every few seconds).
        /// </summary>
        public void GetConnectionInfo(ConnectionInformation connInfo)
        {
            // The service is asked at most once every three seconds; calls in between get a copy
            // of the last result.
            lock (connInfo)
            {
                if (DateTime.Now - m_lastConnCheck >= s_refreshInterval)
                {
                    m_lastConnCheck = DateTime.Now;
                    ReadConnectionInfo(m_lastConnInfo);
                }
                connInfo.CopyVitals(m_lastConnInfo);
            }
        }

        /// <summary>
        /// Fills the data service's name, version, account and state.
        /// </summary>
        public void GetServiceInfo(ServiceInformation serviceInfo)
        {
            string sVersion = string.Empty;
            string sAccount = string.Empty;
            bool bRunning = false;
            if (m_clientHelper.DataServiceConnection != null)
            {
                Exception ex = null;
                // ex is not checked. A null result or a throwing call shows the service as
                // stopped, with empty version and account.
                IServerProperties props = m_clientHelper.DataServiceConnection.GetProperties(ref ex);
                try
                {
                    if (props != null)
                    {
                        sVersion = props.GetServiceVersion();
                        sAccount = props.GetServiceAccount();
                        bRunning = true;
                    }
                }
                catch (Exception)
                {
                    bRunning = false;
                }
            }
            serviceInfo.UpdateValues("IDS_DATASERVICE_NAME", sVersion,
                                     bRunning ? ServiceStatus.Running : ServiceStatus.Stopped, sAccount);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // The first page becomes active only once the window is shown.
            ActivateSelectedTab();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Deactivates the page and unsubscribes, so no published message reaches a closed
            // form.
            ActivatePage(null);
            LogPublisher.Published -= m_publishHandler;
            base.OnFormClosed(e);
        }

        private void ReadConnectionInfo(ConnectionInformation connInfo)
        {
            string sServer = string.Empty;
            string sDatabase = string.Empty;
            // Stays null, meaning unknown, when the service cannot be reached.
            bool? bIsSet = null;
            float? version = null;
            bool bConnected = false;

            if (m_clientHelper.Connect())
            {
                bIsSet = m_clientHelper.SystemDbIsSetup;
                string sConnection = m_clientHelper.GetConnectionString();
                if (!string.IsNullOrEmpty(sConnection))
                {
                    DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
                    builder.ConnectionString = sConnection;
                    object value;
                    // Builder keys are case-insensitive, so any spelling of these keywords is
                    // found.
                    if (builder.TryGetValue(cnsDataSource, out value))
                    {
                        sServer = Convert.ToString(value);
                    }
                    if (builder.TryGetValue(cnsInitialCatalog, out value))
                    {
                        sDatabase = Convert.ToString(value);
                    }
                    bool bServiceUp;
                    // Connected only when the database opened and the service reported itself up.
                    bConnected = m_clientHelper.TestDbAccess(sConnection, out bServiceUp) && bServiceUp;
                    // Must come last, because it removes the catalog from the builder.
                    version = ReadSchemaVersion(builder, sDatabase);
                }
            }
            connInfo.UpdateValues(sServer, sDatabase, bIsSet, version,
                                  bConnected ? ConnectionStatus.Connected : ConnectionStatus.NotConnected);
        }

        private static float? ReadSchemaVersion(DbConnectionStringBuilder builder, string sDatabase)
        {
            if (string.IsNullOrEmpty(sDatabase))
            {
                return null;
            }
            try
            {
                // Connects to the server alone, then looks the database up by name among all the
                // server's databases.
                builder.Remove(cnsInitialCatalog);
                SqlClassifier classifier = new SqlClassifier(builder.ConnectionString);
                if (classifier.ClassifyAll(sDatabase))
                {
                    DbCharacteristic db = classifier.Facets.FindDatabase(sDatabase, true);
                    // A version of 0 or less is shown as unknown, as is any failure while reading
                    // it.
                    if (db != null && db.BtVersion > 0)
                    {
                        return db.BtVersion;
                    }
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        private bool SaveAll()
        {
            // Both tabs are checked before either is saved, so an invalid tab leaves nothing
            // half-saved.
            if (!m_database.IsValid() || !m_service.IsValid())
            {
                return false;
            }
            m_database.Save();
            m_service.Save();
            if (!m_clientHelper.SubmitServiceProperties())
            {
                SeagullMessage.Show(this, SeagullMessage.MsgNum.IDS_CONNECT_SVC_MSG, Title,
                                    BtStrings.IDS_DATASERVICE_NAME, m_clientHelper.Host.GetFullName());
                return false;
            }
            // Makes the status line show the new settings on the next request.
            m_lastConnCheck = DateTime.MinValue;
            return true;
        }

        private void ActivateSelectedTab()
        {
            TabPage tab = m_tabs.SelectedTab;
            // The page is the single control placed by MakeTab. The Maintenance panel does not
            // implement the page interface, so no page is active on that tab.
            ActivatePage(tab == null || tab.Controls.Count == 0 ? null : tab.Controls[0] as ILogDBSetupTabPage);
        }

        private void ActivatePage(ILogDBSetupTabPage page)
        {
            // The old page is deactivated before the new one is activated, so at most one page is
            // active.
            if (m_activePage != null)
            {
                m_activePage.Active(false);
            }
            m_activePage = page;
            if (m_activePage != null)
            {
                m_activePage.Active(true);
            }
        }

        private static TabPage MakeTab(string sText, Control content)
        {
            TabPage tab = new TabPage(sText);
            content.Dock = DockStyle.Fill;
            tab.Controls.Add(content);
            return tab;
        }

        private Control MakeMaintenancePage()
        {
            Panel panel = new Panel();
            Label prompt = new Label();
            prompt.Text = "Run a maintenance operation on the system database now:";
            prompt.SetBounds(10, 12, 440, 20);
            panel.Controls.Add(prompt);
            // texts and ops pair up by index and must keep the same length and order.
            string[] texts = { BtStrings.IDS_BACKUP, BtStrings.IDS_RESTORE + "...", BtStrings.IDS_PURGE, "Run Plan Now" };
            MaintenanceHelper.EOperation[] ops = { MaintenanceHelper.EOperation.Backup, MaintenanceHelper.EOperation.Restore,
                                                   MaintenanceHelper.EOperation.Purge, MaintenanceHelper.EOperation.RunNow };
            for (int i = 0; i < ops.Length; i++)
            {
                Button button = new Button();
                button.Text = texts[i];
                button.SetBounds(10, 40 + i * 34, 140, 27);
                // Copied inside the loop because the for variable is shared by all iterations; a
                // delegate capturing i would see ops.Length when clicked.
                MaintenanceHelper.EOperation op = ops[i];
                button.Click += delegate { RunMaintenance(op); };
                panel.Controls.Add(button);
            }
            return panel;
        }

        private void RunMaintenance(MaintenanceHelper.EOperation op)
        {
            string sPermission, sApplication;
            // Nothing runs without the administer permission; the message names the user, the
            // permission and the application.
            if (!MaintenanceHelper.HasAdministerPermission(out sPermission, out sApplication))
            {
                SeagullMessage.Show(this, SeagullMessage.MsgNum.IDS_BA_SVC_PERMISSION_ERR,
                                    System.Security.Principal.WindowsIdentity.GetCurrent().Name, sPermission, sApplication);
                return;
            }
            if (op == MaintenanceHelper.EOperation.Restore)
            {
                using (OpenFileDialog dialog = new OpenFileDialog())
                {
                    dialog.Filter = "Backup files (*.bak)|*.bak|All files (*.*)|*.*";
                    // Cancelling the file dialog cancels the restore.
                    if (dialog.ShowDialog(this) != DialogResult.OK)
                    {
                        return;
                    }
                    m_maintenance.BackupPath = dialog.FileName;
                }
            }
            else
            {
                // Clears the path of an earlier restore so other operations do not pick it up.
                m_maintenance.BackupPath = string.Empty;
            }

            m_maintenance.ClientHelper = m_clientHelper;
            Cursor = Cursors.WaitCursor;
            try
            {
                int planId;
                switch (op)
                {
                    case MaintenanceHelper.EOperation.Backup: planId = m_maintenance.Backup(); break;
                    case MaintenanceHelper.EOperation.Restore: planId = m_maintenance.Restore(); break;
                    case MaintenanceHelper.EOperation.Purge: planId = m_maintenance.Purge(); break;
                    default: planId = m_maintenance.RunNow(m_maintenance.GetConfiguredPlanName()); break;
                }
                // For these IDs there is no wait and no notification.
                if (DbMaintenanceInfo.IsUninitializedId(planId) || planId == int.MaxValue)
                {
                    return;
                }
                // Blocks the window for up to ten minutes under the wait cursor.
                m_maintenance.WaitForPlanToComplete(planId, TimeSpan.FromMinutes(10));
                m_maintenance.ShowStatusNotification(planId, true, null);
            }
            finally
            {
                // Restored on every exit, including the early return and exceptions.
                Cursor = Cursors.Default;
            }
        }

        private void ShowStatus(string message)
        {
            // Published may be raised on any thread. The label is only set on the UI thread, and
            // BeginInvoke keeps the publisher from waiting for it.
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(delegate { ShowStatus(message); }));
                return;
            }
            m_statusLabel.Text = message;
        }
    }
}
