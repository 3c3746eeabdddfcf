namespace Seagull.BtSystem.Wizard.LogDb
{
    // *************************************************************************
    //
    //  Class:  WizardPages
    //
    //  The page of each step in the wizard window.
    //
    // *************************************************************************
    internal static class WizardPages
    {
        public static IWizardPage Create(EWizardSteps id, IWizardController controller)
        {
            return null;
        }
    }
}
