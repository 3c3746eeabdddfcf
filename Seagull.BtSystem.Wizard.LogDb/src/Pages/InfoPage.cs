namespace Seagull.BtSystem.Wizard.LogDb
{
    /// <summary>
    /// A page that only tells: welcome, download, install failed, ready, success, failure, rights.
    /// The ready and result pages show the configuration or the outcome.
    /// </summary>
    public class InfoPage : BaseWizardPage
    {
        private readonly EWizardSteps m_id;

        public InfoPage(IWizardController controller, EWizardSteps id, string title, string description)
            : base(controller, title, description)
        {
            m_id = id;
            // Taller than the default so the multi-line summaries below fit.
            m_description.Height = 280;
        }

        public override bool Activate(ENavigation direction, bool bRefresh)
        {
            if (m_id == EWizardSteps.ReadyToSetup)
            {
                // "new" takes precedence over "upgrade"; when there are no maintenance settings
                // the summary says "disabled".
                m_description.Text = string.Format(
                    "The wizard is ready to set up the system database.\r\n\r\n" +
                    "SQL Server: {0}\r\nDatabase: {1} ({2})\r\nData service: {3}\r\nMaintenance: {4}\r\n\r\nClick Next to start.",
                    m_config.FinalDataSourceName, m_config.FinalDatabaseName,
                    m_config.CreateNewDatabase ? "new" : (m_config.DoUpgrade ? "upgrade" : "existing"),
                    m_config.BssHost.GetFullName(),
                    m_config.GetActiveMaintenance() != null && m_config.GetActiveMaintenance().Enable ? "enabled" : "disabled");
            }
            else if (m_id == EWizardSteps.SetupSuccess || m_id == EWizardSteps.SetupFail)
            {
                m_description.Text = Title + "\r\n\r\nDatabase: " + m_config.FinalDatabaseName + " on " + m_config.FinalDataSourceName;
            }
            // Other pages keep the description given to the constructor, and none of them refuses
            // activation.
            return true;
        }
    }
}
