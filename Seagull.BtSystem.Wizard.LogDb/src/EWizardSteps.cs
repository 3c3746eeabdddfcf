/*
 * Identifies each page of the database setup wizard, and IWizardStep exposes one of these as its
 * Id.
 */
namespace Seagull.BtSystem.Wizard.LogDb
{
    public enum EWizardSteps
    {
        /// <summary>
        /// Zero is Undefined, so a default-initialized value names no step.
        /// </summary>
        Undefined = 0,
        Welcome = 1,
        SQLConnectOrInstall = 2,
        SQLDownload = 3,
        SQLInstallInstance = 4,
        SQLInstallFail = 5,
        SQLSelectServer = 6,
        SelectDB = 7,
        NewDBName = 8,
        Upgrade = 9,
        Maintenance = 10,
        RemoteMaintenance = 11,
        ReadyToSetup = 12,
        SetupProgress = 13,
        SetupFail = 14,
        SetupSuccess = 15,
        UnprivilegedUser = 16,
        UnprivilegedUpgrader = 17
    }
}
