// Stand-in for the viewer's printed label row, the base of its label classes: the columns of
// BtPrintedLabels and the job the label belongs to.
using DevExpress.Xpo;
using Seagull.XpoDataAccess;

namespace Seagull.DataViewer.DataAccess
{
    public abstract class PrintedLabelBase : XPBaseObject, ILabelDetails
    {
        [Key]
        public int PrintedLabelID { get; set; }
        public int PrintJobID { get; set; }
        public int PrintedPageNumber { get; set; }
        public int PageNumber { get; set; }
        public int LabelNumber { get; set; }
        public int JobLabelNumber { get; set; }
        public bool Back { get; set; }
        public bool Blank { get; set; }

        /// <summary>
        /// The label's job, read by key through the label's session (or the viewer's, for a copied row).
        /// </summary>
        protected PrintJob LoadPrintJob()
        {
            Session session = Session ?? XpoDatabaseConnection.Instance.Session;
            return session.GetObjectByKey<PrintJob>(PrintJobID);
        }
    }
}
