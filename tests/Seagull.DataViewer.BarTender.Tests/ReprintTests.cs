// Needs a display (run under xvfb-run): the grid, the reprint dialog and the results dialog are
// WinForms; DialogAnswerer answers the dialogs.
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using DevExpress.Data.Filtering;
using DevExpress.Utils.Menu;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using Seagull.BtSystem.BtStringResources;
using Seagull.DataViewer.BarTender;
using Seagull.DataViewer.DataAccess;
using Seagull.Security;
using Xunit;

public class ReprintTests : IDisposable
{
    private readonly string m_folder;
    private readonly FakeDataService m_service;
    private readonly Form m_viewer;
    private readonly ReprintGridView m_view;

    public ReprintTests()
    {
        // A unique folder per test instance keeps history files and security settings apart.
        // Dispose deletes it.
        m_folder = Path.Combine(Path.GetTempPath(), "h8reprint-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(m_folder);
        // The history and XPO connection must exist before any view or job reads objects.
        m_service = PrintHistory.Create(m_folder);

        m_viewer = new Form();
        GridControl grid = new GridControl();
        grid.Dock = DockStyle.Fill;
        m_view = new ReprintGridView();
        m_view.Columns.Add(Column("PrintJobID"));
        grid.MainView = m_view;
        m_viewer.Controls.Add(grid);
        m_viewer.Show();
    }

    public void Dispose()
    {
        m_viewer.Dispose();
        // Cleared so later tests in the process do not pick up this test's security file.
        Environment.SetEnvironmentVariable(StorageManager.SettingsVariable, null);
        Directory.Delete(m_folder, true);
    }

    private static GridColumn Column(string fieldName)
    {
        GridColumn column = new GridColumn();
        column.FieldName = fieldName;
        return column;
    }

    private void Bind(Type objectType, CriteriaOperator criteria)
    {
        m_view.GridControl.DataSource = XpoCollectionUtility.CreateServerCollection(objectType, criteria);
    }

    /// <summary>
    /// Returns -1 when the label is not among the view's rows.
    /// </summary>
    private int RowOf(int printedLabelId)
    {
        for (int i = 0; i < m_view.RowCount; i++)
        {
            if (((LabelObject)m_view.GetRow(i)).PrintedLabelID == printedLabelId)
                return i;
        }
        return -1;
    }

    private static XmlDocument Script(string xml)
    {
        XmlDocument script = new XmlDocument();
        script.LoadXml(xml);
        return script;
    }

    [Fact]
    public void ReprintThisLabel_OnADuplexFront_ReprintsItsBackAndTheSheetsBlankLabel()
    {
        // Label 10 is a duplex front on page 1. Its back is label 12 on page 2, and label 13 is
        // the blank back on that sheet.
        Bind(typeof(LabelObject), CriteriaOperator.Parse("PrintJobID = " + PrintHistory.DuplexJob));
        m_view.DuplexType = EDuplexType.Duplex;
        m_view.HasBlankPages = true;
        m_view.LabelDetailSource = XpoCollectionUtility.CreateServerCollection(typeof(LabelDetails),
            CriteriaOperator.Parse("PrintJobID = " + PrintHistory.DuplexJob));
        m_view.SelectRow(RowOf(10));

        DXMenuItem item = Assert.Single(m_view.CreateRowMenu(RowOf(10)).Items);
        Assert.Equal(BtStrings.IDS_REPRINT_THIS_LABEL, item.Caption);
        // Selecting the front also selects its back, giving rows of labels 10 and 12. The blank
        // label is not part of the selection.
        Assert.Equal(new[] { RowOf(10), RowOf(12) }, m_view.GetSelectedFrontBacks());

        // Presses Reprint and closes the results dialog, so PerformClick returns.
        using (new DialogAnswerer())
            item.PerformClick();

        XmlDocument script = Script(Assert.Single(m_service.Scripts));
        XmlNodeList labels = script.SelectNodes("/XMLScript/Command/Reprint/Pages/Page/Label");
        // Three labels are sent: A-10 from label 10, B-10 from its back (label 12), then the
        // sheet's blank back (label 13) with Back="true" and no Object. It is added because
        // HasBlankPages is set.
        Assert.Equal(3, labels.Count);
        Assert.Equal("A-10", labels[0].SelectSingleNode("Object/SubString/Value").InnerText);
        Assert.Equal("B-10", labels[1].SelectSingleNode("Object/SubString/Value").InnerText);
        Assert.Equal("true", ((XmlElement)labels[2]).GetAttribute("Back"));
        Assert.Null(labels[2].SelectSingleNode("Object"));
    }

    [Fact]
    public void ReprintJob_SendsTheWholeJobToTheDataServiceAndShowsItsMessages()
    {
        ReprintJob job = new ReprintJob(m_viewer);
        job.AddReprint(XpoCollectionUtility.GetObjectByKey<PrintJob>(PrintHistory.SimplexJob));

        bool executed;
        using (DialogAnswerer answerer = new DialogAnswerer())
        {
            executed = job.Execute();
            // The reprint dialog comes first, then the results dialog, which lists the service's
            // one message.
            Assert.Equal(new[] { "ReprintDialog", "ReprintResultsForm" }, answerer.Seen.ToArray());
            Assert.Equal(new[] { "Printed." }, answerer.Results.ToArray());
        }
        Assert.True(executed);

        XmlDocument script = Script(Assert.Single(m_service.Scripts));
        XmlElement reprint = (XmlElement)script.SelectSingleNode("/XMLScript/Command/Reprint");
        // Values come from job 1's rows: format file 1 is Shipping.btw, printer 1 is "Printer A",
        // and its two printed labels are 1 and 2.
        Assert.Equal("Shipping.btw", reprint["Format"].InnerText);
        Assert.Equal("Printer A", reprint.SelectSingleNode("PrintSetup/Printer").InnerText);
        Assert.Equal(2, reprint.SelectNodes("Pages/Page/Label").Count);
        Assert.Equal("1", script.SelectSingleNode("/XMLScript/Command/BtSystem/ReprintInfo/PrintJobID").InnerText);
    }

    [Fact]
    public void Execute_WithoutTheReprintPermission_IsRefusedBeforeTheDialog()
    {
        // Security is switched on with no permissions granted. Execute must return false before
        // any dialog opens and send nothing.
        SecurityXmlDoc settings = new SecurityXmlDoc();
        settings.Security.SecurityEnabled = true;
        StorageManager.Save(settings);

        ReprintJob job = new ReprintJob(m_viewer);
        job.AddReprint(XpoCollectionUtility.GetObjectByKey<PrintJob>(PrintHistory.SimplexJob));
        using (DialogAnswerer answerer = new DialogAnswerer())
        {
            Assert.False(job.Execute());
            Assert.Empty(answerer.Seen);
        }
        Assert.Empty(m_service.Scripts);
    }

    [Fact]
    public void Reprint_OfALabelTheHistoryNoLongerHolds_IsReportedAndNotSent()
    {
        LabelObject gone = new LabelObject();
        gone.PrintJobID = PrintHistory.SimplexJob;
        gone.PrintedLabelID = 99;
        ReprintJob job = new ReprintJob(m_viewer);
        job.AddReprint(gone);
        job.AddReprint(XpoCollectionUtility.GetObjectByKey<LabelObject>(2));
        // Both labels belong to job 1 and end up in a single request.
        Assert.Single(job.Requests);

        using (DialogAnswerer answerer = new DialogAnswerer())
        {
            Assert.True(job.Execute());
            // Label 99 is not in the history. Its message reaches the results dialog, Execute
            // still returns true, and nothing is sent to the service.
            Assert.Equal(new[] { "Label 99 of print job 1 is no longer in the print history." }, answerer.Results.ToArray());
        }
        Assert.Empty(m_service.Scripts);
    }

    [Fact]
    public void SummaryMenu_IsDisabledForAJobWithoutLabels()
    {
        // A null criteria binds every summary. Row 0 is job 1, which has labels, and row 2 is job
        // 3, which has none.
        Bind(typeof(PrintJobSummary), null);

        DXMenuItem withLabels = Assert.Single(m_view.CreateRowMenu(0).Items);
        DXMenuItem purged = Assert.Single(m_view.CreateRowMenu(2).Items);
        Assert.Equal(BtStrings.IDS_REPRINT_CONTEXT, withLabels.Caption);
        Assert.True(withLabels.Enabled);
        Assert.False(purged.Enabled);
    }
}
