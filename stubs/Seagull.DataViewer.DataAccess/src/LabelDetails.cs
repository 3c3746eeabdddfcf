// Stand-in for the viewer's label details row (both sides of a sheet share its PageNumber).
using DevExpress.Xpo;

namespace Seagull.DataViewer.DataAccess
{
    [Persistent(HistoryViews.PrintedLabels)]
    public class LabelDetails : PrintedLabelBase
    {
        public CollectionPrintJob CollectionPrintJob
        {
            get { return new CollectionPrintJob(LoadPrintJob()); }
        }
    }
}
