using System.Windows.Forms;

namespace Seagull.BtSystem.Wizard.LogDb
{
    /// <summary>
    /// The database's schema is older than the data service's: upgrade it, with a backup first.
    /// </summary>
    public class UpgradePage : BaseWizardPage
    {
        private readonly CheckBox m_backup;

        public UpgradePage(IWizardController controller)
            : base(controller, "Upgrade the database", string.Empty)
        {
            m_backup = Add(new CheckBox(), 10, 80, 500, 22, "&Back up the database before the upgrade");
        }

        public override bool Activate(ENavigation direction, bool bRefresh)
        {
            // Built on each visit, since the versions are known only once a database is chosen.
            // The warning sentence is added only when the upgrade is not backwards compatible.
            m_description.Text = string.Format(
                "The database {0} has schema version {1}; the data service needs version {2}. The wizard upgrades it.{3}",
                m_config.ExistingDatabaseName, m_engine.CurrentSchemaVersion, m_engine.ExpectedSchemaVersion,
                m_config.UpgradeIsBackwardsCompatible ? string.Empty : " Older programs can't use the upgraded database.");
            m_backup.Checked = m_config.DoBackup;
            return true;
        }

        public override bool Deactivate(ENavigation direction)
        {
            // Stored in both directions, so going back keeps the choice.
            m_config.DoBackup = m_backup.Checked;
            return true;
        }
    }
}
