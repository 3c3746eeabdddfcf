// Stand-in for the viewer's job summary row: a logged job and the labels the history still holds.
using DevExpress.Xpo;

namespace Seagull.DataViewer.DataAccess
{
    [Persistent(HistoryViews.PrintJobSummaries)]
    public class PrintJobSummary : XPBaseObject
    {
        [Key]
        public int PrintJobID { get; set; }
        public string JobName { get; set; }
        public string PrinterName { get; set; }
        public int TotalLabels { get; set; }
    }
}
