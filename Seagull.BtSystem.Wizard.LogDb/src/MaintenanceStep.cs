using System.Windows.Forms;

namespace Seagull.BtSystem.Wizard.LogDb
{
    // *************************************************************************
    // 
    //  Class:  MaintenanceStep
    // 
    //  Manage the Database Maintenance page step.
    // 
    // *************************************************************************
    internal class MaintenanceStep : BaseWizardStep
    {
        // *********************************************************************
        //  
        //  Public Constructor:  MaintenanceStep
        //  
        //  Create a new MaintenanceStep instance.
        //  
        // *********************************************************************
        public MaintenanceStep(
            IWizardPage page                            // in/out - the step's page structure
            )
            : base(EWizardSteps.Maintenance, page)
        {
        }

        // *********************************************************************
        //  
        //  Public Method:  OnEnter
        //  
        //  Override default step handling.
        //  
        // *********************************************************************
        public override bool OnEnter(
            ENavigation direction,
            bool bRefresh
            )
        {
            if (!base.OnEnter(direction, bRefresh))
            {
                return false;
            }
            return true;
        }

        // *********************************************************************
        //  
        //  Public Method:  CalculateNext
        //  
        //  Determine if and what the next step would be.  This method is called
        //  on a forward navigation.
        //  
        // *********************************************************************
        public override IWizardStep CalculateNext()
        {
            WizardFactory factory = WizardFactory.Instance;

            // An upgrade goes straight to setup progress and skips the ready-to-setup page.
            if (m_config.DoUpgrade)
            {
                return factory.CreateStep(EWizardSteps.SetupProgress);
            }
            else
            {
                return factory.CreateStep(EWizardSteps.ReadyToSetup);
            }
        }
    }
}
