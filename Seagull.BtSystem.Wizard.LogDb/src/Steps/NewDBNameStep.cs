using Seagull.BtSystem.UI;

namespace Seagull.BtSystem.Wizard.LogDb
{
    /// <summary>
    /// The name of the database to create: it must be a valid name and not one the server has.
    /// </summary>
    internal class NewDBNameStep : BaseWizardStep
    {
        public NewDBNameStep(IWizardPage page)
            : base(EWizardSteps.NewDBName, page)
        {
        }

        public override bool OnLeave(ENavigation direction)
        {
            if (!base.OnLeave(direction))
            {
                return false;
            }
            // Going back skips the checks, so an invalid name may be kept until the next time
            // forward.
            if (direction != ENavigation.Forward)
            {
                return true;
            }

            // The name is refused when it breaks the naming rules or the server already has a
            // database by that name. Without Facets only the naming rules apply.
            if (!m_config.IsValidDatabaseName(m_config.NewDatabaseName) ||
                (m_config.Facets != null && m_config.Facets.FindDatabase(m_config.NewDatabaseName, true) != null))
            {
                m_Logger.Error(SeagullMessage.MsgNum.ERR_INVALID_DATABASE_NAME, m_config.NewDatabaseName, LogStrings.IDS_SYSTEM_DATABASE);
                return false;
            }
            // Leaving this step forward always means a new database and no upgrade.
            m_config.CreateNewDatabase = true;
            m_config.DoUpgrade = false;
            return true;
        }

        public override IWizardStep CalculateNext()
        {
            return WizardFactory.Instance.CreateStep(EWizardSteps.Maintenance);
        }
    }
}
