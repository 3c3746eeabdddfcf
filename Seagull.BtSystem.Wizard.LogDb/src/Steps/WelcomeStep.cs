namespace Seagull.BtSystem.Wizard.LogDb
{
    /// <summary>
    /// The first page; next the choice between an installed SQL Server and a new one.
    /// </summary>
    internal class WelcomeStep : BaseWizardStep
    {
        public WelcomeStep(IWizardPage page)
            : base(EWizardSteps.Welcome, page)
        {
        }

        public override IWizardStep CalculateNext()
        {
            return WizardFactory.Instance.CreateStep(EWizardSteps.SQLConnectOrInstall);
        }
    }
}
