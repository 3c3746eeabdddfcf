using System;
using Seagull.BarTender.Print;
using Seagull.BarTender.PrintServer.Tasks;

namespace LanleTia.Tasks
{
    /// <summary>
    /// Opens a label format in the engine with the printer and copies asked and shows its print
    /// preview in the engine's window; the task ends when the preview is closed.
    /// </summary>
    public class BtTask_PrintPreview : Task
    {
        public BtTask_PrintPreview(string fileName)
            : base()
        {
            if (String.IsNullOrEmpty(fileName))
                throw new ArgumentNullException("fileName", "File name can not be empty or null");

            DocumentName = fileName;
        }

        public string DocumentName { get; private set; }

        public string PrinterName { get; set; }

        public int IdenticalCopies { get; set; }

        public int SerializedCopies { get; set; }

        protected override bool OnRun()
        {
            LabelFormat format = Engine.Documents.Open(DocumentName);
            if (!string.IsNullOrEmpty(PrinterName))
            {
                format.PrintSetup.PrinterName = PrinterName;
            }
            if (IdenticalCopies > 0)
            {
                format.PrintSetup.IdenticalCopiesOfLabel = IdenticalCopies;
            }
            if (SerializedCopies > 0)
            {
                format.PrintSetup.NumberOfSerializedLabels = SerializedCopies;
            }
            format.ShowPrintPreview();
            return base.OnRun();
        }
    }
}
