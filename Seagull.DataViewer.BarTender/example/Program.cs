// Example viewer: the print-history viewer's part. A window lists the logged print jobs of the
// system database in a grid whose view is the plug-in's ReprintGridView; right-click a job and
// choose "Reprint This Job" to reprint it through the data service.
using System;
using System.Windows.Forms;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using Seagull.BtSystem.Client;
using Seagull.DataViewer.BarTender;
using Seagull.DataViewer.DataAccess;
using Seagull.XpoDataAccess;

namespace DataViewerExample
{
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();

            XpoDatabaseConnection connection = XpoDatabaseConnection.Instance;
            if (String.IsNullOrEmpty(connection.ConnectionString.ConnectionString))
            {
                ServiceClientHelper service = new ServiceClientHelper();
                if (service.Connect())
                    connection.Connect(connection.ProviderName, service.GetConnectionString());
            }

            Form viewer = new Form();
            viewer.Text = "Print history";
            viewer.Width = 720;
            viewer.Height = 360;

            ReprintGridView view = new ReprintGridView();
            string[] fields = { "PrintJobID", "JobName", "PrinterName", "ServerName", "TotalLabels" };
            foreach (string field in fields)
            {
                GridColumn column = new GridColumn();
                column.FieldName = field;
                column.Width = 130;
                column.OptionsColumn.AllowEdit = false;
                view.Columns.Add(column);
            }

            GridControl grid = new GridControl();
            grid.Dock = DockStyle.Fill;
            grid.MainView = view;
            grid.DataSource = XpoCollectionUtility.CreateServerCollection(typeof(PrintJob), null);
            viewer.Controls.Add(grid);

            Application.Run(viewer);
        }
    }
}
