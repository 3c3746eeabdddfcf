/*
 * Runs a command file picked in the label browser, either an XML script or a BarTender batch,
 * through a modal print wizard and the BarTender print server's task queue. Execute builds the
 * wizard window and its pages, hides the browser controls, and shows the window modally. When the
 * printing page raises StartPrinting, the file path is wrapped in an XMLScriptTask and queued
 * through a background dispatcher call. The task's outcome is then posted back to the window's
 * dispatcher. Success, error and cancel all close the window, may show the task's messages, and
 * restore the controls to the visibility saved in Execute.
 */
using System;
using System.Windows.Threading;
using System.Windows.Interop;
using Seagull.BarTender.Print;
using Seagull.BarTender.PrintServer;
using Seagull.BarTender.PrintServer.Tasks;
using LanleTia.Support;
using LanleTia.UI.PrintWizard;
using LanleTia.DocumentLibrary.FileTypes;
using LanleTia.Controls.LabelBrowser;
using LanleTia.Controls.FolderNavigator;
using LanleTia.Controls.BreadCrumbControl;
using LanleTia.UI.MessageResponse;
using LanleTia.Properties;
using Seagull.Repository;
using System.Windows;
using Window = System.Windows.Window;

namespace LanleTia.Commands
{
    internal class CommandRunCommandFile_PrintWizard : ICommand
    {
        /// <summary>
        /// The file handed to Execute. Its FullName is the path that StartPrinting runs, and its
        /// Name and FileInfo decide the header of the message window.
        /// </summary>
        private RepositoryItem _browserItem;
        private AppData _appData;
        /// <summary>
        /// Full shows the run page before the printing page; InstantPrint adds only the printing
        /// page, so the wizard opens straight on it.
        /// </summary>
        WizardMode _wizardMode;
        /// <summary>
        /// The task most recently built by RunCommandFile. Cancel and both UI callbacks read this
        /// field, not the task passed to them.
        /// </summary>
        XMLScriptTask _xmlScriptTask;
        PrintWizardWindow _printWizardWindow;
        RunCommandFilePage _runCommandFilePage;
        PrintingPage _printingPage;
        Window _owner;
        LabelBrowser _labelBrowser;
        FolderNavigator _folderNavigator;
        /// <summary>
        /// Records whether the folder navigator was visible when Execute collapsed it, so the close
        /// paths re-show it only in that case. _restoreBreadCrumb does the same for the breadcrumb.
        /// </summary>
        bool _restoreFolderNavigator;
        BreadCrumbControl _breadCrumb;
        bool _restoreBreadCrumb;

        public enum WizardMode
        {
            Full, InstantPrint
        }

        public CommandRunCommandFile_PrintWizard(WizardMode wizardMode, AppData appData, Window owner, LabelBrowser labelBrowser,
            FolderNavigator folderNavigator, BreadCrumbControl breadCrumb)
        {
            _wizardMode = wizardMode;
            _appData = appData;
            _owner = owner;
            _labelBrowser = labelBrowser;
            _folderNavigator = folderNavigator;
            _breadCrumb = breadCrumb;
        }

        /// <summary>
        /// Returns false only when no task manager instance exists. A null item, or data that is
        /// not a RepositoryFile, still returns true but shows nothing.
        /// </summary>
        public bool Execute(ICommandItem item)
        {
            TaskManager taskManager = TaskManagerSingleton.GetInstance();
            if (taskManager == null)
                return false;

            if (item != null)
            {
                if (item.Data != null && item.Data is RepositoryFile)
                {
                    RepositoryFile repositoryFile = item.Data as RepositoryFile;
                    _browserItem = item.Data as RepositoryFile;

                    _printWizardWindow = new PrintWizardWindow(_owner, _appData);
                    // Both window-level events lead to the same restoring of hidden controls as
                    // the task-driven paths.
                    _printWizardWindow.WizardCanceled += PrintWizardWindow_WizardCanceled;
                    _printWizardWindow.WizardFinished += PrintWizardWindow_WizardFinished;

                    if (_wizardMode == WizardMode.Full)
                    {
                        _runCommandFilePage = new RunCommandFilePage();
                        _runCommandFilePage.RunButtonDescription = Resources.Control_Run;
                        _runCommandFilePage.PreviewImageDataContext = item;
                        _printingPage = new PrintingPage();
                        _printingPage.PreviewImageDataContext = item;
                        _printingPage.StatusMessage = Resources.Message_RunXmlScriptStatus;
                        _printingPage.StartPrinting += PrintingPage_StartPrinting;
                        _printingPage.CancelPrinting += PrintingPage_CancelPrinting;
                        // The texts set above are for XML scripts. They are replaced only when
                        // FileInfo holds a "FileType" entry that is a FileTypeBtBatch.
                        if (repositoryFile.FileInfo != null && repositoryFile.FileInfo.ContainsKey("FileType"))
                        {
                            FileTypeBase fileType = repositoryFile.FileInfo.GetPropertyValue<FileTypeBase>("FileType");
                            if (fileType is FileTypeBtBatch)
                            {
                                _printWizardWindow.Title = Resources.Control_RunBtBatch;
                                _runCommandFilePage.DescriptionText = Resources.Control_RunBtBatchDescription;
                                _runCommandFilePage.RunButtonDescription = Resources.Control_Print;
                                _printingPage.StatusMessage = Resources.Message_RunBtBatchStatus;
                            }
                        }
                        _printWizardWindow.Add(_runCommandFilePage);
                        _printWizardWindow.Add(_printingPage);
                    }
                    else if (_wizardMode == WizardMode.InstantPrint)
                    {
                        _printingPage = new PrintingPage();
                        _printingPage.PreviewImageDataContext = item;
                        _printingPage.StatusMessage = Resources.Message_RunXmlScriptStatus;
                        _printingPage.StartPrinting += PrintingPage_StartPrinting;
                        _printingPage.CancelPrinting += PrintingPage_CancelPrinting;
                        _printWizardWindow.Add(_printingPage);
                    }

                    // Visibility is saved before collapsing. A control that was already hidden is
                    // therefore left hidden when the wizard ends.
                    _labelBrowser.ShowBrowserItems = false;
                    _restoreFolderNavigator = _folderNavigator.Visibility == Visibility.Visible;
                    if (_restoreFolderNavigator)
                        _folderNavigator.Visibility = Visibility.Collapsed;
                    _restoreBreadCrumb = _breadCrumb.Visibility == Visibility.Visible;
                    if (_restoreBreadCrumb)
                        _breadCrumb.Visibility = Visibility.Collapsed;
                    // ShowDialog blocks until the window closes, so every task callback runs
                    // inside this call, on the window's dispatcher loop.
                    _printWizardWindow.ShowDialog();
                }
            }

            return true;
        }

        private void PrintingPage_StartPrinting(object sender, EventArgs e)
        {
            RunCommandFile(_browserItem.FullName);
        }

        void PrintingPage_CancelPrinting(object sender, EventArgs e)
        {
            // Detaching Completed first keeps a task that ends during the abort from posting a
            // success or error callback after the wizard has been canceled.
            _xmlScriptTask.Completed -= RunCommandFile_TaskCompleted;
            TerminateTask(_xmlScriptTask);
            WizardCanceled();
        }

        private void RunCommandFile(string commandFile)
        {
            // If building the task throws, the exception text becomes a single error message, and
            // the wizard is canceled through the same path as a failed run.
            try
            {
                _xmlScriptTask = new XMLScriptTask(commandFile, XMLSourceType.File);
                _xmlScriptTask.CloseFormatsAfterCompletion = false;
                // Queuing is deferred at Background priority, so the dispatcher first handles
                // higher-priority UI work that is already pending.
                _printWizardWindow.Dispatcher.BeginInvoke(DispatcherPriority.Background,
                    new DispatcherOperationCallback(RunCommandFile_RunBackground), _xmlScriptTask);
            }
            catch (Exception ex)
            {
                Messages messages = new Messages();
                messages.Add(new Message(ex.Message, 0, MessageSeverity.Error, ""));
                CancelWizardAndDisplayMessages(messages);
            }
        }

        /// <summary>
        /// Runs on the dispatcher with the task as its argument and returns null, as a
        /// DispatcherOperationCallback must. If no task manager exists, nothing is queued and
        /// nothing reports back.
        /// </summary>
        private object RunCommandFile_RunBackground(object taskIn)
        {
            try
            {
                XMLScriptTask xmlScriptTask = taskIn as XMLScriptTask;
                // The handlers are attached before QueueTask, so even a task that finishes at once
                // can raise them.
                xmlScriptTask.Completed += RunCommandFile_TaskCompleted;
                xmlScriptTask.Aborted += RunCommandFile_TaskAborted;
                TaskManager taskManager = TaskManagerSingleton.GetInstance();
                if (taskManager != null)
                    taskManager.TaskQueue.QueueTask(xmlScriptTask);
            }
            catch (Exception ex)
            {
                Messages messages = new Messages();
                messages.Add(new Message(ex.Message, 0, MessageSeverity.Error, ""));
                CancelWizardAndDisplayMessages(messages);
            }
            return null;
        }

        void RunCommandFile_TaskAborted(object sender, TaskEventArgs e)
        {
            // An abort reported by the task ends the whole task engine that ran it.
            e.TaskEngine.Terminate();
        }

        /// <summary>
        /// UI work is not done here. The result is posted to the window's dispatcher instead.
        /// Aborted posts nothing, and every status other than Succeeded or Aborted is treated as an
        /// error.
        /// </summary>
        void RunCommandFile_TaskCompleted(object sender, TaskEventArgs e)
        {
            XMLScriptTask xmlScriptTask = sender as XMLScriptTask;
            switch (xmlScriptTask.Status)
            {
                case TaskStatus.Succeeded:
                    _printWizardWindow.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                        new DispatcherOperationCallback(RunXmlScript_CompletedForUI), xmlScriptTask);
                    break;
                case TaskStatus.Aborted:
                    break;
                default:
                    _printWizardWindow.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                        new DispatcherOperationCallback(RunXmlScript_ErrorForUI), xmlScriptTask);
                    break;
            }
        }

        /// <summary>
        /// The order matters: printing is marked done and the wizard is closed before the modal
        /// messages window opens, and the hidden controls come back last.
        /// </summary>
        private object RunXmlScript_CompletedForUI(object taskIn)
        {
            _printingPage.PrintingIsDone = true;
            _printWizardWindow.Close();
            DisplayPrintMessages(_xmlScriptTask.Messages, _browserItem.FullName);
            WizardFinished();
            return null;
        }

        /// <summary>
        /// On a failed status the task's own messages are shown, and the wizard then closes as
        /// canceled instead of finished.
        /// </summary>
        private object RunXmlScript_ErrorForUI(object taskIn)
        {
            CancelWizardAndDisplayMessages(_xmlScriptTask.Messages);
            return null;
        }

        private void PrintWizardWindow_WizardFinished(object sender, EventArgs e)
        {
            WizardFinished();
        }

        private void PrintWizardWindow_WizardCanceled(object sender, EventArgs e)
        {
            WizardCanceled();
        }

        /// <summary>
        /// Any exception from AbortTask is swallowed, so a cancel still goes on to close the wizard
        /// and restore the controls.
        /// </summary>
        private void TerminateTask(Task task)
        {
            TaskManager taskManager = TaskManagerSingleton.GetInstance();
            try
            {
                if (taskManager != null)
                    taskManager.AbortTask(task);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// A window is shown only when the file has a "FileType" entry and MessagesWindow reports
        /// messages. Its header formats either the batch or the XML-script resource string with the
        /// file's Name, and its owner is the application's main window, since the wizard has
        /// already closed.
        /// </summary>
        private void DisplayPrintMessages(Messages messages, string fileName)
        {
            if (_browserItem is RepositoryFile)
            {
                RepositoryFile repositoryFile = _browserItem as RepositoryFile;
                if (repositoryFile.FileInfo != null && repositoryFile.FileInfo.ContainsKey("FileType"))
                {
                    FileTypeBase fileType = repositoryFile.FileInfo.GetPropertyValue<FileTypeBase>("FileType");
                    string resourceString = (fileType is FileTypeBtBatch) ? Resources.Control_BTBatch : Resources.Control_XMLScript;
                    string messageString = string.Format(resourceString, repositoryFile.Name);
                    MessagesWindow messagesWindow = new MessagesWindow(messageString, messages, _appData);
                    if (messagesWindow.HasMessages)
                    {
                        messagesWindow.Owner = System.Windows.Application.Current.MainWindow;
                        messagesWindow.Title = Resources.Control_PrintCompleted;
                        messagesWindow.ShowDialog();
                    }
                }
            }
        }

        private void CancelWizardAndDisplayMessages(Messages messages)
        {
            // The wizard is closed before the messages dialog opens, so the dialog is never
            // stacked over the printing page.
            _printWizardWindow.Close();
            DisplayPrintMessages(messages, _browserItem.FullName);
            WizardCanceled();
        }

        /// <summary>
        /// Undoes what Execute hid: browser items come back, and the navigator and breadcrumb are
        /// re-shown only if they were visible before.
        /// </summary>
        private void WizardFinished()
        {
            _printWizardWindow.Close();
            _labelBrowser.ShowBrowserItems = true;
            if (_restoreFolderNavigator)
                _folderNavigator.Visibility = Visibility.Visible;
            if (_restoreBreadCrumb)
                _breadCrumb.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Performs the same restoring as WizardFinished. A change to what Execute hides must be
        /// mirrored in both methods.
        /// </summary>
        private void WizardCanceled()
        {
            _printWizardWindow.Close();
            _labelBrowser.ShowBrowserItems = true;
            if (_restoreFolderNavigator)
                _folderNavigator.Visibility = Visibility.Visible;
            if (_restoreBreadCrumb)
                _breadCrumb.Visibility = Visibility.Visible;
        }
    }
}
