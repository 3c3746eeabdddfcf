namespace Seagull.BtSystem.Wizard.LogDb
{
    /// <summary>
    /// Runs the setup: directly in a silent run, on its page's background worker otherwise.
    /// Success or failure decides the last page.
    /// </summary>
    internal class SetupProgressStep : BaseWizardStep
    {
        public SetupProgressStep(IWizardPage page)
            : base(EWizardSteps.SetupProgress, page)
        {
        }

        public override bool OnEnter(ENavigation direction, bool bRefresh)
        {
            if (IsSilent)
            {
                m_engine.PerformSetup();
                return true;
            }
            return base.OnEnter(direction, bRefresh);
        }

        public override IWizardStep CalculateNext()
        {
            return WizardFactory.Instance.CreateStep(m_config.SetupSuccess ? EWizardSteps.SetupSuccess : EWizardSteps.SetupFail);
        }
    }
}
