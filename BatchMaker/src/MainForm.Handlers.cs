using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;

using Seagull.BarTender.Print;
using Seagull.BarTender.Print.Database;
using Seagull.BarTender.PrintServer;
using Seagull.BarTender.PrintServer.Tasks;
using Seagull.Framework.Controls;
using Seagull.Framework.Utility;
using Seagull.Librarian;

namespace BatchMaker
{
    /// <summary>
    /// The main form's fields, constants and the handlers of its menus, toolbar and controls.
    /// </summary>
    public partial class MainForm
    {
        #region Constants

        /// <summary>
        /// The identifier of a label format file, compared from its second or third byte on. The
        /// engine's format files are XML that begins with this declaration.
        /// </summary>
        private const string FormatFileId = "xml version=\"1.0\" encoding=\"utf-8\"?>";

        // the columns of the named substrings and query prompts tables
        private const string NameColumn = "Name";
        private const string DefaultValueColumn = "Default Value";
        private const string OverrideColumn = "Override";
        private const string ValueColumn = "Value";

        // the registry keys (under HKEY_CURRENT_USER) and values of the program's settings
        private const string ProgramRegistryPath = @"Software\Seagull Scientific\Batch Maker";
        /// <summary>
        /// The layout keys sit under the program's key; LayoutSubStrings is its Layout\SubStrings
        /// subkey.
        /// </summary>
        private const string LayoutPath = ProgramRegistryPath + @"\Layout";
        private const string LayoutWindowState = "WindowState";
        private const string LayoutLeft = "Left";
        private const string LayoutTop = "Top";
        private const string LayoutWidth = "Width";
        private const string LayoutHeight = "Height";
        private const string LayoutSplitterDistance = "SplitterDistance";
        private const string LayoutSubStrings = LayoutPath + @"\SubStrings";
        private const string LayoutQueryPrompts = LayoutPath + @"\QueryPrompts";
        private const string MruRegistryPath = ProgramRegistryPath + @"\Recent Files";
        private const string BatchFilesPath = ProgramRegistryPath + @"\Folders";
        private const string BtBatInitialDirKey = "BatchFiles";
        private const string BtwInitialDirKey = "LabelFormats";

        /// <summary>The clipboard format of copied batch entries: a batch script's text.</summary>
        private const string ClipboardFormat = "BatchMaker.Formats";

        /// <summary>How long the engine may take to read a format or run a batch, in milliseconds.</summary>
        private const int EngineTimeout = 120000;

        #endregion Constants

        #region Fields

        private static MainForm _instance;
        /// <summary>
        /// Fetched once and shared by every instance.
        /// </summary>
        private static readonly char[] _invalidPathChars = Path.GetInvalidPathChars();

        private delegate void OnPreviewUpdatedDelegate(LabelFormatThumbnailEventArgs e);

        private Seagull.Librarian.LocationSetup.DotNetLocationManager _locationManager;
        private Seagull.Librarian.FileDialog m_openFileDialog;
        private Seagull.Librarian.FileDialog m_saveFileDialog;
        private Seagull.Librarian.FileDialog m_openBtFileDialog;
        private MruStripMenuInline m_mruMenu;
        private MouseEventsFilter m_mouseFilter;
        private IntPtr m_parentWindow;

        private string m_fileToOpen;
        private string m_currentFileName;
        private XmlScript m_xmlScript;
        private CommandItem m_currentCommandItem;
        private bool m_loadingProperties;
        private bool m_loadingScript;
        private bool m_modified;
        private bool m_modifyingPrinter;
        private bool m_modifyingGridCell;
        private bool m_validatingTabPageActivity;
        private string m_defaultPaperSource;
        private string m_defaultPrinter;

        // the current format's own named substrings and query prompts, as the engine read them
        private List<SubString> m_formatSubStrings = new List<SubString>();
        private List<QueryPrompt> m_formatQueryPrompts = new List<QueryPrompt>();

        #endregion Fields

        #region Language

        public void Localize(CultureInfo culture)
        {
            Properties.Resources.Culture = culture;
        }

        private void GeneralPreferences_BeforeLanguageChanging(CultureInfo culture)
        {
            // The shown entry's settings are saved before the combo boxes are refilled in the new
            // language, and loaded back afterwards.
            SavePrintProperties(true);
        }

        private void GeneralPreferences_LanguageChanged(CultureInfo culture)
        {
            // the combo boxes are filled again with the texts of the new language
            InitializeControls();
            LoadPrintProperties();
            UpdateTitle();
        }

        #endregion Language

        #region Closing

        // The thumbnail events are static: a closed window stops listening to them.
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            LabelFormatThumbnail.Generated -= LabelFormatThumbnail_Generated;
            LabelFormatThumbnail.Error -= LabelFormatThumbnail_Error;
            base.OnFormClosed(e);
        }

        #endregion Closing

        #region File menu

        private void fileToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
        {
            UpdateFileMenu();
        }

        private void new_Click(object sender, EventArgs e)
        {
            // A false result leaves the open batch as it is.
            if (SaveAndContinue())
            {
                ReleaseCurrentFile();
                NewScript();
            }
        }

        private void open_Click(object sender, EventArgs e)
        {
            if (!SaveAndContinue())
            {
                return;
            }

            // A remembered folder that is empty or no longer exists falls back to the batch files
            // folder.
            if (String.IsNullOrEmpty(OpenFileDialog.InitialDirectory) || !SeagullDirectory.Exists(OpenFileDialog.InitialDirectory))
            {
                OpenFileDialog.InitialDirectory = GetBatFileInitDirectory();
            }

            if (OpenFileDialog.Open() == DialogResult.OK)
            {
                LoadFile();
            }
        }

        private void recentFileToolStripMenuItem_Click(int number, string filename)
        {
            if (SaveAndContinue())
            {
                // The recent file goes through the open dialog's FileName, where a chosen file is
                // also left before LoadFile.
                OpenFileDialog.FileName = filename;
                LoadFile();
            }
        }

        private void save_Click(object sender, EventArgs e)
        {
            Save();
        }

        private void saveAs_Click(object sender, EventArgs e)
        {
            SaveAs();
        }

        private void saveAndCheckIn_Click(object sender, EventArgs e)
        {
            SaveAndCheckIn();
        }

        private void exit_Click(object sender, EventArgs e)
        {
            Close();
        }

        // Gives the open library document back, when a new batch replaces it.
        private void ReleaseCurrentFile()
        {
            // An empty library name means there is nothing to release.
            string previousFilename = LibrarianSupport.Instance.GetFileName(m_currentFileName);
            if (!String.IsNullOrEmpty(previousFilename))
            {
                LibrarianSupport.Instance.Release(previousFilename);
            }
            ValidateTabPageActivity = false;
        }

        #endregion File menu

        #region Edit menu

        private void editToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
        {
            pasteToolStripMenuItem.Enabled = CanPaste();
        }

        private void formatsContextMenu_Opening(object sender, CancelEventArgs e)
        {
            pasteContextMenuItem.Enabled = CanPaste();
        }

        private void add_Click(object sender, EventArgs e)
        {
            // A remembered folder that is empty or no longer exists falls back to the label
            // formats folder.
            if (String.IsNullOrEmpty(OpenBtFileDialog.InitialDirectory) || !SeagullDirectory.Exists(OpenBtFileDialog.InitialDirectory))
            {
                OpenBtFileDialog.InitialDirectory = GetBtwFileInitDirectory();
            }
            // Cleared so the dialog doesn't offer the previously added format's name.
            OpenBtFileDialog.FileName = null;

            if (OpenBtFileDialog.Open() == DialogResult.OK)
            {
                // The folder is remembered only when a format was chosen.
                SaveBtwFileInitDirectory();
                AddLabelFormat(OpenBtFileDialog.FileName);
                UpdateUI();
            }
        }

        private void remove_Click(object sender, EventArgs e)
        {
            RemoveSelectedFormats();
        }

        private void cut_Click(object sender, EventArgs e)
        {
            // Copied first, since the removal also drops the shown entry.
            CopySelectedFormats();
            RemoveSelectedFormats();
        }

        private void copy_Click(object sender, EventArgs e)
        {
            CopySelectedFormats();
        }

        private void paste_Click(object sender, EventArgs e)
        {
            XmlScript pasted;
            try
            {
                // Clipboard data that is not a script string makes the cast or the parse throw,
                // and nothing is pasted.
                pasted = XmlScript.Deserialize((string)Clipboard.GetData(ClipboardFormat));
            }
            catch
            {
                return;
            }

            // The shown entry keeps what was entered for it before new items are inserted around
            // it.
            SavePrintProperties(false);

            // the entries go after the last selected one, or at the end
            int minIndex;
            int index;
            formatsList.GetMinAndMaxSelectedIndices(out minIndex, out index);
            // With no selection the max index is negative and the entries go at the end; with
            // entries 2 and 5 selected they go in from 6 on, in order.
            index = (index < 0) ? formatsList.Items.Count : index + 1;

            List<ListViewItem> added = new List<ListViewItem>();
            if (pasted.Commands != null)
            {
                // Every print of every pasted command becomes an entry of its own; a command
                // without prints adds nothing.
                foreach (XmlScriptCommand command in pasted.Commands)
                {
                    if (command.Prints == null)
                    {
                        continue;
                    }
                    foreach (XmlScriptCommandPrint print in command.Prints)
                    {
                        // A print with no format element becomes an entry with an empty file name.
                        string fileName = (print.Format != null) ? print.Format.Value : String.Empty;
                        ListViewItem item = CreateListViewItem(fileName, print);
                        formatsList.Items.Insert(index++, item);
                        added.Add(item);
                    }
                }
            }

            // Only when something was pasted is the batch marked modified and the selection moved
            // to the new entries.
            if (added.Count > 0)
            {
                Modified = true;
                formatsList.SelectedItems.Clear();
                foreach (ListViewItem item in added)
                {
                    item.Selected = true;
                }
            }
            UpdateUI();
        }

        private void moveUp_Click(object sender, EventArgs e)
        {
            MoveSelectedFormat(-1);
        }

        private void moveDown_Click(object sender, EventArgs e)
        {
            MoveSelectedFormat(1);
        }

        /// <summary>
        /// Whether the clipboard holds batch entries to paste.
        /// </summary>
        private bool CanPaste()
        {
            try
            {
                // Any failure to read the clipboard, such as another program holding it open,
                // counts as nothing to paste.
                return Clipboard.ContainsData(ClipboardFormat);
            }
            catch
            {
                return false;
            }
        }

        // Puts the selected entries on the clipboard, as a batch script.
        private void CopySelectedFormats()
        {
            if (formatsList.SelectedItems.Count == 0)
            {
                return;
            }

            // Saving first puts the edits of the shown entry into its PrintCommand before it is
            // copied.
            SavePrintProperties(true);

            // All the selected prints go into one command, in the order SelectedItems gives;
            // pasting spreads them out again as separate entries.
            XmlScriptCommand command = new XmlScriptCommand();
            command.Prints = new XmlScriptCommandPrint[formatsList.SelectedItems.Count];
            for (int i = 0; i < formatsList.SelectedItems.Count; i++)
            {
                command.Prints[i] = ((CommandItem)formatsList.SelectedItems[i].Tag).PrintCommand;
            }

            XmlScript script = new XmlScript();
            script.Commands = new XmlScriptCommand[] { command };
            try
            {
                Clipboard.SetData(ClipboardFormat, XmlScript.Serialize(script));
            }
            catch
            {
            }
            // A failed write is ignored; the paste button follows what the clipboard actually
            // holds.
            pasteToolStripButton.Enabled = CanPaste();
        }

        private void RemoveSelectedFormats()
        {
            int minIndex;
            int maxIndex;
            formatsList.GetMinAndMaxSelectedIndices(out minIndex, out maxIndex);
            if (minIndex < 0)
            {
                return;
            }

            // the removed entry's settings are not saved back
            CurrentCommandItem = null;
            // The selection shrinks as items are removed, so it is copied before any is removed.
            List<ListViewItem> selected = new List<ListViewItem>();
            foreach (ListViewItem item in formatsList.SelectedItems)
            {
                selected.Add(item);
            }
            foreach (ListViewItem item in selected)
            {
                formatsList.Items.Remove(item);
            }

            Modified = true;
            if (formatsList.Items.Count > 0)
            {
                // The entry now at the first removed place is selected, or else the last one; with
                // five entries, removing 3 and 4 selects 2.
                formatsList.Items[Math.Min(minIndex, formatsList.Items.Count - 1)].Selected = true;
            }
            else
            {
                // With no entry left nothing is selected, so the properties are loaded here for no
                // entry.
                LoadPrintProperties();
            }
            UpdateUI();
        }

        // Moves the one selected entry by the given number of places.
        private void MoveSelectedFormat(int offset)
        {
            ListViewItem item = formatsList.SelectedItem;
            if (item == null)
            {
                return;
            }

            int index = item.Index + offset;
            // Moving the first entry up or the last one down does nothing.
            if (index < 0 || index >= formatsList.Items.Count)
            {
                return;
            }

            // Saved before the item is taken out, since removing the selected item changes the
            // selection.
            SavePrintProperties(true);
            formatsList.Items.Remove(item);
            formatsList.Items.Insert(index, item);
            item.Selected = true;
            item.EnsureVisible();
            Modified = true;
            UpdateUI();
        }

        #endregion Edit menu

        #region Batch menu

        private void runScript_Click(object sender, EventArgs e)
        {
            RunScript();
        }

        private void viewSource_Click(object sender, EventArgs e)
        {
            using (Form sourceForm = new Form())
            {
                TextBox sourceText = new TextBox();
                sourceText.Multiline = true;
                sourceText.ReadOnly = true;
                sourceText.ScrollBars = ScrollBars.Both;
                sourceText.WordWrap = false;
                sourceText.Dock = DockStyle.Fill;
                sourceText.Font = new Font(FontFamily.GenericMonospace, 9);
                // CRLF is collapsed first so it is not doubled, then every LF becomes the platform
                // newline; "a\r\nb\nc" shows as three lines.
                sourceText.Text = GetScriptText().Replace("\r\n", "\n").Replace("\n", Environment.NewLine);

                sourceForm.Text = Properties.Resources.IdsViewSourceTitle;
                sourceForm.Size = new Size(640, 480);
                sourceForm.StartPosition = FormStartPosition.CenterParent;
                sourceForm.Controls.Add(sourceText);
                sourceForm.ShowDialog(this);
            }
        }

        /// <summary>
        /// Runs the batch: the engine runs the batch script and prints its formats; the engine's
        /// messages are shown when it is done.
        /// </summary>
        /// <returns>Whether the engine ran the whole batch.</returns>
        internal bool RunScript()
        {
            // the engine gets the formats' full paths: a relative one is relative to the batch file
            XmlScript runScript = XmlScript.Deserialize(GetScriptText());
            // Only this parsed copy gets the full paths; the batch being edited keeps its relative
            // names.
            foreach (XmlScriptCommand command in runScript.Commands)
            {
                // A command with no prints is skipped.
                foreach (XmlScriptCommandPrint print in command.Prints ?? new XmlScriptCommandPrint[0])
                {
                    // A missing or empty format name is passed on as it is.
                    if (print.Format != null && !String.IsNullOrEmpty(print.Format.Value))
                    {
                        print.Format.Value = GetAbsoluteFileName(print.Format.Value);
                    }
                }
            }
            string script = XmlScript.Serialize(runScript);

            TaskManager taskManager = TaskManagerSingleton.GetInstance();
            if (taskManager == null)
            {
                MessageBox.Show(this, String.Format(Properties.Resources.IdsCannotStartEngine, TaskManagerSingleton.StartError),
                    Properties.Resources.IdsApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            Cursor prevCursor = Cursor.Current;
            XMLScriptTask task = new XMLScriptTask(script, XMLSourceType.ScriptString);
            Seagull.BarTender.PrintServer.TaskStatus status;
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                // The call blocks the window's thread until the engine finishes or EngineTimeout,
                // two minutes, runs out.
                status = taskManager.TaskQueue.QueueTaskAndWait(task, EngineTimeout);
            }
            finally
            {
                // The cursor is restored even when queuing throws.
                Cursor.Current = prevCursor;
            }

            // The engine's messages, one per line, are shown whether the batch succeeded or not.
            StringBuilder messages = new StringBuilder();
            foreach (Seagull.BarTender.Print.Message message in task.Messages)
            {
                messages.AppendLine(message.Text);
            }

            // Any status other than Succeeded is reported as a failure.
            bool succeeded = (status == Seagull.BarTender.PrintServer.TaskStatus.Succeeded);
            MessageBox.Show(this,
                String.Format(succeeded ? Properties.Resources.IdsRunScriptDone : Properties.Resources.IdsRunScriptFailed, messages),
                Properties.Resources.IdsApplicationName, MessageBoxButtons.OK,
                succeeded ? MessageBoxIcon.Information : MessageBoxIcon.Error);
            return succeeded;
        }

        #endregion Batch menu

        #region Tools and Help menus

        // Starts the program that a Tools menu item names (its Tag, set by InitializeToolsMenu).
        private void toolsItem_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem item = (ToolStripMenuItem)sender;
            // The item's Tag holds the program to launch; the cast runs inside the delegate, so a
            // bad Tag is reported by StartProgram.
            StartProgram(item.Text, delegate { SeagullAppManager.Launch((string)item.Tag); });
        }

        private void techSupport_Click(object sender, EventArgs e)
        {
            HelpUtility.ShowTechSupport(this);
        }

        private void systemInfo_Click(object sender, EventArgs e)
        {
            StartProgram(systemInfoToolStripMenuItem.Text, SeagullAppManager.LaunchSystemInfo);
        }

        private void sendInformationToSupport_Click(object sender, EventArgs e)
        {
            StartProgram(sendInformationToSupportToolStripMenuItem.Text, SeagullAppManager.LaunchSupportCollector);
        }

        private void about_Click(object sender, EventArgs e)
        {
            MessageBox.Show(this,
                Properties.Resources.IdsApplicationName + Environment.NewLine + Properties.Resources.IdsAboutSubTitle
                    + Environment.NewLine + Environment.NewLine + "Version " + GetType().Assembly.GetName().Version,
                Properties.Resources.IdsApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        // Starts a program; a program that is not installed, or fails to start, is reported.
        private void StartProgram(string name, MethodInvoker launch)
        {
            try
            {
                launch();
            }
            catch (Exception ex)
            {
                // Menu texts mark their access key with "&", which is removed for the message, so
                // "&Run" reads "Run".
                MessageBox.Show(this, String.Format(Properties.Resources.IdsCannotStartProgram, name.Replace("&", ""), ex.Message),
                    Properties.Resources.IdsApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        #endregion Tools and Help menus

        #region Format list and overrides

        private void formatsList_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Selection changes made while a script loads are ignored.
            if (m_loadingScript)
            {
                return;
            }

            // the entry that was shown keeps what was entered for it
            SavePrintProperties(false);

            // ReadFormatData reads the file of CurrentCommandItem, and AddFormatRows uses what it
            // read and skips names the grids already hold, so this order is needed.
            CurrentCommandItem = SelectedCommandItem;
            ReadFormatData();
            LoadPrintProperties();
            AddFormatRows();
        }

        private void repeatCountUpDownEx_ValueChanged(object sender, EventArgs e)
        {
            // Changes made while a script loads don't mark the batch modified.
            if (!m_loadingScript && Script != null)
            {
                // The repeat count belongs to the batch's first command only; any fraction of the
                // box's value is dropped.
                Commands[0].RepeatCount = (int)repeatCountUpDownEx.Value;
                Modified = true;
            }
        }

        private void override_Changed(object sender, EventArgs e)
        {
            EnableOverrideControls();
            if (!LoadingProperties && CurrentPrintCommand != null)
            {
                Modified = true;
            }
        }

        private void specifyPrinterComboBox_TextChanged(object sender, EventArgs e)
        {
            if (!LoadingProperties && !ModifyingPrinter)
            {
                // While set, a printer text change raised during the refill returns here without
                // refilling again.
                ModifyingPrinter = true;
                try
                {
                    string tray = specifyPaperTrayComboBox.Text;
                    PopulatePaperTrayComboBox();
                    // An overridden tray keeps the name entered; otherwise the box shows the new
                    // printer's default source, or nothing when there is none.
                    specifyPaperTrayComboBox.Text = specifyPaperTrayCheck.Checked ? tray : DefaultPaperSource;
                }
                finally
                {
                    ModifyingPrinter = false;
                }
            }
            // Runs even while properties load, so each control's enabled state follows its check
            // box.
            override_Changed(sender, e);
        }

        private void mediaHandlingCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            EnableMediaHandlingControls();
            override_Changed(sender, e);
        }

        private void dataItemTypeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!LoadingProperties)
            {
                PopulateDataItemComboBox();
            }
            override_Changed(sender, e);
        }

        // Each override's control is enabled only while its override is checked.
        private void EnableOverrideControls()
        {
            specifyPrinterComboBox.Enabled = specifyPrinterCheck.Checked;
            specifyPaperTrayComboBox.Enabled = specifyPaperTrayCheck.Checked;
            identicalCopiesNumeric.Enabled = identicalCopiesCheck.Checked;
            serializedCopiesNumeric.Enabled = serializedCopiesCheck.Checked;
            promptingComboBox.Enabled = enablePromptingCheck.Checked;
            specifyRecordRangeText.Enabled = specifyRecordRangeCheck.Checked;
            EnableMediaHandlingControls();
        }

        /// <summary>
        /// Fills the paper tray list with the paper sources of the printer in the printer box, and
        /// notes that printer's default source.
        /// </summary>
        private void PopulatePaperTrayComboBox()
        {
            specifyPaperTrayComboBox.Items.Clear();
            DefaultPaperSource = null;
            try
            {
                PrinterSettings settings = new PrinterSettings();
                // An empty printer box leaves the system's default printer, which a new
                // PrinterSettings names.
                if (!String.IsNullOrEmpty(specifyPrinterComboBox.Text))
                {
                    settings.PrinterName = specifyPrinterComboBox.Text;
                }
                // An unknown printer name makes IsValid false; the list stays empty and the
                // default source null.
                if (settings.IsValid)
                {
                    foreach (PaperSource source in settings.PaperSources)
                    {
                        specifyPaperTrayComboBox.Items.Add(source.SourceName);
                    }
                    DefaultPaperSource = settings.DefaultPageSettings.PaperSource.SourceName;
                }
            }
            catch
            {
                // a printer the system doesn't know has no trays to offer
            }
        }

        /// <summary>
        /// Fills the data item list for the chosen data item type: the format's named substrings.
        /// </summary>
        private void PopulateDataItemComboBox()
        {
            dataItemComboBox.Items.Clear();
            ComboBoxItem<MediaHandlingDataItemType> type = dataItemTypeComboBox.SelectedItem as ComboBoxItem<MediaHandlingDataItemType>;
            // Only the named substring type offers choices, taken from the format; the other types
            // leave the list empty.
            if (type != null && type.ItemValue == MediaHandlingDataItemType.btMHNamedSubString)
            {
                foreach (SubString subString in m_formatSubStrings)
                {
                    dataItemComboBox.Items.Add(subString.Name);
                }
            }
        }

        /// <summary>
        /// Reads the current format's named substrings and query prompts through the engine. When it
        /// can't be read, the grids are replaced by the reason.
        /// </summary>
        private void ReadFormatData()
        {
            // New lists every time, so a format that can't be read leaves none of the previous
            // format's names behind.
            m_formatSubStrings = new List<SubString>();
            m_formatQueryPrompts = new List<QueryPrompt>();
            string error = null;

            // With no entry or no file name, the error stays null and both grids are shown.
            if (CurrentCommandItem != null && !String.IsNullOrEmpty(CurrentCommandItem.FileName))
            {
                try
                {
                    TaskManager taskManager = TaskManagerSingleton.GetInstance();
                    if (taskManager == null)
                    {
                        throw new InvalidOperationException(String.Format(Properties.Resources.IdsCannotStartEngine, TaskManagerSingleton.StartError));
                    }

                    // The name is resolved the way RunScript resolves it, so the engine reads the
                    // same file the batch prints.
                    string fileName = LibrarianSupport.Instance.GetFileSystemPath(GetAbsoluteFileName(CurrentCommandItem.FileName));
                    GetLabelFormatTask task = new GetLabelFormatTask(new LabelFormat(fileName));
                    // Any status but Succeeded throws with the engine's messages; the catch below
                    // turns them into the grids' error text.
                    if (taskManager.TaskQueue.QueueTaskAndWait(task, EngineTimeout) != Seagull.BarTender.PrintServer.TaskStatus.Succeeded)
                    {
                        StringBuilder messages = new StringBuilder();
                        foreach (Seagull.BarTender.Print.Message message in task.Messages)
                        {
                            messages.AppendLine(message.Text);
                        }
                        throw new InvalidOperationException(messages.ToString());
                    }

                    m_formatSubStrings.AddRange(task.LabelFormat.SubStrings);
                    m_formatQueryPrompts.AddRange(task.LabelFormat.DatabaseConnections.QueryPrompts);
                }
                catch (Exception ex)
                {
                    error = ex.Message;
                }
            }

            // One error hides both grids, since both come from the same read.
            ShowGridError(subStringsGridControl, subStringsErrorLabel, error);
            ShowGridError(queryPromptsGridControl, queryPromptsErrorLabel, error);
        }

        private static void ShowGridError(DevExpress.XtraGrid.GridControl grid, Label errorLabel, string error)
        {
            errorLabel.Text = error;
            // The label and the grid are never shown together.
            errorLabel.Visible = (error != null);
            grid.Visible = (error == null);
        }

        /// <summary>
        /// Adds the format's named substrings and query prompts that the entry doesn't override to
        /// the grids, with the format's values.
        /// </summary>
        private void AddFormatRows()
        {
            if (CurrentPrintCommand == null)
            {
                return;
            }

            // While set, GridRowChanged and override_Changed ignore the added rows, so showing the
            // format's values neither checks Override nor marks the batch modified.
            LoadingProperties = true;
            try
            {
                DataTable table = ((DataView)subStringsGridControl.DataSource).Table;
                foreach (SubString subString in m_formatSubStrings)
                {
                    // Find looks the name up by the table's primary key; a name the entry already
                    // overrides keeps its row and its value.
                    if (table.Rows.Find(subString.Name) == null)
                    {
                        // The value and the default both start as the format's own, with Override
                        // unchecked.
                        table.Rows.Add(new object[] { subString.Name, subString.Value, false, subString.Value });
                    }
                }

                table = ((DataView)queryPromptsGridControl.DataSource).Table;
                foreach (QueryPrompt queryPrompt in m_formatQueryPrompts)
                {
                    if (table.Rows.Find(queryPrompt.Name) == null)
                    {
                        table.Rows.Add(new object[] { queryPrompt.Name, queryPrompt.DefaultReply, false, queryPrompt.DefaultReply });
                    }
                }
            }
            finally
            {
                LoadingProperties = false;
            }
        }

        private void SubStrings_ListChanged(object sender, ListChangedEventArgs e)
        {
            GridRowChanged((DataView)sender, e);
        }

        private void QueryPrompts_ListChanged(object sender, ListChangedEventArgs e)
        {
            GridRowChanged((DataView)sender, e);
        }

        // An edited value overrides the format's own: the row's Override box is checked.
        private void GridRowChanged(DataView view, ListChangedEventArgs e)
        {
            // Added or deleted rows, and changes made while properties load, neither check
            // Override nor mark the batch modified.
            if (LoadingProperties || ModifyingGridCell || e.ListChangedType != ListChangedType.ItemChanged)
            {
                return;
            }

            // Setting the Override cell raises another ItemChanged on the same view; the flag
            // makes that nested call return at once.
            ModifyingGridCell = true;
            try
            {
                DataRow row = view[e.NewIndex].Row;
                // Only an edit of the Value column checks Override, so an Override unchecked by
                // hand stays unchecked until the value is edited again.
                if (e.PropertyDescriptor != null && e.PropertyDescriptor.Name == ValueColumn && !(bool)row[OverrideColumn])
                {
                    row[OverrideColumn] = true;
                }
            }
            finally
            {
                ModifyingGridCell = false;
            }
            // Any edited cell, the Override box included, marks the batch modified.
            Modified = true;
        }

        #endregion Format list and overrides
    }
}
