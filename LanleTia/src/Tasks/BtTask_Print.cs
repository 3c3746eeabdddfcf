using Seagull.BarTender.PrintServer.Tasks;

namespace LanleTia.Tasks
{
    /// <summary>
    /// Prints a label format file with the copies asked (set on the format's print setup).
    /// </summary>
    public class BtTask_Print : PrintLabelFormatTask
    {
        public BtTask_Print(string fileName)
            : base(fileName)
        {
        }

        public int IdenticalCopies
        {
            get { return LabelFormat.PrintSetup.IdenticalCopiesOfLabel; }
            set { LabelFormat.PrintSetup.IdenticalCopiesOfLabel = value; }
        }

        public int SerializedCopies
        {
            get { return LabelFormat.PrintSetup.NumberOfSerializedLabels; }
            set { LabelFormat.PrintSetup.NumberOfSerializedLabels = value; }
        }
    }
}
