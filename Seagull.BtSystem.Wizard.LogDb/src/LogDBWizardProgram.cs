/*
 * Drives a database setup wizard from command-line style arguments, either hosted under a parent
 * window or run standalone or silent. ShowDialog and ShowUpgradeDialog build an argument array,
 * and a direct caller must do the same through EvaluateBaseParameters before calling Run, because
 * Run relies on the parsed options and on the configuration, language, log and host that step sets
 * up. Run checks the wizard permission, then StartupInitialization writes the log header, checks
 * the edition, connects to the data service on a worker thread behind a modal progress form, and
 * reads and validates the remaining options. Only then does Run show the main form, modally or as
 * the application, or run the engine silently. The configuration, engine and logger come from
 * their Instance properties, and m_result carries the outcome back through Result.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Seagull.Framework.Utility;
using Seagull.BtSystem.Client;
using Seagull.BtSystem.Network;
using Seagull.BtSystem.Support;
using Seagull.BtSystem.UI;
using Seagull.BtSystem.Wizard.LogDb.Common;
using System.Windows.Forms;
using Seagull.Security;
using System.ComponentModel;
using System.Threading;
using System.Security.Principal;
using BtStrings = Seagull.BtSystem.BtStringResources.BtStrings;

namespace Seagull.BtSystem.Wizard.LogDb
{
    // *************************************************************************
    //
    //  Class:  LogDBWizardProgram
    //
    //  Main LogDB Wizard program.
    //
    // *************************************************************************
    public class LogDBWizardProgram
    {
        // *********************************************************************
        //
        //  Public Constructor:  LogDBWizardProgram
        //
        //  Create a new LogDBWizardProgram instance.
        //
        // *********************************************************************
        public LogDBWizardProgram()
        {
            // The configuration, engine and logger are taken from their Instance properties rather
            // than created here, so the start-up steps below act on that same configuration and
            // engine.
            m_config = WizardConfiguration.Instance;
            m_engine = WizardEngine.Instance;
            m_Logger = Logger.Instance;
            m_parentHWND = 0;
            // Registers every accepted option name with the parser. Names that take a value get
            // the ':' postfix, EnableMaintenance gets ':B', and AllowOtherMachinesToConnect, '?',
            // 'Help', 'Silent' and 'Upgrade' are registered bare.
            m_parser = new CommandLineParser(false,
                cnsAllowMachinesPrompt,
                cnsAuthenticationPrompt + cnsPromptPostfix,
                cnsBtSystemPrompt + cnsPromptPostfix,
                cnsDatabasePrompt + cnsPromptPostfix,
                cnsEnableMaintPrompt + cnsBoolPromptPostfix,
                cnsLanguagePrompt + cnsPromptPostfix,
                cnsHelpPrompt01,
                cnsHelpPrompt02,
                cnsLogPrompt + cnsPromptPostfix,
                cnsParentHWNDPrompt + cnsPromptPostfix,
                cnsPasswordPrompt + cnsPromptPostfix,
                cnsServerPrompt + cnsPromptPostfix,
                cnsSilentPrompt,
                cnsSQLInstallerPrompt + cnsPromptPostfix,
                cnsTypePrompt + cnsPromptPostfix,
                cnsUpgradePrompt,
                cnsUserNamePrompt + cnsPromptPostfix);
            // Passive mode is the starting assumption; EvaluateBaseParameters turns it off when no
            // ParentHWND option is given, and Run can set it either way.
            m_config.PassiveMode = true;
            // Writes only entries flagged as errors, to standard error. It is attached to the
            // logger only when /Silent is given.
            m_WriteErrorHandler = delegate(string entry, bool bError) { if (bError) Console.Error.WriteLine(entry); };
        }

        // *********************************************************************
        //
        //  Public Method:  ShowDialog
        //
        //  Display the LogDB Wizard dialog box.
        //
        // *********************************************************************
        public static void ShowDialog(
            IntPtr parentHWND,                          // in - parent HWND
            [MarshalAs(UnmanagedType.LPWStr)] 
            string langCode                             // in - the current language
            )
        {
            // instantiate and run wizard
            try
            {
                // Builds the same /Name=value form a real command line carries, so the hosted
                // entry point goes through the normal parsing path. For example, a parent handle
                // of 1234 and language code "de" give "/ParentHWND=1234" and "/Language=de".
                string[] arguments = new string[] { cnsHWNDPrompt + parentHWND, cnsLangPrompt + langCode };
                LogDBWizardProgram program = new LogDBWizardProgram();
                // The wizard runs only when the base options parsed cleanly. Run(true) forces
                // passive mode back on, whatever EvaluateBaseParameters decided.
                if (program.EvaluateBaseParameters(arguments))
                    program.Run(true);
            }
            catch (SeagullMessageException SDme)
            {
                // Message exceptions raised during start-up are shown as message boxes, passing
                // their parameters only when there are any.
                if (SDme.Parameters.Length > 0)
                {
                    SeagullMessage.Show(SDme.MsgNum, SDme.Parameters);
                }
                else
                {
                    SeagullMessage.Show(SDme.MsgNum);
                }
            }
        }

        // *********************************************************************
        //
        //  Public Method:  ShowUpgradeDialog
        //
        //  Display the LogDB Wizard dialog box with Upgrade command-line param.
        //
        // *********************************************************************
        public static bool ShowUpgradeDialog(
            IntPtr parentHWND,                          // in - parent HWND
            [MarshalAs(UnmanagedType.LPWStr)] 
            string langCode                             // in - the current language
            )
        {
            // Starts as Cancel so that any path that never reaches Run, such as a parse failure or
            // an exception, reports failure.
            DialogResult result = DialogResult.Cancel;

            // instantiate and run wizard in upgrade mode
            try
            {
                // The extra "/Upgrade" flag is what ReadOptionValues turns into UpgradeOnlyMode.
                string[] arguments = new string[] { cnsHWNDPrompt + parentHWND, cnsLangPrompt + langCode, cnsUpgradeFlag };
                LogDBWizardProgram program = new LogDBWizardProgram();
                if (program.EvaluateBaseParameters(arguments))
                {
                    program.Run(true);
                    // Run leaves OK or Abort here when the wizard actually ran; otherwise it is
                    // whatever the failed start-up step stored.
                    result = program.Result;
                }
            }
            catch (SeagullMessageException SDme)
            {
                if (SDme.Parameters.Length > 0)
                {
                    SeagullMessage.Show(SDme.MsgNum, SDme.Parameters);
                }
                else
                {
                    SeagullMessage.Show(SDme.MsgNum);
                }
            }

            // None (the start-up stopped before the wizard ran), Abort and Cancel count as
            // failure; every other dialog result is reported as success.
            return (result != DialogResult.Abort && result != DialogResult.Cancel && result != DialogResult.None);
        }

        // *********************************************************************
        //
        //  Public Method:  EvaluateBaseParameters
        //
        //  Evaluate the command-line parameters for a passive mode execution.
        //  Options are:
        //      /ParentHWND=xxx           - use modal
        //      /Language=LLLLL           - use the language of the app
        //      ?|Help                    - display help, do nothing else
        //      /Log=xxx                  - use a log file
        //      /BtSystem=xxx              - use the console computer name
        //      /Silent                   - perform job without user interaction
        //
        // *********************************************************************
        public bool EvaluateBaseParameters(
           string[] args            // in - collection of command-line arguments
            )
        {
            // evalText always names the option currently being read, so each catch block below can
            // report which one failed.
            bool help = false;
            bool bRetVal = false;
            string evalText = string.Empty;
            try
            {
                // initialize the configuration
                m_config.Initialize();
                // Called with null here; ReadOptionValues calls it again with the
                // /SQLExpressInstaller value when that option is given.
                m_config.InitializeSqlServerInstallerPath(null);

                // parse the command-line
                m_arguments = args;
                m_parser.Parse(args);

                evalText = cnsParentHWNDPrompt;
                // A parent window handle keeps the wizard in passive mode and is later used as the
                // owner of its dialogs.
                if (m_parser.IsAssigned(evalText))
                {
                    // A non-numeric or out-of-range value throws here, and the handlers below
                    // report it as an invalid number.
                    m_parentHWND = Convert.ToInt32(m_parser[evalText]);
                }
                else
                {
                    // With no parent handle, the wizard runs as a standalone application with its
                    // own taskbar entry.
                    m_config.PassiveMode = false;
                }

                evalText = cnsLangPrompt;
                if (m_parser.IsAssigned(evalText))
                {
                    // The value of the language option is handed to the engine; when the option is
                    // absent, null is passed instead.
                    m_engine.InitializeLanguage(m_parser[evalText]);
                }
                else
                {
                    m_engine.InitializeLanguage(null);
                }

                evalText = cnsHelpPrompt01;
                if (m_parser.IsAssigned(evalText))
                {
                    // Either help form, "?" or "Help", sets the same flag.
                    help = true;
                }

                evalText = cnsHelpPrompt02;
                if (m_parser.IsAssigned(evalText))
                {
                    help = true;
                }

                if (help)
                {
                    // Help returns straight away with false and skips the syntax help and Cancel
                    // result below, so m_result keeps its default of None.
                    ShowHelp(SeagullMessage.MsgNum.IDSM_HELP_SYNTAX);
                    return bRetVal;
                }

                evalText = cnsLogPrompt;
                if (m_parser.IsAssigned(evalText))
                {
                    // Only when /Log is given does the engine get a log file name; silent runs are
                    // later required to supply it.
                    m_engine.InitializeLogFileName(m_parser[evalText]);
                }

                evalText = cnsBtSystemPrompt;
                if (m_parser.IsAssigned(evalText))
                {
                    // The data service host is taken from /BtSystem.
                    m_config.BssHost = new Peer(m_parser[evalText]);
                }

                evalText = cnsSilentPrompt;
                if (m_parser.IsAssigned(evalText))
                {
                    // Silent mode is set on both the configuration and the progress reporter, and
                    // error log entries are echoed to standard error.
                    m_config.SilentMode = true;
                    ProgressReporter reporter = ProgressReporter.Instance;
                    reporter.SilentMode = true;
                    m_Logger.OnWriteEntry += m_WriteErrorHandler;
                }

                // Reached only when every option above was read without an exception.
                bRetVal = true;
            }
            catch (ArgumentException)
            {
                // Reported as a missing value for the option named in evalText, with a leading
                // slash, for example "/BtSystem".
                Error(SeagullMessage.MsgNum.IDSM_HELP_CMDLINE_MISSING, '/' + evalText);
            }
            catch (InvalidCastException)
            {
                Error(SeagullMessage.MsgNum.IDSM_HELP_CMDLINE_INVALIDNUMBER, '/' + evalText);
            }
            catch (FormatException)
            {
                // Convert.ToInt32 raises FormatException for a non-numeric ParentHWND such as
                // "abc".
                Error(SeagullMessage.MsgNum.IDSM_HELP_CMDLINE_INVALIDNUMBER, '/' + evalText);
            }
            catch (OverflowException)
            {
                // Convert.ToInt32 raises OverflowException for a ParentHWND outside the Int32
                // range, such as "99999999999".
                Error(SeagullMessage.MsgNum.IDSM_HELP_CMDLINE_INVALIDNUMBER, '/' + evalText);
            }

            if (!bRetVal)
            {
                // Every failed parse shows the command-line syntax help and marks the run as
                // canceled.
                ShowHelp(SeagullMessage.MsgNum.IDSM_HELP_CMDLINE_SYNTAX);
                m_result = DialogResult.Cancel;
            }

            return bRetVal;
        }

        // *********************************************************************
        //
        //  Public Method:  Run
        //
        //  Attempt to run the LogDB Wizard.
        //
        // *********************************************************************
        public void Run(
            Nullable<bool> passive                      // in - turn on or off passive mode
            )
        {
            try
            {
                // A null argument leaves the passive mode that EvaluateBaseParameters chose.
                if (passive.HasValue)
                {
                    m_config.PassiveMode = passive.Value;
                }

                bool hasPermission;
                using (SecurityManager manager = new SecurityManager())
                {
                    // The permission prompt is owned by the first open form when one exists;
                    // otherwise no owner is used.
                    IntPtr hwndOwner = Application.OpenForms.Count == 0 ?
                        IntPtr.Zero : Application.OpenForms[0].Handle;

                    bool isPassive;
                    // The isPassive output is not used after this call.
                    hasPermission = manager.HasPermission(SecurityPermission.AdminDatabaseWizard,
                        hwndOwner, false, out isPassive);
                }

                if (hasPermission)
                {
                    // The SQL instance search starts only for a user with permission.
                    m_engine.StartSqlInstanceSearch();
                }
                else
                {
                    // Reports the current Windows account together with the missing permission and
                    // its application. Run does not return here: a non-silent run still goes on to
                    // show the main form below.
                    Error(SeagullMessage.MsgNum.IDSM_SETUP_NO_ACCESS_PERMISSION,
                        WindowsIdentity.GetCurrent().Name,
                            SecurityManager.SecurityPermissionText(SecurityPermission.AdminDatabaseWizard),
                                SecurityManager.SecurityApplicationText(SecurityApplication.SystemAdmin));
                }

                if (!m_config.PassiveMode)
                {
                    // Only for a standalone run. SetCompatibleTextRenderingDefault must be called
                    // before the application creates its first window, which a hosting application
                    // has already done.
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);
                }

                // The main form must exist before StartupInitialization, because WriteLogHeader
                // reads its Text for the logger's application name.
                m_MainForm = new FrmSDSetupWizard();

                if (!m_config.PassiveMode)
                {
                    // A standalone run gets a taskbar entry and a minimize box, and the form
                    // starts fully transparent; a hosted run has neither.
                    m_MainForm.ShowInTaskbar = true;
                    m_MainForm.MinimizeBox = true;
                    m_MainForm.Opacity = 0;
                }
                else
                {
                    m_MainForm.ShowInTaskbar = false;
                    m_MainForm.MinimizeBox = false;
                }

                // The wait cursor covers start-up; Error, EvaluateBss and InitializeWizardValues
                // set it back to the default before they show anything.
                Cursor.Current = Cursors.WaitCursor;

                // A silent run has no window to end it, so without permission it does not run.
                bool runTheApp = !m_config.SilentMode;
                if (hasPermission)
                {
                    // With permission, the wizard runs only if every start-up step succeeds.
                    runTheApp = StartupInitialization();
                }

                if (runTheApp)
                {
                    if (m_config.SilentMode)
                    {
                        // Silent runs turn off the form's visible messages and let the engine do
                        // the work without showing the form.
                        m_MainForm.EnableVisibleMessages(false);
                        m_engine.RunInSilentMode();
                    }
                    else if (m_config.PassiveMode || m_parentHWND != 0)
                    {
                        m_MainForm.StartPosition = FormStartPosition.CenterParent;
                        // The logger's parent window is saved before the modal dialog and restored
                        // afterward, and its parent form is cleared once the dialog closes.
                        Win32Handle prevParentWindow = Logger.ParentWindow;
                        ShowDialog(m_MainForm);
                        Logger.ParentWindow = prevParentWindow;
                        Logger.ParentForm = null;
                    }
                    else
                    {
                        // A standalone run with no parent handle gets its own message loop.
                        Application.Run(m_MainForm);
                    }

                    // Set only when the wizard actually ran. Otherwise m_result keeps Abort from
                    // EvaluateBss, Cancel from InitializeWizardValues, or its default.
                    m_result = m_config.SetupSuccess ? DialogResult.OK : DialogResult.Abort;
                }
            }
            catch (ApplicationException e)
            {
                // An ApplicationException anywhere in the run is reported as a canceled setup,
                // with the exception's message.
                Error(SeagullMessage.MsgNum.IDSM_SETUP_CANCELED, BtStrings.IDS_SYSTEM_DATABASE_WIZARD_FULLNAME, e.Message);
            }

            // Runs after both success and a handled exception: the cursor is reset, the engine is
            // shut down, and blank lines separate this run from the next one in the log.
            Cursor.Current = Cursors.Default;
            m_engine.Shutdown();
            m_Logger.Verbose("\r\n\r\n\r\n");  // write a blank form feed new lines
        }

        // *********************************************************************
        //
        //  Public Method:  SetPassive
        //
        //  Help enable/disable display for App messages.
        //
        // *********************************************************************
        public void SetPassive(
            bool bOnOff
            )
        {
            // Guards against a missing configuration; the constructor always assigns one.
            if (m_config != null)
            {
                m_config.PassiveMode = bOnOff;
            }
        }

        // *********************************************************************
        //
        //  Public Method:  Result
        //
        //  Return the result of the modal execution.
        //
        // *********************************************************************
        public DialogResult Result
        {
            get
            {
                // Holds DialogResult.None until a start-up step or Run assigns a value.
                return m_result;
            }
        }

        // *********************************************************************
        //
        //  Private Method:  StartupInitialization
        //
        //  Start up. pre-Fill the form with current BTR values.
        //
        // *********************************************************************
        private bool StartupInitialization()
        {
            // Write the File Header
            if (!WriteLogHeader())
            {
                // The steps run in this order and the first one to fail stops start-up, so Run
                // skips the wizard. The log header comes first so that later failures are logged
                // under it.
                return false;
            }

            // determine if the Automation Edition or Better is installed
            if (!m_config.IsAutomationEditionOrBetterOrNonExpiredTrial())
            {
                // The edition or trial check runs before any connection to the data service is
                // attempted.
                return false;
            }

            // now see what we are talking to..
            if (!EvaluateBss())
            {
                // On a communication failure, EvaluateBss has already set m_result to Abort.
                return false;
            }

            // initialize the Wizard values
            if (!InitializeWizardValues())
            {
                // The command-line options are read and validated only after the data service
                // settings were loaded by EvaluateBss.
                return false;
            }

            // Reached only when all four steps returned true.
            return true;
        }

        // *********************************************************************
        //
        //  Private Method:  WriteLogHeader
        //
        //  Write the Log Header.
        //
        // *********************************************************************
        private bool WriteLogHeader()
        {
            Process proc = Process.GetCurrentProcess();
            char[] separator = new char[] { '.' };
            List<string> productVersion = new List<string>();
            // The invariant culture is replaced by en-US, so the header always shows a named
            // culture.
            CultureInfo cultureInfo = m_config.UICulture;
            if (cultureInfo.LCID == CultureInfo.InvariantCulture.LCID)
            {
                cultureInfo = CultureInfo.GetCultureInfo("en-US");
            }
            try
            {
                productVersion = new List<string>(proc.MainModule.FileVersionInfo.FileVersion.Split(separator));
                if (productVersion.Count > 3)
                {
                    productVersion.RemoveRange(3, productVersion.Count - 3);
                }
                if ((productVersion[1].Length == 2) && (productVersion[1][1] == '0'))
                {
                    productVersion[1] = productVersion[1].Remove(1);
                }
            }
            catch { }
            // The process command line is logged only after MaskPassword has hidden the /Password
            // value.
            string temp = string.Format(
                LogStrings.IDS_WIZARD_LOG_HEADINGS.Trim(),
                LogStrings.IDS_SYSTEM_DATABASE_WIZARD_NAME,
                string.Join(".", productVersion.ToArray()),
                DateTime.Now,
                Environment.UserDomainName + Path.DirectorySeparatorChar + Environment.UserName,
                Utils.LocalMachineName,
                Environment.OSVersion.ToString(),
                CultureInfo.CurrentCulture.DisplayName,
                CultureInfo.CurrentCulture.EnglishName,
                cultureInfo.DisplayName,
                cultureInfo.EnglishName,
                Environment.CurrentDirectory,
                MaskPassword(Environment.CommandLine),
                BarTenderLicensingRegistryInfo.EditionString);

            temp += Environment.NewLine;
            // Uses the main form's title, so Run must create m_MainForm before this is called.
            m_Logger.ApplicationName = m_MainForm.Text;
            // The logger's result decides whether start-up continues.
            return m_Logger.Verbose(temp);
        }

        // *********************************************************************
        //
        //  Private Method:  MaskPassword
        //
        //  Hide the value of the password option in a command line.
        //
        // *********************************************************************
        private static string MaskPassword(string commandLine)
        {
            if (string.IsNullOrEmpty(commandLine))
            {
                // Null or empty input is returned as it is, so Regex.Replace never sees null.
                return commandLine;
            }
            // Matches '/' or '-', "Password", '=' or ':', then a quoted value or a run of
            // non-space characters, and keeps the prefix while replacing the value, ignoring case.
            // For example, app.exe -password:"a b" /Silent becomes app.exe -password:**** /Silent.
            return Regex.Replace(commandLine, @"([/-]" + cnsPasswordPrompt + @"[=:])(""[^""]*""|\S*)", "$1****", RegexOptions.IgnoreCase);
        }

        // *********************************************************************
        //
        //  Private Method:  DisplayProgressBarForm
        //
        //  Makes the ProgressBar Form current.
        //
        // *********************************************************************
        private void DisplayProgressBarForm()
        {
            try
            {
                // Cleared before each display, so a cancel from an earlier progress form cannot
                // carry over.
                m_progressBarCanceled = false;

                Cursor.Current = Cursors.Default;
                m_progressBarForm = new FrmProgressBar();
                // The prompt names the data service and the host being connected to.
                m_progressBarForm.Prompt = string.Format(BtStrings.IDS_CONNECTING_ON, BtStrings.IDS_DATASERVICE_NAME, m_config.BssHost);
                m_progressBarForm.AutoIncrease = true;
                m_progressBarForm.Opacity = 0;
                // The progress form is on the taskbar only in a standalone run.
                m_progressBarForm.ShowInTaskbar = !m_config.PassiveMode;

                if (m_config.PassiveMode || m_parentHWND != 0)
                {
                    m_progressBarForm.StartPosition = FormStartPosition.CenterParent;
                }

                // ShowDialog blocks until the progress form closes. Closing with Cancel counts as
                // a user cancel, and a worker thread that is still running is then aborted.
                m_progressBarCanceled = this.ShowDialog(m_progressBarForm) == DialogResult.Cancel;
                if (m_progressBarCanceled && m_retrieveThread != null && m_retrieveThread.IsAlive)
                {
                    m_retrieveThread.Abort();
                }
            }
            catch { }

            // Both references are cleared whether or not the dialog succeeded, so a later call
            // starts fresh.
            m_progressBarForm = null;
            m_retrieveThread = null;
        }

        // *********************************************************************
        //
        //  Private Method:  RetrieveDataService - Thread
        //
        //  Thread to retrieve information from the BSS and display process.
        //
        // *********************************************************************
        private void RetrieveDataService()
        {
           // success starts true and is combined with &= below, so both engine calls always run,
           // even when the connection fails.
           bool success = true;
            try
            {
                // Reset first, so an exception in the engine calls leaves the connection marked as
                // failed.
                m_successRetrieved = false;
                if (!m_config.SilentMode)
                {
                    // wait until the progress bar is created
                    while (m_progressBarForm == null || m_progressBarForm.State != System.Diagnostics.ThreadState.Running)
                    {
                        // In interactive mode the worker polls every 100 ms until the progress
                        // form exists and reports Running, so the work starts only once the form
                        // is up.
                        Thread.Sleep(100);
                    }
                }

                success &= m_engine.ConnectToBss();
                // LoadBssSettings still runs after a failed ConnectToBss, because &= evaluates its
                // right side every time.
                success &= m_engine.LoadBssSettings();

                m_successRetrieved = success;
                if (m_progressBarForm != null)
                {
                    // Marks the progress form's State as Terminated when the work is done. In
                    // silent mode there is no form, so this is skipped.
                    m_progressBarForm.State = System.Diagnostics.ThreadState.Terminated;
                }
            }
            catch { }
        }

        // *********************************************************************
        //
        //  Private Method:  EvaluateBss
        //
        //  Evaluate results of the connection I/O.
        //
        // *********************************************************************
        private bool EvaluateBss()
        {
            // Stays true when the configuration already holds an initialization error message, so
            // no connection is attempted and start-up continues.
            bool result = true;
            
            //if there's no error message initially set, then
            //we are ready to check can I connect.
            if (m_config.InitializationErrorMsg==null)
            {
                if (!m_config.SilentMode)
                {
                    // Interactive runs connect on a background thread while the progress form is
                    // shown modally on this thread.
                    m_retrieveThread = StartThread(RetrieveDataService, true);
                    if (m_retrieveThread == null)
                    {
                        // Returns false when no thread could be started, without showing a message
                        // or setting m_result.
                        return false;
                    }
                    DisplayProgressBarForm();
                }
                else
                {
                    // Silent runs connect on the calling thread, with no progress form.
                    RetrieveDataService();
                }

                // The connection counts as good only if it was not canceled and the worker
                // reported success.
                result = (!m_progressBarCanceled && m_successRetrieved);

                if (!result)
                {
                    Cursor.Current = Cursors.Default;
                    if (!m_progressBarCanceled)
                    {
                        // For a real failure rather than a cancel, the message names the wizard,
                        // the data service and the host's full name. Whether start-up goes on then
                        // depends on what Error returns.
                        result = Error(SeagullMessage.MsgNum.IDSM_BSS_COMMUNICATIONS_FAIL, BtStrings.IDS_SYSTEM_DATABASE_WIZARD_NAME, BtStrings.IDS_DATASERVICE_NAME, m_config.BssHost.GetFullName());
                    }
                    // Any failed or canceled connection marks the run as aborted.
                    m_result = DialogResult.Abort;
                }
            }


            return result;
        }

        // *********************************************************************
        //
        //  Private Method:  ReadOptionValues
        //
        //  Read in the command line options.
        //
        // *********************************************************************
        private bool ReadOptionValues()
        {
            // m_optionName tracks the option being read, so the ArgumentException handler in
            // InitializeWizardValues can name it.
            m_optionName = cnsTypePrompt;
            if (m_parser.IsAssigned(m_optionName))
            {
                // Only an exact, case-sensitive match with INSTALL_SQL_EXPRESS selects installing
                // a new instance; any other /Type value means connecting to an existing one.
                if (m_parser[m_optionName] == WizardConfiguration.INSTALL_SQL_EXPRESS)
                {
                    m_config.InstallNewSqlInstance = true;
                }
                else
                {
                    m_config.InstallNewSqlInstance = false;
                }
            }

            m_optionName = cnsServerPrompt;
            if (m_parser.IsAssigned(m_optionName))
            {
                // An empty /Server value raises ArgumentException, which is reported as a missing
                // value for "/Server".
                if (string.IsNullOrEmpty(m_parser[m_optionName]))
                {
                    throw new ArgumentException();
                }
                // One server name fills both the new and the existing data source names, whichever
                // kind of run follows.
                m_config.NewDataSourceName = m_parser[m_optionName];
                m_config.ExistingDataSourceName = m_parser[m_optionName];
            }

            m_optionName = cnsAuthenticationPrompt;
            if (m_parser.IsAssigned(m_optionName))
            {
                // Only the WINDOWS_AUTHENTICATION value selects Windows authentication; any other
                // value selects SQL Server authentication.
                if (m_parser[m_optionName] == WizardConfiguration.WINDOWS_AUTHENTICATION)
                {
                    m_config.SqlAuthenticationType = ESqlAuthenticationType.Windows;
                }
                else
                {
                    m_config.SqlAuthenticationType = ESqlAuthenticationType.SqlServer;
                }
            }

            m_optionName = cnsUserNamePrompt;
            if (m_parser.IsAssigned(m_optionName))
            {
                m_config.UserName = m_parser[m_optionName];
            }

            m_optionName = cnsPasswordPrompt;
            if (m_parser.IsAssigned(m_optionName))
            {
                m_config.Password = m_parser[m_optionName];
            }

            m_optionName = cnsDatabasePrompt;
            if (m_parser.IsAssigned(m_optionName))
            {
                // An empty /Database value is rejected in the same way as an empty /Server value.
                if (string.IsNullOrEmpty(m_parser[m_optionName]))
                {
                    throw new ArgumentException();
                }
                // One database name fills both the new and the existing database names.
                m_config.NewDatabaseName = m_parser[m_optionName];
                m_config.ExistingDatabaseName = m_parser[m_optionName];
            }

            m_optionName = cnsAllowMachinesPrompt;
            if (m_parser.IsAssigned(m_optionName))
            {
                m_config.AllowRemoteSqlConnections = true;
            }

            m_optionName = cnsSQLInstallerPrompt;
            if (m_parser.IsAssigned(m_optionName))
            {
                m_config.InitializeSqlServerInstallerPath(m_parser[m_optionName]);
            }

            m_optionName = cnsUpgradePrompt;
            if (m_parser.IsAssigned(m_optionName))
            {
                m_config.UpgradeOnlyMode = true;
            }

            m_optionName = cnsEnableMaintPrompt;
            // /EnableMaintenance is ignored when the configuration has no active maintenance.
            DataServiceMaintenance maint = m_config.GetActiveMaintenance();
            if (m_parser.IsAssigned(m_optionName) && maint != null)
            {
                // The value must be "True" or "False", with case ignored; anything else raises
                // ArgumentException.
                if (StringUtility.EqualInvariantCultureIgnoreCase(m_parser[m_optionName], Boolean.TrueString))
                {
                    maint.Enable = true;
                }
                else if (StringUtility.EqualInvariantCultureIgnoreCase(m_parser[m_optionName], Boolean.FalseString))
                {
                    maint.Enable = false;
                }
                else
                {
                    throw new ArgumentException();
                }
            }

            // Returns only true; every failure in this method is raised as an exception.
            return true;
        }

        // *********************************************************************
        //
        //  Private Method:  CommandLineValidation
        //
        //  Command Line validation.
        //
        // *********************************************************************
        private bool CommandLineValidation()
        {
            // if not running Silent, there is no need to check further
            if (!m_config.SilentMode)
            {
                // Interactive runs skip these checks.
                return true;
            }

            // A silent run must name a log file and a type; each missing option is reported and
            // stops validation.
            if (!m_parser.IsAssigned(cnsLogPrompt))
            {
                Error(SeagullMessage.MsgNum.IDSM_WIZARD_MISSED_LOGFILE_OPTION, BtStrings.IDS_NOLOGFILE);
                return false;
            }

            if (!m_parser.IsAssigned(cnsTypePrompt))
            {
                Error(SeagullMessage.MsgNum.IDSM_WIZARD_MISSED_TYPE_OPTION, BtStrings.IDS_NOLOGFILE);
                return false;
            }

            // For an install run, SQL authentication, /UserName, /Password and a non-default
            // server are each rejected. m_optionName holds the type and m_optionCombination the
            // conflicting option, so the message names both.
            if (m_config.InstallNewSqlInstance)
            {
                m_optionName = "/Type=InstallSQLExpress";
                if (m_parser[cnsAuthenticationPrompt] == WizardConfiguration.SQL_AUTHENTICATION)
                {
                    m_optionCombination = "/Authentication=SQL";
                    throw new ArgumentException();
                }

                if (m_parser.IsAssigned(cnsUserNamePrompt))
                {
                    m_optionCombination = "/UserName=";
                    throw new ArgumentException();
                }

                if (m_parser.IsAssigned(cnsPasswordPrompt))
                {
                    m_optionCombination = "/Password";
                    throw new ArgumentException();
                }

                if (m_config.FinalDataSourceServerName != WizardConfiguration.DefaultServerName)
                {
                    m_optionCombination = "/Server=" + m_config.FinalDataSourceServerName;
                    throw new ArgumentException();
                }

                // Cleared once the install checks pass, so a later exception does not report this
                // label.
                m_optionName = string.Empty;
            }
            else
            {
                // A connect run may not name an installer or allow other machines to connect.
                m_optionName = "/Type=Connect";
                if (m_parser.IsAssigned(cnsSQLInstallerPrompt))
                {
                    m_optionCombination = "/SQLExpressInstaller=" + m_parser[cnsSQLInstallerPrompt];
                    throw new ArgumentException();
                }

                if (m_parser.IsAssigned(cnsAllowMachinesPrompt))
                {
                    m_optionCombination = "/AllowOtherMachinesToConnect";
                    throw new ArgumentException();
                }

                m_optionName = string.Empty;
            }

            // SQL authentication needs /UserName. m_optionMissing names the absent option, which
            // selects the missing-combination message.
            if ((m_parser[cnsAuthenticationPrompt] == WizardConfiguration.SQL_AUTHENTICATION) && !m_parser.IsAssigned(cnsUserNamePrompt))
            {
                m_optionName = "/Authentication";
                m_optionMissing = "/UserName";
                throw new ArgumentException();
            }

            // /Server and /Database must be given together. For example, "/Server=S" alone sets
            // m_optionName to "/Server" and m_optionMissing to "/Database".
            if (!m_parser.IsAssigned(cnsServerPrompt) &&
                m_parser.IsAssigned(cnsDatabasePrompt))
            {
                m_optionName = "/Database";
                m_optionMissing = "/Server";
                throw new ArgumentException();
            }

            if (m_parser.IsAssigned(cnsServerPrompt) &&
                !m_parser.IsAssigned(cnsDatabasePrompt))
            {
                m_optionName = "/Server";
                m_optionMissing = "/Database";
                throw new ArgumentException();
            }

            // /Password and /UserName must likewise be given together.
            if (m_parser.IsAssigned(cnsPasswordPrompt) &&
                !m_parser.IsAssigned(cnsUserNamePrompt))
            {
                m_optionName = "/Password";
                m_optionMissing = "/UserName";
                throw new ArgumentException();
            }

            if (!m_parser.IsAssigned(cnsPasswordPrompt) &&
                m_parser.IsAssigned(cnsUserNamePrompt))
            {
                m_optionName = "/UserName";
                m_optionMissing = "/Password";
                throw new ArgumentException();
            }

            // Maintenance can be set only for the default server on a local data service host;
            // otherwise the conflicting /Server or /BtSystem value is reported.
            if (m_parser.IsAssigned(cnsEnableMaintPrompt))
            {
                m_optionName = "/EnableMaintenance=" + m_parser[cnsEnableMaintPrompt];
                if (m_config.FinalDataSourceServerName != WizardConfiguration.DefaultServerName)
                {
                    m_optionCombination = "/Server=" + m_config.FinalDataSourceServerName;
                    throw new ArgumentException();
                }
                if (!m_config.IsLocalNetworkHost(m_config.BssHost.Name))
                {
                    m_optionCombination = "/BtSystem=" + m_config.BssHost;
                    throw new ArgumentException();
                }
                m_optionName = string.Empty;
            }
            

            return true;
        }

        // *********************************************************************
        //
        //  Private Method:  InitializeWizardValues
        //
        //  Initialize wizard values.
        //
        // *********************************************************************
        private bool InitializeWizardValues()
        {
            bool success = true;
            try
            {
                // The && means validation runs only after option reading succeeds.
                success = success && ReadOptionValues();
                success = success && CommandLineValidation();
                // Any arguments the parser did not recognise fail start-up; the message lists them
                // separated by spaces.
                if (m_parser.ContainsUnexpected())
                {
                    Error(SeagullMessage.MsgNum.IDSM_WIZARD_UNEXPECTED_CONFIG_ARG, m_parser.UnexpectedArguments(" "));
                    success = false;
                }
            }
            catch (ApplicationException e)
            {
                Error(SeagullMessage.MsgNum.IDSM_WIZARD_SETUP_CANCELED, BtStrings.IDS_SYSTEM_DATABASE_WIZARD_FULLNAME, e.Message);
                success = false;
            }
            catch (ArgumentException)
            {
                // The message depends on which error field the thrower set: a conflicting option
                // first, then a missing partner, else a plain missing value with a slash added to
                // m_optionName.
                if (m_optionCombination != string.Empty)
                {
                    Error(SeagullMessage.MsgNum.IDSM_WIZARD_INVALID_OPTION_COMBINATION, m_optionName, m_optionCombination);
                }
                else if (m_optionMissing != string.Empty)
                {
                    Error(SeagullMessage.MsgNum.IDSM_WIZARD_MISSED_OPTION_COMBINATION, m_optionName, m_optionMissing);
                }
                else
                {
                    Error(SeagullMessage.MsgNum.IDSM_WIZARD_CMDLINE_MISSING, "/" + m_optionName);
                }
                success = false;
            }
            catch (InvalidCastException)
            {
                // InvalidCastException is reported as an invalid number for the current option.
                Error(SeagullMessage.MsgNum.IDSM_WIZARD_CMDLINE_INVALIDNUMBER, "/" + m_optionName);
                success = false;
            }

            // if no exceptions are thrown we have enough information about the BTR's performance so far to determine
            // if the data service should be upgraded.  In case a -silent command-line exception was thrown above
            // we need to make sure all checking/retrieving of the potential upgrade flag have happened so
            // we don't waste the effort twice, so this block can't be put earlier than this.
            if (success)
            {
                WizardEngine engine = WizardEngine.Instance;
                if (m_config.UpgradeOnlyMode)
                {
                    // Only an upgrade-only run asks the engine whether the database needs
                    // upgrading and whether that upgrade is backwards compatible.
                    m_config.UpgradeRequired = engine.DatabaseUpgradeRequired();
                    m_config.UpgradeIsBackwardsCompatible = engine.UpgradeIsBackwardsCompatible;
                }
            }

            // Interactive failures show command-line help and cancel; a failed silent run keeps
            // its current m_result.
            if (!success && !m_config.SilentMode)
            {
                Cursor.Current = Cursors.Default;
                ShowHelp(SeagullMessage.MsgNum.IDSM_HELP_CMDLINE_SYNTAX_02);
                m_result = DialogResult.Cancel;
            }

            return success;
        }

        //**********************************************************************
        //
        //  Private Method:  Error
        //
        //  Display the Error message.
        //
        // *********************************************************************
        private bool Error(
            SeagullMessage.MsgNum msgNum,               // in - app specific message number
            params string[] parameters
            )
        {
            // The cursor is reset before the engine displays or logs the error. The engine's
            // return value is passed back, and EvaluateBss uses it as its result.
            Cursor.Current = Cursors.Default;
            return m_engine.InitializationError(msgNum, parameters);
        }

        //**********************************************************************
        //
        //  Private Method:  ShowDialog
        //
        //  Display the child form with or without a parent.
        //
        // *********************************************************************
        private DialogResult ShowDialog(
            Form childForm                              // in - child form
            )
        {
            // A zero handle means no parent, so the dialog is shown without an owner.
            if (m_parentHWND != 0)
            {
                try
                {
                    // The stored integer handle is wrapped as the dialog's owner.
                    return childForm.ShowDialog(new Win32Handle(new IntPtr(m_parentHWND)));
                }
                catch ( Win32Exception ) { }
            }
            return childForm.ShowDialog();
        }

        //**********************************************************************
        //
        //  Private Method:  StartThread
        //
        //  Actually creates the thread with the specified name and the returns
        //  the Thread object that was created.
        //
        // *********************************************************************
        private Thread StartThread(ThreadStart start, bool background)
        {
            Thread thread = null;
            // Allows three attempts: cTry runs 3, 2, 1, and the loop stops when the decrement
            // reaches 0.
            int cTry = 3;
            do
            {
                try
                {
                    thread = new Thread(start);
                    if (thread != null)
                    {
                        thread.IsBackground = background;

                        // The thread is requested as MTA before it starts, since the apartment
                        // state must be set before Start.
                        if (thread.TrySetApartmentState(ApartmentState.MTA))
                        {
                            thread.Start();
                        }
                    }
                }
                catch
                {
                    // A failed attempt discards the thread, so the loop tries again.
                    thread = null;
                }
                if (thread != null)
                    break;
            }
            while (--cTry > 0);

            // Null after three failures, which EvaluateBss treats as a failed start-up.
            return thread;
        }

        //**********************************************************************
        //
        //  Private Method:  ShowHelp
        //
        //  Display the Help file for the popup dialogs.
        //
        // *********************************************************************
        private void ShowHelp(SeagullMessage.MsgNum msgId)
        {
            const string topic = @"Command_Line.htm";
            // The help file path is resolved for the current language before the Command_Line
            // topic is opened.
            string localizedHelpFile = HelpUtility.GetLocalizedHelpFilePath(cnsHelpFile);
            if (!UiHelper.SpawnHelpFileWithTopic(localizedHelpFile, topic))
            {
                // If the help file cannot be opened, the caller's message is shown with the file
                // path instead.
                SeagullMessage.Show(msgId, localizedHelpFile);
            }
        }

        // *********************************************************************
        //
        //  Command Line Options
        //
        // *********************************************************************
        private const string cnsAllowMachinesPrompt = "AllowOtherMachinesToConnect";
        private const string cnsAuthenticationPrompt = "Authentication";
        private const string cnsBtSystemPrompt = "BtSystem";
        private const string cnsDatabasePrompt = "Database";
        private const string cnsEnableMaintPrompt = "EnableMaintenance";
        /// <summary>
        /// Help is accepted in either the "?" or the "Help" form.
        /// </summary>
        private const string cnsHelpPrompt01 = "?";
        private const string cnsHelpPrompt02 = "Help";
        private const string cnsLanguagePrompt = "Language";
        private const string cnsLogPrompt = "Log";
        private const string cnsParentHWNDPrompt = "ParentHWND";
        private const string cnsPasswordPrompt = "Password";
        private const string cnsServerPrompt = "Server";
        private const string cnsSilentPrompt = "Silent";
        private const string cnsSQLInstallerPrompt = "SQLExpressInstaller";
        private const string cnsTypePrompt = "Type";
        private const string cnsUpgradePrompt = "Upgrade";
        private const string cnsUserNamePrompt = "UserName";
        // *********************************************************************
        //
        //  Command Line Prompts
        //
        // *********************************************************************
        private const string cnsPromptPrefix = "/";
        private const string cnsPromptPostfix = ":";
        private const string cnsBoolPromptPostfix = ":B";
        private const string cnsAssign = "=";
        /// <summary>
        /// Gives "/ParentHWND=", "/Language=" and "/Upgrade", which ShowDialog and
        /// ShowUpgradeDialog prefix to their arguments.
        /// </summary>
        private const string cnsHWNDPrompt = cnsPromptPrefix + cnsParentHWNDPrompt + cnsAssign;
        private const string cnsLangPrompt = cnsPromptPrefix + cnsLanguagePrompt + cnsAssign;
        private const string cnsUpgradeFlag = cnsPromptPrefix + cnsUpgradePrompt;

        // *********************************************************************
        //
        //  Instance Data Members
        //
        // *********************************************************************
        private string[] m_arguments;                   // command-line args
        private FrmSDSetupWizard m_MainForm;            // main form object
        private WizardConfiguration m_config;           // the wizard configuration object
        private WizardEngine m_engine;                  // util class for carrying out key tasks
        private Logger m_Logger;                        // used for writing log entries
        private DialogResult m_result;                  // the result code of the App
        /// <summary>
        /// Zero means no parent window. The value comes from Convert.ToInt32 and is turned back
        /// into an IntPtr by ShowDialog.
        /// </summary>
        private int m_parentHWND;                       // the hWnd of the parent aw run
        /// <summary>
        /// Written by the worker thread and read by EvaluateBss after the progress form closes.
        /// </summary>
        private bool m_successRetrieved;                // used for processing results of connection thread
        /// <summary>
        /// Set from the progress dialog's result and read by EvaluateBss.
        /// </summary>
        private bool m_progressBarCanceled;             // used for processing results of connection thread
        /// <summary>
        /// Aborted if the user cancels the progress form while it is still running; cleared once
        /// the form closes.
        /// </summary>
        private Thread m_retrieveThread;                // used to spawn a thread to connect the the bss and check version
        /// <summary>
        /// The worker polls this field for a non-null form in the Running state before it connects.
        /// </summary>
        private FrmProgressBar m_progressBarForm = null;// used to display the progress bar
        private CommandLineParser m_parser = null;      // object to manage the command-line arguments
        private const string cnsHelpFile = @"Help\BtSystem.Configure.chm"; // help file to open for HelpScreen
        /// <summary>
        /// Assigned in the constructor and attached to the logger only for silent runs.
        /// </summary>
        private Logger.MessageWriteHandler m_WriteErrorHandler;

        /// <summary>
        /// These three fields carry the context of an ArgumentException from ReadOptionValues or
        /// CommandLineValidation to the handler in InitializeWizardValues.
        /// </summary>
        private string m_optionName = string.Empty;
        private string m_optionCombination = string.Empty;
        private string m_optionMissing = string.Empty;
    }
}
