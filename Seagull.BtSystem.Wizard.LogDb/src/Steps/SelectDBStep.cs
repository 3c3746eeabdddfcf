using Seagull.BtSystem.DataAccess.SqlClient;
using Seagull.BtSystem.UI;

namespace Seagull.BtSystem.Wizard.LogDb
{
    /// <summary>
    /// An existing database (ExistingDatabaseName) or a new one: a system database found on the
    /// server is connected (and upgraded when it is older), an empty one gets the schema, a name
    /// not found there is created.
    /// </summary>
    internal class SelectDBStep : BaseWizardStep
    {
        public SelectDBStep(IWizardPage page)
            : base(EWizardSteps.SelectDB, page)
        {
        }

        public override bool OnLeave(ENavigation direction)
        {
            if (!base.OnLeave(direction))
            {
                return false;
            }
            if (direction != ENavigation.Forward)
            {
                return true;
            }

            DbCharacteristic db = null;
            // Looked up only when an existing database was chosen. Otherwise db stays null and a
            // new database is created.
            if (m_config.Facets != null && !m_config.CreateNewDatabase && !string.IsNullOrEmpty(m_config.ExistingDatabaseName))
            {
                db = m_config.Facets.FindDatabase(m_config.ExistingDatabaseName, true);
            }

            // Both flags are reset on each pass, so values from an earlier visit do not carry
            // over.
            m_config.CreateSchemaOnly = false;
            m_config.UpgradeRequired = false;
            if (db == null)
            {
                m_config.CreateNewDatabase = true;
                // In silent mode, a chosen name the server does not have becomes the database to
                // create. Interactive runs ask for the name on the NewDBName page.
                if (!string.IsNullOrEmpty(m_config.ExistingDatabaseName) && IsSilent)
                {
                    m_config.NewDatabaseName = m_config.ExistingDatabaseName;
                }
                return true;
            }

            m_config.CreateNewDatabase = false;
            // Takes the name as the server reports it.
            m_config.ExistingDatabaseName = db.Name;
            // A positive BtVersion marks a system database, which only needs the upgrade check.
            if (db.BtVersion > 0)
            {
                m_config.UpgradeRequired = m_engine.DatabaseUpgradeRequired();
                return true;
            }
            // A database that is not a system database is accepted only when it has no tables; it
            // then gets the schema. One with tables is refused.
            if (db.NumTables == 0)
            {
                m_config.CreateSchemaOnly = true;
                return true;
            }

            m_Logger.Error(SeagullMessage.MsgNum.ERR_INVALID_DATABASE_NAME, db.Name, LogStrings.IDS_SYSTEM_DATABASE);
            return false;
        }

        public override IWizardStep CalculateNext()
        {
            WizardFactory factory = WizardFactory.Instance;
            if (m_config.CreateNewDatabase)
            {
                return factory.CreateStep(EWizardSteps.NewDBName);
            }
            if (m_config.UpgradeRequired)
            {
                // Whether the sign-in may upgrade this database decides between the upgrade page
                // and the page that asks for an administrator.
                return factory.CreateStep(m_config.Facets.CanUpgrade(m_config.ExistingDatabaseName, true) ?
                    EWizardSteps.Upgrade : EWizardSteps.UnprivilegedUpgrader);
            }
            // A sign-in with no options on the server can neither create nor use a system
            // database.
            if (m_config.Facets != null && m_config.Facets.Options == UserOptions.None)
            {
                return factory.CreateStep(EWizardSteps.UnprivilegedUser);
            }
            return factory.CreateStep(EWizardSteps.Maintenance);
        }
    }
}
