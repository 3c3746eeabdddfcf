using System.Windows.Forms;
using Seagull.BtSystem.DataAccess.SqlClient;

namespace Seagull.BtSystem.Wizard.LogDb
{
    /// <summary>
    /// Create a new system database, or use one the server has (a system database or an empty one).
    /// </summary>
    public class SelectDBPage : BaseWizardPage
    {
        private readonly RadioButton m_new;
        private readonly RadioButton m_existing;
        private readonly ListBox m_databases;

        public SelectDBPage(IWizardController controller)
            : base(controller, "Select the database", "Create a new system database, or use a database the server already has.")
        {
            m_new = Add(new RadioButton(), 10, 70, 500, 22, "Create a &new database");
            m_existing = Add(new RadioButton(), 10, 98, 500, 22, "Use an &existing database:");
            m_databases = Add(new ListBox(), 30, 126, 400, 150, null);
            m_existing.CheckedChanged += delegate { m_databases.Enabled = m_existing.Checked; };
        }

        public override bool Activate(ENavigation direction, bool bRefresh)
        {
            // The list is rebuilt on every visit from Facets. With no Facets it stays empty, and
            // only a new database can be chosen.
            m_databases.Items.Clear();
            DatabaseFacets facets = m_config.Facets;
            if (facets != null)
            {
                // System databases are listed first, then empty ones. SelectDBStep tells them
                // apart by BtVersion and table count.
                foreach (string sName in facets.GetBtCompatibleDatabases())
                {
                    m_databases.Items.Add(sName);
                }
                foreach (string sName in facets.GetEmptyDatabases())
                {
                    m_databases.Items.Add(sName);
                }
            }
            // "Existing" is preselected only when the last choice was an existing database and the
            // list has something to pick; otherwise "new" is.
            bool bUseExisting = !m_config.CreateNewDatabase && m_databases.Items.Count > 0;
            m_existing.Enabled = m_databases.Items.Count > 0;
            m_existing.Checked = bUseExisting;
            m_new.Checked = !bUseExisting;
            m_databases.Enabled = bUseExisting;
            // The stored name is selected again if it is still listed. Otherwise the first entry
            // is selected, or none when the list is empty.
            int i = m_databases.Items.IndexOf(m_config.ExistingDatabaseName);
            m_databases.SelectedIndex = i >= 0 ? i : (m_databases.Items.Count > 0 ? 0 : -1);
            return true;
        }

        public override bool Deactivate(ENavigation direction)
        {
            if (direction == ENavigation.Forward && m_existing.Checked && m_databases.SelectedItem == null)
            {
                ShowRefusal("Select a database.");
                return false;
            }
            m_config.CreateNewDatabase = m_new.Checked;
            // ExistingDatabaseName is left as it was when "new" is chosen, so coming back
            // reselects it.
            if (m_existing.Checked)
            {
                m_config.ExistingDatabaseName = (string)m_databases.SelectedItem;
            }
            return true;
        }
    }
}
