using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Text;
using System.Xml.Serialization;
// We explicitly refer to this .NET Collection of Strings
// because it is different then the Column.Strings we use below.
using CollectionStrings = System.Collections.Specialized.StringCollection;
using Microsoft.Win32;
using System.Xml.Schema;
using System.Windows.Forms;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraEditors;
using Seagull.BarTender.Print;
using Seagull.Framework.Controls;

using Seagull.BtSystem.Support;

using Seagull.BtSystem.UI;
using Seagull.Framework.About;
using Seagull.Framework.Interfaces;
using Seagull.Librarian;
using Seagull.Librarian.LocationSetup;
using Seagull.Librarian.VaultSelector;
using BtSystem.UI.ObjectPanel;
using Seagull.Framework.Utility;

namespace BatchMaker
{
  /// <summary>
  /// Main form for the application that allows the user to customize a Batch
  /// file containing Batch Entries, and then run those prints.
  /// </summary>
  public partial class MainForm : FrameworkForm, ILocalizable
  {

    #region Private Helper Methods

    // Returns TRUE if the indicated file is a format file; otherwise, FALSE.
    private bool IsBartenderLabelFormat(string fileName)
    {
      try
      {
        // Get non-UNC path
        fileName = LibrarianSupport.Instance.GetFileSystemPath(fileName);

        // Read the beginning of the file to see if it is a format file or not
        using (FileStream fileStream = File.OpenRead(fileName))
        {
          // The first byte is read unconditionally, and a second one is skipped only when the
          // first is not 22, so the identifier is compared starting at offset 1 or 2 depending on
          // that leading byte.
          int firstByte = fileStream.ReadByte();
          if (firstByte != 22)
            fileStream.ReadByte();

          // The buffer is sized from FormatFileId, so its length and the ASCII comparison below
          // stay in step if the identifier changes.
          byte[] buffer = new byte[FormatFileId.Length];
          int countRead = fileStream.Read(buffer, 0, buffer.Length);

          // A short read counts as a mismatch. It covers files smaller than the header, so an
          // empty or truncated file is rejected rather than compared against a partial buffer.
          if (countRead < buffer.Length || Encoding.ASCII.GetString(buffer) != FormatFileId)
          {
            MessageBox.Show(String.Format(Properties.Resources.IdsNotSupportedFileType, Path.GetFileName(fileName)), "Batch Maker", MessageBoxButtons.OK, MessageBoxIcon.Error);
            return false;
          }
        }
      }
      catch (Exception error)
      {
        // Any I/O or path failure is reported to the user with the resolved file-system path and
        // treated as "not a format file", so callers only ever see true or false.
        MessageBox.Show(String.Format(Properties.Resources.IdsCannotOpenFile, fileName, error.Message), "Batch Maker", MessageBoxButtons.OK, MessageBoxIcon.Error);
        return false;
      }

      // The file was readable, and seemed to be a format file
      return true;
    }

    // Refreshes the default printer in case it has changed since this dialog
    // was displayed last.
    private void RefreshDefaultPrinter()
    {
      // A new PrinterSettings instance starts out naming the current system default printer, so
      // creating one reads the latest default.
      PrinterSettings settings = new PrinterSettings();
      DefaultPrinter = settings.PrinterName;
    }

    // Initialize the components of this form
    private void InitializeControls()
    {
      //////////////////////////////
      // Initialize Children Controls

      // Store a dataset so that data can be displayed in the grid
      subStringsGridControl.Dock = DockStyle.Fill;
      queryPromptsGridControl.Dock = DockStyle.Fill;

      // If there are errors with the substrings or query prompts, we gray-out
      // the grids and show the error message
      subStringsErrorLabel.Dock = DockStyle.Fill;
      queryPromptsErrorLabel.Dock = DockStyle.Fill;

      // Set the dock of the panels inside the grids so that the user can
      // resize them
      panel1.AutoSize = false;
      panel1.Dock = DockStyle.Fill;
      panel2.AutoSize = false;
      panel2.Dock = DockStyle.Fill;

      // Initialize the combo-box for "prompting"
      promptingComboBox.Items.Clear();
      promptingComboBox.Items.Add(new ComboBoxItem<bool>(Properties.Resources.IdsEnabled, true));
      promptingComboBox.Items.Add(new ComboBoxItem<bool>(Properties.Resources.IdsDisabled, false));

      // Initialize the combo-box for actions
      actionComboBox.Items.Clear();
      actionComboBox.Items.Add(new ComboBoxItem<MediaHandlingAction>(Properties.Resources.IdsUseDriverSettings, MediaHandlingAction.btMHDriverSettings));
      actionComboBox.Items.Add(new ComboBoxItem<MediaHandlingAction>(Properties.Resources.IdsPageBreak, MediaHandlingAction.btMHPageBreak));
      actionComboBox.Items.Add(new ComboBoxItem<MediaHandlingAction>(Properties.Resources.IdsPause, MediaHandlingAction.btMHPause));
      actionComboBox.Items.Add(new ComboBoxItem<MediaHandlingAction>(Properties.Resources.IdsWaitForLabelTakenSensor, MediaHandlingAction.btMHWaitForLabelTakenSensor));
      actionComboBox.Items.Add(new ComboBoxItem<MediaHandlingAction>(Properties.Resources.IdsCut, MediaHandlingAction.btMHCut));
      actionComboBox.Items.Add(new ComboBoxItem<MediaHandlingAction>(Properties.Resources.IdsCutAndPause, MediaHandlingAction.btMHCutAndPause));

      // Initialize the combo-box of occurrences
      occurrenceComboBox.Items.Clear();
      occurrenceComboBox.Items.Add(new ComboBoxItem<MediaHandlingOccurrence>(Properties.Resources.IdsAtEndOfPrintJob, MediaHandlingOccurrence.btMHAtEndOfPrintJob));
      occurrenceComboBox.Items.Add(new ComboBoxItem<MediaHandlingOccurrence>(Properties.Resources.IdsAfterEveryPage, MediaHandlingOccurrence.btMHAfterEveryPage));
      occurrenceComboBox.Items.Add(new ComboBoxItem<MediaHandlingOccurrence>(Properties.Resources.IdsAfterEveryRecord, MediaHandlingOccurrence.btMHAfterEveryRecord));
      occurrenceComboBox.Items.Add(new ComboBoxItem<MediaHandlingOccurrence>(Properties.Resources.IdsAfterIdenticalCopies, MediaHandlingOccurrence.btMHAfterIdenticalCopies));
      occurrenceComboBox.Items.Add(new ComboBoxItem<MediaHandlingOccurrence>(Properties.Resources.IdsAfterDataChange, MediaHandlingOccurrence.btMHAfterDataChange));
      occurrenceComboBox.Items.Add(new ComboBoxItem<MediaHandlingOccurrence>(Properties.Resources.IdsAfterSpecifiedNumberOfLabels, MediaHandlingOccurrence.btMHAfterNumberOfLabels));

      // Initialize the combo-box of data items
      dataItemTypeComboBox.Items.Clear();
      dataItemTypeComboBox.Items.Add(new ComboBoxItem<MediaHandlingDataItemType>(Properties.Resources.IdsDatabaseField, MediaHandlingDataItemType.btMHDatabaseField));
      dataItemTypeComboBox.Items.Add(new ComboBoxItem<MediaHandlingDataItemType>(Properties.Resources.IdsNamedSubstring, MediaHandlingDataItemType.btMHNamedSubString));
      dataItemTypeComboBox.Items.Add(new ComboBoxItem<MediaHandlingDataItemType>(Properties.Resources.IdsLabelObjectString, MediaHandlingDataItemType.btMHNamedObject));
    }

    // Initialize the tools menu.
    private void InitializeToolsMenu()
    {
      // Refresh the Bartender licensing registry information.
      BarTenderLicensingRegistryInfo.Refresh();

      // Initialize the tools menu (so to enable/disable items based on
      // installed applications).
      UiHelper.InitializeToolsMenuItem(barTenderToolStripMenuItem, "BarTend.exe");
      UiHelper.InitializeToolsMenuItem(commanderToolStripMenuItem, "Cmdr.exe");
      UiHelper.InitializeToolsMenuItem(printerMaestroToolStripMenuItem, "Maestro.exe");
      UiHelper.InitializeToolsMenuItem(reprintConsoleToolStripMenuItem, "ReprintConsole.exe");
      UiHelper.InitializeToolsMenuItem(historyExplorerToolStripMenuItem, "HistoryExplorer.exe");
      UiHelper.InitializeToolsMenuItem(librarianToolStripMenuItem, "Librarian.exe");
      UiHelper.InitializeToolsMenuItem(securityCenterToolStripMenuItem, "SecurityCenter.exe");
      UiHelper.InitializeToolsMenuItem(licenseServerToolStripMenuItem, "SLS.exe");
      UiHelper.InitializeToolsMenuItem(systemDatabaseSetupToolStripMenuItem, "SystemDatabaseSetup.exe");
      UiHelper.InitializeToolsMenuItem(lanleTiaToolStripMenuItem, "LanleTia.exe");
    }

    // Sets "checkout" enable/disable menu item
    private void UpdateFileMenu()
    {
      // For a new, unsaved batch, check-in is hidden. For an existing file it is shown only for
      // repository documents, and enabled only while the file is checked out.
      if (String.IsNullOrEmpty(m_currentFileName))
      {
        // No file at all - New
        saveAndCheckInToolStripMenuItem.Visible = false;
        saveAndCheckInToolStripMenuItem.Enabled = false;
      }
      else
      {
        string nonUncPath = LibrarianSupport.Instance.GetFileName(m_currentFileName);

        // If this is a file from the repository, then enable "checkout" menu
        saveAndCheckInToolStripMenuItem.Visible = (RepositoryClientSupport.GetPathType(nonUncPath) == RepositoryClientSupport.PathType.VaultBased);
        // and only if this file is already checked out.
        saveAndCheckInToolStripMenuItem.Enabled = LibrarianSupport.Instance.IsCheckedOut(nonUncPath);
      }

    }

    // Under certain conditions we should remove the help menu items
    private void InitializeHelpMenu()
    {
      bool canShowTechSupport = HelpUtility.CanShowTechSupport;
      bool isSysInfoInstalled = SeagullAppManager.IsInstalled("SysInfo.exe");
      bool isSupportCollectorInstalled = SeagullAppManager.IsInstalled("SupportCollector.exe");

      techSupportToolStripMenuItem.Visible = canShowTechSupport;
      systemInfoToolStripMenuItem.Visible = isSysInfoInstalled;
      sendInformationToSupportToolStripMenuItem.Visible = isSupportCollectorInstalled;
      // The separator is shown only when at least one of the items it groups is visible.
      toolStripSeparator10.Visible = canShowTechSupport || isSysInfoInstalled || isSupportCollectorInstalled;
    }

    #endregion // Private Helper Methods

    #region Keyboard/Text Filtering

    // In an International environment some characters have alternate
    // representations with different character codes, so these characters
    // need to be special cased.

    // Returns TRUE if the specified character is one of the hyphen
    // characters that is recognized as being valid within a URL
    private bool IsHyphen(char ch)
    {
      if ((ch == '-') ||
        (ch == '\x00AD') ||
        (ch == '\x058A') ||
        (ch == '\x1806') ||
        (ch == '\x2010') ||
        (ch == '\x2011') ||
        (ch == '\x30A0') ||
        (ch == '\xFE63') ||
        (ch == '\xFF0D'))
      {
        return true;
      }
      return false;
    }

    // Returns TRUE if the specified character is one of the decimal
    // characters that is recognized as being valid within a URL
    private bool IsDecimal(char ch)
    {
      if ((ch == '.') ||
        (ch == '\x066B') ||
        (ch == '\x2396'))
      {
        return true;
      }
      return false;
    }

    // Returns TRUE if the specified character is one of the comma characters
    // that is recognized as being valid within a URL
    private bool IsComma(char ch)
    {
      if ((ch == ',') ||
        (ch == '\x0326') ||
        (ch == '\x055D') ||
        (ch == '\x060C') ||
        (ch == '\x3001') ||
        (ch == '\xFE50') ||
        (ch == '\xFE51') ||
        (ch == '\xFF0C') ||
        (ch == '\xff64'))
      {
        return true;
      }
      return false;
    }

    // Returns TRUE if the specified character is one of the paren characters
    // that is recognized as being valid within a URL
    private bool IsParens(char ch)
    {
      if ((ch == '(') ||
        (ch == ')'))
      {
        return true;
      }
      return false;
    }

    #endregion // Keyboard/Text Filtering

    #region Layout and Registry

    // Saves the layout to the registry
    private void SaveLayout()
    {
      try
      {
        // Layout saving is best effort. Any registry failure is swallowed so that closing the form
        // is never blocked.
        RegistryKey userKey = Registry.CurrentUser.CreateSubKey(LayoutPath);
        userKey.SetValue(LayoutWindowState, (int)WindowState);

        // When maximized or minimized the current bounds are not the user's window size, so
        // RestoreBounds is stored instead. That way reopening in Normal state gets a sensible
        // rectangle.
        if (WindowState == FormWindowState.Normal)
        {
          userKey.SetValue(LayoutLeft, Left);
          userKey.SetValue(LayoutTop, Top);
          userKey.SetValue(LayoutWidth, Width);
          userKey.SetValue(LayoutHeight, Height);
        }
        else
        {
          userKey.SetValue(LayoutLeft, RestoreBounds.Left);
          userKey.SetValue(LayoutTop, RestoreBounds.Top);
          userKey.SetValue(LayoutWidth, RestoreBounds.Width);
          userKey.SetValue(LayoutHeight, RestoreBounds.Height);
        }

        // Store the splitter distance
        userKey.SetValue(LayoutSplitterDistance, splitContainer1.SplitterDistance);

        // Save the grids
        subStringsGridView.SaveLayoutToRegistry(LayoutSubStrings);
        queryPromptsGridView.SaveLayoutToRegistry(LayoutQueryPrompts);
      }
      catch
      {
      }
    }

    // Loads the layout from the registry
    private void LoadLayout()
    {
      try
      {
        RegistryKey userKey = Registry.CurrentUser.CreateSubKey(LayoutPath);
        // A missing value makes the unboxing cast throw, which the empty catch swallows. On first
        // run, or after a partial save, the form therefore keeps its designer defaults, and any
        // assignments made before the failing read stay in effect.
        FormWindowState wndState = (FormWindowState)userKey.GetValue(LayoutWindowState);

        // If the window state was minmized, then assume it was restored
        if (wndState == FormWindowState.Minimized)
          wndState = FormWindowState.Normal;

        int left = (int)userKey.GetValue(LayoutLeft);
        int top = (int)userKey.GetValue(LayoutTop);
        int height = (int)userKey.GetValue(LayoutHeight);
        int width = (int)userKey.GetValue(LayoutWidth);

        // Get the splitter distance between the top and bottom part of the form
        int splitterDistance = (int)userKey.GetValue(LayoutSplitterDistance);

        // Note the special handling of minimized state.
        WindowState = FormWindowState.Normal; // Set to normal state prior to restoring position
        Left = left;
        Top = top;
        Height = height;
        Width = width;

        // The saved state is applied only after the Normal bounds are set. Doing it the other way
        // round would make the stored Left/Top/Width/Height become the restore bounds of a
        // maximized window instead of its current size.
        WindowState = wndState; // Now set our WindowState (which may be maximized or minimized, as recorded)

        // The StartPosition is only applied at first window launch, and it
        // defeats our restored settings, so set this to reflect the fact that
        // including the Normal size and location in the Layout settings.
        StartPosition = FormStartPosition.Manual;

        // Set the splitter distance
        splitContainer1.SplitterDistance = splitterDistance;

        // Set the two grid layouts
        subStringsGridView.RestoreLayoutFromRegistry(LayoutSubStrings);
        queryPromptsGridView.RestoreLayoutFromRegistry(LayoutQueryPrompts);
      }
      catch
      {
      }
    }

    #endregion // Layout and Registry

    #region Media Handling Controls

    // Enables or disables the media-handling controls
    private void EnableMediaHandlingControls()
    {
      // Enable or disable all of the controls in the media handling group
      actionLabel.Enabled = mediaHandlingCheckBox.Checked;
      actionComboBox.Enabled = mediaHandlingCheckBox.Checked;

      occurrenceLabel.Enabled = mediaHandlingCheckBox.Checked;
      occurrenceComboBox.Enabled = mediaHandlingCheckBox.Checked;

      dataItemTypeLabel.Enabled = mediaHandlingCheckBox.Checked;
      dataItemTypeComboBox.Enabled = mediaHandlingCheckBox.Checked;

      dataItemLabel.Enabled = mediaHandlingCheckBox.Checked;
      dataItemComboBox.Enabled = mediaHandlingCheckBox.Checked;

      numberOfLabelsLabel.Enabled = mediaHandlingCheckBox.Checked;
      numberOfLabelsNumericUpDown.Enabled = mediaHandlingCheckBox.Checked;

      ignoreCaseCheckBox.Enabled = mediaHandlingCheckBox.Checked;
    }

    #endregion // Media Handling Controls

    #region BarTender Service

    private void barTenderBackgroundWorker_DoWork(object sender,
      System.ComponentModel.DoWorkEventArgs e)
    {
      // The parent window is set before Initialize so that any UI raised during initialization has
      // an owner. This work runs on a background-worker thread rather than the UI thread.
      TaskManagerSingleton.ParentWindow = m_parentWindow;
      TaskManagerSingleton.Initialize();
    }

    #endregion // BarTender Service

    #region IModifyAllowed Members

    /// <summary>
    /// Whether modification of existing BarTender script or format file is allowed.
    /// If modification is not allowed, and the file needs to be checked out and
    /// presently isn't, we automatically checkout the file on the user's behalf, in case
    /// checkout is permitted by the policies of the file location the user is working in.
    /// In evaluating the file's check-out state we use a conservative approach, indicating
    /// "not Editable" if we are not able to reach the Librarian to get the check-out state,
    /// or if we are unable to check out the file (due to file Access policies).
    /// </summary>
    /// <returns>value indicating whether modification of script is allowed</returns>
    public bool IsModifyInteractionAllowed()
    {
      bool uiDisplayed;
      IsModifyAllowed(out uiDisplayed);
      // This reports "allowed" only when no UI was shown. Its result ignores whether
      // CheckOutIfNeeded actually succeeded.
      return !uiDisplayed;
    }

    /// <summary>
    /// Whether modification of the script is allowed.
    /// If modification is not allowed, and the file needs to be checked out and
    /// presently isn't, we automatically checkout the file on the user's behalf, in case
    /// checkout is permitted by the policies of the file location the user is working in.
    /// In evaluating the file's check-out state we use a conservative approach, indicating
    /// "not Editable" if we are not able to reach the Librarian to get the check-out state,
    /// or if we are unable to check out the file (due to file Access policies).
    /// </summary>
    /// <returns>value indicating whether modification of script is allowed</returns>
    public bool IsModifyAllowed()
    {
      bool uiDisplayed;
      return IsModifyAllowed(out uiDisplayed);
    }

    private bool IsModifyAllowed(out bool uiDisplayed)
    {
      uiDisplayed = false;

      // A null current file means an unsaved new batch. Nothing can be checked out, so editing is
      // always permitted.
      if (m_currentFileName == null)
        return true; // we're editing a new file

      string fileName = LibrarianSupport.Instance.GetFileName(m_currentFileName);
      return LibrarianSupport.Instance.CheckOutIfNeeded(fileName, this.Handle, out uiDisplayed);
    }

    #endregion // IModifyAllowed Members

    #region IMessageFilter Members

    /// <summary>
    /// Preprocess and filter a message before it is dispatched. Don't allow mouse events to do anything.
    /// </summary>
    public bool PreFilterMessage(ref System.Windows.Forms.Message m)
    {
      // Verify that this event is for this window.
      TabPage selectedTabPage = tabControl.SelectedTab;
      // Messages are only examined while focus is inside the selected tab. Returning false
      // elsewhere lets menus, toolbars and other windows behave normally.
      if (!selectedTabPage.ContainsFocus)
        return false;

      // If a mouse event, look at its position.
      if (m.Msg >= 0x201 && m.Msg < 0x20E) // mouse event
      {
        // Get the mouse position and check whether it's over our web page tab.
        Point mousePos = Cursor.Position;
        Rectangle selectedTabPageBounds = selectedTabPage.RectangleToScreen(selectedTabPage.ClientRectangle);
        bool isMouseOverSelectedTab = selectedTabPageBounds.Contains(mousePos);
        if (isMouseOverSelectedTab)
        {
          // For the label tab, don't filter out mouse events over the preview control, which allows it to
          // handle scrolling the label.
          if (selectedTabPage == labelTabPage)
          {
            Rectangle previewBounds = previewControl.RectangleToScreen(previewControl.ClientRectangle);
            if (previewBounds.Contains(mousePos))
              return false; // let it through
          }
          // The interaction check may attempt a check-out, and it blocks the click whenever any UI
          // was displayed during that check. So even a successful check-out that showed a prompt
          // swallows the triggering click.
          bool modifyIsAllowed = IsModifyInteractionAllowed();
          if (!modifyIsAllowed) // filter out the mouse events for the web page; also give the label tab the focus so they can't click on e.g. BarTender settings
            tabControl.Focus(); // Give the non-web-page input controls focus
          return !modifyIsAllowed; // Filter out events, so web page can't see them
        }
      }
      return false;
    }

    #endregion // IMessageFilter Members

    #region Recently used files

    // Initialize the MRU Menu
    private void InitializeMru()
    {
      try
      {
        // The recent-files list is capped at 5 entries. Construction failures are swallowed,
        // leaving m_mruMenu null, and the add and remove helpers then fail silently.
        m_mruMenu = new MruStripMenuInline(fileToolStripMenuItem, recentFileToolStripMenuItem, recentFileToolStripMenuItem_Click, MruRegistryPath, 5);
      }
      catch { }
    }

    // Add the specified file to the set of recently-used files
    private void AddFileToMru(string fileName)
    {
      try
      {
        m_mruMenu.AddFile(LibrarianSupport.Instance.GetDisplayPath(fileName));
        m_mruMenu.SaveToRegistry();
      }
      catch { }
    }

    // Remove the specified file from the set of recently-used files
    private void RemoveFileFromMru(string fileName)
    {
      try
      {
        m_mruMenu.RemoveFile(LibrarianSupport.Instance.GetDisplayPath(fileName));
        m_mruMenu.SaveToRegistry();
      }
      catch { }
    }

    #endregion // Recently used files


    #region Load/Save

    /// <summary>
    /// Save the document to the specified stream, in preparation to being saved.
    /// </summary>
    /// <param name="stream">Stream to write the script to</param>
    private void SaveScriptTextToStream(Stream stream)
    {
      try
      {
        // Store the current settings into the selected item (if any) so that we
        // can save them completely
        SavePrintProperties(true);

        if (formatsList.Items.Count > 0)
        {
          // The Prints array is filled only for serialization, from the Tag of each list item in
          // display order. The finally block clears it again, so the in-memory script never holds
          // stale references between saves.
          Commands[0].Prints = new XmlScriptCommandPrint[formatsList.Items.Count];
          for (int i = 0; i < formatsList.Items.Count; i++)
          {
            Commands[0].Prints[i] = ((CommandItem)(formatsList.Items[i].Tag)).PrintCommand;
          }
        }

        XmlScript.Serialize(Script, stream);
      }
      finally
      {
        // With no list items the array is neither filled nor cleared here, so any Prints already
        // set on Commands[0] are left untouched.
        if (formatsList.Items.Count > 0)
        {
          Commands[0].Prints = null;
        }
      }
    }

    // Loads the document from the specified stream, as part of opening a document
    private bool LoadScriptTextFromStream(Stream stream)
    {
      XmlScript newScript = XmlScript.Deserialize(stream, true);
      // The stream is deserialized before Clear, so a parse exception leaves the current batch
      // intact.
      Clear();
      return LoadScript(newScript);
    }

    internal bool LoadFile()
    {
      try
      {
        // If we're working in the repository, check whether the file exists first.
        bool isVaultBased = (RepositoryClientSupport.GetPathType(this.OpenFileDialog.FileName) == RepositoryClientSupport.PathType.VaultBased);
        // For repository paths, existence is checked up front so that a missing document produces
        // a file-not-found message. The catch block below then removes it from the recent-files
        // list.
        if (isVaultBased && !LibrarianSupport.Instance.Exists(this.OpenFileDialog.FileName))
        {
          string message = String.Format(Properties.Resources.IdsFileNotFound, this.OpenFileDialog.FileName);
          throw new Exception(message);
        }

        // Get non-UNC path (and a local copy, if working in the repository, which updates the read-only status for us.
        string fileName = LibrarianSupport.Instance.GetFileSystemPath(this.OpenFileDialog.FileName, true, true, true);
        // A null path means no local copy could be obtained, presumably because the user
        // cancelled. The method returns quietly without the error message or any MRU removal.
        if (fileName == null)
          return false;

        // Read the file
        bool settingsRead = true;
        using (Stream stream = new FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read))
        {
          settingsRead = LoadScriptTextFromStream(stream);
        }

        // Release previously open file
        string previousFilename = LibrarianSupport.Instance.GetFileName(m_currentFileName);
        // The previous document is released only after the new one has loaded successfully, and
        // only if it is a different path (compared case-insensitively), so reopening the same file
        // keeps its hold.
        if (!string.IsNullOrEmpty(previousFilename) && !previousFilename.Equals(OpenFileDialog.FileName, StringComparison.InvariantCultureIgnoreCase))
        {
          LibrarianSupport.Instance.Release(previousFilename);
        }
        m_currentFileName = fileName;

        // Select the first element in the list-view (there will always be at
        // least one element)
        if (formatsList.Items.Count > 0)
          formatsList.Items[0].Selected = true;

        // Set our state so that the list of recently-used files is accurate.
        Modified = false;
        UpdateTitle();
        AddFileToMru(OpenFileDialog.FileName);
        SaveBatFileInitDirectory();

        // A false result still leaves the batch open. The user only gets a warning that some
        // settings could not be read.
        if (!settingsRead)
        {
          SeagullMessage.Show(this, SeagullMessage.MsgNum.CannotReadFormatFileSettings, OpenFileDialog.FileName);
        }

        // Potentially enable tab page activity validation.
        ValidateTabPageActivity = isVaultBased;
      }
      catch (Exception ex)
      {
        SeagullMessage.Show(this, SeagullMessage.MsgNum.CannotOpenFileError, OpenFileDialog.FileName, ex.Message);
        RemoveFileFromMru(OpenFileDialog.FileName);

        // Throw the file away
        return false;
      }
      return true;
    }

    public bool ValidateTabPageActivity
    {
      set
      {
        if (value)
        {
          // The flag makes repeated sets idempotent, so the filter is never registered twice or
          // removed when it was never added.
          if (!m_validatingTabPageActivity)
          {
            System.Windows.Forms.Application.AddMessageFilter(m_mouseFilter);
            m_validatingTabPageActivity = true;
          }
        }
        else
        {
          if (m_validatingTabPageActivity)
          {
            System.Windows.Forms.Application.RemoveMessageFilter(m_mouseFilter);
            m_validatingTabPageActivity = false;
          }
        }
      }
    }

    private void SaveBatFileInitDirectory()
    {
      RegistryKey userKey = Registry.CurrentUser.CreateSubKey(BatchFilesPath);
      string initialDirectory = null;
      if (RepositoryClientSupport.GetPathType(this.OpenFileDialog.FileName) == RepositoryClientSupport.PathType.Local)
      {
        initialDirectory = Path.GetDirectoryName(this.OpenFileDialog.FileName);
      }
      else
      {
        string filename = this.OpenFileDialog.FileName;
        // Repository paths are separated by '/', so Path.GetDirectoryName is not used. For
        // example, "x/y/b.btbat" keeps "x/y/", including the trailing slash. With no slash at all,
        // LastIndexOf returns -1 and the result is an empty string.
        initialDirectory = filename.Substring(0, filename.LastIndexOf('/') + 1);
      }
      userKey.SetValue(BtBatInitialDirKey, initialDirectory);
      userKey.Close();
    }

    private string GetBatFileInitDirectory()
    {
      string batInitialDir = string.Empty;
      try
      {
        RegistryKey userKey = Registry.CurrentUser.CreateSubKey(BatchFilesPath);
        batInitialDir = userKey.GetValue(BtBatInitialDirKey) as string;
        userKey.Close();
        // A null value means nothing has been stored yet, so the configured location is used. Any
        // registry exception leaves whatever value was already assigned: the empty string, or a
        // partially read value.
        if (batInitialDir == null)
        {
          // Set the location to the current vault location / default path
          batInitialDir = LocationManager.GetLocation("BarTender", "BarTender Batch Files");
        }
      }
      catch { }

      return batInitialDir;
    }

    private void SaveBtwFileInitDirectory()
    {
      RegistryKey userKey = Registry.CurrentUser.CreateSubKey(BatchFilesPath);
      string initialDirectory = null;
      if (RepositoryClientSupport.GetPathType(OpenBtFileDialog.FileName) == RepositoryClientSupport.PathType.Local)
      {
        initialDirectory = Path.GetDirectoryName(this.OpenBtFileDialog.FileName);
      }
      else
      {
        string filename = this.OpenBtFileDialog.FileName;
        initialDirectory = filename.Substring(0, filename.LastIndexOf('/') + 1);
      }
      userKey.SetValue(BtwInitialDirKey, initialDirectory);
      userKey.Close();
    }

    private string GetBtwFileInitDirectory()
    {
      string btwInitialDir = string.Empty;
      try
      {
        RegistryKey userKey = Registry.CurrentUser.CreateSubKey(BatchFilesPath);
        btwInitialDir = userKey.GetValue(BtwInitialDirKey) as string;
        userKey.Close();
        if (btwInitialDir == null)
        {
          // Set the location to the current vault location / default path
          btwInitialDir = LocationManager.GetLocation("BarTender", "Label Formats");
        }
      }
      catch { }

      return btwInitialDir;
    }

    // attempt to save under the current filename, prompting the user if needed
    // discards the changes if no file name is known
    private void SaveFile(SubmitType submitType)
    {
      Cursor prevCursor = Cursor.Current;
      try
      {
        // alter the stored filename to account for vault versions if needed
        string fileName = SaveFileDialog.FileName;

        // get the fileName that's at the file system path to save our file.
        string fileSysPath = LibrarianSupport.Instance.GetFileSystemPath(fileName);

        Cursor.Current = Cursors.WaitCursor;

        // save to the local directory (but don't submit to the Librarian just yet - that happens below)
        using (Stream stream = new FileStream(fileSysPath, System.IO.FileMode.Create, System.IO.FileAccess.Write))
        {
          SaveScriptTextToStream(stream);
        }

        if (RepositoryClientSupport.GetPathType(fileName) == RepositoryClientSupport.PathType.VaultBased)
        {
          // We are saving changes to a file over the repository, so check the properties first.
          if (!LibrarianSupport.Instance.ValidateCurrentProperties(ref fileName, true))
            return; // user cancelled save operation

          if (!fileName.Equals(SaveFileDialog.FileName))
          {
            if (String.IsNullOrEmpty(fileName))
            {
              // If validation of the new vault-based filename indicates it is no longer vault-based, then just call SaveAs.
              SaveAs();
              return; // Just delegate this to SaveAs(), since we are, in effect, converting the document to local.
            }
            else
            {
              // Focus on what's been changed in the dialog
              SaveFileDialog.FileName = fileName;
            }
          }

          bool isNewVersion = false;
          // If the submit fails, the method returns early, so Modified stays true and Save()
          // reports failure to its caller.
          if (!LibrarianSupport.Instance.Submit(fileName, fileSysPath, this.Handle, submitType, ref isNewVersion))
            return; // The file wasn't saved in the repository, so keep the one on the local system.

          if (!isNewVersion)  // for file version save, the file is already flagged, so don't bother doing anything
          {
            ValidateTabPageActivity = true;
          }
        }

        // Release previously open file
        string previousFilename = LibrarianSupport.Instance.GetFileName(m_currentFileName);
        // m_currentFileName is switched to the new file-system path only when the target differs
        // from the previous file, and the old document is released afterwards.
        if (string.IsNullOrEmpty(previousFilename) || !fileName.Equals(previousFilename, StringComparison.InvariantCultureIgnoreCase))
        {
          m_currentFileName = fileSysPath;
          if (!string.IsNullOrEmpty(previousFilename))
          {
            LibrarianSupport.Instance.Release(previousFilename);
          }
        }

        // No longer modified since last save
        Modified = false;
        UpdateTitle();

        // Add this file to the set of recently-used files
        AddFileToMru(SaveFileDialog.FileName);
      }
      catch (Exception ex)
      {
        SeagullMessage.Show(this, SeagullMessage.MsgNum.CannotSaveFileError, SaveFileDialog.FileName, ex.Message);
      }
      finally
      {
        Cursor.Current = prevCursor;
      }
    }

    /// <summary>
    /// Attempts to save under the current filename, prompting if needed.
    /// As a convenience, if this is a new document, we provide a Save As prompt first.
    /// However, this is not the same as Save As; only the behavior of save is covered here.
    /// </summary>
    /// <returns>True if the save operation succeeded, or if it is not needed; false if the user cancelled out of a prompt</returns>
    private bool Save()
    {
      if (m_currentFileName == null)
      {
        // This is a new document; give the user a Save As prompt before trying to complete whatever action we need to perform.
        // No message, though, since the user should assume since it's new, it will have to be saved.
        SaveAs();
      }
      else
      {
        SaveFileDialog.FileName = LibrarianSupport.Instance.GetDisplayPath(m_currentFileName);
        SaveFile(SubmitType.ExistingVersion);
      }
      // Success is inferred from the Modified flag, since SaveFile and SaveAs report errors
      // themselves and return nothing. A cancelled Save As leaves Modified set.
      return !Modified;
    }

    /// <summary>
    /// Attempts to save and check in, checking whether local changes are to be kept if needed.
    /// </summary>
    private void SaveAndCheckIn()
    {
      this.SaveFileDialog.FileName = LibrarianSupport.Instance.GetDisplayPath(this.m_currentFileName);
      SaveFile(SubmitType.CheckIn);
    }

    // save under a new filename
    private void SaveAs()
    {
      if (String.IsNullOrEmpty(SaveFileDialog.InitialDirectory) || !SeagullDirectory.Exists(SaveFileDialog.InitialDirectory))
        SaveFileDialog.InitialDirectory = GetBatFileInitDirectory();

      SaveFileDialog.OverwritePrompt = true;
      SaveFileDialog.CreatePrompt = false;
      DialogResult result = SaveFileDialog.Save();
      if (result == DialogResult.OK)
      {
        SubmitType submitType;
        // The choice made in the vault overwrite prompt decides how the save is submitted.
        // Anything unrecognized is treated as saving over the existing version.
        switch (SaveFileDialog.VaultOverwriteResult)
        {
          case VaultOverwritePrompt.VaultDialogResults.CheckedIn: submitType = SubmitType.CheckIn; break;
          case VaultOverwritePrompt.VaultDialogResults.NewRevision: submitType = SubmitType.NewVersion; break;
          default: submitType = SubmitType.ExistingVersion; break;
        }
        SaveFile(submitType);
      }
    }

    private void MainForm_Load(object sender, EventArgs e)
    {
      try
      {
        // Update our list of printers in case it has changed since this dialog
        // displayed last.
        RefreshDefaultPrinter();

        if (FileToOpen != null)
        {
          // A file was specified to open in the constructor
          OpenFileDialog.FileName = FileToOpen;

          // Load the specified file, but if it could not be loaded, start a new one
          if (!LoadFile())
            NewScript();
        }
        else
          NewScript();

        // Get a sorted list of printers and paste them into our control.
        string[] installedPrinters = new string[PrinterSettings.InstalledPrinters.Count];
        // Copied through ICollection, whose CopyTo Mono implements (its typed CopyTo throws).
        ((System.Collections.ICollection)PrinterSettings.InstalledPrinters).CopyTo(installedPrinters, 0);
        // The natural ordering sorts embedded numbers by value, so "Printer 2" comes before
        // "Printer 10".
        Array.Sort(installedPrinters, new NaturalStringComparer());
        foreach (string installedPrinter in installedPrinters)
          specifyPrinterComboBox.Items.Add(installedPrinter);

        // Connect to the Label Format Thumbnail Generator
        LabelFormatThumbnail.Generated += new EventHandler<LabelFormatThumbnailEventArgs>(LabelFormatThumbnail_Generated);
        LabelFormatThumbnail.Error += new EventHandler<LabelFormatThumbnailEventArgs>(LabelFormatThumbnail_Error);
      }
      finally
      {
        // Close the splash screen (after the whole form is loaded)
        Splash.Instance.Close();

        // Last put the main form into the Active state
        //
        // When the form is first displayed, it gets the focus, but to let the user
        // to use the keyboard to navigate in this application, we need to make the
        // form active also. This makes the label to look "annoying", as it gets the
        // focus, but the form is not active (on the first insert operation) - the user
        // needs to click on the label if they want to get the inserted label in focus.
        Activate();
      }
    }

    private void MainForm_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
    {
      //
      // Store all of the form's settings in the registry
      //

      if (!SaveAndContinue())
        e.Cancel = true;
      else
      {
        SaveLayout();

        // Stop Background threads from running.
        TaskManagerSingleton.DeleteInstance();
      }
    }

    private void MainForm_Activated(object sender, EventArgs e)
    {
      // We Save and Restore this setting since the formatsList_SelectedIndexChanged
      // event needs to capture values modified when the form loses focus.
      // However PasteToolStripButton.Enabled is dependant on that caputre occuring.
      // By only enabeling it on Activated we avoid all the problems of reenter
      // and can more efficiently use the CanPaste() call as well.
      pasteToolStripButton.Enabled = CanPaste();
    }

    private void OnToolsMenuOpening(object sender, EventArgs e)
    {
      InitializeToolsMenu();
    }

    #endregion
    #region OnPreviewUpdated Handler

    // Handles the Label Format Thumbnail Generator complete event
    private void LabelFormatThumbnail_Generated(object sender, LabelFormatThumbnailEventArgs e)
    {
      // Thumbnail events can arrive on worker threads. The handler is marshalled with a
      // synchronous Invoke so that the preview control is touched only on the UI thread.
      if (!InvokeRequired)
      {
        OnPreviewGenerated(e);
      }
      else
      {
        OnPreviewUpdatedDelegate onPreviewGeneratedDelegate = new OnPreviewUpdatedDelegate(OnPreviewGenerated);
        object[] eArray = { e };
        Invoke(onPreviewGeneratedDelegate, eArray);
      }
    }

    // Handles the Label Format Thumbnail Generator error event
    private void LabelFormatThumbnail_Error(object sender, LabelFormatThumbnailEventArgs e)
    {
      if (!InvokeRequired)
      {
        OnPreviewGenerated(e);
      }
      else
      {
        OnPreviewUpdatedDelegate onPreviewGeneratedDelegate = new OnPreviewUpdatedDelegate(OnPreviewGenerated);
        object[] eArray = { e };
        Invoke(onPreviewGeneratedDelegate, eArray);
      }
    }

    // Handles the thumbnail generation from various threads
    private void OnPreviewGenerated(LabelFormatThumbnailEventArgs e)
    {
      CommandItem changeCommandItem = SelectedCommandItem;
      // Results for an entry that is no longer selected are dropped, so a late thumbnail never
      // replaces the preview of the current selection.
      if (e.CommandItem == changeCommandItem)
      {
        changeCommandItem.Thumbnail = e.Image;
        // If an image was generated, show it; otherwise show the messages
        if (e.Image != null)
        {
          previewControl.SetImage(e.Image);
        }
        else
        {
          previewControl.SetImageUnavailable(e.Messages);
        }
      }
    }

    #endregion
    #region UI Event Handling

    #region Label Format Thumbnail

    // Browses for a BarTender Label Format file for the Label Format Thumbnail
    private void browseBtFormatButton_Click(object sender, System.EventArgs e)
    {
      try
      {
        // The dialog's starting folder is derived from the typed text on a best-effort basis.
        // Invalid path text throws and is ignored, leaving the previous directory.
        OpenBtFileDialog.InitialDirectory = Path.GetDirectoryName(Path.GetFullPath(btFormatNameText.Text));
      }
      catch { }
      OpenBtFileDialog.FileName = Path.GetFileName(btFormatNameText.Text);

      DialogResult result = OpenBtFileDialog.Open();
      if (result == DialogResult.OK)
        btFormatNameText.Text = OpenBtFileDialog.FileName;
    }

    // Handles keypress for btFormattedNameText
    private void btFormatNameText_KeyPress(object sender, KeyPressEventArgs e)
    {
      foreach (char invalidPathChar in _invalidPathChars)
        if (e.KeyChar == invalidPathChar)
          e.Handled = true;
    }

    // Handle text-modified to remove invalid filename chars.
    // Even though we disabled some chars in the keypress code, we need to do
    // this anyway in case the text was pasted in from via the clipboard.
    private void btFormatNameText_TextChanged(object sender, EventArgs e)
    {
      // Do not verify since we are setting the text and the SelectionStart.
      if (!LoadingProperties)
      {
        string fileName = btFormatNameText.Text;
        // Empty text is ignored entirely, so clearing the box never updates the entry's file name
        // or sets Modified.
        if (!String.IsNullOrEmpty(fileName))
        {
          foreach (char invalidPathChar in _invalidPathChars)
            fileName = fileName.Replace(new string(invalidPathChar, 1), "");

          if (fileName != btFormatNameText.Text)
          {
            // Only if the text changed.
            btFormatNameText.Text = fileName;
            // Rewriting Text re-enters this handler, but the second pass finds nothing to strip.
            // The caret is moved to the end because replacing the text resets it.
            btFormatNameText.SelectionStart = fileName.Length;
          }

          // Update the file name for the selected command.
          CommandItem selectedItem = SelectedCommandItem;
          if (selectedItem != null)
          {
            selectedItem.FileName = fileName;
            ListViewItem selectedListItem = formatsList.SelectedItem;
            if (selectedListItem != null)
              selectedListItem.Text = selectedItem.ToString();

            Modified = true;

            UpdatePreview(selectedItem, true, false);
          }
        }
      }
    }

    #endregion // Label Format Thumbnail

    #endregion // UI Event Handling

    #region Localized ComboBox helper functions

    private void SelectComboBoxItem<ItemValueType>(System.Windows.Forms.ComboBox comboBox, ItemValueType itemValue)
    {
      foreach (object item in comboBox.Items)
      {
        // Every item must be a ComboBoxItem of the same value type, or the cast throws. If no
        // value matches, the current selection is left unchanged.
        if (((ComboBoxItem<ItemValueType>)item).ItemValue.Equals(itemValue))
        {
          comboBox.SelectedItem = item;
          return;
        }
      }
    }

    #endregion
  } // End Class MainForm

} // End Namespace BatchMaker
