using System;

namespace Seagull.BtSystem.Wizard.LogDb
{
    /// <summary>
    /// Installs the SQL Server Express instance (unless it is already there) when leaving forward;
    /// the new instance then gets a new system database.
    /// </summary>
    internal class SQLInstallInstanceStep : BaseWizardStep
    {
        private bool m_bInstalled;

        public SQLInstallInstanceStep(IWizardPage page)
            : base(EWizardSteps.SQLInstallInstance, page)
        {
        }

        public override bool OnLeave(ENavigation direction)
        {
            if (!base.OnLeave(direction))
            {
                return false;
            }
            if (direction != ENavigation.Forward)
            {
                return true;
            }

            // An instance that is already on this computer counts as installed, so running the
            // wizard again skips the installer.
            m_bInstalled = m_engine.LocalSqlInstanceExists(m_config.NewDataSourceInstanceName);
            // When the prerequisites fail, nothing is installed and the next step is
            // SQLInstallFail.
            if (!m_bInstalled && m_engine.TestSqlPrerequisites())
            {
                // Silent runs give the installer no owner window.
                int retCode = m_engine.InstallSqlExpress(IsSilent ? IntPtr.Zero : WizardWindowHandle);
                // Only return code 0 counts as installed.
                m_bInstalled = (retCode == 0);
            }
            if (m_bInstalled)
            {
                m_config.ExistingDataSourceName = m_config.NewDataSourceName;
                m_config.CreateNewDatabase = true;
            }
            // True even when the install failed, so the wizard moves on to the failure page
            // instead of staying here.
            return true;
        }

        public override IWizardStep CalculateNext()
        {
            WizardFactory factory = WizardFactory.Instance;
            return factory.CreateStep(m_bInstalled ? EWizardSteps.NewDBName : EWizardSteps.SQLInstallFail);
        }

        private static IntPtr WizardWindowHandle
        {
            get
            {
                System.Windows.Forms.Form form = WizardFactory.Instance.Container as System.Windows.Forms.Form;
                // IntPtr.Zero when the container is not a Form. Reading Form.Handle creates the
                // window handle if it does not exist yet.
                return form == null ? IntPtr.Zero : form.Handle;
            }
        }
    }
}
