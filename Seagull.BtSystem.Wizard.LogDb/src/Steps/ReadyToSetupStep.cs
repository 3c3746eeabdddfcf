namespace Seagull.BtSystem.Wizard.LogDb
{
    /// <summary>
    /// The summary before the setup runs.
    /// </summary>
    internal class ReadyToSetupStep : BaseWizardStep
    {
        public ReadyToSetupStep(IWizardPage page)
            : base(EWizardSteps.ReadyToSetup, page)
        {
        }

        /// <summary>
        /// The progress page starts the setup as soon as it is shown.
        /// </summary>
        public override IWizardStep CalculateNext()
        {
            return WizardFactory.Instance.CreateStep(EWizardSteps.SetupProgress);
        }
    }
}
