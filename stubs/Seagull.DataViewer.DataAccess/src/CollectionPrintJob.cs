// Stand-in for the viewer's link from a label row to its print job.
namespace Seagull.DataViewer.DataAccess
{
    public class CollectionPrintJob
    {
        private readonly PrintJob m_printJob;

        public CollectionPrintJob(PrintJob printJob)
        {
            m_printJob = printJob;
        }

        public PrintJob PrintJob
        {
            get { return m_printJob; }
        }
    }
}
