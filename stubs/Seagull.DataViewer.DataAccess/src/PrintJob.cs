// Stand-in for the viewer's print job: one logged job with its printer, server and output file.
using DevExpress.Xpo;

namespace Seagull.DataViewer.DataAccess
{
    [Persistent(HistoryViews.PrintJobs)]
    public class PrintJob : XPBaseObject
    {
        [Key]
        public int PrintJobID { get; set; }
        public string JobName { get; set; }
        public string PrinterName { get; set; }
        public string ServerName { get; set; }
        public string Domain { get; set; }
        public bool PrintToFileNonLocalized { get; set; }
        public string PrintToFileFilename { get; set; }
        public int FormatID { get; set; }
        public int TotalLabels { get; set; }
    }
}
