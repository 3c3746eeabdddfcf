/*
 * Prints one repository label file through a modal wizard, and also holds an XML settings root for
 * print sites and helpers for reading a repository file's modified time and preview image. Execute
 * builds the wizard pages for the current mode, hides the browser chrome and blocks in ShowDialog
 * while page events drive the work. Each step creates a BarTender print server task and queues it
 * through the wizard window's Dispatcher at Background priority. Task completion handlers do not
 * touch the UI directly; they post results back through that Dispatcher. Finishing, cancelling and
 * errors all close the window, restore the controls Execute hid and reactivate the top window.
 */
namespace LanleTia.Commands {
    using Seagull.Repository;
    using Seagull.BarTender.Print;
    using LanleTia.Support;
    using Seagull.BarTender.PrintServer.Tasks;
    using LanleTia.Tasks;
    using LanleTia.UI.PrintWizard;
    using System.Windows.Threading;
    using System;
    using System.Windows;
    using Seagull.BarTender.PrintServer;
    using LanleTia.UI.MessageResponse;
    using Window = System.Windows.Window;

    /// <summary>
    /// Command that prints the RepositoryFile carried by an ICommandItem. The wizard window is
    /// created anew on each Execute, but the three pages are created and subscribed once and reused
    /// by later calls on the same instance. Every handler below reads its per-run state (file,
    /// format, tasks) from these fields.
    /// </summary>
    internal class CommandPrintLabel_PrintWizard : ICommand
    {
        /// <summary>
        /// Set by Execute and read by every later handler for the file path, so all wizard
        /// callbacks act on the file of the most recent Execute.
        /// </summary>
        private RepositoryFile _repositoryFile;
        /// <summary>
        /// First built from the file path in GetLabelFormatData, then replaced by the task's format
        /// when reading completes; LabelFormatPrintPage_Initialize reads its PrintSetup.
        /// </summary>
        private LabelFormat _labelFormat;
        private LanleTia.Support.AppData _appData;
        /// <summary>
        /// Current read and print tasks; the cancel handlers unsubscribe from them and then abort
        /// them.
        /// </summary>
        private Seagull.BarTender.PrintServer.Tasks.GetLabelFormatTask _getLabelFormatTask;
        private BtTask_Print _printTask;
        private PrintWizardWindow _printWizardWindow;
        private ReadingLabelFormatPage _readingLabelFormatPage;
        private PrintLabelFormatPage _printLabelFormatPage;
        private PrintingPage _printingPage;
        private Window _owner;
        private LanleTia.Controls.LabelBrowser.LabelBrowser _labelBrowser;
        private LanleTia.Controls.FolderNavigator.FolderNavigator _folderNavigator;
        /// <summary>
        /// True only if Execute hid the folder navigator, so finishing or cancelling makes visible
        /// only what was visible before; _restoreBreadCrumb does the same for the breadcrumb.
        /// </summary>
        private bool _restoreFolderNavigator;
        private LanleTia.Controls.BreadCrumbControl.BreadCrumbControl _breadCrumb;
        private bool _restoreBreadCrumb;

        /// <summary>
        /// Full shows reading, options and printing pages. InstantPrint shows only the printing
        /// page, so no page values are applied and printing uses the site default printer or the
        /// format's own settings.
        /// </summary>
        public enum WizardMode
        {
            Full,
            InstantPrint
        }

        public CommandPrintLabel_PrintWizard(LanleTia.Support.AppData appData,
            Window owner,
            LanleTia.Controls.LabelBrowser.LabelBrowser labelBrowser,
            LanleTia.Controls.FolderNavigator.FolderNavigator folderNavigator,
            LanleTia.Controls.BreadCrumbControl.BreadCrumbControl breadCrumb)
        {
            // Mode defaults to Full; a caller wanting InstantPrint must set it before calling
            // Execute.
            this.Mode = WizardMode.Full;
            this._appData = appData;
            this._owner = owner;
            this._labelBrowser = labelBrowser;
            this._folderNavigator = folderNavigator;
            this._breadCrumb = breadCrumb;
        }
        public WizardMode Mode
        {
            get;
            set;
        }
        /// <summary>
        /// Returns false when no task manager exists or the file no longer exists; otherwise true,
        /// including when the item carries no RepositoryFile and nothing is shown. Because
        /// ShowDialog blocks, all wizard activity happens before this method returns.
        /// </summary>
        public bool Execute(ICommandItem item)
        {
            Seagull.BarTender.PrintServer.TaskManager taskManager = LanleTia.Support.TaskManagerSingleton.GetInstance();
            if (taskManager == null)
            {
                return false;
            }
            if ((item != null) && (item.Data != null) && (item.Data is RepositoryFile))
            {
                this._repositoryFile = (item.Data as RepositoryFile);
                if (!this._repositoryFile.Exists)
                {
                    MessageBox.Show(string.Format(LanleTia.Properties.Resources.Message_NavigationToFileFailed, this._repositoryFile.Name), LanleTia.Properties.Resources.Control_MainWindowTitle);
                    return false;
                }
                // A fresh window each run, so its three wizard events are subscribed once per
                // window.
                this._printWizardWindow = new PrintWizardWindow(this._owner, this._appData);
                this._printWizardWindow.WizardCanceled += new System.EventHandler(this.PrintWizardWindow_WizardCanceled);
                this._printWizardWindow.WizardFinished += new System.EventHandler(this.PrintWizardWindow_WizardFinished);
                this._printWizardWindow.WizardPreview += new System.EventHandler(this.PrintWizardWindow_WizardPreview);
                if (this.Mode == WizardMode.Full)
                {
                    // Created and subscribed only on first use, so repeated Execute calls do not
                    // attach the handlers twice; the preview context is still reset on every call.
                    if (this._readingLabelFormatPage == null)
                    {
                        this._readingLabelFormatPage = new ReadingLabelFormatPage();
                        this._readingLabelFormatPage.ReadLabelFormat += new System.EventHandler(this.ReadLabelFormatPage_ReadLabelFormat);
                        this._readingLabelFormatPage.CancelReading += new System.EventHandler(this.ReadLabelFormatPage_CancelReading);
                    }
                    this._readingLabelFormatPage.PreviewImageDataContext = item;
                    if (this._printLabelFormatPage == null)
                    {
                        this._printLabelFormatPage = new PrintLabelFormatPage();
                        this._printLabelFormatPage.Initialize += new System.EventHandler(this.LabelFormatPrintPage_Initialize);
                    }
                    this._printLabelFormatPage.HideDocumentPrintPreview = (!this._appData.EnableDocumentPrintPreview);
                    // The app setting is overridden only when the owner is Main using command line
                    // values and the toggle has a value. Example: setting true, toggle false gives
                    // selection disabled; setting true, no toggle keeps it enabled.
                    bool allowPrinterSelection = this._appData.AllowPrinterSelection;
                    if (this._owner != null)
                    {
                        if (this._owner is Main)
                        {
                            if ((this._owner as Main).UseCommandLineValues)
                            {
                                bool? commandLineToggle = this._appData.GetCommandLineToggle("AllowPrinterSelection");
                                if (commandLineToggle.HasValue)
                                {
                                    allowPrinterSelection = commandLineToggle.Value;
                                }
                            }
                        }
                    }
                    this._printLabelFormatPage.IsPrinterSelectionEnabled = allowPrinterSelection;
                    // Same override rule as printer selection, applied to the print quantity
                    // toggle.
                    bool disablePrintQuantity = this._appData.DisablePrintQuantity;
                    if (this._owner != null)
                    {
                        if (this._owner is Main)
                        {
                            if ((this._owner as Main).UseCommandLineValues)
                            {
                                bool? commandLineToggle = this._appData.GetCommandLineToggle("DisablePrintQuantity");
                                if (commandLineToggle.HasValue)
                                {
                                    disablePrintQuantity = commandLineToggle.Value;
                                }
                            }
                        }
                    }
                    this._printLabelFormatPage.IsPrintQuantityDisabled = disablePrintQuantity;
                    this._printLabelFormatPage.PreviewImageDataContext = item;
                    if (this._printingPage == null)
                    {
                        this._printingPage = new PrintingPage();
                        this._printingPage.StatusMessage = LanleTia.Properties.Resources.Message_PrintingStatus;
                        this._printingPage.StartPrinting += new System.EventHandler(this.PrintingPage_StartPrinting);
                        this._printingPage.CancelPrinting += new System.EventHandler(this.PrintingPage_CancelPrinting);
                    }
                    this._printingPage.PreviewImageDataContext = item;
                    // The order of Add calls sets the page order: read the format, choose options,
                    // then print.
                    this._printWizardWindow.Add(this._readingLabelFormatPage);
                    this._printWizardWindow.Add(this._printLabelFormatPage);
                    this._printWizardWindow.Add(this._printingPage);
                }
                else
                {
                    if (this.Mode == WizardMode.InstantPrint)
                    {
                        if (this._printingPage == null)
                        {
                            this._printingPage = new PrintingPage();
                            this._printingPage.StatusMessage = LanleTia.Properties.Resources.Message_PrintingStatus;
                            this._printingPage.StartPrinting += new System.EventHandler(this.PrintingPage_StartPrinting);
                            this._printingPage.CancelPrinting += new System.EventHandler(this.PrintingPage_CancelPrinting);
                        }
                        this._printingPage.PreviewImageDataContext = item;
                        this._printWizardWindow.Add(this._printingPage);
                    }
                }
                // Hides the browser items, navigator and breadcrumb while the dialog is open;
                // WizardFinished and WizardCanceled undo this.
                this._labelBrowser.ShowBrowserItems = false;
                this._restoreFolderNavigator = (this._folderNavigator.Visibility == Visibility.Visible);
                if (this._restoreFolderNavigator)
                {
                    this._folderNavigator.Visibility = Visibility.Collapsed;
                }
                this._restoreBreadCrumb = (this._breadCrumb.Visibility == Visibility.Visible);
                if (this._restoreBreadCrumb)
                {
                    this._breadCrumb.Visibility = Visibility.Collapsed;
                }
                this._printWizardWindow.ShowDialog();
            }
            return true;
        }
        /// <summary>
        /// The reading page asks for the format to be read; this starts the read task for the
        /// current file.
        /// </summary>
        void ReadLabelFormatPage_ReadLabelFormat(object sender, System.EventArgs e)
        {
            this.GetLabelFormatData(this._repositoryFile.FullName);
        }
        /// <summary>
        /// Unsubscribes before aborting so the aborted task cannot post completion or error work to
        /// the UI after the wizard has been cancelled.
        /// </summary>
        void ReadLabelFormatPage_CancelReading(object sender, System.EventArgs e)
        {
            this._getLabelFormatTask.Completed -= new System.EventHandler<TaskEventArgs>(this.GetLabelData_TaskCompleted);
            this._getLabelFormatTask.Aborted -= new System.EventHandler<TaskEventArgs>(this.TaskAborted);
            this.TerminateTask(this._getLabelFormatTask);
            this.WizardCanceled();
        }
        /// <summary>
        /// Builds the format and its read task; any exception from construction becomes a single
        /// Error message and cancels the wizard. The task keeps the format open after completion,
        /// and LabelFormatPrintPage_Initialize later reads its PrintSetup.
        /// </summary>
        void GetLabelFormatData(string labelFilename)
        {
            try
            {
                this._labelFormat = new LabelFormat(labelFilename);
                this._getLabelFormatTask = new GetLabelFormatTask(this._labelFormat);
                this._getLabelFormatTask.CloseFormatAfterCompletion = false;
                // Queuing is deferred to the Dispatcher at Background priority, so this method
                // returns immediately and the reading page stays responsive.
                this._printWizardWindow.Dispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(this.GetLabelData_RunBackground), this._getLabelFormatTask);
            }
            catch (System.Exception ex)
            {
                Messages messages = new Messages();
                messages.Add(new Message(ex.Message, 0, MessageSeverity.Error, ""));
                this.CancelWizardAndDisplayMessages(messages);
            }
        }
        /// <summary>
        /// Runs on the Dispatcher; the handlers are attached before QueueTask, so a fast completion
        /// cannot be missed. If no task manager exists the task is not queued.
        /// </summary>
        object GetLabelData_RunBackground(object taskIn)
        {
            GetLabelFormatTask getLabelFormatTask = taskIn as GetLabelFormatTask;
            getLabelFormatTask.Completed += new System.EventHandler<TaskEventArgs>(this.GetLabelData_TaskCompleted);
            getLabelFormatTask.Aborted += new System.EventHandler<TaskEventArgs>(this.TaskAborted);
            Seagull.BarTender.PrintServer.TaskManager taskManager = LanleTia.Support.TaskManagerSingleton.GetInstance();
            if (taskManager != null)
            {
                taskManager.TaskQueue.QueueTask(getLabelFormatTask);
            }
            return null;
        }
        /// <summary>
        /// Three outcomes: Completed stores the format and marks reading done, Aborted does nothing
        /// because the cancel path already handles the UI, and any other status shows the task's
        /// messages and cancels.
        /// </summary>
        void GetLabelData_TaskCompleted(object sender, TaskEventArgs e)
        {
            GetLabelFormatTask getLabelFormatTask = sender as GetLabelFormatTask;
            TaskStatus status = getLabelFormatTask.Status;
            if (status != TaskStatus.Completed)
            {
                if (status != TaskStatus.Aborted)
                {
                    this._printWizardWindow.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DispatcherOperationCallback(this.GetLabelData_ErrorForUI), getLabelFormatTask);
                }
            }
            else
            {
                this._labelFormat = getLabelFormatTask.LabelFormat;
                this._printWizardWindow.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DispatcherOperationCallback(this.GetLabelData_CompletedForUI), getLabelFormatTask);
            }
        }
        object GetLabelData_CompletedForUI(object taskIn)
        {
            // Tells the reading page that the format has been read.
            this._readingLabelFormatPage.ReadingLabelFormatIsDone = true;
            return null;
        }
        object GetLabelData_ErrorForUI(object taskIn)
        {
            this.CancelWizardAndDisplayMessages(this._getLabelFormatTask.Messages);
            return null;
        }
        /// <summary>
        /// Chooses the printer by precedence: cached setup for this file, then site default, then
        /// the format's own printer. Example: format P1, site P2, no cache gives P2; with a cached
        /// P3 it gives P3. Copy counts come from the cache or the format only when the format
        /// supports them. If the format was never read, the page is left unchanged.
        /// </summary>
        void LabelFormatPrintPage_Initialize(object sender, System.EventArgs e)
        {
            PrintLabelFormatPage printLabelFormatPage = sender as PrintLabelFormatPage;
            if (this._labelFormat != null)
            {
                string name = this._labelFormat.PrintSetup.PrinterName;
                string siteDefaultPrinter = this._appData.SiteDefaultPrinter;
                string printerName;
                if (!string.IsNullOrEmpty(siteDefaultPrinter))
                {
                    printerName = siteDefaultPrinter;
                }
                else
                {
                    printerName = name;
                }
                LanleTia.Support.PrintSetupItem printSetupItem = LanleTia.Support.PrintSetupCacheSingleton.GetInstance().Find(this._labelFormat.FileName);
                if (printSetupItem != null)
                {
                    printerName = printSetupItem.PrinterName;
                }
                printLabelFormatPage.DocumentFileName = this._labelFormat.FileName;
                printLabelFormatPage.PrinterName = printerName;
                printLabelFormatPage.HideIdenticalCopies = (!this._labelFormat.PrintSetup.SupportsIdenticalCopies);
                printLabelFormatPage.HideSerializedCopies = (!this._labelFormat.PrintSetup.SupportsSerializedLabels);
                if (!printLabelFormatPage.HideIdenticalCopies)
                {
                    printLabelFormatPage.IdenticalCopies = ((printSetupItem == null) ? this._labelFormat.PrintSetup.IdenticalCopiesOfLabel : printSetupItem.IdenticalCopies);
                }
                if (!printLabelFormatPage.HideSerializedCopies)
                {
                    printLabelFormatPage.SerializedCopies = ((printSetupItem == null) ? this._labelFormat.PrintSetup.NumberOfSerializedLabels : printSetupItem.SerializedCopies);
                }
                // Cleared after filling the page, so only user edits made afterwards mark the
                // setup as changed and get cached.
                printLabelFormatPage.PrintSetupDataChanged = false;
            }
        }
        /// <summary>
        /// Shared by both tasks: on abort it terminates the task engine passed in the event args.
        /// </summary>
        void TaskAborted(object sender, TaskEventArgs e)
        {
            e.TaskEngine.Terminate();
        }
        void PrintingPage_StartPrinting(object sender, System.EventArgs e)
        {
            this.PrintDocument(this._repositoryFile.FullName);
        }
        /// <summary>
        /// Mirrors CancelReading for the print task: unsubscribe, abort, then close the wizard.
        /// </summary>
        void PrintingPage_CancelPrinting(object sender, System.EventArgs e)
        {
            this._printTask.Completed -= new System.EventHandler<TaskEventArgs>(this.PrintLabelFormat_TaskCompleted);
            this._printTask.Aborted -= new System.EventHandler<TaskEventArgs>(this.TaskAborted);
            this.TerminateTask(this._printTask);
            this.WizardCanceled();
        }
        /// <summary>
        /// The site default printer is applied first, and in Full mode it is then overwritten by
        /// the page's printer and copy counts. In InstantPrint no page or cached values are applied
        /// here. Setup values are cached only when the user changed them on the page.
        /// </summary>
        void PrintDocument(string labelFilename)
        {
            try
            {
                this._printTask = new BtTask_Print(labelFilename);
                string siteDefaultPrinter = this._appData.SiteDefaultPrinter;
                if (!string.IsNullOrEmpty(siteDefaultPrinter))
                {
                    this._printTask.LabelFormat.PrintSetup.PrinterName = siteDefaultPrinter;
                }
                if (this.Mode == WizardMode.Full)
                {
                    this._printTask.IdenticalCopies = this._printLabelFormatPage.IdenticalCopies;
                    this._printTask.SerializedCopies = this._printLabelFormatPage.SerializedCopies;
                    this._printTask.LabelFormat.PrintSetup.PrinterName = this._printLabelFormatPage.PrinterName;
                    if (this._printLabelFormatPage.PrintSetupDataChanged)
                    {
                        LanleTia.Support.PrintSetupItem printSetupItem = new LanleTia.Support.PrintSetupItem
                        {
                            PrinterName = this._printLabelFormatPage.PrinterName,
                            IdenticalCopies = this._printTask.IdenticalCopies,
                            SerializedCopies = this._printTask.SerializedCopies
                        };
                        LanleTia.Support.PrintSetupCacheSingleton.GetInstance().Add(labelFilename, printSetupItem);
                    }
                }
                this._printTask.SaveAfterPrint = true;
                // Flags are combined, so the format is saved after printing when either it was
                // never saved or its driver changed.
                this._printTask.SaveAfterPrintCondition = (PrintLabelFormatTask.SaveAfterPrintConditions.FileNotSaved | PrintLabelFormatTask.SaveAfterPrintConditions.DriverChanged);
                this._printTask.CloseFormatAfterCompletion = false;
                this._printTask.SaveType = PrintLabelFormatTask.SaveTypes.Normal;
                this._printWizardWindow.Dispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(this.PrintLabelFormat_RunBackground), this._printTask);
            }
            catch (System.Exception ex)
            {
                Messages messages = new Messages();
                messages.Add(new Message(ex.Message, 0, MessageSeverity.Error, ""));
                this.CancelWizardAndDisplayMessages(messages);
            }
        }
        /// <summary>
        /// Same pattern as the read task: attach handlers, activate the top window, then queue on
        /// the task manager if one exists.
        /// </summary>
        object PrintLabelFormat_RunBackground(object taskIn)
        {
            BtTask_Print btTask_Print = taskIn as BtTask_Print;
            btTask_Print.Completed += new System.EventHandler<TaskEventArgs>(this.PrintLabelFormat_TaskCompleted);
            btTask_Print.Aborted += new System.EventHandler<TaskEventArgs>(this.TaskAborted);
            this.ActivateTopWindow();
            Seagull.BarTender.PrintServer.TaskManager taskManager = LanleTia.Support.TaskManagerSingleton.GetInstance();
            if (taskManager != null)
            {
                taskManager.TaskQueue.QueueTask(btTask_Print);
            }
            return null;
        }
        /// <summary>
        /// Same three-way split as the read task: success closes the wizard and shows messages,
        /// abort is ignored, and anything else is reported as an error.
        /// </summary>
        void PrintLabelFormat_TaskCompleted(object sender, TaskEventArgs e)
        {
            BtTask_Print btTask_Print = sender as BtTask_Print;
            if (btTask_Print.Status == TaskStatus.Completed)
            {
                this._printWizardWindow.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DispatcherOperationCallback(this.PrintLabelFormat_CompletedForUI), btTask_Print);
            }
            else
            {
                if (btTask_Print.Status != TaskStatus.Aborted)
                {
                    this._printWizardWindow.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DispatcherOperationCallback(this.PrintLabelFormat_ErrorForUI), btTask_Print);
                }
            }
        }
        /// <summary>
        /// Closes the wizard, shows the print messages only when the file has FileInfo, then
        /// WizardFinished restores the hidden controls.
        /// </summary>
        object PrintLabelFormat_CompletedForUI(object taskIn)
        {
            this._printingPage.PrintingIsDone = true;
            this._printWizardWindow.Close();
            if (this._repositoryFile.FileInfo != null)
            {
                this.DisplayPrintMessages(this._printTask.Messages, (this._repositoryFile.FileInfo["FullName"] as string));
            }
            this.WizardFinished();
            return null;
        }
        object PrintLabelFormat_ErrorForUI(object taskIn)
        {
            this.CancelWizardAndDisplayMessages(this._printTask.Messages);
            return null;
        }
        /// <summary>
        /// In Full mode it copies the page values into the preview task and caches changed setup
        /// just as printing does. It finishes the wizard before handing the task to
        /// Main.ShowPrintPreview. If MainWindow is not a Main the cast throws and the error path
        /// cancels the wizard with that message.
        /// </summary>
        void PrintPreviewDocument(string labelFilename)
        {
            try
            {
                BtTask_PrintPreview btTask_PrintPreview = new BtTask_PrintPreview(labelFilename);
                if (this.Mode == WizardMode.Full)
                {
                    btTask_PrintPreview.IdenticalCopies = this._printLabelFormatPage.IdenticalCopies;
                    btTask_PrintPreview.SerializedCopies = this._printLabelFormatPage.SerializedCopies;
                    btTask_PrintPreview.PrinterName = this._printLabelFormatPage.PrinterName;
                    if (this._printLabelFormatPage.PrintSetupDataChanged)
                    {
                        LanleTia.Support.PrintSetupItem printSetupItem = new LanleTia.Support.PrintSetupItem
                        {
                            PrinterName = this._printLabelFormatPage.PrinterName,
                            IdenticalCopies = btTask_PrintPreview.IdenticalCopies,
                            SerializedCopies = btTask_PrintPreview.SerializedCopies
                        };
                        LanleTia.Support.PrintSetupCacheSingleton.GetInstance().Add(labelFilename, printSetupItem);
                    }
                }
                this.ActivateTopWindow();
                this.WizardFinished();
                Main main = (Main)Application.Current.MainWindow;
                if (main != null)
                {
                    main.ShowPrintPreview(btTask_PrintPreview);
                }
            }
            catch (System.Exception ex)
            {
                Messages messages = new Messages();
                messages.Add(new Message(ex.Message, 0, MessageSeverity.Error, ""));
                this.CancelWizardAndDisplayMessages(messages);
            }
        }
        void PrintWizardWindow_WizardFinished(object sender, System.EventArgs e)
        {
            this.WizardFinished();
        }
        void PrintWizardWindow_WizardCanceled(object sender, System.EventArgs e)
        {
            this.WizardCanceled();
        }
        void PrintWizardWindow_WizardPreview(object sender, System.EventArgs e)
        {
            this.WizardPreview();
        }
        /// <summary>
        /// Aborts through the task manager and swallows any exception, so the cancel handlers
        /// always go on to close the wizard.
        /// </summary>
        void TerminateTask(Seagull.BarTender.PrintServer.Tasks.Task task)
        {
            Seagull.BarTender.PrintServer.TaskManager taskManager = LanleTia.Support.TaskManagerSingleton.GetInstance();
            try
            {
                if (taskManager != null)
                {
                    taskManager.AbortTask(task);
                }
            }
            catch (System.Exception)
            {
            }
        }
        /// <summary>
        /// Titles the window with the file name only, e.g. a FullName ending in \Labels\a.btw shows
        /// a.btw. The modal window opens only when there are messages, so a clean print shows
        /// nothing.
        /// </summary>
        void DisplayPrintMessages(Messages messages, string labelFormatName)
        {
            string statusMessage = string.Format(LanleTia.Properties.Resources.Control_LabelFormat, System.IO.Path.GetFileName(labelFormatName));
            MessagesWindow messagesWindow = new MessagesWindow(statusMessage, messages, this._appData);
            bool hasMessages = messagesWindow.HasMessages;
            if (hasMessages)
            {
                messagesWindow.Owner = Application.Current.MainWindow;
                messagesWindow.Title = LanleTia.Properties.Resources.Control_PrintCompleted;
                messagesWindow.ShowDialog();
            }
        }
        /// <summary>
        /// Error path: close the wizard, report the messages against the file, then restore the
        /// hidden controls.
        /// </summary>
        void CancelWizardAndDisplayMessages(Messages messages)
        {
            this._printWizardWindow.Close();
            if (this._repositoryFile.FileInfo != null)
            {
                this.DisplayPrintMessages(messages, (this._repositoryFile.FileInfo["FullName"] as string));
            }
            this.WizardCanceled();
        }
        /// <summary>
        /// Success path; same restore steps as WizardCanceled, and it only shows the navigator or
        /// breadcrumb again when Execute hid them.
        /// </summary>
        void WizardFinished()
        {
            this._printWizardWindow.Close();
            this._labelBrowser.ShowBrowserItems = true;
            if (this._restoreFolderNavigator)
            {
                this._folderNavigator.Visibility = Visibility.Visible;
            }
            if (this._restoreBreadCrumb)
            {
                this._breadCrumb.Visibility = Visibility.Visible;
            }
            this.ActivateTopWindow();
        }
        void WizardCanceled()
        {
            this._printWizardWindow.Close();
            this._labelBrowser.ShowBrowserItems = true;
            if (this._restoreFolderNavigator)
            {
                this._folderNavigator.Visibility = Visibility.Visible;
            }
            if (this._restoreBreadCrumb)
            {
                this._breadCrumb.Visibility = Visibility.Visible;
            }
            this.ActivateTopWindow();
        }
        void WizardPreview()
        {
            this.PrintPreviewDocument(this._repositoryFile.FullName);
        }
        /// <summary>
        /// Posts the activation rather than doing it now, so it runs after the Dispatcher work
        /// already in progress, such as closing the dialog.
        /// </summary>
        void ActivateTopWindow()
        {
            this._printWizardWindow.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DispatcherOperationCallback(this.PrintWizard_ActivateTopWindow), null);
        }
        object PrintWizard_ActivateTopWindow(object notUsed)
        {
            Window topParent = this.GetTopParent();
            if (topParent != null)
            {
                topParent.Activate();
            }
            return null;
        }
        /// <summary>
        /// Walks up the logical tree from the browser's parent's parent until it reaches a type
        /// whose direct base type is Window. A plain Window or a deeper subclass does not match,
        /// and the browser's direct parent is never tested.
        /// </summary>
        Window GetTopParent()
        {
            DependencyObject dependencyObject = this._labelBrowser.Parent;
            do
            {
                dependencyObject = LogicalTreeHelper.GetParent(dependencyObject);
            }
            while (dependencyObject.GetType().BaseType != typeof(Window));
            return dependencyObject as Window;
        }
    }
}
namespace LanleTia.Support {
    using System.Collections.Generic;
    using System.Xml.Serialization;

    /// <summary>
    /// XML root named DocumentLibraries, with each entry written as a DocumentLibrary element and
    /// LastSelectedIndex and Zoom as attributes. A freshly constructed instance has an empty list,
    /// index 0 and zoom 0.
    /// </summary>
    [System.Serializable]
    [XmlRoot(ElementName = "DocumentLibraries")]
    public class PrintSites
    {
        public PrintSites()
        {
            this.PrintSiteDataCollection = new List<PrintSiteData>();
            this.LastSelectedIndex = 0;
        }
        [XmlElement("DocumentLibrary")]
        public List<PrintSiteData> PrintSiteDataCollection
        {
            get;
            set;
        }
        [XmlAttribute("LastSelectedIndex")]
        public int LastSelectedIndex
        {
            get;
            set;
        }
        [XmlAttribute]
        public double Zoom
        {
            get;
            set;
        }
    }
}
namespace LanleTia.DocumentLibrary.Utils {
    using Seagull.Repository;
    using LanleTia.DocumentLibrary.FileTypes;
    using System.Windows.Media.Imaging;
    using System;

    public class RepositoryHelper
    {
        /// <summary>
        /// Prefers LastWriteTimeUtc and falls back to ModifiedTime. It returns null for a non-file,
        /// a file without FileInfo, or a FileInfo with neither key; a file with both keys yields
        /// LastWriteTimeUtc.
        /// </summary>
        public static System.Nullable<System.DateTime> GetLastModifiedTime(RepositoryItem item)
        {
            System.Nullable<System.DateTime> result = null;
            if (item != null && item is RepositoryFile)
            {
                RepositoryFile repositoryFile = item as RepositoryFile;
                if (repositoryFile.FileInfo != null)
                {
                    if (repositoryFile.FileInfo.ContainsKey("LastWriteTimeUtc"))
                    {
                        result = repositoryFile.FileInfo.GetPropertyValue<System.DateTime>("LastWriteTimeUtc");
                    }
                    else
                    {
                        if (repositoryFile.FileInfo.ContainsKey("ModifiedTime"))
                        {
                            result = repositoryFile.FileInfo.GetPropertyValue<System.DateTime>("ModifiedTime");
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Passes Point.Empty, which selects the fixed transparent color in the overload below.
        /// </summary>
        public static BitmapImage GetRepositoryFilePreviewImage(RepositoryFile file)
        {
            return GetRepositoryFilePreviewImage(file, System.Drawing.Point.Empty);
        }
        /// <summary>
        /// Returns null for a null file. A null preview throws before the try block, so that
        /// exception reaches the caller. Any failure inside the try, such as a pixel location
        /// outside the bitmap, makes the method return null.
        /// </summary>
        public static BitmapImage GetRepositoryFilePreviewImage(RepositoryFile file, System.Drawing.Point transparentColorLocation)
        {
            if (file == null)
            {
                return null;
            }
            System.Drawing.Image preview = file.GetPreview();
            if (preview == null)
            {
                throw new NullReferenceException();
            }
            // The preview is copied into a Bitmap that the using block disposes; the resulting
            // BitmapImage is built from a PNG encoding of it.
            using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(preview))
            {
                try
                {
                    // Point.Empty is (0,0), so a requested location of exactly 0,0 also counts as
                    // empty and uses the fixed color 112,112,112 instead of the top-left pixel.
                    System.Drawing.Color color = transparentColorLocation.IsEmpty ? System.Drawing.Color.FromArgb(112, 112, 112) : bitmap.GetPixel(transparentColorLocation.X, transparentColorLocation.Y);
                    bitmap.MakeTransparent(color);
                    BitmapImage result = LanleTia.Library.Graphics.ImageHelper.GetBitmapImage(bitmap, System.Drawing.Imaging.ImageFormat.Png);
                    // When FileInfo holds a non-null FileType, both decode dimensions are set to
                    // its ImageDecodeSize; otherwise the image keeps its default decode size.
                    if (file.FileInfo != null && file.FileInfo.ContainsKey("FileType"))
                    {
                        FileTypeBase propertyValue = file.FileInfo.GetPropertyValue<FileTypeBase>("FileType");
                        if (propertyValue != null)
                        {
                            result.DecodePixelWidth = propertyValue.ImageDecodeSize;
                            result.DecodePixelHeight = propertyValue.ImageDecodeSize;
                        }
                    }
                    return result;
                }
                catch (Exception)
                {
                }
            }
            return null;
        }
    }
}
