using Seagull.BtSystem.BtStringResources;

namespace Seagull.BtSystem.Wizard.LogDb
{
    /// <summary>
    /// The chosen SQL Server: leaving forward checks that a remote server is allowed, that the
    /// data service reaches it, and lists its databases.
    /// </summary>
    internal class SQLSelectServerStep : BaseWizardStep
    {
        public SQLSelectServerStep(IWizardPage page)
            : base(EWizardSteps.SQLSelectServer, page)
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

            // Checked before any connection attempt, so a remote server the engine does not
            // support is refused at once. FinalDataSourceServerName gives a local server as this
            // machine's name.
            if (!m_config.IsLocalNetworkHost(m_config.FinalDataSourceServerName) && !m_engine.RemoteDatabasesSupported())
            {
                m_Logger.Error(LogStrings.IDS_REMOTE_DATABASE_EDITION_CHECK);
                return false;
            }

            if (!m_engine.TestDatabaseConnection())
            {
                m_Logger.Error(string.Format(LogDBWizard.IDS_WIZARD_CANT_CONNECT, "SQL Server", m_config.ExistingDataSourceName));
                return false;
            }

            // Fills Facets for the next page. A login error found while enumerating keeps the
            // wizard on this step.
            m_engine.EnumerateDatabases(true);
            return !m_config.DatabaseServerLoginError;
        }

        public override IWizardStep CalculateNext()
        {
            return WizardFactory.Instance.CreateStep(EWizardSteps.SelectDB);
        }
    }
}
