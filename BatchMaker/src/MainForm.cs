/*
 * Edits a batch print script whose first command holds one print job per label format shown in
 * formatsList. LoadScript moves each stored print into a CommandItem tagged on a list item and
 * then nulls the command's Prints, so while editing, the list items own the print commands. The
 * current item's print command is shown through LoadPrintProperties and written back from the
 * controls by SavePrintProperties. GetScriptText saves the controls, copies the list's print
 * commands into Commands[0].Prints in list order, serializes the script, then clears them again.
 * Two grids, for named sub-strings and query prompts, are bound to four-column DataViews and
 * sorted with a natural string comparer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;

using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;

using Seagull.BarTender.Print;
using Seagull.BarTender.Print.Database;
using Seagull.BtSystem.BtStringResources;
using Seagull.BtSystem.UI;
using Seagull.Framework;
using Seagull.Framework.Controls;
using Seagull.Framework.Interfaces;
using Seagull.Framework.Logging;
using Seagull.Framework.Setup;
using Seagull.Framework.Utility;
using Seagull.Librarian;
using Seagull.Librarian.LocationSetup;

namespace BatchMaker
{
    public partial class MainForm : FrameworkForm, ILocalizable
    {
        #region Constructor

        /// <summary>
        /// The form's constructor
        /// </summary>
        public MainForm()
        {
            // Set before anything else in the constructor, so Instance already returns this form
            // while the rest of construction runs.
            _instance = this;

            // The culture is read once here and handed to the splash screen before the form's own
            // controls exist.
            CultureInfo culture = GeneralPreferences.CurrentCulture;

            Seagull.Framework.About.Splash.Instance.Title = Properties.Resources.IdsApplicationName;
            Seagull.Framework.About.Splash.Instance.SubTitle = Properties.Resources.IdsAboutSubTitle;
            Seagull.Framework.About.Splash.Instance.Culture = culture;
            Seagull.Framework.About.Splash.Instance.CollectData();
            Seagull.Framework.About.Splash.Instance.Show();

            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            InitializeControls();

            // Remove the last tab page.
            tabControl.TabPages.RemoveAt(tabControl.TabPages.Count - 1);

            InitializeMru();
            InitializeToolsMenu();
            InitializeHelpMenu();

            // The saved layout is applied only after the menus have been built.
            LoadLayout();

            // Reading Handle creates the window handle if it does not yet exist; it is stored
            // before the background worker is started.
            m_parentWindow = Handle;
            // RunWorkerAsync runs the worker on a thread pool thread; calling it again while the
            // worker is still busy would throw InvalidOperationException.
            barTenderBackgroundWorker.RunWorkerAsync();

            // Each grid gets its own DataView and its own ListChanged handler, so edits in one
            // grid never raise the other grid's handler.
            AttachViewDataSource(subStringsGridControl, new ListChangedEventHandler(SubStrings_ListChanged));
            AttachViewDataSource(queryPromptsGridControl, new ListChangedEventHandler(QueryPrompts_ListChanged));

            // Localize runs on LanguageChanging; the before and after events get their own
            // handlers.
            GeneralPreferences.LanguageChanging += new DelegateCulture(Localize);
            GeneralPreferences.LanguageChanged += new DelegateCulture(GeneralPreferences_LanguageChanged);
            GeneralPreferences.BeforeLanguageChanging += new DelegateCulture(GeneralPreferences_BeforeLanguageChanging);

            fileToolStripMenuItem.DropDownOpening += fileToolStripMenuItem_DropDownOpening;

            // Create a message filter to monitor mouse movement and button presses
            m_mouseFilter = new MouseEventsFilter(this);

            // The shortcut is cleared as well as the item being hidden, so its key combination no
            // longer reaches the hidden item.
            viewSourceToolStripMenuItem.Available = false;
            viewSourceToolStripMenuItem.ShortcutKeys = Keys.None;
        }

        /// <summary>
        /// Binds a fresh four-column DataView to the grid and hooks the listener to the view's
        /// ListChanged, so row edits in the grid raise it. Columns are indexed by position to match
        /// the table's columns, each set to custom ascending sort, and all comparisons are then
        /// routed through MainForm_CustomColumnSort.
        /// </summary>
        private void AttachViewDataSource(DevExpress.XtraGrid.GridControl gridControl, ListChangedEventHandler listener)
        {
            DataView dv = CreateDataView();
            dv.ListChanged += listener;

            gridControl.DataSource = dv;

            // Set the sort order
            for (int column = 0; column < dv.Table.Columns.Count; column++)
            {
                (gridControl.MainView as GridView).Columns[column].SortMode = ColumnSortMode.Custom;
                (gridControl.MainView as GridView).Columns[column].SortOrder = DevExpress.Data.ColumnSortOrder.Ascending;
            }

            (gridControl.MainView as GridView).CustomColumnSort += MainForm_CustomColumnSort;
        }

        /// <summary>
        /// Compares both cell values as strings with NaturalStringComparer. When either value is
        /// null, e.Handled stays false and the grid falls back to its own comparison for that pair.
        /// A new comparer is created for every comparison.
        /// </summary>
        void MainForm_CustomColumnSort(object sender, DevExpress.XtraGrid.Views.Base.CustomColumnSortEventArgs e)
        {
            if (e != null && e.Value1 != null && e.Value2 != null)
            {
                NaturalStringComparer scomparer = new NaturalStringComparer();
                e.Result = scomparer.Compare(e.Value1.ToString(), e.Value2.ToString());

                e.Handled = true;
            }
        }

        #endregion Constructor

        #region Data

        #region Static

        /// <summary>
        /// Returns the form stored by the constructor; it stays null until a MainForm has been
        /// constructed.
        /// </summary>
        public static MainForm Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Created on first use and reused afterwards; the three file dialogs take their folders
        /// from it.
        /// </summary>
        private DotNetLocationManager LocationManager
        {
            get
            {
                if (_locationManager == null)
                {
                    _locationManager = new DotNetLocationManager();
                }

                return _locationManager;
            }
        }

        /// <summary>
        /// Built on first use and kept, so later opens reuse one dialog object. Its initial folder
        /// and shortcut button come from the batch-files location read at that first call only, so
        /// a later change to that location is not picked up by this dialog.
        /// </summary>
        private Seagull.Librarian.FileDialog OpenFileDialog
        {
            get
            {
                if (m_openFileDialog == null)
                {
                    m_openFileDialog = new Seagull.Librarian.FileDialog();

                    m_openFileDialog.DefaultExt = @"btbat";
                    m_openFileDialog.Filter = Properties.Resources.IdsFilterBtBat;
                    m_openFileDialog.ShowVault = true;

                    string title = Properties.Resources.IdsBatchFiles;
                    string path = LocationManager.GetLocation(@"BarTender", @"BarTender Batch Files");
                    Image image = Properties.Resources.BatchMakerDoc.ToBitmap();

                    m_openFileDialog.CustomDocShortcutButton = new ShortcutFolderButton(title, path, image);

                    m_openFileDialog.InitialDirectory = path;
                }

                return m_openFileDialog;
            }
        }

        /// <summary>
        /// Configured the same way as OpenFileDialog but kept as a separate object, so the open and
        /// save dialogs each keep their own state.
        /// </summary>
        private Seagull.Librarian.FileDialog SaveFileDialog
        {
            get
            {
                if (m_saveFileDialog == null)
                {
                    m_saveFileDialog = new Seagull.Librarian.FileDialog();

                    m_saveFileDialog.DefaultExt = @"btbat";
                    m_saveFileDialog.Filter = Properties.Resources.IdsFilterBtBat;
                    m_saveFileDialog.ShowVault = true;

                    string title = Properties.Resources.IdsBatchFiles;
                    string path = LocationManager.GetLocation(@"BarTender", @"BarTender Batch Files");
                    Image image = Properties.Resources.BatchMakerDoc.ToBitmap();

                    m_saveFileDialog.CustomDocShortcutButton = new ShortcutFolderButton(title, path, image);

                    m_saveFileDialog.InitialDirectory = path;
                }

                return m_saveFileDialog;
            }
        }

        /// <summary>
        /// Like the batch file dialogs, but filtered to label formats and pointed at the label
        /// formats location, again read only when the dialog is first built.
        /// </summary>
        private Seagull.Librarian.FileDialog OpenBtFileDialog
        {
            get
            {
                if (m_openBtFileDialog == null)
                {
                    m_openBtFileDialog = new Seagull.Librarian.FileDialog();

                    m_openBtFileDialog.DefaultExt = @"btw";
                    m_openBtFileDialog.Filter = Properties.Resources.IdsFilterBtw;
                    m_openBtFileDialog.ShowVault = true;

                    string title = Properties.Resources.IdsLabelFormats;
                    string path = LocationManager.GetLocation(@"BarTender", @"Label Formats");
                    Image image = Properties.Resources.FormatDoc.ToBitmap();

                    m_openBtFileDialog.CustomDocShortcutButton = new ShortcutFolderButton(title, path, image);

                    m_openBtFileDialog.InitialDirectory = path;
                }

                return m_openBtFileDialog;
            }
        }

        #endregion Static

        #region Script Variables

        /// <summary>
        /// A Batch Maker file to open at startup.
        /// </summary>
        public string FileToOpen
        {
            get
            {
                return m_fileToOpen;
            }
            set
            {
                m_fileToOpen = value;
            }
        }

        /// <summary>
        /// Xml script containing all of the commands
        /// </summary>
        public XmlScript Script
        {
            get
            {
                return m_xmlScript;
            }
            set
            {
                m_xmlScript = value;
            }
        }

        /// <summary>
        /// The script's commands
        /// </summary>
        private XmlScriptCommand[] Commands
        {
            // Script must be set before this is read. When the script has no command array, a
            // one-element array holding a default command is created, so callers such as
            // GetScriptText can index Commands[0]; an existing array is returned unchanged.
            get
            {
                if (Script.Commands == null)
                {
                    Script.Commands = new XmlScriptCommand[1];
                    Script.Commands[0] = new XmlScriptCommand();
                }

                return Script.Commands;
            }
        }

        #endregion Script Variables

        #region Print Specific Variables

        /// <summary>
        /// The format type of the print command
        /// </summary>
        private FormatType CurrentFormat
        {
            // CurrentPrintCommand must be non-null. Reading this property creates an empty
            // FormatType when none exists, so a plain read also adds a Format section to the print
            // command.
            get
            {
                if (CurrentPrintCommand.Format == null)
                {
                    CurrentPrintCommand.Format = new FormatType();
                }
                return CurrentPrintCommand.Format;
            }
        }

        /// <summary>
        /// The PrintSetup type of the printer command
        /// </summary>
        private PrintSetupFullType CurrentPrintSetup
        {
            // Like CurrentFormat, a read adds an empty PrintSetup section to the print command
            // when it has none.
            get
            {
                if (CurrentPrintCommand.PrintSetup == null)
                {
                    CurrentPrintCommand.PrintSetup = new PrintSetupFullType();
                }

                return CurrentPrintCommand.PrintSetup;
            }
        }

        /// <summary>
        /// The named sub-strings in the current print command
        /// </summary>
        private List<NamedSubStringType> CurrentNamedSubStrings
        {
            // Creates the list on first read, so SavePrintProperties can clear and refill it
            // without checking for null.
            get
            {
                if (CurrentPrintCommand.NamedSubStrings == null)
                {
                    CurrentPrintCommand.NamedSubStrings = new List<NamedSubStringType>();
                }

                return CurrentPrintCommand.NamedSubStrings;
            }
        }

        /// <summary>
        /// The query prompts in the current print command
        /// </summary>
        private List<QueryPromptType> CurrentQueryPrompts
        {
            // Creates the list on first read, in the same way as CurrentNamedSubStrings.
            get
            {
                if (CurrentPrintCommand.QueryPrompts == null)
                {
                    CurrentPrintCommand.QueryPrompts = new List<QueryPromptType>();
                }

                return CurrentPrintCommand.QueryPrompts;
            }
        }

        /// <summary>
        /// The command item selected in the format list, or null if no item is selected.
        /// </summary>
        private CommandItem CurrentCommandItem
        {
            get
            {
                return m_currentCommandItem;
            }
            set
            {
                m_currentCommandItem = value;
            }
        }

        /// <summary>
        /// The CurrentCommandItem's Print command, or null if no item is selected.
        /// </summary>
        private XmlScriptCommandPrint CurrentPrintCommand
        {
            // Every Current... property above dereferences this value, which is why
            // SavePrintProperties and LoadPrintProperties check it for null before reading them.
            get
            {
                if (CurrentCommandItem != null)
                {
                    return CurrentCommandItem.PrintCommand;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Prevents infinite notification feedback when loading and unloading print properties
        /// </summary>
        private bool LoadingProperties
        {
            // LoadPrintProperties holds this true while it sets the controls and clears it before
            // calling UpdateUI.
            get
            {
                return m_loadingProperties;
            }
            set
            {
                m_loadingProperties = value;
            }
        }

        /// <summary>
        /// Whether the label format has changed.  This is used to determine whether or not 
        /// to prompt to save changes.
        /// </summary>
        private bool Modified
        {
            // Read by SaveAndContinue to decide whether to ask about saving; AddLabelFormat sets
            // it and NewScript clears it.
            get
            {
                return m_modified;
            }
            set
            {
                m_modified = value;
            }
        }

        /// <summary>
        /// The selected list view item in the format list, or null if no item is selected.
        /// </summary>
        private CommandItem SelectedCommandItem
        {
            get
            {
                // Returns null both when nothing is selected and when two or more items are
                // selected.
                ListView.SelectedListViewItemCollection selectedItems = formatsList.SelectedItems;
                if (selectedItems.Count == 1)
                {
                    return (CommandItem)selectedItems[0].Tag;
                }
                else
                {
                    return null;
                }
            }
        }

        #endregion Print Specific Variables

        #region UI Variables

        /// <summary>
        /// The paper source to use when no specific paper source is specified.
        /// </summary>
        private string DefaultPaperSource
        {
            get
            {
                return m_defaultPaperSource;
            }
            set
            {
                m_defaultPaperSource = value;
            }
        }

        /// <summary>
        /// The printer setup to use when no specific printer is specified.
        /// </summary>
        private string DefaultPrinter
        {
            get
            {
                return m_defaultPrinter;
            }
            set
            {
                m_defaultPrinter = value;
            }
        }

        /// <summary>
        /// Turns on or off the UnsupportedOptionProxyFilter
        /// </summary>
        private bool ModifyingPrinter
        {
            get
            {
                return m_modifyingPrinter;
            }
            set
            {
                m_modifyingPrinter = value;
            }
        }

        private bool ModifyingGridCell
        {
            get
            {
                return m_modifyingGridCell;
            }
            set
            {
                m_modifyingGridCell = value;
            }
        }

        #endregion UI Variables

        #endregion Data

        #region Functions

        /// <summary>
        /// Loads the given script.
        /// </summary>
        /// <param name="script">The script to load.</param>
        /// <returns>Whether the script has the same capabilities as the current version.</returns>
        private bool LoadScript(XmlScript script)
        {
            bool scriptIsKnown;

            try
            {
                // The flag is reset in the finally block, so it is cleared even when loading
                // throws.
                m_loadingScript = true;
                Script = script;

                // The repeat count control shows only the first command's RepeatCount, even when
                // the script has several commands.
                if (Script.Commands != null && Script.Commands.Length > 0)
                {
                    repeatCountUpDownEx.Value = Script.Commands[0].RepeatCount;

                    foreach (XmlScriptCommand curCommand in Script.Commands)
                    {
                        // Reset the other sections to null in case user changes over time.
                        curCommand.FormatSetup = null;
                        // Together with FormatSetup above, these sections are cleared on every
                        // command, so none of them is written back by GetScriptText.
                        curCommand.ExportLabelToImage = null;
                        curCommand.DataServices = null;
                        curCommand.ExportPageToImage = null;
                        curCommand.ExportPrintPreviewToImage = null;
                        curCommand.Reprints = null;

                        if (curCommand.Prints != null)
                        {
                            foreach (XmlScriptCommandPrint printCommand in curCommand.Prints)
                            {
                                // The file name stays empty when the print has no Format or when
                                // its Value has no file-name part; for example, a Value of
                                // "C:\Labels\" gives an empty Path.GetFileName, while the print
                                // command still keeps its Format.
                                string fileName = string.Empty;
                                if (printCommand.Format != null
                                    && !string.IsNullOrEmpty(Path.GetFileName(printCommand.Format.Value)))
                                {
                                    fileName = printCommand.Format.Value;
                                }

                                // Items are appended to whatever the list already holds, so
                                // callers clear the list first, as NewScript does through Clear.
                                formatsList.Items.Add(CreateListViewItem(fileName, printCommand));
                            }
                            // From here on the list items are the only holders of these print
                            // commands; GetScriptText rebuilds Prints from them when it
                            // serializes.
                            curCommand.Prints = null;
                        }
                    }
                }
            }
            catch
            {
                // On failure the form is reset to the default script and the original exception is
                // rethrown to the caller.
                NewScript();
                throw;
            }
            finally
            {
                m_loadingScript = false;
            }

            // The result reflects the script that was passed in, read after its commands have been
            // moved into the list.
            scriptIsKnown = !script.HasUnsupportedElements;

            return scriptIsKnown;
        }

        /// <summary>
        /// Creates an item for the format list.
        /// </summary>
        /// <param name="fileName">The path of the label format</param>
        /// <param name="printCommand">The print command associated with the item</param>
        /// <returns></returns>
        private ListViewItem CreateListViewItem(string fileName, XmlScriptCommandPrint printCommand)
        {
            // The CommandItem goes into the item's Tag, and SelectedCommandItem and GetScriptText
            // cast it back from there. The displayed text is its ToString() cut to 259 characters;
            // a 300-character string, for example, shows its first 259 characters.
            CommandItem formatItem = new CommandItem(fileName, printCommand);

            string label = formatItem.ToString();
            if (label.Length > 259)
            {
                label = label.Substring(0, 259);
            }

            ListViewItem item = new ListViewItem(label);
            item.Tag = formatItem;

            return item;
        }

        /// <summary>
        /// Saves the main UI's properties to the print command.
        /// </summary>
        /// <param name="validateControls">Whether or not to force validation of controls before saving.</param>
        private void SavePrintProperties(bool validateControls)
        {
            // Does nothing when no print command is current.
            if (CurrentPrintCommand != null)
            {
                if (validateControls)
                {
                    // Moving focus to formatsList takes it away from the editor that has it, so
                    // that control's pending value is validated and committed before the controls
                    // are read.
                    formatsList.Focus();
                }

                // SaveAtEndOfJob follows the check box but is always marked as specified;
                // CloseAtEndOfJob is always written as true.
                CurrentFormat.SaveAtEndOfJob = saveAfterPrintingCheck.Checked;
                CurrentFormat.SaveAtEndOfJobSpecified = true;
                CurrentFormat.Value = btFormatNameText.Text;
                CurrentFormat.CloseAtEndOfJob = true;
                CurrentFormat.CloseAtEndOfJobSpecified = true;

                // An unchecked option is stored as null. LoadPrintProperties reads null as "not
                // specified" and shows the default printer, tray or minimum count instead.
                if (specifyPrinterCheck.Checked)
                {
                    CurrentPrintSetup.Printer = specifyPrinterComboBox.Text;
                }
                else
                {
                    CurrentPrintSetup.Printer = null; ;
                }

                if (specifyPaperTrayCheck.Checked)
                {
                    CurrentPrintSetup.PaperTray = specifyPaperTrayComboBox.Text;
                }
                else
                {
                    CurrentPrintSetup.PaperTray = null;
                }

                if (identicalCopiesCheck.Checked)
                {
                    // The count is stored as text; LoadPrintProperties parses it back with
                    // int.Parse and falls back to the control's minimum when parsing fails.
                    CurrentPrintSetup.IdenticalCopiesOfLabel = identicalCopiesNumeric.Value.ToString();
                }
                else
                {
                    CurrentPrintSetup.IdenticalCopiesOfLabel = null;
                }

                if (serializedCopiesCheck.Checked)
                {
                    CurrentPrintSetup.NumberSerializedLabels = serializedCopiesNumeric.Value.ToString();
                }
                else
                {
                    CurrentPrintSetup.NumberSerializedLabels = null;
                }

                // The prompting value is always copied from the combo box, which must have a
                // selected item for this cast. Only the check box decides, through the Specified
                // flag, whether the value is marked as set.
                CurrentPrintSetup.EnablePrompting = ((ComboBoxItem<bool>)promptingComboBox.SelectedItem).ItemValue;
                CurrentPrintSetup.EnablePromptingSpecified = enablePromptingCheck.Checked;

                // A record range turns database use on. Unchecking it clears only
                // UseDatabaseSpecified and keeps the old UseDatabase value; the query-prompt rows
                // below can turn it on again.
                if (specifyRecordRangeCheck.Checked)
                {
                    CurrentPrintSetup.UseDatabase = true;
                    CurrentPrintSetup.UseDatabaseSpecified = true;
                    CurrentPrintSetup.RecordRange = specifyRecordRangeText.Text;
                }
                else
                {
                    CurrentPrintSetup.UseDatabaseSpecified = false;
                    CurrentPrintSetup.RecordRange = null;
                }

                if (mediaHandlingCheckBox.Checked)
                {
                    // An existing MediaHandling has its optional flags and data item name reset,
                    // so values chosen for an earlier occurrence are not kept. Only the fields
                    // that fit the chosen action and occurrence are then set again.
                    if (CurrentPrintCommand.MediaHandling == null)
                    {
                        CurrentPrintCommand.MediaHandling = new MediaHandlingType();
                    }
                    else
                    {
                        CurrentPrintCommand.MediaHandling.OccurrenceSpecified = false;
                        CurrentPrintCommand.MediaHandling.DataItemTypeSpecified = false;
                        CurrentPrintCommand.MediaHandling.DataItemName = null;
                        CurrentPrintCommand.MediaHandling.NumberLabelsSpecified = false;
                        CurrentPrintCommand.MediaHandling.IgnoreCaseSpecified = false;
                    }

                    CurrentPrintCommand.MediaHandling.Action = ((ComboBoxItem<MediaHandlingAction>)actionComboBox.SelectedItem).ItemValue;
                    CurrentPrintCommand.MediaHandling.ActionSpecified = true;

                    // For example, with the driver-settings action only Action is written. With
                    // "after number of labels", Occurrence and NumberLabels are written. With
                    // "after data change", the data item type, name and ignore-case setting are
                    // written.
                    if (CurrentPrintCommand.MediaHandling.Action != MediaHandlingAction.btMHDriverSettings)
                    {
                        CurrentPrintCommand.MediaHandling.Occurrence = ((ComboBoxItem<MediaHandlingOccurrence>)occurrenceComboBox.SelectedItem).ItemValue;
                        CurrentPrintCommand.MediaHandling.OccurrenceSpecified = true;

                        if (CurrentPrintCommand.MediaHandling.Occurrence == MediaHandlingOccurrence.btMHAfterDataChange)
                        {
                            CurrentPrintCommand.MediaHandling.DataItemType = ((ComboBoxItem<MediaHandlingDataItemType>)dataItemTypeComboBox.SelectedItem).ItemValue;
                            CurrentPrintCommand.MediaHandling.DataItemTypeSpecified = true;
                            CurrentPrintCommand.MediaHandling.DataItemName = dataItemComboBox.Text;
                            CurrentPrintCommand.MediaHandling.IgnoreCase = ignoreCaseCheckBox.Checked;
                            CurrentPrintCommand.MediaHandling.IgnoreCaseSpecified = true;
                        }
                        else if (CurrentPrintCommand.MediaHandling.Occurrence == MediaHandlingOccurrence.btMHAfterNumberOfLabels)
                        {
                            // The cast from decimal to int drops any fractional part of the
                            // control's value.
                            CurrentPrintCommand.MediaHandling.NumberLabels = (int)numberOfLabelsNumericUpDown.Value;
                            CurrentPrintCommand.MediaHandling.NumberLabelsSpecified = true;
                        }
                    }
                }
                else
                {
                    CurrentPrintCommand.MediaHandling = null;
                }

                // Closing the editor and updating the row push an in-progress cell edit into the
                // DataTable; without this, the cell being edited would be missing from the rows
                // read below.
                subStringsGridView.CloseEditor();
                subStringsGridView.UpdateCurrentRow();

                // The list is rebuilt from the table's rows in table order, not in the grid's
                // sorted order. Only rows with Override ticked are kept.
                CurrentNamedSubStrings.Clear();
                DataView dv = (DataView)(subStringsGridControl.DataSource);
                if (dv != null)
                {
                    foreach (DataRow r in dv.Table.Rows)
                    {
                        if ((bool)r[OverrideColumn])
                        {
                            // The row's columns follow CreateDataView: Name, DefaultValue,
                            // Override, Value. The constructor here takes name, value and default
                            // in that argument order.
                            CurrentNamedSubStrings.Add(new NamedSubStringType(r[NameColumn].ToString(), r[ValueColumn].ToString(), r[DefaultValueColumn].ToString()));
                        }
                    }
                }

                queryPromptsGridView.CloseEditor();
                queryPromptsGridView.UpdateCurrentRow();

                CurrentQueryPrompts.Clear();
                dv = (DataView)queryPromptsGridControl.DataSource;
                if (dv != null)
                {
                    foreach (DataRow r in dv.Table.Rows)
                    {
                        if ((bool)r[OverrideColumn])
                        {
                            CurrentQueryPrompts.Add(new QueryPromptType(r[NameColumn].ToString(), r[ValueColumn].ToString(), r[DefaultValueColumn].ToString()));
                        }
                    }

                    // If we have some query prompts, must be using the DB.
                    if (dv.Table.Rows.Count > 0)
                    {
                        CurrentPrintSetup.UseDatabase = true;
                        CurrentPrintSetup.UseDatabaseSpecified = true;
                    }
                }
            }
        }

        /// <summary>
        /// Loads print properties onto the main UI.
        /// </summary>
        private void LoadPrintProperties()
        {
            // Layout is suspended while many controls change and is resumed at the end, in reverse
            // order.
            overridesTableLayoutPanel.SuspendLayout();
            tabControl.SuspendLayout();
            LoadingProperties = true;

            if (CurrentPrintCommand != null)
            {
                if (CurrentFormat.SaveAtEndOfJobSpecified)
                {
                    saveAfterPrintingCheck.Checked = CurrentFormat.SaveAtEndOfJob;
                }
                else
                {
                    saveAfterPrintingCheck.Checked = false;
                }

                btFormatNameText.Text = CurrentFormat.Value;

                // A null printer leaves the check box clear and shows DefaultPrinter in the combo
                // box.
                if (CurrentPrintSetup.Printer != null)
                {
                    specifyPrinterCheck.Checked = true;
                    specifyPrinterComboBox.Text = CurrentPrintSetup.Printer;
                }
                else
                {
                    specifyPrinterCheck.Checked = false;
                    specifyPrinterComboBox.Text = DefaultPrinter;
                }

                // The tray list is filled after the printer text is set and before the tray text
                // is set.
                PopulatePaperTrayComboBox();

                if (CurrentPrintSetup.PaperTray != null)
                {
                    specifyPaperTrayCheck.Checked = true;
                    specifyPaperTrayComboBox.Text = CurrentPrintSetup.PaperTray;
                }
                else
                {
                    specifyPaperTrayCheck.Checked = false;
                    specifyPaperTrayComboBox.Text = DefaultPaperSource;
                }

                if (CurrentPrintSetup.IdenticalCopiesOfLabel != null)
                {
                    identicalCopiesCheck.Checked = true;
                    try
                    {
                        // Text that does not parse, or a value outside the control's Minimum to
                        // Maximum range, throws; the catch then shows the minimum. For example,
                        // "abc" gives Minimum.
                        identicalCopiesNumeric.Value = int.Parse(CurrentPrintSetup.IdenticalCopiesOfLabel);
                    }
                    catch
                    {
                        identicalCopiesNumeric.Value = identicalCopiesNumeric.Minimum;
                    }
                }
                else
                {
                    identicalCopiesNumeric.Value = identicalCopiesNumeric.Minimum;
                    identicalCopiesCheck.Checked = false;
                }

                if (CurrentPrintSetup.NumberSerializedLabels != null)
                {
                    serializedCopiesCheck.Checked = true;
                    try
                    {
                        serializedCopiesNumeric.Value = int.Parse(CurrentPrintSetup.NumberSerializedLabels);
                    }
                    catch
                    {
                        serializedCopiesNumeric.Value = serializedCopiesNumeric.Minimum;
                    }
                }
                else
                {
                    serializedCopiesNumeric.Value = serializedCopiesNumeric.Minimum;
                    serializedCopiesCheck.Checked = false;
                }

                // With no prompting value specified, the combo box shows true and the check box is
                // cleared.
                if (CurrentPrintSetup.EnablePromptingSpecified)
                {
                    enablePromptingCheck.Checked = true;

                    this.SelectComboBoxItem<bool>(promptingComboBox, CurrentPrintSetup.EnablePrompting);
                }
                else
                {
                    this.SelectComboBoxItem<bool>(promptingComboBox, true);
                    enablePromptingCheck.Checked = false;
                }

                if (CurrentPrintSetup.RecordRange != null)
                {
                    specifyRecordRangeCheck.Checked = true;
                    specifyRecordRangeText.Text = CurrentPrintSetup.RecordRange;
                }
                else
                {
                    // When no range is stored, the text box shows the resource default but the
                    // check box stays clear, so SavePrintProperties writes no range.
                    specifyRecordRangeText.Text = Properties.Resources.IdsDefaultRecordRange;
                    specifyRecordRangeCheck.Checked = false;
                }

                if (CurrentPrintCommand.MediaHandling != null)
                {
                    mediaHandlingCheckBox.Checked = true;

                    // All stored media values are shown even when the action makes some of them
                    // unused.
                    this.SelectComboBoxItem<MediaHandlingAction>(actionComboBox, CurrentPrintCommand.MediaHandling.Action);

                    this.SelectComboBoxItem<MediaHandlingOccurrence>(occurrenceComboBox, CurrentPrintCommand.MediaHandling.Occurrence);
                    this.SelectComboBoxItem<MediaHandlingDataItemType>(dataItemTypeComboBox, CurrentPrintCommand.MediaHandling.DataItemType);
                    // The data item list is filled after the data item type has been selected, and
                    // the stored name is set only after that.
                    PopulateDataItemComboBox();
                    dataItemComboBox.Text = CurrentPrintCommand.MediaHandling.DataItemName;
                    // a count is stored only for "after a number of labels"; otherwise the control's 1 stays.
                    numberOfLabelsNumericUpDown.Value = CurrentPrintCommand.MediaHandling.NumberLabelsSpecified ? CurrentPrintCommand.MediaHandling.NumberLabels : 1;
                    ignoreCaseCheckBox.Checked = CurrentPrintCommand.MediaHandling.IgnoreCase;
                }
                else
                {
                    this.SelectComboBoxItem<MediaHandlingAction>(actionComboBox, MediaHandlingAction.btMHDriverSettings);
                    this.SelectComboBoxItem<MediaHandlingOccurrence>(occurrenceComboBox, MediaHandlingOccurrence.btMHAtEndOfPrintJob);
                    this.SelectComboBoxItem<MediaHandlingDataItemType>(dataItemTypeComboBox, MediaHandlingDataItemType.btMHDatabaseField);
                    PopulateDataItemComboBox();
                    dataItemComboBox.Text = string.Empty;
                    numberOfLabelsNumericUpDown.Value = 1;
                    mediaHandlingCheckBox.Checked = false;
                }

                // Each grid is emptied and refilled with one row per saved entry, each with
                // Override ticked. Name is the primary key, so two saved entries with the same
                // name cannot both be added.
                DataView dv = (DataView)(subStringsGridControl.DataSource);
                if (dv != null)
                {
                    dv.Table.Rows.Clear();
                    foreach (NamedSubStringType ns in CurrentNamedSubStrings)
                    {
                        dv.Table.Rows.Add(new object[] { ns.Name, ns.DefaultValue, true, ns.Value });
                    }
                }

                dv = (DataView)queryPromptsGridControl.DataSource;
                if (dv != null)
                {
                    dv.Table.Rows.Clear();
                    foreach (QueryPromptType qp in CurrentQueryPrompts)
                    {
                        dv.Table.Rows.Add(new object[] { qp.Name, qp.DefaultReply, true, qp.Value });
                    }
                }
            }

            // A cached thumbnail is reused. Otherwise the preview is regenerated without saving,
            // so loading never writes the controls back into the command; a null item only clears
            // the preview.
            if (CurrentCommandItem != null && CurrentCommandItem.Thumbnail != null)
            {
                previewControl.SetImage(CurrentCommandItem.Thumbnail);
            }
            else
            {
                UpdatePreview(CurrentCommandItem, false /*saveProperties*/, false);
            }

            LoadingProperties = false;
            UpdateUI();
            tabControl.ResumeLayout();
            overridesTableLayoutPanel.ResumeLayout();
        }

        /// <summary>
        /// Returns whether the current format exists.
        /// </summary>
        /// <returns></returns>
        private bool IsCurrentFormatExist()
        {
            // Checks the path in the text box, not the print command. File.Exists resolves a
            // relative path against the process's current directory.
            return !String.IsNullOrEmpty(btFormatNameText.Text)
                && File.Exists(btFormatNameText.Text);
        }

        /// <summary>
        /// Updates the UI based on the label formats, commands, and selection.
        /// </summary>
        private void UpdateUI()
        {
            bool empty = formatsList.Items.Count == 0;
            bool curCommandValid = (CurrentPrintCommand != null);

            // With no current command, every control is reset to its empty state so no previous
            // command's values remain visible.
            if (curCommandValid == false)
            {
                btFormatNameText.Text = null;
                saveAfterPrintingCheck.Checked = false;
                specifyPrinterComboBox.Text = null;
                specifyPrinterCheck.Checked = false;
                specifyPaperTrayComboBox.Text = null;
                specifyPaperTrayCheck.Checked = false;
                identicalCopiesNumeric.Value = identicalCopiesNumeric.Minimum;
                identicalCopiesCheck.Checked = false;
                serializedCopiesNumeric.Value = serializedCopiesNumeric.Minimum;
                serializedCopiesCheck.Checked = false;
                this.SelectComboBoxItem<bool>(promptingComboBox, true);
                enablePromptingCheck.Checked = false;
                specifyRecordRangeText.Text = null;
                specifyRecordRangeCheck.Checked = false;
            }

            int numSelectedItems = formatsList.SelectedIndices.Count;
            int minIndex;
            int maxIndex;
            // The lowest and highest selected indices drive the move buttons below.
            formatsList.GetMinAndMaxSelectedIndices(out minIndex, out maxIndex);

            if (empty)
            {
                tabControl.SelectedTab = labelTabPage;
            }

            repeatCountLabel.Enabled = !empty;
            repeatCountUpDownEx.Enabled = !empty;
            // The property tabs are usable only while a print command is current; the repeat count
            // depends only on whether the list has any items.
            tabControl.Enabled = curCommandValid;

            removeToolStripButton.Enabled = removeToolStripMenuItem.Enabled = removeContextMenuItem.Enabled = (numSelectedItems > 0);
            // For example, with three items and only index 2 selected, Move Up is enabled (2 > 0)
            // and Move Down is disabled (2 < 2 is false).
            moveUpToolStripButton.Enabled = moveUpToolStripMenuItem.Enabled = moveUpContextMenuItem.Enabled =
                curCommandValid && (minIndex > 0);
            moveDownToolStripButton.Enabled = moveDownToolStripMenuItem.Enabled = moveDownContextMenuItem.Enabled =
                curCommandValid && (maxIndex < formatsList.Items.Count - 1);

            cutToolStripButton.Enabled = cutToolStripMenuItem.Enabled = cutContextMenuItem.Enabled = (numSelectedItems > 0);
            copyToolStripButton.Enabled = copyToolStripMenuItem.Enabled = copyContextMenuItem.Enabled = (numSelectedItems > 0);

            // Disable running the script if there are no label formats.
            runScriptToolStripButton.Enabled = runScriptToolStripMenuItem.Enabled = !empty;
        }

        /// <summary>
        /// Gets the XML generated from the current configuration.
        /// </summary>
        /// <returns>The generated XML.</returns>
        private string GetScriptText()
        {
            // The controls are saved with validation first, so the current command holds the
            // latest edits before serialization.
            SavePrintProperties(true /*validateControls*/);

            if (formatsList.Items.Count > 0)
            {
                // Prints is rebuilt from the list in its displayed order; for example, three items
                // give a three-element array during serialization.
                Commands[0].Prints = new XmlScriptCommandPrint[formatsList.Items.Count];
                for (int i = 0; i < formatsList.Items.Count; i++)
                {
                    Commands[0].Prints[i] = ((CommandItem)formatsList.Items[i].Tag).PrintCommand;
                }
            }

            // Serializes the whole script, including the first command's Prints array filled in
            // above.
            string result = XmlScript.Serialize(Script);

            if (formatsList.Items.Count > 0)
            {
                // Remove the other commands.  We don't want them lying around incase the XML is thawed.
                Commands[0].Prints = null;
            }

            return result;
        }

        /// <summary>
        /// Clears the currently selected command.
        /// </summary>
        private void Clear()
        {
            // The current item is cleared before the list, and the preview is emptied because
            // UpdatePreview is given a null item.
            CurrentCommandItem = null;
            formatsList.Items.Clear();
            UpdatePreview(null /*item*/, false /*saveProperties*/, false);
        }

        /// <summary>
        /// Creates a new script
        /// </summary>
        private void NewScript()
        {
            try
            {
                // The list is cleared before LoadScript, which appends items, runs with the
                // default script from resources.
                Clear();
                m_currentFileName = null;
                tabControl.SelectedIndex = 0;
                LoadScript(XmlScript.Deserialize(Properties.Resources.DefaultScript));

                UpdateUI();

                // The new script counts as unmodified and the title switches to the untitled name.
                Modified = false;
                UpdateTitle();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Gets the file title 
        /// </summary>
        /// <returns>The file name portion of <see cref="m_currentFileName"/>, or the untitled name if null.</returns>
        private string GetTitleFilename()
        {
            // The librarian's display form of the path is used, and only its file-name part is
            // returned.
            if (m_currentFileName != null)
            {
                return Path.GetFileName(LibrarianSupport.Instance.GetDisplayPath(m_currentFileName));
            }
            else
            {
                return Properties.Resources.IdsUntitled;
            }
        }

        /// <summary>
        /// Updates the thumbnail of a CommandItem.
        /// </summary>
        /// <param name="item">The CommandItem whose thumbnail to update.</param>
        /// <param name="saveProperties">Specifies whether to save the properties to the current print command.  Should only be false when absolutely necessary.</param>
        private void UpdatePreview(CommandItem item, bool saveProperties, bool validateControls)
        {
            // Sets the preview to its generating state and optionally saves the controls first. It
            // then clears the item's cached Thumbnail, so LoadPrintProperties will not reuse the
            // old image, and starts generation from the absolute path.
            if (item != null)
            {
                previewControl.SetGeneratingPreview();

                if (saveProperties)
                {
                    SavePrintProperties(validateControls);
                }

                item.Thumbnail = null;
                LabelFormatThumbnail.Generate(GetAbsoluteFileName(item.FileName), item);
            }
            else
            {
                previewControl.Clear();
            }
        }

        /// <summary>
        /// Updates the UI with the current info about the file.
        /// </summary>
        private void UpdateTitle()
        {
            // The title has the form "file name - application name".
            this.Text = GetTitleFilename() + @" - " + BtStrings.IDS_BATCH_MAKER_NAME;
        }

        /// <summary>
        /// Saves "Modified" files, and continues the requested operation.
        /// </summary>
        /// <returns> 
        /// True if the requested operation should continue, false otherwise.
        /// This function returns false when the user hits the "Cancel" button, 
        /// or if the file was modified and a save failed.
        /// </returns>
        private bool SaveAndContinue()
        {
            // Asks only when the script is modified. Yes saves and stops the operation if the save
            // fails; Cancel stops it; any other answer continues without saving. An unmodified
            // script continues without asking.
            if (Modified)
            {
                DialogResult result = SeagullMessage.Show(
                    this,
                    SeagullMessage.MsgNum.IDS_CONFIRM_SAVE,
                    GetTitleFilename());
                if (result == DialogResult.Yes)
                {
                    if (!Save())
                    {
                        return false;
                    }
                }
                else if (result == DialogResult.Cancel)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Gets a new DataView, which is prepared for use with the Named SubStrings or Query Prompts gridview.
        /// </summary>
        /// <returns>The new DataView.</returns>
        private DataView CreateDataView()
        {
            // The column order matters: LoadPrintProperties adds rows by position as Name,
            // DefaultValue, Override, Value. Name is made the primary key, so names must be unique
            // within a grid.
            DataTable dt = new DataTable();
            dt.Columns.Add(NameColumn, Type.GetType("System.String"));
            dt.Columns.Add(DefaultValueColumn, Type.GetType("System.String"));
            dt.Columns.Add(OverrideColumn, Type.GetType("System.Boolean"));
            dt.Columns.Add(ValueColumn, Type.GetType("System.String"));
            dt.PrimaryKey = new DataColumn[] { dt.Columns[0] };

            DataSet ds = new DataSet();
            ds.Tables.Add(dt);

            // The view comes from a DataViewManager over a DataSet that holds only this table.
            DataViewManager dvm = new DataViewManager(ds);

            DataView dv = dvm.CreateDataView(ds.Tables[0]);

            return dv;
        }

        /// <summary>
        /// Converts a possibly relative filename into an absolute path.
        /// </summary>
        /// <param name="fileName">The file</param>
        /// <returns>The full path of the file.</returns>
        private string GetAbsoluteFileName(string fileName)
        {
            // Only a saved script has a directory to resolve against. Absolute and vault paths are
            // returned as they are; any other path is combined with the script's folder. For
            // example, script "C:\Jobs\run.btbat" with format "labels\a.btw" gives
            // "C:\Jobs\labels\a.btw". An unsaved script returns the name unchanged.
            if (m_currentFileName != null)
            {
                RepositoryClientSupport.PathType pathType = RepositoryClientSupport.GetPathType(fileName);
                if (pathType == RepositoryClientSupport.PathType.Absolute || pathType == RepositoryClientSupport.PathType.VaultBased)
                {
                    // We know how to open files outside the repository, and library paths are opened as they are.
                    return fileName;
                }
                else
                {
                    return Path.Combine(Path.GetDirectoryName(m_currentFileName), fileName);
                }
            }
            else
            {
                return fileName;
            }
        }

        /// <summary>
        /// Adds a label format to the list of formats, if the label format is specified and is a BarTender label format.
        /// </summary>
        /// <param name="fileName">The label format to add.</param>
        private void AddLabelFormat(string fileName)
        {
            // Null or empty names are ignored; a shortcut is first replaced by the path of its
            // target.
            if (!String.IsNullOrEmpty(fileName))
            {
                if (RepositoryClientSupport.GetPathType(fileName) == RepositoryClientSupport.PathType.Shortcut)
                {
                    fileName = SystemShortCut.GetRealFilePath(fileName);
                }

                // Files that fail IsBartenderLabelFormat are skipped without a message. An added
                // format gets a print command with only its Format value set, marks the script
                // modified, and becomes the only selected item.
                if (IsBartenderLabelFormat(fileName))
                {
                    XmlScriptCommandPrint printCommand = new XmlScriptCommandPrint();
                    printCommand.Format = new FormatType();
                    printCommand.Format.Value = fileName;

                    ListViewItem item = CreateListViewItem(fileName, printCommand);

                    formatsList.Items.Add(item);
                    Modified = true;
                    formatsList.SelectedItems.Clear();
                    item.Selected = true;
                }
            }
        }

        #endregion Functions
    }
}
