using System.IO;

namespace Seagull.BtSystem.Wizard.LogDb
{
    /// <summary>
    /// Connect to an installed SQL Server or install SQL Server Express; without its installer
    /// an interactive run goes to the download page.
    /// </summary>
    internal class SQLConnectOrInstallStep : BaseWizardStep
    {
        public SQLConnectOrInstallStep(IWizardPage page)
            : base(EWizardSteps.SQLConnectOrInstall, page)
        {
        }

        public override IWizardStep CalculateNext()
        {
            WizardFactory factory = WizardFactory.Instance;
            if (!m_config.InstallNewSqlInstance)
            {
                return factory.CreateStep(EWizardSteps.SQLSelectServer);
            }
            if (!IsSilent && !File.Exists(m_config.SqlInstallerPath))
            {
                return factory.CreateStep(EWizardSteps.SQLDownload);
            }
            return factory.CreateStep(EWizardSteps.SQLInstallInstance);
        }
    }
}
