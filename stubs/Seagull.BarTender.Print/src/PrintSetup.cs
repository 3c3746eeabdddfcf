// Stand-in for the label engine's SDK: the print settings of a label format.
using System;

namespace Seagull.BarTender.Print
{
    [Serializable]
    public class PrintSetup
    {
        public PrintSetup()
        {
            IdenticalCopiesOfLabel = 1;
            NumberOfSerializedLabels = 1;
            SupportsIdenticalCopies = true;
            SupportsSerializedLabels = true;
        }

        /// <summary>The printer the format prints to; null means the engine's default printer.</summary>
        public string PrinterName { get; set; }
        /// <summary>The printer as the format file holds it.</summary>
        internal string SavedPrinterName { get; set; }
        public bool SupportsIdenticalCopies { get; internal set; }
        public bool SupportsSerializedLabels { get; internal set; }
        public int IdenticalCopiesOfLabel { get; set; }
        public int NumberOfSerializedLabels { get; set; }
        /// <summary>The label position on the first page where printing starts.</summary>
        public int StartingPosition { get; set; }
        /// <summary>With PrintToFile, the job goes to the file PrintToFileName instead of the
        /// output folder (the print file a browser's print client or the PDF distiller takes).</summary>
        public bool PrintToFile { get; set; }
        public string PrintToFileName { get; set; }
    }

    [Serializable]
    public class PageSetup
    {
        public PageSetup()
        {
            PaperWidth = 4;
            PaperHeight = 6;
            LabelColumns = 1;
            LabelRows = 1;
        }

        public float PaperWidth { get; set; }
        public float PaperHeight { get; set; }
        public float MarginTop { get; set; }
        public float MarginBottom { get; set; }
        public float MarginLeft { get; set; }
        public float MarginRight { get; set; }
        public int LabelColumns { get; set; }
        public int LabelRows { get; set; }
        public Shape LabelShape { get; set; }
        public Shape LabelCorners { get; set; }
        public StartingCorners StartingCorner { get; set; }
        public StartingPositionDirections StartingPositionDirection { get; set; }
    }

    /// <summary>Whether the format's record navigator is shown.</summary>
    [Serializable]
    public class ViewRecordNavigator
    {
        public bool Enabled { get; set; }
    }
}
