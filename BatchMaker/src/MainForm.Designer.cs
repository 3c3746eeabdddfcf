namespace BatchMaker
{
    partial class MainForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.menuStrip = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.newToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveAsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveAndCheckInToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.recentFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.addToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.removeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.cutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pasteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.moveUpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.moveDownToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.batchToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.runScriptToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewSourceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.barTenderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.commanderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.printerMaestroToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.reprintConsoleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.historyExplorerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.librarianToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.securityCenterToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.licenseServerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.systemDatabaseSetupToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.lanleTiaToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.techSupportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.systemInfoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sendInformationToSupportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator10 = new System.Windows.Forms.ToolStripSeparator();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.newToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.openToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.saveToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.addToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.removeToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.cutToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.copyToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.pasteToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.moveUpToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.moveDownToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
            this.runScriptToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.formatsContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.addContextMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.removeContextMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator9 = new System.Windows.Forms.ToolStripSeparator();
            this.cutContextMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.copyContextMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pasteContextMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator11 = new System.Windows.Forms.ToolStripSeparator();
            this.moveUpContextMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.moveDownContextMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.formatsList = new Seagull.Framework.Controls.FormatListView();
            this.formatColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.repeatCountPanel = new System.Windows.Forms.Panel();
            this.repeatCountLabel = new System.Windows.Forms.Label();
            this.repeatCountUpDownEx = new System.Windows.Forms.NumericUpDown();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.labelTabPage = new System.Windows.Forms.TabPage();
            this.btFormatNameLabel = new System.Windows.Forms.Label();
            this.btFormatNameText = new System.Windows.Forms.TextBox();
            this.browseBtFormatButton = new System.Windows.Forms.Button();
            this.saveAfterPrintingCheck = new System.Windows.Forms.CheckBox();
            this.previewControl = new BtSystem.UI.ObjectPanel.PreviewControl();
            this.printOptionsTabPage = new System.Windows.Forms.TabPage();
            this.overridesTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.specifyPrinterCheck = new System.Windows.Forms.CheckBox();
            this.specifyPrinterComboBox = new System.Windows.Forms.ComboBox();
            this.specifyPaperTrayCheck = new System.Windows.Forms.CheckBox();
            this.specifyPaperTrayComboBox = new System.Windows.Forms.ComboBox();
            this.identicalCopiesCheck = new System.Windows.Forms.CheckBox();
            this.identicalCopiesNumeric = new System.Windows.Forms.NumericUpDown();
            this.serializedCopiesCheck = new System.Windows.Forms.CheckBox();
            this.serializedCopiesNumeric = new System.Windows.Forms.NumericUpDown();
            this.enablePromptingCheck = new System.Windows.Forms.CheckBox();
            this.promptingComboBox = new System.Windows.Forms.ComboBox();
            this.specifyRecordRangeCheck = new System.Windows.Forms.CheckBox();
            this.specifyRecordRangeText = new System.Windows.Forms.TextBox();
            this.mediaHandlingTabPage = new System.Windows.Forms.TabPage();
            this.mediaHandlingCheckBox = new System.Windows.Forms.CheckBox();
            this.actionLabel = new System.Windows.Forms.Label();
            this.actionComboBox = new System.Windows.Forms.ComboBox();
            this.occurrenceLabel = new System.Windows.Forms.Label();
            this.occurrenceComboBox = new System.Windows.Forms.ComboBox();
            this.dataItemTypeLabel = new System.Windows.Forms.Label();
            this.dataItemTypeComboBox = new System.Windows.Forms.ComboBox();
            this.dataItemLabel = new System.Windows.Forms.Label();
            this.dataItemComboBox = new System.Windows.Forms.ComboBox();
            this.numberOfLabelsLabel = new System.Windows.Forms.Label();
            this.numberOfLabelsNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.ignoreCaseCheckBox = new System.Windows.Forms.CheckBox();
            this.subStringsTabPage = new System.Windows.Forms.TabPage();
            this.panel1 = new System.Windows.Forms.Panel();
            this.subStringsGridControl = new DevExpress.XtraGrid.GridControl();
            this.subStringsGridView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.subStringsErrorLabel = new DevExpress.XtraEditors.LabelControl();
            this.queryPromptsTabPage = new System.Windows.Forms.TabPage();
            this.panel2 = new System.Windows.Forms.Panel();
            this.queryPromptsGridControl = new DevExpress.XtraGrid.GridControl();
            this.queryPromptsGridView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.queryPromptsErrorLabel = new DevExpress.XtraEditors.LabelControl();
            this.webPageTabPage = new System.Windows.Forms.TabPage();
            this.barTenderBackgroundWorker = new System.ComponentModel.BackgroundWorker();
            this.subStringsNameGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.subStringsDefaultValueGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.subStringsOverrideGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.subStringsValueGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.queryPromptsNameGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.queryPromptsDefaultValueGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.queryPromptsOverrideGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.queryPromptsValueGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.menuStrip.SuspendLayout();
            this.toolStrip.SuspendLayout();
            this.formatsContextMenu.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.tabControl.SuspendLayout();
            this.overridesTableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            //
            // menuStrip
            //
            this.menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.fileToolStripMenuItem, this.editToolStripMenuItem, this.batchToolStripMenuItem, this.toolsToolStripMenuItem, this.helpToolStripMenuItem });
            this.menuStrip.Name = "menuStrip";
            this.fileToolStripMenuItem.Text = "&File";
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { this.newToolStripMenuItem, this.openToolStripMenuItem, this.saveToolStripMenuItem, this.saveAsToolStripMenuItem, this.saveAndCheckInToolStripMenuItem, this.toolStripSeparator1, this.recentFileToolStripMenuItem, this.toolStripSeparator2, this.exitToolStripMenuItem });
            this.newToolStripMenuItem.Text = "&New";
            this.newToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.N;
            this.newToolStripMenuItem.Click += new System.EventHandler(this.new_Click);
            this.openToolStripMenuItem.Text = "&Open...";
            this.openToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.O;
            this.openToolStripMenuItem.Click += new System.EventHandler(this.open_Click);
            this.saveToolStripMenuItem.Text = "&Save";
            this.saveToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.S;
            this.saveToolStripMenuItem.Click += new System.EventHandler(this.save_Click);
            this.saveAsToolStripMenuItem.Text = "Save &As...";
            this.saveAsToolStripMenuItem.Click += new System.EventHandler(this.saveAs_Click);
            this.saveAndCheckInToolStripMenuItem.Text = "Save and Check &In";
            this.saveAndCheckInToolStripMenuItem.Click += new System.EventHandler(this.saveAndCheckIn_Click);
            this.recentFileToolStripMenuItem.Text = "Recent Files";
            this.exitToolStripMenuItem.Text = "E&xit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exit_Click);
            this.editToolStripMenuItem.Text = "&Edit";
            this.editToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { this.addToolStripMenuItem, this.removeToolStripMenuItem, this.toolStripSeparator3, this.cutToolStripMenuItem, this.copyToolStripMenuItem, this.pasteToolStripMenuItem, this.toolStripSeparator4, this.moveUpToolStripMenuItem, this.moveDownToolStripMenuItem });
            this.addToolStripMenuItem.Text = "&Add Label Format...";
            this.addToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Insert;
            this.addToolStripMenuItem.Click += new System.EventHandler(this.add_Click);
            this.removeToolStripMenuItem.Text = "&Remove";
            this.removeToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Delete;
            this.removeToolStripMenuItem.Click += new System.EventHandler(this.remove_Click);
            this.cutToolStripMenuItem.Text = "Cu&t";
            this.cutToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.X;
            this.cutToolStripMenuItem.Click += new System.EventHandler(this.cut_Click);
            this.copyToolStripMenuItem.Text = "&Copy";
            this.copyToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.C;
            this.copyToolStripMenuItem.Click += new System.EventHandler(this.copy_Click);
            this.pasteToolStripMenuItem.Text = "&Paste";
            this.pasteToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.V;
            this.pasteToolStripMenuItem.Click += new System.EventHandler(this.paste_Click);
            this.moveUpToolStripMenuItem.Text = "Move &Up";
            this.moveUpToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Up;
            this.moveUpToolStripMenuItem.Click += new System.EventHandler(this.moveUp_Click);
            this.moveDownToolStripMenuItem.Text = "Move &Down";
            this.moveDownToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Down;
            this.moveDownToolStripMenuItem.Click += new System.EventHandler(this.moveDown_Click);
            this.batchToolStripMenuItem.Text = "&Batch";
            this.batchToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { this.runScriptToolStripMenuItem, this.viewSourceToolStripMenuItem });
            this.runScriptToolStripMenuItem.Text = "&Run Batch";
            this.runScriptToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F5;
            this.runScriptToolStripMenuItem.Click += new System.EventHandler(this.runScript_Click);
            this.viewSourceToolStripMenuItem.Text = "View &Source";
            this.viewSourceToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.U;
            this.viewSourceToolStripMenuItem.Click += new System.EventHandler(this.viewSource_Click);
            this.toolsToolStripMenuItem.Text = "&Tools";
            this.toolsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { this.barTenderToolStripMenuItem, this.commanderToolStripMenuItem, this.printerMaestroToolStripMenuItem, this.reprintConsoleToolStripMenuItem, this.historyExplorerToolStripMenuItem, this.librarianToolStripMenuItem, this.securityCenterToolStripMenuItem, this.licenseServerToolStripMenuItem, this.systemDatabaseSetupToolStripMenuItem, this.lanleTiaToolStripMenuItem });
            this.barTenderToolStripMenuItem.Text = "BarTender";
            this.barTenderToolStripMenuItem.Click += new System.EventHandler(this.toolsItem_Click);
            this.commanderToolStripMenuItem.Text = "Commander";
            this.commanderToolStripMenuItem.Click += new System.EventHandler(this.toolsItem_Click);
            this.printerMaestroToolStripMenuItem.Text = "Printer Maestro";
            this.printerMaestroToolStripMenuItem.Click += new System.EventHandler(this.toolsItem_Click);
            this.reprintConsoleToolStripMenuItem.Text = "Reprint Console";
            this.reprintConsoleToolStripMenuItem.Click += new System.EventHandler(this.toolsItem_Click);
            this.historyExplorerToolStripMenuItem.Text = "History Explorer";
            this.historyExplorerToolStripMenuItem.Click += new System.EventHandler(this.toolsItem_Click);
            this.librarianToolStripMenuItem.Text = "Librarian";
            this.librarianToolStripMenuItem.Click += new System.EventHandler(this.toolsItem_Click);
            this.securityCenterToolStripMenuItem.Text = "Security Center";
            this.securityCenterToolStripMenuItem.Click += new System.EventHandler(this.toolsItem_Click);
            this.licenseServerToolStripMenuItem.Text = "License Server";
            this.licenseServerToolStripMenuItem.Click += new System.EventHandler(this.toolsItem_Click);
            this.systemDatabaseSetupToolStripMenuItem.Text = "System Database Setup";
            this.systemDatabaseSetupToolStripMenuItem.Click += new System.EventHandler(this.toolsItem_Click);
            this.lanleTiaToolStripMenuItem.Text = "Print Station";
            this.lanleTiaToolStripMenuItem.Click += new System.EventHandler(this.toolsItem_Click);
            this.helpToolStripMenuItem.Text = "&Help";
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { this.techSupportToolStripMenuItem, this.systemInfoToolStripMenuItem, this.sendInformationToSupportToolStripMenuItem, this.toolStripSeparator10, this.aboutToolStripMenuItem });
            this.techSupportToolStripMenuItem.Text = "&Technical Support";
            this.techSupportToolStripMenuItem.Click += new System.EventHandler(this.techSupport_Click);
            this.systemInfoToolStripMenuItem.Text = "&System Information";
            this.systemInfoToolStripMenuItem.Click += new System.EventHandler(this.systemInfo_Click);
            this.sendInformationToSupportToolStripMenuItem.Text = "Send &Information to Support";
            this.sendInformationToSupportToolStripMenuItem.Click += new System.EventHandler(this.sendInformationToSupport_Click);
            this.aboutToolStripMenuItem.Text = "&About Batch Maker";
            this.aboutToolStripMenuItem.Click += new System.EventHandler(this.about_Click);
            this.toolsToolStripMenuItem.DropDownOpening += new System.EventHandler(this.OnToolsMenuOpening);
            this.editToolStripMenuItem.DropDownOpening += new System.EventHandler(this.editToolStripMenuItem_DropDownOpening);
            //
            // toolStrip
            //
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.newToolStripButton, this.openToolStripButton, this.saveToolStripButton, this.toolStripSeparator5, this.addToolStripButton, this.removeToolStripButton, this.toolStripSeparator6, this.cutToolStripButton, this.copyToolStripButton, this.pasteToolStripButton, this.toolStripSeparator7, this.moveUpToolStripButton, this.moveDownToolStripButton, this.toolStripSeparator8, this.runScriptToolStripButton });
            this.toolStrip.Name = "toolStrip";
            this.newToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.newToolStripButton.Text = "New";
            this.newToolStripButton.Click += new System.EventHandler(this.new_Click);
            this.openToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.openToolStripButton.Text = "Open";
            this.openToolStripButton.Click += new System.EventHandler(this.open_Click);
            this.saveToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.saveToolStripButton.Text = "Save";
            this.saveToolStripButton.Click += new System.EventHandler(this.save_Click);
            this.addToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.addToolStripButton.Text = "Add";
            this.addToolStripButton.Click += new System.EventHandler(this.add_Click);
            this.removeToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.removeToolStripButton.Text = "Remove";
            this.removeToolStripButton.Click += new System.EventHandler(this.remove_Click);
            this.cutToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.cutToolStripButton.Text = "Cut";
            this.cutToolStripButton.Click += new System.EventHandler(this.cut_Click);
            this.copyToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.copyToolStripButton.Text = "Copy";
            this.copyToolStripButton.Click += new System.EventHandler(this.copy_Click);
            this.pasteToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.pasteToolStripButton.Text = "Paste";
            this.pasteToolStripButton.Click += new System.EventHandler(this.paste_Click);
            this.moveUpToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.moveUpToolStripButton.Text = "Up";
            this.moveUpToolStripButton.Click += new System.EventHandler(this.moveUp_Click);
            this.moveDownToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.moveDownToolStripButton.Text = "Down";
            this.moveDownToolStripButton.Click += new System.EventHandler(this.moveDown_Click);
            this.runScriptToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.runScriptToolStripButton.Text = "Run";
            this.runScriptToolStripButton.Click += new System.EventHandler(this.runScript_Click);
            this.formatsContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.addContextMenuItem, this.removeContextMenuItem, this.toolStripSeparator9, this.cutContextMenuItem, this.copyContextMenuItem, this.pasteContextMenuItem, this.toolStripSeparator11, this.moveUpContextMenuItem, this.moveDownContextMenuItem });
            this.formatsContextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.formatsContextMenu_Opening);
            this.addContextMenuItem.Text = "&Add Label Format...";
            this.addContextMenuItem.Click += new System.EventHandler(this.add_Click);
            this.removeContextMenuItem.Text = "&Remove";
            this.removeContextMenuItem.Click += new System.EventHandler(this.remove_Click);
            this.cutContextMenuItem.Text = "Cu&t";
            this.cutContextMenuItem.Click += new System.EventHandler(this.cut_Click);
            this.copyContextMenuItem.Text = "&Copy";
            this.copyContextMenuItem.Click += new System.EventHandler(this.copy_Click);
            this.pasteContextMenuItem.Text = "&Paste";
            this.pasteContextMenuItem.Click += new System.EventHandler(this.paste_Click);
            this.moveUpContextMenuItem.Text = "Move &Up";
            this.moveUpContextMenuItem.Click += new System.EventHandler(this.moveUp_Click);
            this.moveDownContextMenuItem.Text = "Move &Down";
            this.moveDownContextMenuItem.Click += new System.EventHandler(this.moveDown_Click);            //
            // splitContainer1
            //
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.splitContainer1.Panel1.Controls.Add(this.formatsList);
            this.splitContainer1.Panel1.Controls.Add(this.repeatCountPanel);
            this.splitContainer1.Panel2.Controls.Add(this.tabControl);
            this.splitContainer1.Size = new System.Drawing.Size(784, 513);
            this.splitContainer1.SplitterDistance = 170;
            //
            // formatsList
            //
            this.formatsList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { this.formatColumnHeader });
            this.formatsList.ContextMenuStrip = this.formatsContextMenu;
            this.formatsList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.formatsList.Name = "formatsList";
            this.formatsList.SelectedIndexChanged += new System.EventHandler(this.formatsList_SelectedIndexChanged);
            this.formatColumnHeader.Text = "Label Formats";
            this.formatColumnHeader.Width = 760;
            //
            // repeatCountPanel
            //
            this.repeatCountPanel.Controls.Add(this.repeatCountUpDownEx);
            this.repeatCountPanel.Controls.Add(this.repeatCountLabel);
            this.repeatCountPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.repeatCountPanel.Height = 30;
            this.repeatCountLabel.AutoSize = true;
            this.repeatCountLabel.Location = new System.Drawing.Point(6, 7);
            this.repeatCountLabel.Text = "Number of times to run the batch:";
            this.repeatCountUpDownEx.Location = new System.Drawing.Point(220, 4);
            this.repeatCountUpDownEx.Maximum = new decimal(new int[] { 999999, 0, 0, 0 });
            this.repeatCountUpDownEx.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.repeatCountUpDownEx.Size = new System.Drawing.Size(80, 20);
            this.repeatCountUpDownEx.Value = new decimal(new int[] { 1, 0, 0, 0 });
            this.repeatCountUpDownEx.ValueChanged += new System.EventHandler(this.repeatCountUpDownEx_ValueChanged);
            //
            // tabControl
            //
            this.tabControl.Controls.Add(this.labelTabPage);
            this.tabControl.Controls.Add(this.printOptionsTabPage);
            this.tabControl.Controls.Add(this.mediaHandlingTabPage);
            this.tabControl.Controls.Add(this.subStringsTabPage);
            this.tabControl.Controls.Add(this.queryPromptsTabPage);
            this.tabControl.Controls.Add(this.webPageTabPage);
            this.tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl.Name = "tabControl";
            this.tabControl.Size = new System.Drawing.Size(784, 339);
            //
            // labelTabPage
            //
            this.labelTabPage.Controls.Add(this.previewControl);
            this.labelTabPage.Controls.Add(this.saveAfterPrintingCheck);
            this.labelTabPage.Controls.Add(this.browseBtFormatButton);
            this.labelTabPage.Controls.Add(this.btFormatNameText);
            this.labelTabPage.Controls.Add(this.btFormatNameLabel);
            this.labelTabPage.Name = "labelTabPage";
            this.labelTabPage.Size = new System.Drawing.Size(776, 313);
            this.labelTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.labelTabPage.Text = "Label Format";
            this.btFormatNameLabel.AutoSize = true;
            this.btFormatNameLabel.Location = new System.Drawing.Point(8, 12);
            this.btFormatNameLabel.Text = "Label format:";
            this.btFormatNameText.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.btFormatNameText.Location = new System.Drawing.Point(100, 9);
            this.btFormatNameText.Name = "btFormatNameText";
            this.btFormatNameText.Size = new System.Drawing.Size(560, 20);
            this.btFormatNameText.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.btFormatNameText_KeyPress);
            this.btFormatNameText.TextChanged += new System.EventHandler(this.btFormatNameText_TextChanged);
            this.browseBtFormatButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.browseBtFormatButton.Location = new System.Drawing.Point(666, 7);
            this.browseBtFormatButton.Size = new System.Drawing.Size(96, 24);
            this.browseBtFormatButton.Text = "Browse...";
            this.browseBtFormatButton.Click += new System.EventHandler(this.browseBtFormatButton_Click);
            this.saveAfterPrintingCheck.AutoSize = true;
            this.saveAfterPrintingCheck.Location = new System.Drawing.Point(100, 36);
            this.saveAfterPrintingCheck.Text = "Save the label format after printing";
            this.saveAfterPrintingCheck.CheckedChanged += new System.EventHandler(this.override_Changed);
            this.previewControl.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.previewControl.Location = new System.Drawing.Point(100, 62);
            this.previewControl.Name = "previewControl";
            this.previewControl.Size = new System.Drawing.Size(560, 230);
            //
            // printOptionsTabPage
            //
            this.printOptionsTabPage.Controls.Add(this.overridesTableLayoutPanel);
            this.printOptionsTabPage.Name = "printOptionsTabPage";
            this.printOptionsTabPage.Size = new System.Drawing.Size(776, 313);
            this.printOptionsTabPage.Text = "Print Options";
            this.overridesTableLayoutPanel.ColumnCount = 2;
            this.overridesTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 200F));
            this.overridesTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 320F));
            this.overridesTableLayoutPanel.Controls.Add(this.specifyPrinterCheck, 0, 0);
            this.overridesTableLayoutPanel.Controls.Add(this.specifyPrinterComboBox, 1, 0);
            this.overridesTableLayoutPanel.Controls.Add(this.specifyPaperTrayCheck, 0, 1);
            this.overridesTableLayoutPanel.Controls.Add(this.specifyPaperTrayComboBox, 1, 1);
            this.overridesTableLayoutPanel.Controls.Add(this.identicalCopiesCheck, 0, 2);
            this.overridesTableLayoutPanel.Controls.Add(this.identicalCopiesNumeric, 1, 2);
            this.overridesTableLayoutPanel.Controls.Add(this.serializedCopiesCheck, 0, 3);
            this.overridesTableLayoutPanel.Controls.Add(this.serializedCopiesNumeric, 1, 3);
            this.overridesTableLayoutPanel.Controls.Add(this.enablePromptingCheck, 0, 4);
            this.overridesTableLayoutPanel.Controls.Add(this.promptingComboBox, 1, 4);
            this.overridesTableLayoutPanel.Controls.Add(this.specifyRecordRangeCheck, 0, 5);
            this.overridesTableLayoutPanel.Controls.Add(this.specifyRecordRangeText, 1, 5);
            this.overridesTableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.overridesTableLayoutPanel.Name = "overridesTableLayoutPanel";
            this.overridesTableLayoutPanel.Padding = new System.Windows.Forms.Padding(6);
            this.overridesTableLayoutPanel.RowCount = 7;
            this.specifyPrinterCheck.AutoSize = true;
            this.specifyPrinterCheck.Text = "Printer:";
            this.specifyPrinterCheck.CheckedChanged += new System.EventHandler(this.override_Changed);
            this.specifyPrinterComboBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.specifyPrinterComboBox.TextChanged += new System.EventHandler(this.specifyPrinterComboBox_TextChanged);
            this.specifyPaperTrayCheck.AutoSize = true;
            this.specifyPaperTrayCheck.Text = "Paper tray:";
            this.specifyPaperTrayCheck.CheckedChanged += new System.EventHandler(this.override_Changed);
            this.specifyPaperTrayComboBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.specifyPaperTrayComboBox.TextChanged += new System.EventHandler(this.override_Changed);
            this.identicalCopiesCheck.AutoSize = true;
            this.identicalCopiesCheck.Text = "Identical copies:";
            this.identicalCopiesCheck.CheckedChanged += new System.EventHandler(this.override_Changed);
            this.identicalCopiesNumeric.Maximum = new decimal(new int[] { 999999999, 0, 0, 0 });
            this.identicalCopiesNumeric.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.identicalCopiesNumeric.Value = new decimal(new int[] { 1, 0, 0, 0 });
            this.identicalCopiesNumeric.ValueChanged += new System.EventHandler(this.override_Changed);
            this.serializedCopiesCheck.AutoSize = true;
            this.serializedCopiesCheck.Text = "Serialized labels:";
            this.serializedCopiesCheck.CheckedChanged += new System.EventHandler(this.override_Changed);
            this.serializedCopiesNumeric.Maximum = new decimal(new int[] { 999999999, 0, 0, 0 });
            this.serializedCopiesNumeric.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.serializedCopiesNumeric.Value = new decimal(new int[] { 1, 0, 0, 0 });
            this.serializedCopiesNumeric.ValueChanged += new System.EventHandler(this.override_Changed);
            this.enablePromptingCheck.AutoSize = true;
            this.enablePromptingCheck.Text = "Prompting:";
            this.enablePromptingCheck.CheckedChanged += new System.EventHandler(this.override_Changed);
            this.promptingComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.promptingComboBox.SelectedIndexChanged += new System.EventHandler(this.override_Changed);
            this.specifyRecordRangeCheck.AutoSize = true;
            this.specifyRecordRangeCheck.Text = "Record range:";
            this.specifyRecordRangeCheck.CheckedChanged += new System.EventHandler(this.override_Changed);
            this.specifyRecordRangeText.Dock = System.Windows.Forms.DockStyle.Fill;
            this.specifyRecordRangeText.TextChanged += new System.EventHandler(this.override_Changed);
            //
            // mediaHandlingTabPage
            //
            this.mediaHandlingTabPage.Controls.Add(this.mediaHandlingCheckBox);
            this.mediaHandlingTabPage.Controls.Add(this.actionLabel);
            this.mediaHandlingTabPage.Controls.Add(this.actionComboBox);
            this.mediaHandlingTabPage.Controls.Add(this.occurrenceLabel);
            this.mediaHandlingTabPage.Controls.Add(this.occurrenceComboBox);
            this.mediaHandlingTabPage.Controls.Add(this.dataItemTypeLabel);
            this.mediaHandlingTabPage.Controls.Add(this.dataItemTypeComboBox);
            this.mediaHandlingTabPage.Controls.Add(this.dataItemLabel);
            this.mediaHandlingTabPage.Controls.Add(this.dataItemComboBox);
            this.mediaHandlingTabPage.Controls.Add(this.numberOfLabelsLabel);
            this.mediaHandlingTabPage.Controls.Add(this.numberOfLabelsNumericUpDown);
            this.mediaHandlingTabPage.Controls.Add(this.ignoreCaseCheckBox);
            this.mediaHandlingTabPage.Name = "mediaHandlingTabPage";
            this.mediaHandlingTabPage.Size = new System.Drawing.Size(776, 313);
            this.mediaHandlingTabPage.Text = "Media Handling";
            this.mediaHandlingCheckBox.AutoSize = true;
            this.mediaHandlingCheckBox.Location = new System.Drawing.Point(10, 10);
            this.mediaHandlingCheckBox.Text = "Override the label format's media handling";
            this.mediaHandlingCheckBox.CheckedChanged += new System.EventHandler(this.mediaHandlingCheckBox_CheckedChanged);
            this.actionLabel.AutoSize = true;
            this.actionLabel.Location = new System.Drawing.Point(28, 42);
            this.actionLabel.Text = "Action:";
            this.actionComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.actionComboBox.Location = new System.Drawing.Point(180, 39);
            this.actionComboBox.Size = new System.Drawing.Size(260, 21);
            this.actionComboBox.SelectedIndexChanged += new System.EventHandler(this.override_Changed);
            this.occurrenceLabel.AutoSize = true;
            this.occurrenceLabel.Location = new System.Drawing.Point(28, 72);
            this.occurrenceLabel.Text = "Occurrence:";
            this.occurrenceComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.occurrenceComboBox.Location = new System.Drawing.Point(180, 69);
            this.occurrenceComboBox.Size = new System.Drawing.Size(260, 21);
            this.occurrenceComboBox.SelectedIndexChanged += new System.EventHandler(this.override_Changed);
            this.dataItemTypeLabel.AutoSize = true;
            this.dataItemTypeLabel.Location = new System.Drawing.Point(28, 102);
            this.dataItemTypeLabel.Text = "Data item type:";
            this.dataItemTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.dataItemTypeComboBox.Location = new System.Drawing.Point(180, 99);
            this.dataItemTypeComboBox.Size = new System.Drawing.Size(260, 21);
            this.dataItemTypeComboBox.SelectedIndexChanged += new System.EventHandler(this.dataItemTypeComboBox_SelectedIndexChanged);
            this.dataItemLabel.AutoSize = true;
            this.dataItemLabel.Location = new System.Drawing.Point(28, 132);
            this.dataItemLabel.Text = "Data item:";
            this.dataItemComboBox.Location = new System.Drawing.Point(180, 129);
            this.dataItemComboBox.Size = new System.Drawing.Size(260, 21);
            this.dataItemComboBox.TextChanged += new System.EventHandler(this.override_Changed);
            this.numberOfLabelsLabel.AutoSize = true;
            this.numberOfLabelsLabel.Location = new System.Drawing.Point(28, 162);
            this.numberOfLabelsLabel.Text = "Number of labels:";
            this.numberOfLabelsNumericUpDown.Location = new System.Drawing.Point(180, 159);
            this.numberOfLabelsNumericUpDown.Maximum = new decimal(new int[] { 999999999, 0, 0, 0 });
            this.numberOfLabelsNumericUpDown.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numberOfLabelsNumericUpDown.Size = new System.Drawing.Size(100, 20);
            this.numberOfLabelsNumericUpDown.Value = new decimal(new int[] { 1, 0, 0, 0 });
            this.numberOfLabelsNumericUpDown.ValueChanged += new System.EventHandler(this.override_Changed);
            this.ignoreCaseCheckBox.AutoSize = true;
            this.ignoreCaseCheckBox.Location = new System.Drawing.Point(180, 189);
            this.ignoreCaseCheckBox.Text = "Ignore case";
            this.ignoreCaseCheckBox.CheckedChanged += new System.EventHandler(this.override_Changed);
            //
            // subStringsTabPage
            //
            this.subStringsTabPage.Controls.Add(this.panel1);
            this.subStringsTabPage.Name = "subStringsTabPage";
            this.subStringsTabPage.Size = new System.Drawing.Size(776, 313);
            this.subStringsTabPage.Text = "Named Substrings";
            this.panel1.Controls.Add(this.subStringsGridControl);
            this.panel1.Controls.Add(this.subStringsErrorLabel);
            this.subStringsGridControl.MainView = this.subStringsGridView;
            this.subStringsGridControl.Name = "subStringsGridControl";
            this.subStringsGridView.Name = "subStringsGridView";
            this.subStringsGridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] { this.subStringsNameGridColumn, this.subStringsDefaultValueGridColumn, this.subStringsOverrideGridColumn, this.subStringsValueGridColumn });
            this.subStringsNameGridColumn.FieldName = "Name";
            this.subStringsNameGridColumn.OptionsColumn.AllowEdit = false;
            this.subStringsNameGridColumn.Width = 150;
            this.subStringsDefaultValueGridColumn.FieldName = "Default Value";
            this.subStringsDefaultValueGridColumn.OptionsColumn.AllowEdit = false;
            this.subStringsDefaultValueGridColumn.Width = 200;
            this.subStringsOverrideGridColumn.FieldName = "Override";
            this.subStringsOverrideGridColumn.Width = 70;
            this.subStringsValueGridColumn.FieldName = "Value";
            this.subStringsValueGridColumn.Width = 300;
            this.subStringsErrorLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.subStringsErrorLabel.Visible = false;
            //
            // queryPromptsTabPage
            //
            this.queryPromptsTabPage.Controls.Add(this.panel2);
            this.queryPromptsTabPage.Name = "queryPromptsTabPage";
            this.queryPromptsTabPage.Size = new System.Drawing.Size(776, 313);
            this.queryPromptsTabPage.Text = "Query Prompts";
            this.panel2.Controls.Add(this.queryPromptsGridControl);
            this.panel2.Controls.Add(this.queryPromptsErrorLabel);
            this.queryPromptsGridControl.MainView = this.queryPromptsGridView;
            this.queryPromptsGridControl.Name = "queryPromptsGridControl";
            this.queryPromptsGridView.Name = "queryPromptsGridView";
            this.queryPromptsGridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] { this.queryPromptsNameGridColumn, this.queryPromptsDefaultValueGridColumn, this.queryPromptsOverrideGridColumn, this.queryPromptsValueGridColumn });
            this.queryPromptsNameGridColumn.FieldName = "Name";
            this.queryPromptsNameGridColumn.OptionsColumn.AllowEdit = false;
            this.queryPromptsNameGridColumn.Width = 150;
            this.queryPromptsDefaultValueGridColumn.FieldName = "Default Value";
            this.queryPromptsDefaultValueGridColumn.OptionsColumn.AllowEdit = false;
            this.queryPromptsDefaultValueGridColumn.Width = 200;
            this.queryPromptsOverrideGridColumn.FieldName = "Override";
            this.queryPromptsOverrideGridColumn.Width = 70;
            this.queryPromptsValueGridColumn.FieldName = "Value";
            this.queryPromptsValueGridColumn.Width = 300;
            this.queryPromptsErrorLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.queryPromptsErrorLabel.Visible = false;
            //
            // webPageTabPage
            //
            this.webPageTabPage.Name = "webPageTabPage";
            this.webPageTabPage.Size = new System.Drawing.Size(776, 313);
            this.webPageTabPage.Text = "Web Page";
            //
            // barTenderBackgroundWorker
            //
            this.barTenderBackgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.barTenderBackgroundWorker_DoWork);
            //
            // MainForm
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(784, 562);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.toolStrip);
            this.Controls.Add(this.menuStrip);
            this.Icon = BatchMaker.Properties.Resources.BatchMakerDoc;
            this.MainMenuStrip = this.menuStrip;
            this.MinimumSize = new System.Drawing.Size(600, 450);
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Batch Maker";
            this.Activated += new System.EventHandler(this.MainForm_Activated);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.menuStrip.ResumeLayout(false);
            this.menuStrip.PerformLayout();
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.formatsContextMenu.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.tabControl.ResumeLayout(false);
            this.overridesTableLayoutPanel.ResumeLayout(false);
            this.overridesTableLayoutPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.MenuStrip menuStrip;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem newToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveAsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveAndCheckInToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem recentFileToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem editToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem addToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem removeToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripMenuItem cutToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem copyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem pasteToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripMenuItem moveUpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem moveDownToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem batchToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem runScriptToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem viewSourceToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem toolsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem barTenderToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem commanderToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem printerMaestroToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem reprintConsoleToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem historyExplorerToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem librarianToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem securityCenterToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem licenseServerToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem systemDatabaseSetupToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem lanleTiaToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem techSupportToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem systemInfoToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem sendInformationToSupportToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator10;
        private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
        private System.Windows.Forms.ToolStrip toolStrip;
        private System.Windows.Forms.ToolStripButton newToolStripButton;
        private System.Windows.Forms.ToolStripButton openToolStripButton;
        private System.Windows.Forms.ToolStripButton saveToolStripButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripButton addToolStripButton;
        private System.Windows.Forms.ToolStripButton removeToolStripButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
        private System.Windows.Forms.ToolStripButton cutToolStripButton;
        private System.Windows.Forms.ToolStripButton copyToolStripButton;
        private System.Windows.Forms.ToolStripButton pasteToolStripButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
        private System.Windows.Forms.ToolStripButton moveUpToolStripButton;
        private System.Windows.Forms.ToolStripButton moveDownToolStripButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator8;
        private System.Windows.Forms.ToolStripButton runScriptToolStripButton;
        private System.Windows.Forms.ContextMenuStrip formatsContextMenu;
        private System.Windows.Forms.ToolStripMenuItem addContextMenuItem;
        private System.Windows.Forms.ToolStripMenuItem removeContextMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator9;
        private System.Windows.Forms.ToolStripMenuItem cutContextMenuItem;
        private System.Windows.Forms.ToolStripMenuItem copyContextMenuItem;
        private System.Windows.Forms.ToolStripMenuItem pasteContextMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator11;
        private System.Windows.Forms.ToolStripMenuItem moveUpContextMenuItem;
        private System.Windows.Forms.ToolStripMenuItem moveDownContextMenuItem;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private Seagull.Framework.Controls.FormatListView formatsList;
        private System.Windows.Forms.ColumnHeader formatColumnHeader;
        private System.Windows.Forms.Panel repeatCountPanel;
        private System.Windows.Forms.Label repeatCountLabel;
        private System.Windows.Forms.NumericUpDown repeatCountUpDownEx;
        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.TabPage labelTabPage;
        private System.Windows.Forms.Label btFormatNameLabel;
        private System.Windows.Forms.TextBox btFormatNameText;
        private System.Windows.Forms.Button browseBtFormatButton;
        private System.Windows.Forms.CheckBox saveAfterPrintingCheck;
        private BtSystem.UI.ObjectPanel.PreviewControl previewControl;
        private System.Windows.Forms.TabPage printOptionsTabPage;
        private System.Windows.Forms.TableLayoutPanel overridesTableLayoutPanel;
        private System.Windows.Forms.CheckBox specifyPrinterCheck;
        private System.Windows.Forms.ComboBox specifyPrinterComboBox;
        private System.Windows.Forms.CheckBox specifyPaperTrayCheck;
        private System.Windows.Forms.ComboBox specifyPaperTrayComboBox;
        private System.Windows.Forms.CheckBox identicalCopiesCheck;
        private System.Windows.Forms.NumericUpDown identicalCopiesNumeric;
        private System.Windows.Forms.CheckBox serializedCopiesCheck;
        private System.Windows.Forms.NumericUpDown serializedCopiesNumeric;
        private System.Windows.Forms.CheckBox enablePromptingCheck;
        private System.Windows.Forms.ComboBox promptingComboBox;
        private System.Windows.Forms.CheckBox specifyRecordRangeCheck;
        private System.Windows.Forms.TextBox specifyRecordRangeText;
        private System.Windows.Forms.TabPage mediaHandlingTabPage;
        private System.Windows.Forms.CheckBox mediaHandlingCheckBox;
        private System.Windows.Forms.Label actionLabel;
        private System.Windows.Forms.ComboBox actionComboBox;
        private System.Windows.Forms.Label occurrenceLabel;
        private System.Windows.Forms.ComboBox occurrenceComboBox;
        private System.Windows.Forms.Label dataItemTypeLabel;
        private System.Windows.Forms.ComboBox dataItemTypeComboBox;
        private System.Windows.Forms.Label dataItemLabel;
        private System.Windows.Forms.ComboBox dataItemComboBox;
        private System.Windows.Forms.Label numberOfLabelsLabel;
        private System.Windows.Forms.NumericUpDown numberOfLabelsNumericUpDown;
        private System.Windows.Forms.CheckBox ignoreCaseCheckBox;
        private System.Windows.Forms.TabPage subStringsTabPage;
        private System.Windows.Forms.Panel panel1;
        private DevExpress.XtraGrid.GridControl subStringsGridControl;
        private DevExpress.XtraGrid.Views.Grid.GridView subStringsGridView;
        private DevExpress.XtraEditors.LabelControl subStringsErrorLabel;
        private System.Windows.Forms.TabPage queryPromptsTabPage;
        private System.Windows.Forms.Panel panel2;
        private DevExpress.XtraGrid.GridControl queryPromptsGridControl;
        private DevExpress.XtraGrid.Views.Grid.GridView queryPromptsGridView;
        private DevExpress.XtraEditors.LabelControl queryPromptsErrorLabel;
        private System.Windows.Forms.TabPage webPageTabPage;
        private System.ComponentModel.BackgroundWorker barTenderBackgroundWorker;
        private DevExpress.XtraGrid.Columns.GridColumn subStringsNameGridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn subStringsDefaultValueGridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn subStringsOverrideGridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn subStringsValueGridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn queryPromptsNameGridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn queryPromptsDefaultValueGridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn queryPromptsOverrideGridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn queryPromptsValueGridColumn;
    }
}
