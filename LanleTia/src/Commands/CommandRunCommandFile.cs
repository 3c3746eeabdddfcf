using LanleTia.Controls.BreadCrumbControl;
using LanleTia.Controls.FolderNavigator;
using LanleTia.Controls.LabelBrowser;
using LanleTia.Support;

namespace LanleTia.Commands
{
    /// <summary>
    /// Runs an XML script or batch file: through the run wizard when the site shows the print
    /// wizard, else at once.
    /// </summary>
    internal class CommandRunCommandFile : ICommand
    {
        private AppData _appData;
        private CommandRunCommandFile_PrintWizard _fullWizard;
        private CommandRunCommandFile_PrintWizard _instantWizard;

        public CommandRunCommandFile(AppData appData, System.Windows.Window owner, LabelBrowser labelBrowser, FolderNavigator folderNavigator, BreadCrumbControl breadCrumb)
        {
            _appData = appData;
            // Both wizards are built once; Execute picks one per call, so a change of
            // SiteShowPrintWizard takes effect on the next run without rebuilding either.
            _fullWizard = new CommandRunCommandFile_PrintWizard(CommandRunCommandFile_PrintWizard.WizardMode.Full, appData, owner, labelBrowser, folderNavigator, breadCrumb);
            _instantWizard = new CommandRunCommandFile_PrintWizard(CommandRunCommandFile_PrintWizard.WizardMode.InstantPrint, appData, owner, labelBrowser, folderNavigator, breadCrumb);
        }

        public bool Execute(ICommandItem item)
        {
            // The setting is read on every call, not cached here.
            return (_appData.SiteShowPrintWizard ? _fullWizard : _instantWizard).Execute(item);
        }
    }
}
