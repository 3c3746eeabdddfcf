using System.Windows.Forms;

namespace Seagull.BtSystem.Wizard.LogDb
{
    /// <summary>
    /// Connect to an installed SQL Server, or install SQL Server Express here (instance name,
    /// whether other computers may connect).
    /// </summary>
    public class SQLConnectOrInstallPage : BaseWizardPage
    {
        private readonly RadioButton m_connect;
        private readonly RadioButton m_install;
        private readonly TextBox m_instance;
        private readonly CheckBox m_allowRemote;

        /// <summary>
        /// The page keeps no choices of its own: Activate loads them from the configuration and
        /// Deactivate writes them back.
        /// </summary>
        public SQLConnectOrInstallPage(IWizardController controller)
            : base(controller, "SQL Server", "The system database needs a SQL Server. Connect to one that is installed, or install SQL Server Express on this computer.")
        {
            m_connect = Add(new RadioButton(), 10, 70, 500, 22, "&Connect to an installed SQL Server");
            m_install = Add(new RadioButton(), 10, 100, 500, 22, "&Install SQL Server Express on this computer");
            Add(new Label(), 30, 132, 120, 20, "Instance name:");
            m_instance = Add(new TextBox(), 160, 130, 200, 22, null);
            m_allowRemote = Add(new CheckBox(), 30, 160, 480, 22, "Allow other computers to connect");
            // The instance name and remote option only apply to an install. Unchecking the install
            // button also raises this event, so both fields are disabled again.
            m_install.CheckedChanged += delegate { m_instance.Enabled = m_allowRemote.Enabled = m_install.Checked; };
        }

        public override bool Activate(ENavigation direction, bool bRefresh)
        {
            m_install.Checked = m_config.InstallNewSqlInstance;
            m_connect.Checked = !m_config.InstallNewSqlInstance;
            m_instance.Text = m_config.NewDataSourceInstanceName;
            m_allowRemote.Checked = m_config.AllowRemoteSqlConnections;
            // Set here as well, since CheckedChanged is not raised when Checked already has the
            // stored value. Without this line the fields would keep their enabled state from the
            // last visit.
            m_instance.Enabled = m_allowRemote.Enabled = m_install.Checked;
            return true;
        }

        public override bool Deactivate(ENavigation direction)
        {
            // The remote option is saved even when connecting, so the choice survives a trip back
            // to this page.
            m_config.InstallNewSqlInstance = m_install.Checked;
            m_config.AllowRemoteSqlConnections = m_allowRemote.Checked;
            if (m_install.Checked)
            {
                // Going back with an empty name is allowed. The stored instance name and data
                // source then stay as they were.
                if (m_instance.Text.Trim().Length == 0 && direction == ENavigation.Forward)
                {
                    ShowRefusal("Enter the name of the SQL Server instance to install.");
                    return false;
                }
                m_config.NewDataSourceInstanceName = m_instance.Text.Trim();
                // Example: a machine named PC1 and instance BTSYSTEM give "PC1\BTSYSTEM".
                m_config.NewDataSourceName = WizardConfiguration.DefaultServerName + "\\" + m_config.NewDataSourceInstanceName;
            }
            return true;
        }
    }
}
