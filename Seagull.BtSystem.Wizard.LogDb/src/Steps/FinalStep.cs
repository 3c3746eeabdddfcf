namespace Seagull.BtSystem.Wizard.LogDb
{
    /// <summary>
    /// A page that ends the wizard: setup success or failure, a failed SQL Server installation,
    /// the SQL Server download, or a sign-in without the rights the setup needs.
    /// </summary>
    internal class FinalStep : BaseWizardStep
    {
        public FinalStep(EWizardSteps id, IWizardPage page)
            : base(id, page)
        {
            IsLast = true;
        }

        public override bool OnLeave(ENavigation direction)
        {
            if (!base.OnLeave(direction))
            {
                return false;
            }
            if (direction == ENavigation.Forward && Id == EWizardSteps.SQLDownload)
            {
                m_engine.DownloadSQLExpress();
            }
            return true;
        }
    }
}
