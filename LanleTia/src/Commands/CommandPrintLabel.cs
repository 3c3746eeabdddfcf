using LanleTia.Controls.BreadCrumbControl;
using LanleTia.Controls.FolderNavigator;
using LanleTia.Controls.LabelBrowser;
using LanleTia.Support;

namespace LanleTia.Commands
{
    /// <summary>
    /// Prints a label format: through the full print wizard when the site shows it, else at once
    /// (instant print).
    /// </summary>
    internal class CommandPrintLabel : ICommand
    {
        private AppData _appData;
        private CommandPrintLabel_PrintWizard _wizard;

        public CommandPrintLabel(AppData appData, System.Windows.Window owner, LabelBrowser labelBrowser, FolderNavigator folderNavigator, BreadCrumbControl breadCrumb)
        {
            _appData = appData;
            _wizard = new CommandPrintLabel_PrintWizard(appData, owner, labelBrowser, folderNavigator, breadCrumb);
        }

        public bool Execute(ICommandItem item)
        {
            _wizard.Mode = _appData.SiteShowPrintWizard ? CommandPrintLabel_PrintWizard.WizardMode.Full : CommandPrintLabel_PrintWizard.WizardMode.InstantPrint;
            return _wizard.Execute(item);
        }
    }
}
