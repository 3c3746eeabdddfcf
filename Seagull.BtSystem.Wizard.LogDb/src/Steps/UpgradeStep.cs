namespace Seagull.BtSystem.Wizard.LogDb
{
    /// <summary>
    /// Upgrade the existing database (with a backup first when DoBackup is set).
    /// </summary>
    internal class UpgradeStep : BaseWizardStep
    {
        public UpgradeStep(IWizardPage page)
            : base(EWizardSteps.Upgrade, page)
        {
        }

        public override bool OnEnter(ENavigation direction, bool bRefresh)
        {
            m_config.CreateNewDatabase = false;
            m_config.DoUpgrade = true;
            return base.OnEnter(direction, bRefresh);
        }

        public override IWizardStep CalculateNext()
        {
            return WizardFactory.Instance.CreateStep(EWizardSteps.Maintenance);
        }
    }
}
