namespace Seagull.BtSystem.Wizard.LogDb
{
    // *************************************************************************
    //
    //  Class:  WizardFactory
    //
    //  Creates each step, with its page when the wizard window (Container)
    //  is shown; a silent run has no container and no pages.
    //
    // *************************************************************************
    internal class WizardFactory
    {
        private static WizardFactory m_Instance = new WizardFactory();
        public static WizardFactory Instance
        {
            get { return m_Instance; }
        }

        protected WizardFactory()
        {
        }

        /// <summary>
        /// The wizard window hosting the pages; null in a silent run.
        /// </summary>
        public IWizardController Container { get; set; }

        public IWizardStep CreateStep(EWizardSteps id)
        {
            IWizardPage page = null;
            if (Container != null && !WizardConfiguration.Instance.SilentMode)
            {
                page = WizardPages.Create(id, Container);
            }

            switch (id)
            {
                case EWizardSteps.Welcome: return new WelcomeStep(page);
                case EWizardSteps.SQLConnectOrInstall: return new SQLConnectOrInstallStep(page);
                case EWizardSteps.SQLDownload: return new FinalStep(id, page);
                case EWizardSteps.SQLInstallInstance: return new SQLInstallInstanceStep(page);
                case EWizardSteps.SQLInstallFail: return new FinalStep(id, page);
                case EWizardSteps.SQLSelectServer: return new SQLSelectServerStep(page);
                case EWizardSteps.SelectDB: return new SelectDBStep(page);
                case EWizardSteps.NewDBName: return new NewDBNameStep(page);
                case EWizardSteps.Upgrade: return new UpgradeStep(page);
                case EWizardSteps.Maintenance: return new MaintenanceStep(page);
                case EWizardSteps.ReadyToSetup: return new ReadyToSetupStep(page);
                case EWizardSteps.SetupProgress: return new SetupProgressStep(page);
                case EWizardSteps.SetupFail: return new FinalStep(id, page);
                case EWizardSteps.SetupSuccess: return new FinalStep(id, page);
                case EWizardSteps.UnprivilegedUser: return new FinalStep(id, page);
                case EWizardSteps.UnprivilegedUpgrader: return new FinalStep(id, page);
            }
            return null;
        }
    }
}
