using System.Windows.Forms;

namespace Seagull.BtSystem.Wizard.LogDb
{
    /// <summary>
    /// The SQL Server to connect to (the servers found on this computer are listed) and how to
    /// sign in to it.
    /// </summary>
    public class SQLSelectServerPage : BaseWizardPage
    {
        private readonly ComboBox m_server;
        private readonly RadioButton m_windows;
        private readonly RadioButton m_sql;
        private readonly TextBox m_user;
        private readonly TextBox m_password;

        public SQLSelectServerPage(IWizardController controller)
            : base(controller, "Select the SQL Server", "Choose the SQL Server that holds the system database, and how to sign in to it.")
        {
            Add(new Label(), 10, 72, 120, 20, "&Server:");
            m_server = Add(new ComboBox(), 140, 70, 280, 22, null);
            Button refresh = Add(new Button(), 430, 68, 90, 25, "&Refresh");
            // The engine searches for servers again before the list is refilled; FillServers keeps
            // whatever name is in the box.
            refresh.Click += delegate { m_engine.RefreshSqlInstanceSearch(); FillServers(); };
            m_windows = Add(new RadioButton(), 10, 110, 500, 22, "&Windows authentication");
            m_sql = Add(new RadioButton(), 10, 136, 500, 22, "SQL Server &authentication");
            Add(new Label(), 30, 168, 100, 20, "&User name:");
            m_user = Add(new TextBox(), 140, 166, 200, 22, null);
            Add(new Label(), 30, 198, 100, 20, "&Password:");
            m_password = Add(new TextBox(), 140, 196, 200, 22, null);
            m_password.UseSystemPasswordChar = true;
            m_sql.CheckedChanged += delegate { m_user.Enabled = m_password.Enabled = m_sql.Checked; };
        }

        private void FillServers()
        {
            // The text is saved before Items is cleared and put back afterwards, so a typed or
            // selected name survives the rebuilt list.
            string sCurrent = m_server.Text;
            m_server.Items.Clear();
            foreach (string sServer in m_engine.SqlInstances)
            {
                m_server.Items.Add(sServer);
            }
            m_server.Text = sCurrent;
        }

        public override bool Activate(ENavigation direction, bool bRefresh)
        {
            FillServers();
            // An empty stored name shows "localhost", so a first visit offers this computer's
            // server.
            m_server.Text = string.IsNullOrEmpty(m_config.ExistingDataSourceName) ? "localhost" : m_config.ExistingDataSourceName;
            m_sql.Checked = m_config.SqlAuthenticationType == ESqlAuthenticationType.SqlServer;
            m_windows.Checked = !m_sql.Checked;
            m_user.Text = m_config.UserName;
            m_password.Text = m_config.Password;
            // Set directly because CheckedChanged is not raised when m_sql.Checked keeps its
            // value.
            m_user.Enabled = m_password.Enabled = m_sql.Checked;
            return true;
        }

        public override bool Deactivate(ENavigation direction)
        {
            // Only going forward is checked. Going back stores whatever was entered, even an empty
            // name.
            if (direction == ENavigation.Forward && m_server.Text.Trim().Length == 0)
            {
                ShowRefusal("Enter the name of the SQL Server.");
                return false;
            }
            if (direction == ENavigation.Forward && m_sql.Checked && m_user.Text.Trim().Length == 0)
            {
                ShowRefusal("Enter the user name for SQL Server authentication.");
                return false;
            }
            // A different server makes the database list found on the old one stale, so the engine
            // is told to enumerate again. The comparison uses the trimmed name, as stored below.
            if (m_config.ExistingDataSourceName != m_server.Text.Trim())
            {
                m_engine.EnumerationNeeded = true;
            }
            m_config.ExistingDataSourceName = m_server.Text.Trim();
            m_config.SqlAuthenticationType = m_sql.Checked ? ESqlAuthenticationType.SqlServer : ESqlAuthenticationType.Windows;
            // The user name is trimmed, but the password is kept exactly as typed, since blanks
            // may be part of it.
            m_config.UserName = m_user.Text.Trim();
            // The password is stored even when Windows authentication is chosen.
            // GetConnectionString uses it only for SQL Server authentication.
            m_config.Password = m_password.Text;
            return true;
        }
    }
}
