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
        /// <summary>
        /// Makes a new page for a step id. Steps that take input have their own page classes; the
        /// others share InfoPage, with a fixed title and text.
        /// </summary>
        public static IWizardPage Create(EWizardSteps id, IWizardController controller)
        {
            switch (id)
            {
                case EWizardSteps.Welcome:
                    return new InfoPage(controller, id, "Welcome",
                        "This wizard creates or upgrades the system database and connects the data service to it.\r\n\r\nClick Next to continue.");
                // The instance name and remote option chosen on this page feed
                // SQLInstallInstanceStep.
                case EWizardSteps.SQLConnectOrInstall: return new SQLConnectOrInstallPage(controller);
                case EWizardSteps.SQLDownload:
                    return new InfoPage(controller, id, "Download SQL Server Express",
                        "The SQL Server Express installer was not found. Click Finish to open the download page; run the wizard again once it is installed.");
                case EWizardSteps.SQLInstallInstance:
                    return new InfoPage(controller, id, "Install SQL Server Express",
                        "Click Next to install SQL Server Express on this computer. This can take several minutes.");
                case EWizardSteps.SQLInstallFail:
                    return new InfoPage(controller, id, "SQL Server was not installed",
                        "SQL Server Express could not be installed. The wizard's log tells why.");
                case EWizardSteps.SQLSelectServer: return new SQLSelectServerPage(controller);
                case EWizardSteps.SelectDB: return new SelectDBPage(controller);
                case EWizardSteps.NewDBName: return new NewDBNamePage(controller);
                case EWizardSteps.Upgrade: return new UpgradePage(controller);
                case EWizardSteps.Maintenance: return new MaintenancePage(controller);
                // Ready, SetupSuccess and SetupFail are created with an empty text, unlike the
                // other InfoPage steps.
                case EWizardSteps.ReadyToSetup: return new InfoPage(controller, id, "Ready", string.Empty);
                case EWizardSteps.SetupProgress: return new SetupProgressPage(controller);
                case EWizardSteps.SetupSuccess:
                    return new InfoPage(controller, id, "The system database is set up", string.Empty);
                case EWizardSteps.SetupFail:
                    return new InfoPage(controller, id, "The system database setup failed", string.Empty);
                case EWizardSteps.UnprivilegedUser:
                    return new InfoPage(controller, id, "Not enough rights",
                        "Your SQL Server sign-in can neither create a database nor use a system database on this server. Sign in with other credentials, or ask the server's administrator.");
                case EWizardSteps.UnprivilegedUpgrader:
                    return new InfoPage(controller, id, "Upgrade needed",
                        "The system database needs an upgrade that your SQL Server sign-in is not allowed to make. Ask the server's administrator to run this wizard.");
            }
            // Reached only for an id that has no case above; the caller gets null, not an
            // exception.
            return null;
        }
    }
}
