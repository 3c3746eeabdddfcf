// Stand-in for the viewer's label row of the label view.
using DevExpress.Xpo;

namespace Seagull.DataViewer.DataAccess
{
    [Persistent(HistoryViews.PrintedLabels)]
    public class LabelObject : PrintedLabelBase
    {
        public PrintJob PrintJob
        {
            get { return LoadPrintJob(); }
        }
    }
}
