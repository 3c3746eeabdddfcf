// Stand-in for the viewer's label row of the page grouping. It stands in namespace Seagull.DataViewer
// so that the plug-in's "Label" finds it before System.Windows.Forms.Label.
using DevExpress.Xpo;
using Seagull.DataViewer.DataAccess;

namespace Seagull.DataViewer
{
    [Persistent(HistoryViews.PrintedLabels)]
    public class Label : PrintedLabelBase
    {
        public CollectionPrintJob CollectionPrintJob
        {
            get { return new CollectionPrintJob(LoadPrintJob()); }
        }
    }
}
